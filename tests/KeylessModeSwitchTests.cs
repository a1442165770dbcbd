/*
 * Tests the keyless mode-switch menu, which becomes the last bar button when the options line
 * names KLMODESWITCH. The tests press the menu's mode, motors and lock buttons, reached through
 * its private fields, and read the results from a Controller object. Helpers fetch those private
 * controls, type a PIN on the menu's keypad, and pump the message loop long enough for the menu's
 * lock-state poll to run. Button states are checked only after that poll.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using Xunit;

namespace QuickSet.Tests
{
    public class KeylessModeSwitchTests
    {
        // As stubs/settings/keyless.settings: the option, and no key-master right, so a PIN unlocks.
        private static readonly string[] Keyless = { "options = KLMODESWITCH", "rights = UAS_RAPID_DEBUG, UAS_CFG_WRITE, UAS_SPEED_DECREASE" };

        /// <summary>
        /// Looks up a private instance field by name on the menu's runtime type. A wrong name
        /// yields a null FieldInfo, and the call then fails with a NullReferenceException.
        /// </summary>
        private static Control Field(TpsQuickSetBase menu, string name)
        {
            return (Control)menu.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
        }

        /// <summary>Types on the menu's keypad and presses OK.</summary>
        private static void EnterPin(TpsQuickSetBase menu, string pin)
        {
            Control pad = Field(menu, "_numPad");
            Assert.True(pad.Visible);
            // Keys are pressed in order: C, each digit of the PIN as its own caption, then OK. For
            // example, "1234" gives C 1 2 3 4 OK.
            foreach (string key in new[] { "C" }.Concat(pin.Select(c => c.ToString())).Concat(new[] { "OK" }))
                Pendant.Press(pad.Controls.Cast<Control>().Single(k => k.Text == key));
        }

        /// <summary>Lets the menu's one-second lock-state poll run.</summary>
        private static void WaitForPoll()
        {
            // Spins for 1300 ms, which is 300 ms past the one-second poll, pumping messages the
            // whole time so that work queued to this UI thread can run.
            for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 1300; )
                Application.DoEvents();
        }

        /// <summary>
        /// Automatic disables bar button 0 and the full-speed button, and Manual enables bar button
        /// 0 again. The test returns to Manual before turning the motors on, after which the motors
        /// button is disabled. Locking with PIN 1234 must disable Automatic and full speed once the
        /// poll has run. Unlocking with the same PIN lets Automatic be chosen again, and no message
        /// may appear at any point.
        /// </summary>
        [Fact]
        public void MenuChangesModeTurnsMotorsOnAndLocksWithPin()
        {
            using (var p = new Pendant(Keyless))
            using (var controller = new Controller())
            {
                Pendant.Press(p.Button);
                Assert.Equal("TpsKeyLessModeSwitch", p.BarButtons.Last().Tag.GetType().Name);
                TpsQuickSetBase menu = p.Open(p.BarButtons.Length - 1);
                Control auto = Field(menu, "_cmdAutoMode"), manual = Field(menu, "_cmdManualMode"),
                    manualFS = Field(menu, "_cmdManualModeFS"), motors = Field(menu, "_cmdMotorsOnOff"), padlock = Field(menu, "_cmdLockUnLock");

                Pendant.Press(auto);
                Assert.Equal(Controller.OperatingModeType.Automatic, controller.OperatingMode);
                Assert.False(p.BarButtons[0].Enabled);             // mech unit button, locked in Automatic
                Assert.False(manualFS.Enabled);
                Pendant.Press(manual);
                Assert.Equal(Controller.OperatingModeType.Manual, controller.OperatingMode);
                Assert.True(p.BarButtons[0].Enabled);
                Pendant.Press(manualFS);
                Assert.Equal(Controller.OperatingModeType.ManualFullSpeed, controller.OperatingMode);
                Pendant.Press(manual);

                Pendant.Press(motors);
                Assert.Equal(Controller.StateType.MotorsOn, controller.State);
                Assert.False(motors.Enabled);

                Pendant.Press(padlock);
                EnterPin(menu, "1234");
                Assert.Equal(Controller.OperatingModeLockStateType.Locked, controller.OperatingModeLockState);
                WaitForPoll();
                Assert.False(auto.Enabled || manualFS.Enabled);

                Pendant.Press(padlock);
                EnterPin(menu, "1234");
                Assert.Equal(Controller.OperatingModeLockStateType.Unlocked, controller.OperatingModeLockState);
                WaitForPoll();
                Pendant.Press(auto);
                Assert.Equal(Controller.OperatingModeType.Automatic, controller.OperatingMode);
                Assert.Empty(p.Messages);
            }
        }

        /// <summary>
        /// The controller starts Locked with PIN 1234. A three-digit PIN and a wrong four-digit PIN
        /// must each add one faulty-PIN message, while both the lock state and Manual mode stay
        /// unchanged.
        /// </summary>
        [Fact]
        public void ShortOrWrongPinIsRefused()
        {
            using (var p = new Pendant(Keyless.Concat(new[] { "modelock = Locked", "modelockpin = 1234" }).ToArray()))
            using (var controller = new Controller())
            {
                Pendant.Press(p.Button);
                TpsQuickSetBase menu = p.Open(p.BarButtons.Length - 1);
                // The expected text comes from the same resource manager the menu uses. The check
                // therefore holds whatever QuickSetTexts.txt says, or holds the key itself when
                // the file lacks it.
                string faulty = new TpsResourceManager().GetString("QUICKSE_TXT_FAULTY_PIN_CODE");

                Pendant.Press(Field(menu, "_cmdLockUnLock"));
                EnterPin(menu, "123");
                // Assert.Single returns the only message, so exactly one message must exist after
                // the first wrong try.
                Assert.Contains(faulty, Assert.Single(p.Messages));
                Assert.True(Field(menu, "_numPad").Visible);       // the pad stays open for another try

                EnterPin(menu, "9999");
                Assert.Equal(2, p.Messages.Count(m => m.Contains(faulty)));
                Assert.Equal(Controller.OperatingModeLockStateType.Locked, controller.OperatingModeLockState);
                Assert.Equal(Controller.OperatingModeType.Manual, controller.OperatingMode);
            }
        }
    }
}
