// Stand-in for the pendant framework: the application-hosting pieces a tool is built on (the TAC
// attribute and set-up interfaces, the site marker, the tool launcher and pop-up form base
// classes, the golden-frame exception handler, the program executor and the pending-handler hook).
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Taf.Base
{
    /// <summary>The hosting frame's handle, given to a tool at install (a marker).</summary>
    public interface ITafSite
    {
    }
}

namespace DRAVEVIO.Robotics.WinCore.TPAppFwk.Base
{
    public enum TacContainerType
    {
        TOOL,
    }

    /// <summary>Marks a class the runtime loads, and where it goes.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TacAttribute : Attribute
    {
        public TacAttribute(TacContainerType containerType)
        {
            ContainerType = containerType;
        }

        public TacContainerType ContainerType { get; private set; }
    }

    /// <summary>Main install phase, and the uninstall at shutdown.</summary>
    public interface ITacSetup
    {
        bool Install(object tafSite, object initData);
        void Uninstall();
    }

    /// <summary>Install phase run before ITacSetup.Install.</summary>
    public interface ITacSetupPrePhase
    {
        bool Install(object tafSite, object initData);
    }

    /// <summary>Install phase run after ITacSetup.Install, once the frame is up.</summary>
    public interface ITacSetupPostPhase
    {
        bool Install(object tafSite, object initData);
    }
}

namespace DRAVEVIO.Robotics.WinCore.TPAppFwk.GoldenFrame
{
    public static class ExceptionHandler
    {
        /// <summary>Logs and returns.</summary>
        public static void GenerateException(object source, string method, Exception e)
        {
            DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(source, method, e);
        }
    }

    /// <summary>
    /// A 90x41 status button that opens a pop-up form. The form is made once, through CreateForm,
    /// on the first mouse press (or the first click, if no press came first). A click shows it at
    /// GetNewFormPos() owned by this button's top-level form and then calls Notify(true), or hides
    /// it; every hide, by a click or by other code, calls Notify(false). Whether it is open is read
    /// from the form's Visible. Pressed is true while the mouse is held or the form is visible.
    /// </summary>
    public abstract class TacFormLauncherBase : PressableControl
    {
        private TafFormBase _form;
        private bool _formCreated;

        protected TacFormLauncherBase()
        {
            Size = new Size(90, 41);
        }

        public bool Pressed
        {
            get { return IsPressed || (_form != null && !_form.IsDisposed && _form.Visible); }
        }

        protected abstract TafFormBase CreateForm();

        /// <summary>Screen position for the form: by default just above this button, right-aligned.</summary>
        protected virtual Point GetNewFormPos()
        {
            int width = _form != null ? _form.Width : 0;
            int height = _form != null ? _form.Height : 0;
            return PointToScreen(new Point(Width - width, -height));
        }

        private void EnsureForm()
        {
            if (_formCreated)
                return;
            _formCreated = true;
            _form = CreateForm();
            if (_form != null)
                _form.VisibleChanged += OnFormVisibleChanged;
        }

        private void OnFormVisibleChanged(object sender, EventArgs e)
        {
            TafFormBase form = (TafFormBase)sender;
            if (!form.Visible)
                form.Notify(false);
            if (!IsDisposed)
                Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            EnsureForm();
            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            EnsureForm();
            base.OnClick(e);
            if (_form == null || _form.IsDisposed)
                return;
            if (_form.Visible)
            {
                _form.Hide();
            }
            else
            {
                _form.Location = GetNewFormPos();
                Form owner = FindForm();
                if (owner != null && owner != _form && _form.Owner != owner)
                    _form.Owner = owner;
                _form.Show();
                _form.Notify(true);
            }
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _form != null)
            {
                _form.VisibleChanged -= OnFormVisibleChanged;
                if (!_form.IsDisposed)
                    _form.Dispose();
                _form = null;
            }
            base.Dispose(disposing);
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Base of the pop-up forms: a borderless top-level window placed in screen coordinates
    /// (ClientSize equals Size), not in the task bar.
    /// </summary>
    public class TafFormBase : Form
    {
        public TafFormBase()
        {
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }

        /// <summary>Told by the launcher when the form is shown (true) or hidden (false).</summary>
        public virtual void Notify(bool bVisible)
        {
        }
    }

    /// <summary>
    /// The pendant's program executor. Here a no-op holder of what it is given.
    /// The device server, controller and rapid arguments are the controller API's objects.
    /// </summary>
    public class TpsExecute : IDisposable
    {
        private Control _owner;
        private DRAVEVIO.Robotics.Taf.Base.ITafSite _site;
        private object _deviceServer;
        private object _controller;
        private object _rapid;
#pragma warning disable 414 // held, not used
        private bool _holdToRun;
#pragma warning restore 414

        public TpsExecute(Control owner, DRAVEVIO.Robotics.Taf.Base.ITafSite site, object deviceServer, object controller, object rapid)
        {
            _owner = owner;
            _site = site;
            _deviceServer = deviceServer;
            _controller = controller;
            _rapid = rapid;
        }

        public bool HoldToRunInManualMode
        {
            set { _holdToRun = value; }
        }

        /// <summary>Starts the views configured to start by themselves: none here.</summary>
        public void AutoStartViews()
        {
        }

        public void Dispose()
        {
            _owner = null;
            _site = null;
            _deviceServer = null;
            _controller = null;
            _rapid = null;
        }
    }

    /// <summary>Objects with pending event handlers tied to a form (a hook the framework may call).</summary>
    public interface IPendingEventHandlerObjects
    {
        void AddPendingObject(object obj);
        void RemovePendingObject(object obj);
    }
}
