// The start: does the pendant runtime's part and no more. It finds the tool class by its Tac
// attribute, places it in the tool slot at the bottom right of a 640x480 pendant screen, installs it
// in three phases, and uninstalls and disposes it on close. F1-F4, in any of the program's windows,
// stand for the pendant's jog keys, F5 for its joystick, F6 for its Stop button, and F7 and F8 for
// its jogging view choosing the next tool and work object.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Simulation;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.WinCore.TPAppFwk.Base;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

namespace QuickSetHost
{
    public class PendantWindow : Form, IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;

        private class HostSite : ITafSite { }

        private readonly ITafSite _site = new HostSite();

        /// <summary>The tool that the runtime loaded.</summary>
        public Control Tool { get; private set; }

        public PendantWindow()
        {
            Text = "Pendant";
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);
            BackColor = Color.WhiteSmoke;

            Type toolType = typeof(TpsQuickSet).Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(TacAttribute), false)
                .Cast<TacAttribute>().Any(a => a.ContainerType == TacContainerType.TOOL));
            Tool = (Control)Activator.CreateInstance(toolType);
            Tool.Bounds = new Rectangle(640 - 90, 480 - 41, 90, 41);
            Controls.Add(Tool);
            CreateControl();
            Install(() => ((ITacSetupPrePhase)Tool).Install(_site, null));
            Install(() => ((ITacSetup)Tool).Install(_site, null));
            Application.AddMessageFilter(this);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Install(() => ((ITacSetupPostPhase)Tool).Install(_site, null));
        }

        /// <summary>
        /// The hardware jog keys, whichever of the program's windows has the keyboard: F1 next unit,
        /// F2 linear/reorient/arm, F3 axis groups, F4 increment on/off; F5 a deflection of the joystick;
        /// F6 the Stop button; F7 and F8 the jogging view's next tool and next work object.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            string[] messages = { "CHANGE_MECH", "CHANGE_LR", "CHANGE_A12", "CHANGE_INCREMENT" };
            Keys key = m.Msg == WM_KEYDOWN ? (Keys)(int)m.WParam : Keys.None;
            if (key >= Keys.F1 && key < Keys.F1 + messages.Length)
                TafReflector.SendTafReflectorMessage(new TafReflectionMessage("JOGGINGKEYS", messages[key - Keys.F1]));
            else if (key == Keys.F5)
                SimJoystick.Deflect();
            else if (key == Keys.F6)
                SimStopButton.Press();
            else if (key == Keys.F7 || key == Keys.F8)
                SimJoggingView.SelectNext(key == Keys.F7);
            else
                return false;
            return true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            Application.RemoveMessageFilter(this);
            try
            {
                ((ITacSetup)Tool).Uninstall();
            }
            finally
            {
                Tool.Dispose();
            }
        }

        private static void Install(Func<bool> phase)
        {
            try
            {
                phase();
            }
            catch (Exception x)
            {
                Console.Error.WriteLine("install failed: " + x);
            }
        }
    }
}
