/*
 * Checks the speed menu, whose buttons step or set the controller's speed override and whose
 * percent label follows the value. The steps table starts from 100 and shows clamping at both
 * ends: 100 + 1 stays 100, 0 - 5 stays 0, and then 0 + 1 gives 1.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace QuickSet.Tests
{
    public class SpeedMenuTests
    {
        [Fact]
        public void ButtonsChangeTheOverrideWithinZeroToHundredAndTheValueShownFollows()
        {
            using (var p = new Pendant())
            {
                TpsQuickSetBase menu = p.Open(4);
                // The shown value is the only Label ending in "%", and parsing trims the sign and
                // spaces, so "30%" and "30 %" both read as 30.
                Label shown = menu.Controls.OfType<Label>().Single(l => l.Text.EndsWith("%"));
                var controller = new Controller();
                // button pressed, speed after it (starting from 100)
                var steps = new[] { ("+ 1 %", 100), ("- 5 %", 95), ("- 1 %", 94), ("+ 5 %", 99), ("+ 5 %", 100),
                                    ("0 %", 0), ("- 1 %", 0), ("- 5 %", 0), ("+ 1 %", 1), ("25 %", 25), ("50 %", 50), ("100 %", 100) };
                foreach (var (button, speed) in steps)
                {
                    Pendant.Press(menu.Controls.OfType<TpsCtrlPicButtonEx>().Single(b => b.Text == button));
                    Assert.Equal(speed, controller.SpeedRatio);
                    Assert.Equal(speed, int.Parse(shown.Text.TrimEnd('%', ' ')));
                }

                // The label must follow a change made through the controller, not only presses in
                // the menu.
                controller.SpeedRatio = 30;                     // a change made elsewhere
                Assert.Equal("30%", shown.Text);
            }
        }

        [Fact]
        public void WithoutSpeedDecreaseRightAtHundredInAutomaticTheNoteReplacesTheButtons()
        {
            // These rights leave out the speed-decrease right, so in Automatic at 100 all eight
            // percent buttons are hidden, the note is shown, and the speed stays at 100.
            using (var p = new Pendant("mode = Automatic", "rights = UAS_RAPID_DEBUG, UAS_CFG_WRITE, UAS_KL_MODE_SELECTOR"))
            {
                TpsQuickSetBase menu = p.Open(4);
                Assert.Equal(8, menu.Controls.OfType<TpsCtrlPicButtonEx>().Count(b => b.Text.EndsWith("%") && !b.Visible));
                Assert.True(menu.Controls.OfType<TextBox>().Single(t => t.Text == "You do not have the right to change this setting.").Visible);
                Assert.Equal(100, new Controller().SpeedRatio);
            }
        }
    }
}
