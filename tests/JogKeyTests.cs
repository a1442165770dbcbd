/*
 * Checks how the QuickSet tool reacts to the pendant's jog keys. Reflector messages on the
 * JOGGINGKEYS channel stand for the start program's F1-F4 keys. Real key presses are queued to a
 * window, either through user32 PostMessage or through the XplatUI driver when Windows Forms has
 * one. After each message or key, the tests read the active unit, motion mode and increment from a
 * Jogging object. Some tests also read private state of the menu or bar button by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Simulation;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using Xunit;

namespace QuickSet.Tests
{
    public class JogKeyTests
    {
        /// <summary>Sends a jog key's reflector message, as the start program's F1-F4 do.</summary>
        private static void Key(string message)
        {
            TafReflector.SendTafReflectorMessage(new TafReflectionMessage("JOGGINGKEYS", message));
        }

        /// <summary>
        /// CHANGE_MECH steps from ROB_1 to STN_1, and two more presses bring it back to ROB_1.
        /// CHANGE_LR toggles between Linear and Reorient. CHANGE_A12 steps from Axis123 to Axis456
        /// and back. CHANGE_INCREMENT turns a set increment Off and then restores it.
        /// </summary>
        [Fact]
        public void KeysChangeUnitMotionModeAndIncrement()
        {
            using (new Pendant())
            using (Jogging jogging = Jogging.CreateDclJogging())
            {
                Key("CHANGE_MECH");
                Assert.Equal("STN_1", jogging.ActiveMechUnit.Name);
                Key("CHANGE_MECH");
                Key("CHANGE_MECH");
                Assert.Equal("ROB_1", jogging.ActiveMechUnit.Name);

                Key("CHANGE_LR");
                Assert.Equal(MotionModeType.Reorient, jogging.ActiveMotionMode);
                Key("CHANGE_LR");   // a six-axis robot has no arm mode: back to linear
                Assert.Equal(MotionModeType.Linear, jogging.ActiveMotionMode);

                Key("CHANGE_A12");
                Assert.Equal(MotionModeType.Axis123, jogging.ActiveMotionMode);
                Key("CHANGE_A12");
                Assert.Equal(MotionModeType.Axis456, jogging.ActiveMotionMode);
                Key("CHANGE_A12");  // no axes 7-9: back to 1-3
                Assert.Equal(MotionModeType.Axis123, jogging.ActiveMotionMode);

                // Large is set directly so that the second CHANGE_INCREMENT press must bring back
                // exactly Large, not some other increment.
                jogging.ActiveIncrement = IncrementalModeType.Large;   // as the increment menu does
                Key("CHANGE_INCREMENT");
                Assert.Equal(IncrementalModeType.Off, jogging.ActiveIncrement);
                Key("CHANGE_INCREMENT");
                Assert.Equal(IncrementalModeType.Large, jogging.ActiveIncrement);
            }
        }

        /// <summary>
        /// This user32 import is used only when the Windows Forms assembly has no XplatUI type.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr window, int message, IntPtr key, IntPtr data);

        /// <summary>Queues a key press for a window, as the window system does for the window that has the keyboard.</summary>
        internal static void Press(Control window, Keys key)
        {
            Type xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");   // Mono's window-system driver
            Type msg = xplat?.Assembly.GetType("System.Windows.Forms.Msg");
            // Both paths post the same message number with the Keys value as the key argument and
            // zero as the data argument.
            if (xplat == null)
                PostMessage(window.Handle, 0x0100, (IntPtr)key, IntPtr.Zero);
            else
                xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                    new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                    .Invoke(null, new object[] { window.Handle, Enum.ToObject(msg, 0x0100), (IntPtr)key, IntPtr.Zero });
            // DoEvents lets the queued message be read and dispatched before the caller asserts;
            // without it, the key would still be waiting in the queue.
            Application.DoEvents();
        }

        /// <summary>
        /// F1 posted to the bar window, and then to the open menu, must each move the active unit
        /// on: first ROB_1 to STN_1, then STN_1 to TRACK_1. The menu's private ActiveMechUnit is
        /// read by reflection to show that the open menu follows the change too.
        /// </summary>
        [Fact]
        public void KeysReachTheToolWhileTheBarOrAMenuHasTheKeyboard()
        {
            using (var p = new Pendant())
            using (Jogging jogging = Jogging.CreateDclJogging())
            {
                Control menu = p.Open(0);
                Press(p.Bar, Keys.F1);
                Assert.Equal("STN_1", jogging.ActiveMechUnit.Name);
                Assert.Equal("STN_1", ((MechUnitInfo)menu.GetType().GetProperty("ActiveMechUnit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu)).Name);
                Press(menu, Keys.F1);
                Assert.Equal("TRACK_1", jogging.ActiveMechUnit.Name);
            }
        }

        /// <summary>
        /// Runs once with ROB_1 as the singular setting and once with no unit named. For ROB_1, F5
        /// must leave both Jogging and the bar button's private lastMotionMode at Axis123. With no
        /// unit named, both stay at Linear.
        /// </summary>
        [Fact]
        public void JoystickJogErrorAtASingularPointFallsBackToAxes()
        {
            foreach (string singular in new[] { "ROB_1", "" })
                using (var p = new Pendant("singular = " + singular))
                using (Jogging jogging = Jogging.CreateDclJogging())
                {
                    Press(p.Window, Keys.F5);
                    MotionModeType expected = singular == "" ? MotionModeType.Linear : MotionModeType.Axis123;
                    Assert.Equal(expected, jogging.ActiveMotionMode);
                    Assert.Equal(expected, p.Button.GetType().GetField("lastMotionMode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Button));
                }
        }

        /// <summary>
        /// In Automatic all four keys are ignored: unit, mode and increment keep their starting
        /// values of ROB_1, Linear and Off.
        /// </summary>
        [Fact]
        public void KeysChangeNothingInAutomatic()
        {
            using (new Pendant("mode = Automatic"))
            using (Jogging jogging = Jogging.CreateDclJogging())
            {
                foreach (string key in new[] { "CHANGE_MECH", "CHANGE_LR", "CHANGE_A12", "CHANGE_INCREMENT" })
                    Key(key);
                Assert.Equal("ROB_1", jogging.ActiveMechUnit.Name);
                Assert.Equal(MotionModeType.Linear, jogging.ActiveMotionMode);
                Assert.Equal(IncrementalModeType.Off, jogging.ActiveIncrement);
            }
        }

        [Fact]
        public void NextUnitKeyKeepsTheOnlyUnit()
        {
            // Copies the default settings file, dropping every "unit =" line except the one for
            // STN_1; all other lines are kept as they are.
            string path = Path.Combine(Path.GetTempPath(), "quickset-oneunit.settings");
            File.WriteAllLines(path, File.ReadAllLines(SimSettings.DefaultPath).Where(l => !l.StartsWith("unit =") || l.Contains("STN_1")));
            Environment.SetEnvironmentVariable(SimSettings.EnvironmentVariable, path);
            try
            {
                using (new Pendant())
                using (Jogging jogging = Jogging.CreateDclJogging())
                {
                    // With only one unit, CHANGE_MECH must keep STN_1 active; Assert.Single
                    // confirms the copied settings really hold one unit.
                    Key("CHANGE_MECH");
                    Assert.Equal("STN_1", jogging.ActiveMechUnit.Name);
                    Assert.Single(jogging.GetMechUnits());
                }
            }
            finally
            {
                // Setting null removes the variable from the process environment.
                Environment.SetEnvironmentVariable(SimSettings.EnvironmentVariable, null);
            }
        }
    }
}
