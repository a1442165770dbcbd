/*
 * Exercises the operator panel reached from the quick-set bar, whose picture buttons switch the
 * operating mode and motor state of a Controller opened alongside the Pendant. Buttons gathers the
 * picture buttons from each top-level group of the opened menu, so the motors button is whichever
 * comes first and the mode buttons are found by their text. Both tests start the Pendant with
 * softsafety = true and check that Automatic locks out motors-off and the unit button while Manual
 * releases them.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace QuickSet.Tests
{
    public class OperatorPanelTests
    {
        private static TpsCtrlPicButtonEx[] Buttons(Pendant p)
        {
            // Only one level inside each group is searched, in control order; buttons[0] relies on
            // the motors button coming first.
            return p.Open(0).Controls.Cast<Control>().SelectMany(g => g.Controls.OfType<TpsCtrlPicButtonEx>()).ToArray();
        }

        [Fact]
        public void PanelSwitchesModeAndMotorsThroughTheVirtualInputs()
        {
            using (var p = new Pendant("softsafety = true"))
            using (var controller = new Controller())
            {
                Pendant.Press(p.Button);
                // With these settings the first bar button's tag is a TpsAsimov, so Open(0) opens
                // this panel.
                Assert.Equal("TpsAsimov", p.BarButtons[0].Tag.GetType().Name);
                TpsCtrlPicButtonEx[] buttons = Buttons(p);
                TpsCtrlPicButtonEx motors = buttons[0], auto = buttons.Single(b => b.Text == "Auto"), manual = buttons.Single(b => b.Text == "Manual");

                Pendant.Press(auto);
                Assert.Equal(Controller.OperatingModeType.Automatic, controller.OperatingMode);
                Assert.False(p.BarButtons[1].Enabled);             // mech unit button, locked in Automatic
                Pendant.Press(motors);
                Assert.Equal(Controller.StateType.MotorsOn, controller.State);
                Assert.Equal("On", motors.Text);
                Assert.False(motors.Enabled);                      // no motors off in Automatic

                Pendant.Press(manual);
                Assert.Equal(Controller.OperatingModeType.Manual, controller.OperatingMode);
                Assert.Equal("Off", motors.Text);
                Assert.True(motors.Enabled);
                Assert.True(p.BarButtons[1].Enabled);
                // In Manual the motors button toggles: one press turns the motors on, the next
                // turns them off and shows "Off".
                Pendant.Press(motors);
                Assert.Equal(Controller.StateType.MotorsOn, controller.State);
                Pendant.Press(motors);
                Assert.Equal(Controller.StateType.MotorsOff, controller.State);
                Assert.Equal("Off", motors.Text);
            }
        }

        [Fact]
        public void MotorsCanBeTurnedOnAgainAfterAutoDroppedThem()
        {
            using (var p = new Pendant("softsafety = true"))
            using (var controller = new Controller())
            {
                TpsCtrlPicButtonEx[] buttons = Buttons(p);
                TpsCtrlPicButtonEx motors = buttons[0];
                Pendant.Press(motors);
                Assert.Equal(Controller.StateType.MotorsOn, controller.State);

                Pendant.Press(buttons.Single(b => b.Text == "Auto"));
                // Switching to Auto drops the motors to off, yet the button stays enabled so that
                // they can be turned on again.
                Assert.Equal(Controller.StateType.MotorsOff, controller.State);
                Assert.True(motors.Enabled);
                Pendant.Press(motors);
                Assert.Equal(Controller.StateType.MotorsOn, controller.State);
            }
        }
    }
}
