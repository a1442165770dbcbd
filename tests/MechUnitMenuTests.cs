/*
 * Drives the mechanical-unit menu of the quick-set bar through its visible controls and checks the
 * jogging state each press leaves behind. Small helpers walk the control tree recursively, find a
 * unit's panel by its name label, read properties by reflection and find the one open dialog. With
 * these, each test can press a button, pick from the dialog that opens, and then assert both the
 * jogging state and what the button shows. Every test opens the menu with p.Open(0) and disposes
 * the Pendant when done.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TpsListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace QuickSet.Tests
{
    public class MechUnitMenuTests
    {
        /// <summary>
        /// Depth-first pre-order walk: each child is yielded before its own descendants, so Find
        /// returns the topmost match when several controls qualify; hidden controls are included
        /// here and filtered out by Find.
        /// </summary>
        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
        }

        /// <summary>
        /// Matches on the runtime type's simple name rather than a type reference, and a null text
        /// skips the text test; First throws InvalidOperationException when no visible control
        /// matches, so a missing control fails the test at the lookup.
        /// </summary>
        private static Control Find(Control c, string type, string text = null)
        {
            return All(c).First(k => k.Visible && k.GetType().Name == type && (text == null || k.Text == text));
        }

        /// <summary>
        /// A unit's panel is taken as the parent of the visible label carrying the unit name, e.g.
        /// "ROB_1", so later searches only see that unit's buttons.
        /// </summary>
        private static Control Panel(Control form, string unit)
        {
            return Find(form, "TpsLabel", unit).Parent;
        }

        /// <summary>
        /// Reads a public property by name through reflection so its value can be compared with the
        /// expected enum.
        /// </summary>
        private static object Prop(Control c, string name)
        {
            return c.GetType().GetProperty(name).GetValue(c);
        }

        /// <summary>
        /// Looks only at the form's direct children and picks the first whose type name ends in
        /// "Selection" or "Dialog"; null means no dialog is open.
        /// </summary>
        private static Control Dialog(Control form)
        {
            return form.Controls.Cast<Control>().FirstOrDefault(c => c.GetType().Name.EndsWith("Selection") || c.GetType().Name.EndsWith("Dialog"));
        }

        /// <summary>Opens a button dialog and presses the picture above the caption text.</summary>
        private static void Choose(Control form, Control opener, string caption)
        {
            Pendant.Press(opener);
            // Each choice in the dialog is a picture with a caption Label, and the picture is
            // taken as the first control of the caption's parent.
            Pendant.Press(Find(Dialog(form), "Label", caption).Parent.Controls[0]);
            // Pressing a choice must close the dialog and leave the opener enabled again.
            Assert.Null(Dialog(form));
            Assert.True(opener.Enabled);
        }

        /// <summary>Taps a row of the open tool or work-object list.</summary>
        private static void Tap(Control form, string name)
        {
            // Single also asserts that the dialog holds exactly one list and exactly one row with
            // the name.
            TpsListView list = All(Dialog(form)).OfType<TpsListView>().Single();
            TpsListViewItem item = list.Items.Cast<TpsListViewItem>().Single(i => i.Text == name);
            // The click lands 20 px right of and 10 px below the row's top-left corner, inside the
            // row; the list reacts to mouse down and up, so both handlers are invoked and pending
            // messages are then pumped.
            var mouse = new MouseEventArgs(MouseButtons.Left, 1, item.Bounds.X + 20, item.Bounds.Y + 10, 0);
            Pendant.Call(list, "OnMouseDown", mouse);
            Pendant.Call(list, "OnMouseUp", mouse);
            Application.DoEvents();
        }

        [Fact]
        public void MenuSelectsUnitModeCoordinatesToolWorkObjectAndDetails()
        {
            using (var p = new Pendant())
            {
                // Jogging state is read back from a separate Jogging object, so the assertions see
                // what reached the controller and not only what the buttons show.
                Jogging jogging = Jogging.CreateDclJogging();
                Control form = p.Open(0);
                Pendant.Press(Find(Panel(form, "STN_1"), "TpsCtrlJoggingButton"));
                Assert.Equal("STN_1", jogging.ActiveMechUnit.Name);
                // The quick-set button's private field mechanicalUnitName is read by reflection to
                // show that it also follows the active unit.
                Assert.Equal("STN_1", p.Button.GetType().GetField("mechanicalUnitName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Button));
                // ROB_1 is made active again because the later mode, coordinate, tool and
                // work-object checks use its panel.
                Pendant.Press(Find(Panel(form, "ROB_1"), "TpsCtrlJoggingButton"));

                Control rob = Panel(form, "ROB_1");
                Control mode = Find(rob, "TpsCtrlJoystickButton"), coord = Find(rob, "TpsCtrlCoordinateSystemButton");
                Choose(form, mode, "Reorient");
                Assert.Equal(MotionModeType.Reorient, jogging.ActiveMotionMode);
                Assert.Equal(MotionModeType.Reorient, Prop(mode, "MotionMode"));
                Choose(form, coord, "Base");
                Assert.Equal(CoordinateSystemType.Base, jogging.ActiveCoord);
                Assert.Equal(CoordinateSystemType.Base, Prop(coord, "CoordinateSystem"));

                Control tool = Find(rob, "LabelButton", "tool0"), wobj = Find(rob, "LabelButton", "wobj0");
                Pendant.Press(tool);
                Tap(form, "tGripper");
                Assert.Equal("tGripper", jogging.ActiveTool);
                // "tGripper" is shown as "tGrip..." on the button while the active tool keeps the
                // full name; "wTable" stays whole on its button.
                Assert.Equal("tGrip...", tool.Text);
                Pendant.Press(wobj);
                Tap(form, "wTable");
                Assert.Equal("wTable", jogging.ActiveWorkObject);
                Assert.Equal("wTable", wobj.Text);
                Assert.Null(Dialog(form));
                Assert.True(wobj.Enabled);

                Pendant.Press(Find(form, "Button", "Show details"));
                Control details = Find(form, "PanelDetails");
                // The speed buttons are told apart by position, and the one at Left 5 takes the
                // speed ratio to 90 here.
                Pendant.Press(Find(details, "TpsCtrlJogSpeedSettings").Controls.Cast<Control>().Single(b => b.Left == 5));
                Assert.Equal(90, jogging.SpeedRatio);
                Pendant.Press(Find(details, "TpsCtrlIncrButton"));
                Assert.Equal(IncrementalModeType.Small, jogging.ActiveIncrement);
                Pendant.Press(Find(form, "Button", "Hide details"));
                // Hide details must make the same details panel invisible rather than replace it.
                Assert.False(details.Visible);
            }
        }

        [Fact]
        public void JoggingViewKeysShowTheNextToolAndWorkObject()
        {
            using (var p = new Pendant())
            {
                Control rob = Panel(p.Open(0), "ROB_1");
                Control tool = Find(rob, "LabelButton", "tool0"), wobj = Find(rob, "LabelButton", "wobj0");
                // F7 and F8 step the tool and the work object to the next entry, and the second F7
                // wraps the tool from tGripper back to tool0.
                JogKeyTests.Press(p.Bar, Keys.F7);
                Assert.Equal("tGrip...", tool.Text);
                JogKeyTests.Press(p.Bar, Keys.F8);
                Assert.Equal("wTable", wobj.Text);
                JogKeyTests.Press(p.Bar, Keys.F7);
                Assert.Equal("tool0", tool.Text);
            }
        }

        [Fact]
        public void ClosedDialogLeavesTheFormUsableForTheNext()
        {
            using (var p = new Pendant())
            {
                Control form = p.Open(0);
                Control rob = Panel(form, "ROB_1");
                Pendant.Press(Find(rob, "TpsCtrlJoystickButton"));
                // The mode dialog is closed with its close button without choosing, which must
                // still leave no dialog and every top-level control enabled.
                Pendant.Press(Find(Dialog(form), "TpsCtrlCloseButton"));
                Assert.Null(Dialog(form));
                Assert.True(form.Controls.Cast<Control>().All(c => c.Enabled));

                Pendant.Press(Find(rob, "LabelButton", "tool0"));
                Assert.Equal("ToolSelectionDialog", Dialog(form).GetType().Name);
                // While the tool dialog is open, the panels' container is disabled, so the form
                // beneath takes no input.
                Assert.False(rob.Parent.Enabled);
            }
        }

        [Fact]
        public void InvalidToolIsRefusedWithItsMessage()
        {
            // The settings string declares a tool tBroken in T_ROB1 marked invalid so that the
            // refusal path can be driven.
            using (var p = new Pendant("tool = T_ROB1, tBroken, invalid"))
            {
                Control form = p.Open(0);
                Pendant.Press(Find(Panel(form, "ROB_1"), "LabelButton", "tool0"));
                Tap(form, "tBroken");

                // The refused choice yields exactly one message, keeps tool0 active on the
                // controller and leaves the dialog open for another pick.
                Assert.Contains("The data tBroken cannot be used: value is not valid.", Assert.Single(p.Messages));
                Assert.Equal("tool0", Jogging.CreateDclJogging().ActiveTool);
                Assert.NotNull(Dialog(form));
            }
        }
    }
}
