/*
 * Checks the task menu, a list whose check boxes select tasks for execution and whose second
 * column shows each task's run state as an icon. Rows are tapped with mouse down and up calls, and
 * selection state is read back from a fresh Rapid task panel. Icons are compared pixel by pixel
 * with pictures from the resource manager. The Running settings start the program and add a
 * synchronized task, so the list can be changed but changes to that task are refused.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TpsListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace QuickSet.Tests
{
    public class TaskMenuTests
    {
        // As stubs/settings/tasks.settings: the program runs (the list is editable in Manual) and
        // a third task is in synchronized movement.
        private static readonly string[] Running = { "execution = Running", "task = T_SYNC, Normal, true, sync" };

        private static TpsListViewItem Item(TpsQuickSetBase menu, string task)
        {
            // Single throws unless the menu holds one list and exactly one row with the task name.
            return menu.Controls.OfType<TpsListView>().Single().Items.Cast<TpsListViewItem>().Single(i => i.Text == task);
        }

        /// <summary>Whether the task's status icon is the named picture, as the list's image list holds it.</summary>
        private static bool Shows(TpsQuickSetBase menu, string task, string picture)
        {
            TpsListView list = menu.Controls.OfType<TpsListView>().Single();
            // The private image list is read by reflection because the row only stores an index
            // into it.
            var icons = (ImageList)typeof(TpsListView).GetField("_subItemsImageList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            // The expected picture goes through an ImageList of the same size, so it is scaled the
            // same way as the shown icon before the comparison.
            var expected = new ImageList { ImageSize = icons.ImageSize };
            expected.Images.Add(new TpsResourceManager().GetImage(picture));
            var shown = (Bitmap)icons.Images[Item(menu, task).SubItems[1].ImageIndex];
            var wanted = (Bitmap)expected.Images[0];
            // Each index i maps to column i % width and row i / width, e.g. with width 16 the
            // index 17 is pixel (1, 1); every pixel must match.
            return Enumerable.Range(0, shown.Width * shown.Height).All(i => shown.GetPixel(i % shown.Width, i / shown.Width) == wanted.GetPixel(i % shown.Width, i / shown.Width));
        }

        /// <summary>Taps the task's row as a finger would.</summary>
        private static void Tap(TpsQuickSetBase menu, string task)
        {
            TpsListViewItem item = Item(menu, task);
            TpsListView list = menu.Controls.OfType<TpsListView>().Single();
            // The tap lands 20 px right of and 10 px below the row's corner, inside the row, and
            // pending messages are processed after mouse down and up.
            var mouse = new MouseEventArgs(MouseButtons.Left, 1, item.Bounds.X + 20, item.Bounds.Y + 10, 0);
            Pendant.Call(list, "OnMouseDown", mouse);
            Pendant.Call(list, "OnMouseUp", mouse);
            Application.DoEvents();
        }

        private static TaskSelectionState State(string task)
        {
            using (var rapid = new Rapid())
            {
                bool allowed;
                // The out flag of GetTaskPanel is not used here, and the Rapid object is disposed
                // after the read.
                return rapid.GetTaskPanel(out allowed).Single(t => t.Name == task).State;
            }
        }

        [Fact]
        public void CheckingATaskSelectsItOnTheController()
        {
            using (var p = new Pendant(Running))
            {
                TpsQuickSetBase menu = p.Open(5);
                Assert.Equal(new[] { "T_BG", "T_ROB1", "T_SYNC" }, menu.Controls.OfType<TpsListView>().Single().Items.Cast<TpsListViewItem>().Select(i => i.Text));

                // A tap toggles the row: T_BG first becomes Active and the second tap returns it
                // to UserSelectable, and reopening shows the matching check each time.
                Tap(menu, "T_BG");
                Assert.Equal(TaskSelectionState.Active, State("T_BG"));
                Pendant.Press(p.BarButtons[5]);
                Assert.True(Item(p.Open(5), "T_BG").Checked);

                Tap(p.Menu, "T_BG");
                Assert.Equal(TaskSelectionState.UserSelectable, State("T_BG"));
                Pendant.Press(p.BarButtons[5]);
                Assert.False(Item(p.Open(5), "T_BG").Checked);
            }
        }

        [Fact]
        public void StopKeyStopsTheProgramAndLocksTheList()
        {
            using (var p = new Pendant(Running))
            using (var rapid = new Rapid())
            {
                TpsQuickSetBase menu = p.Open(5);
                int stops = 0;
                // Counts execution changes so that the two F6 presses can be shown to stop the
                // program only once.
                rapid.ExecutionChange += delegate { stops++; };
                Assert.True(Shows(menu, "T_ROB1", "InstantRun.png"));

                JogKeyTests.Press(p.Window, Keys.F6);
                // After the stop, T_BG has no icon (index -1), T_ROB1 and T_SYNC share index 1,
                // and every row is disabled.
                Assert.Equal(new[] { -1, 1, 1 }, new[] { "T_BG", "T_ROB1", "T_SYNC" }.Select(t => Item(menu, t).SubItems[1].ImageIndex));
                Assert.True(Shows(menu, "T_ROB1", "InstantStop.png"));
                Assert.All(menu.Controls.OfType<TpsListView>().Single().Items.Cast<TpsListViewItem>(), i => Assert.False(i.Enabled));
                // The second F6 goes to the menu itself, and the count stays at one.
                JogKeyTests.Press(menu, Keys.F6);
                Assert.Equal(1, stops);
                Assert.Equal(ExecutionStatus.Stopped, rapid.Execution);
            }
        }

        [Fact]
        public void RefusedChangeShowsItsMessageAndChangesNothing()
        {
            using (var p = new Pendant(Running))
            {
                TpsQuickSetBase menu = p.Open(5);
                // T_SYNC is checked before the tap, and the refused toggle must not uncheck it or
                // change its state.
                Tap(menu, "T_SYNC");

                Assert.Contains("The task cannot be changed while tasks are synchronized.", Assert.Single(p.Messages));
                Assert.True(Item(menu, "T_SYNC").Checked);
                Assert.Equal(TaskSelectionState.Active, State("T_SYNC"));
            }
        }
    }
}
