// Test helper: starts the pendant window as the start program does, from a controller settings
// file, and presses controls as a user would (mouse down, click, mouse up).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Simulation;
using DRAVEVIO.Robotics.Tps.Controls;
using QuickSetHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickSet.Tests
{
    internal sealed class Pendant : IDisposable
    {
        public PendantWindow Window { get; }

        /// <summary>Starts from stubs/controller.settings, with the given lines added after it.</summary>
        public Pendant(params string[] settings)
        {
            string path = Path.Combine(Path.GetTempPath(), "quickset-test.settings");
            File.WriteAllLines(path, File.ReadAllLines(SimSettings.DefaultPath).Concat(settings));
            SimSettings.Load(path);
            Window = new PendantWindow();
            Window.Show();
            Application.DoEvents();
        }

        public Control Button => Window.Tool;

        public Form Bar => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "QuickSetMenu");

        public Control[] BarButtons => Bar.Controls.OfType<Panel>().First().Controls.Cast<Control>().ToArray();

        public TpsQuickSetBase Menu => Bar?.Controls.OfType<TpsQuickSetBase>().FirstOrDefault();

        /// <summary>The text of every open message box.</summary>
        public string[] Messages => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageWindow")
            .Select(f => f.Text + ": " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text))).ToArray();

        /// <summary>Opens the bar (when closed) and presses its button number index.</summary>
        public TpsQuickSetBase Open(int index)
        {
            if (Bar == null || !Bar.Visible)
                Press(Button);
            Press(BarButtons[index]);
            return Menu;
        }

        public static void Press(Control control)
        {
            var mouse = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            Call(control, "OnMouseDown", mouse);
            Call(control, "OnClick", EventArgs.Empty);
            Call(control, "OnMouseUp", mouse);
            Application.DoEvents();
        }

        /// <summary>Calls a control's protected method, as the window system would.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, args.Select(a => a.GetType()).ToArray(), null);
                if (m != null)
                    return m.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                if (f != Window)
                    f.Close();
            Window.Close();
            Window.Dispose();
            Application.DoEvents();
        }
    }
}
