/*
 * Checks the quick-set bar itself: the status button shows and hides it, each of its six buttons
 * opens its own menu form, and pressing the active button again closes the menu. The bar's height
 * follows the open menu's height. The operating mode and a failed controller state change which
 * buttons are offered and whether the bar appears at all.
 */
using System.Linq;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace QuickSet.Tests
{
    public class QuickBarTests
    {
        [Fact]
        public void BarOpensClosesAndSwitchesMenus()
        {
            using (var p = new Pendant())
            {
                Pendant.Press(p.Button);
                Assert.True(p.Bar.Visible);
                // This order of tag types fixes the indexes other tests pass to Open, e.g. 2 for
                // run mode, 4 for speed and 5 for tasks.
                Assert.Equal(new[] { "TpsMecUnit", "TpsIncrMode", "TpsRunMode", "TpsStepMode", "TpsSpeedSet", "TpsTaskSet" },
                    p.BarButtons.Select(b => b.Tag.GetType().Name));

                Pendant.Press(p.BarButtons[2]);
                Assert.Equal("TpsRunModeForm", p.Menu.GetType().Name);
                Pendant.Press(p.BarButtons[4]);
                Assert.Equal("TpsSpeedForm", p.Menu.GetType().Name);
                // Growing the open menu by 40 must resize the bar to the same height.
                p.Menu.Height += 40;
                Assert.Equal(p.Menu.Height, p.Bar.Height);
                Pendant.Press(p.BarButtons[4]);
                Assert.Null(p.Menu);

                Pendant.Press(p.Button);
                Assert.False(p.Bar.Visible);
            }
        }

        [Fact]
        public void AutomaticDisablesUnitAndIncrementButtons()
        {
            using (var p = new Pendant())
            using (var controller = new Controller())
            {
                p.Open(0);
                Assert.Equal("TpsMecUnitForm", p.Menu.GetType().Name);

                controller.SetOperationMode(Controller.OperatingModeType.Automatic);
                // In Automatic the unit and increment buttons, indexes 0 and 1, are disabled and
                // the open unit menu is closed.
                Assert.Equal(new[] { false, false, true, true, true, true }, p.BarButtons.Select(b => b.Enabled));
                Assert.Null(p.Menu);

                controller.SetOperationMode(Controller.OperatingModeType.Manual);
                Assert.True(p.BarButtons.All(b => b.Enabled));
                Assert.Equal("TpsMecUnitForm", p.Open(0).GetType().Name);
            }
        }

        [Fact]
        public void SystemFailureShowsMessageInsteadOfBar()
        {
            // With the controller state Uninitialized no bar is created, and a message starting
            // "System failure:" is shown instead.
            using (var p = new Pendant("state = Uninitialized"))
            {
                Pendant.Press(p.Button);
                Assert.Null(p.Bar);
                Assert.Contains(p.Messages, m => m.StartsWith("System failure:"));
            }
        }
    }
}
