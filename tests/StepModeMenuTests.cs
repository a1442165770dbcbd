/*
 * Checks the step-mode menu: each choice sets Rapid.ExecutionMode, is the only choice marked when
 * the menu is reopened, and decides whether the status button draws its step picture.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace QuickSet.Tests
{
    public class StepModeMenuTests
    {
        /// <summary>A point inside the status button's step picture (5,15,26,23), left of where the
        /// motion-mode picture sits when it is not drawn.</summary>
        private static bool StepPictureShown(Control status)
        {
            // The button is rendered into a bitmap of its own size, and the pixel at (7, 26) is
            // compared with a fixed colour; a match means the step picture is drawn.
            using (var bmp = new Bitmap(status.Width, status.Height))
            {
                status.DrawToBitmap(bmp, new Rectangle(Point.Empty, status.Size));
                return bmp.GetPixel(7, 26).ToArgb() == Color.FromArgb(232, 238, 247).ToArgb();
            }
        }

        [Fact]
        public void ChoicesSetTheModeMarkItAndDrawTheStatusStepPicture()
        {
            using (var p = new Pendant())
            {
                var choices = new[] { ("Step out", ExecutionMode.StepOut), ("Step over", ExecutionMode.StepOver),
                                      ("Next move", ExecutionMode.StepNextMoveInstruction), ("Step in", ExecutionMode.StepIn) };
                Assert.False(StepPictureShown(p.Button));
                foreach (var (text, mode) in choices)
                {
                    TpsQuickSetBase menu = p.Open(3);
                    Pendant.Press(menu.Controls.OfType<TpsCtrlPicButtonEx>().Single(b => b.Text == text));
                    Assert.Equal(mode, Rapid.ExecutionMode);
                    // Every choice except Step in draws the step picture.
                    Assert.Equal(mode != ExecutionMode.StepIn, StepPictureShown(p.Button));

                    Pendant.Press(menu.QuickBarButton);         // close, reopen: the choice is marked
                    menu = p.Open(3);
                    // Exactly one choice, the one just pressed, carries the border colour after
                    // reopening.
                    Assert.Equal(new[] { text }, menu.Controls.OfType<TpsCtrlPicButtonEx>()
                        .Where(b => b.ConnectionLineColor == menu.BorderColor).Select(b => b.Text));
                    // The menu is closed at the end of each round so that the next Open(3) starts
                    // fresh.
                    Pendant.Press(menu.QuickBarButton);
                }
            }
        }
    }
}
