/*
 * Checks the run-mode menu, which writes the program's execution cycle through a Rapid object and
 * marks the current choice. A choice counts as marked when its connection line takes the menu's
 * border colour, and the bar button's picture changes to match the cycle. Reopening the menu, or a
 * change made through another Rapid instance, must keep the mark in step with the controller.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using Xunit;

namespace QuickSet.Tests
{
    public class RunModeMenuTests
    {
        private static TpsCtrlPicButtonEx Choice(Control menu, string text) =>
            menu.Controls.OfType<TpsCtrlPicButtonEx>().Single(b => b.Text == text);

        /// <summary>
        /// Marked compares a single colour, so an unmarked choice must use a line colour other than
        /// the border colour.
        /// </summary>
        private static bool Marked(TpsQuickSetBase menu, string text) => Choice(menu, text).ConnectionLineColor == menu.BorderColor;

        [Fact]
        public void ChoicesSetTheCycleAndTheMenuShowsItWhenReopened()
        {
            using (var p = new Pendant())
            {
                var images = new TpsResourceManager();
                // Open(2) returns the menu, and its QuickBarButton is kept to check the bar
                // picture and to close the menu later.
                var barButton = (TpsCtrlPicButtonEx)p.Open(2).QuickBarButton;

                Pendant.Press(Choice(p.Menu, "Single cycle"));
                Assert.Equal(ExecutionCycle.SIMPLE_CYCLE, new Rapid().ExecutionCycle);
                Assert.True(Marked(p.Menu, "Single cycle") && !Marked(p.Menu, "Continuous"));
                // Same checks reference equality, so the resource manager must return one shared
                // image per name.
                Assert.Same(images.GetImage("TpsQuickSetStartCycle.png"), barButton.UpImage);
                Pendant.Press(barButton);                       // close, reopen
                Assert.Null(p.Menu);
                TpsQuickSetBase menu = p.Open(2);
                Assert.True(Marked(menu, "Single cycle") && !Marked(menu, "Continuous"));

                Pendant.Press(Choice(menu, "Continuous"));
                Assert.Equal(ExecutionCycle.CONTINUOUS, new Rapid().ExecutionCycle);
                Assert.Same(images.GetImage("TpsQuickSetStartContinous.png"), barButton.UpImage);
                Pendant.Press(barButton);
                menu = p.Open(2);
                Assert.True(Marked(menu, "Continuous") && !Marked(menu, "Single cycle"));

                new Rapid().ExecutionCycle = ExecutionCycle.SIMPLE_CYCLE;     // changed elsewhere
                Assert.True(Marked(menu, "Single cycle") && !Marked(menu, "Continuous"));
            }
        }

        [Fact]
        public void RobotMastershipHeldElsewhereInAutomaticShowsTheMessageAndChangesNothing()
        {
            // In Automatic with robot mastership held elsewhere, the choice cannot get write
            // access: one message appears, and the cycle, the mark and the bar picture all stay at
            // Continuous.
            using (var p = new Pendant("mode = Automatic", "masterheld = ROBOT"))
            {
                TpsQuickSetBase menu = p.Open(2);
                Pendant.Press(Choice(menu, "Single cycle"));

                Assert.StartsWith("No write access: ", Assert.Single(p.Messages));
                Assert.Contains("Write access could not be obtained.", p.Messages[0]);
                Assert.Equal(ExecutionCycle.CONTINUOUS, new Rapid().ExecutionCycle);
                Assert.True(Marked(menu, "Continuous") && !Marked(menu, "Single cycle"));
                Assert.Same(new TpsResourceManager().GetImage("TpsQuickSetStartContinous.png"), ((TpsCtrlPicButtonEx)menu.QuickBarButton).UpImage);
            }
        }
    }
}
