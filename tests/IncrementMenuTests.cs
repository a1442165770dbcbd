/*
 * Exercises the increment menu of the quick-set bar through the test Pendant. Each test opens the
 * menu behind bar button 1, presses its buttons or list rows, and then reads the increment or step
 * sizes back from a Jogging or MechUnit object. Pendant options written as "key = value" strings
 * choose the starting increment. The third test also points QUICKSET_CONTROLLER at its own
 * settings file for the length of the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace QuickSet.Tests
{
    public class IncrementMenuTests
    {
        /// <summary>
        /// Presses the five increment buttons in turn, each found by the mode kept in its Tag.
        /// After each press, the jog increment must match the button, and bar button 1 must show
        /// the pressed button's up picture. The private status picture of p.Button is also sampled,
        /// so that the final check can demand one distinct picture per mode.
        /// </summary>
        [Fact]
        public void EachIncrementButtonSetsTheIncrementAndThePictures()
        {
            using (var p = new Pendant())
            using (Jogging jogging = Jogging.CreateDclJogging())
            {
                var menu = p.Open(1);
                // Reached by reflection because the field is private. If _imgIncrement is renamed,
                // GetField returns null and the later GetValue call fails with a
                // NullReferenceException.
                FieldInfo statusImage = p.Button.GetType().GetField("_imgIncrement", BindingFlags.Instance | BindingFlags.NonPublic);
                var seen = new System.Collections.Generic.List<object>();
                foreach (var mode in new[] { IncrementalModeType.Small, IncrementalModeType.Medium, IncrementalModeType.Large, IncrementalModeType.User, IncrementalModeType.None })
                {
                    var button = menu.Controls.OfType<TpsCtrlPicButtonEx>().Single(b => mode.Equals(b.Tag));
                    Pendant.Press(button);
                    Assert.Equal(mode, jogging.ActiveIncrement);
                    // Assert.Same requires the bar to hold the very Image object of the pressed
                    // button, not an equal one.
                    Assert.Same(button.UpImage, ((TpsCtrlPicButtonEx)p.BarButtons[1]).UpImage);
                    seen.Add(statusImage.GetValue(p.Button));
                }
                // Five presses must leave five distinct values; if two modes shared a picture,
                // Distinct would leave only four.
                Assert.Equal(5, seen.Distinct().Count());
            }
        }

        /// <summary>
        /// With TRACK_1 active and the increment preset to Small, the value list shows three rows.
        /// Switching to User must cut the list down to the single Axes row.
        /// </summary>
        [Fact]
        public void UserIncrementLeavesOutStepsTheUnitDoesNotHave()
        {
            using (var p = new Pendant("increment = Small"))
            using (Jogging jogging = Jogging.CreateDclJogging())
            {
                // The unit is set before p.Open, so the menu opens with TRACK_1 already active.
                jogging.ActiveMechUnit = jogging.GetMechUnits().Single(u => u.Name == "TRACK_1");
                var menu = p.Open(1);
                // The button is found by its shown caption, so if the "Show values" text changes,
                // Single throws and the test fails.
                Pendant.Press(menu.Controls.Cast<Control>().Single(c => c.Text == "Show values"));
                var list = menu.Controls.OfType<ListView>().Single();
                Assert.Equal(3, list.Items.Count);

                Pendant.Press(menu.Controls.OfType<TpsCtrlPicButtonEx>().Single(b => IncrementalModeType.User.Equals(b.Tag)));
                Assert.Equal(new[] { "Axes" }, list.Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().Select(i => i.Text));
            }
        }

        /// <summary>
        /// Typing 9 into the Linear row must raise a "not valid" message and leave the stored step
        /// at 0.0005. Typing 2 then stores 0.002, which is the typed millimetres read back in
        /// metres, compared to 9 decimal places.
        /// </summary>
        [Fact]
        public void UserIncrementOutOfRangeGivesMessageAndKeepsValue()
        {
            // The old value is kept because the variable is process-wide and other tests in this
            // document also build pendants; the finally block restores it.
            string previous = Environment.GetEnvironmentVariable("QUICKSET_CONTROLLER");
            Environment.SetEnvironmentVariable("QUICKSET_CONTROLLER",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings", "increments.settings"));
            try
            {
                using (var p = new Pendant("increment = User"))
                using (Jogging jogging = Jogging.CreateDclJogging())
                {
                    var menu = p.Open(1);
                    Pendant.Press(menu.Controls.Cast<Control>().Single(c => c.Text == "Show values"));
                    var list = menu.Controls.OfType<ListView>().Single();
                    // The point at x 50 and y 77 (1 + 28 + 32 + 16) is taken to be row 1, Linear
                    // (mm). If the list's row layout changes, a different row will lie under this
                    // point.
                    var row = new MouseEventArgs(MouseButtons.Left, 1, 50, 1 + 28 + 32 + 16, 0);   // row 1: Linear (mm)
                    // The list's protected mouse handlers are called by reflection to stand in for
                    // a tap on the row. The keypad must exist afterwards, since the next line
                    // requires exactly one.
                    Pendant.Call(list, "OnMouseDown", row);
                    Pendant.Call(list, "OnMouseUp", row);
                    var numpad = menu.Controls.OfType<TpsCtrlNumPadWrapper>().Single();
                    // Splits the key string on spaces and clicks each keypad button whose caption
                    // matches; Single fails if a caption is missing or appears twice.
                    Action<string> type = keys => { foreach (string k in keys.Split(' ')) numpad.Controls.Cast<System.Windows.Forms.Button>().Single(b => b.Text == k).PerformClick(); };

                    type("C 9 OK");
                    Assert.Contains(p.Messages, m => m.Contains("The value 9 is not valid."));
                    // Reads the step through a new MechUnit for the active unit, which the using
                    // block disposes straight after the check.
                    using (var unit = new MechUnit(jogging.ActiveMechUnit))
                        Assert.Equal(0.0005, unit.GetUserDefIncStepSize(UserDefIncStepSizeMode.Linear));

                    type("C 2 OK");
                    using (var unit = new MechUnit(jogging.ActiveMechUnit))
                        Assert.Equal(0.002, unit.GetUserDefIncStepSize(UserDefIncStepSizeMode.Linear), 9);
                }
            }
            finally
            {
                // If the variable was unset before the test, previous is null, and setting null
                // removes the variable again.
                Environment.SetEnvironmentVariable("QUICKSET_CONTROLLER", previous);
            }
        }
    }
}
