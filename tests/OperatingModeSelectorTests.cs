/*
 * Exercises the keyless operating mode selector screen. Tests show it, read which mode shortcuts
 * are enabled or visible, sample pixels of the viewer control to classify their colour, press
 * shortcuts, answer popups and then check the controller's mode, motor state and PIN lock state.
 * Settings changes select a two-position switch or grant the override that lets unlocking go ahead
 * without the PIN. The private helpers turn shortcut states and sampled pixels into
 * space-separated strings, so each assertion compares a single string.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System;
    using System.Drawing;
    using System.Linq;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using Xunit;

    /// <summary>The keyless operating mode selector.</summary>
    public class OperatingModeSelectorTests
    {
        [Fact]
        public void DrawsTheModesAndSwitchesToAnAllowedOne()
        {
            Pendant.Run(p =>
            {
                // Viewer shows the screen on every call, which also pumps 100 ms before the viewer
                // control is fetched by name.
                Viewer(p);
                // The order is Automatic, Manual, ManualFullSpeed, so the expected string means
                // only Manual is disabled at the start.
                Assert.Equal("True False True", Enabled(p));
                Assert.True(p.Shortcut("ManualFullSpeed").Visible);
                // Each mode picture is checked at its left edge, beside its letter.
                Assert.Equal("blue orange red", string.Join(" ", new[] { 36, 136, 236 }.Select(x => Hue(Pendant.Pixel(Viewer(p), x, 96)))));
                // Only the middle picture is highlighted at the start, matching the disabled
                // Manual shortcut.
                Assert.Equal("white highlight white", Highlights(p, 60, 160, 260));

                p.Press("Automatic");
                Assert.Equal(ControllerMode.Automatic, p.Controller.Mode);
                // The pump gives the viewer time to repaint, after which the highlight has moved
                // to the first picture.
                p.Pump(50);
                Assert.Equal("highlight white white", Highlights(p, 60, 160, 260));
            });
        }

        [Fact]
        public void WithATwoPositionSwitchTwoModesAreDrawn()
        {
            // The KLMODESWITCH2 option gives a two-position switch, so ManualFullSpeed is disabled
            // and hidden and only two pictures are drawn.
            Pendant.Run(Pendant.Settings(s => s.SetAttributeValue("options", "KLMODESWITCH2")), p =>
            {
                Viewer(p);
                Assert.Equal("True False False", Enabled(p));
                Assert.False(p.Shortcut("ManualFullSpeed").Visible);
                // With two pictures, the sample points sit 150 pixels apart instead of 100, so the
                // viewer spaces the pictures differently.
                Assert.Equal("blue orange", string.Join(" ", new[] { 61, 211 }.Select(x => Hue(Pendant.Pixel(Viewer(p), x, 96)))));
                Assert.Equal("white highlight", Highlights(p, 85, 235));
            });
        }

        [Fact]
        public void ARefusedChangeShowsTheError()
        {
            Pendant.Run(p =>
            {
                Viewer(p);
                // The controller's operating mode is locked before the press, so the change is
                // refused and the mode stays Manual.
                p.Controller.Safety.SetLockOPModePinCode(5);
                p.Press("Automatic");

                Assert.Equal("Error: The operating mode could not be changed.", p.App.Message);
                Assert.Equal(ControllerMode.Manual, p.Controller.Mode);
            });
        }

        [Fact]
        public void MotorSwitchesTheMotorsOnAndShowsSelected()
        {
            Pendant.Run(p =>
            {
                Viewer(p);
                Assert.False(p.Shortcut("Motor").Selected);
                p.Press("Motor");

                Assert.Equal(ControllerState.MotorOn, p.Controller.State);
                // The shortcut's Selected state is updated after the motor state changes, so the
                // test polls for it instead of checking it right away.
                p.Until(() => p.Shortcut("Motor").Selected, "the Motor shortcut shows selected");
            });
        }

        [Fact]
        public void APinLocksAndOnlyTheSamePinUnlocks()
        {
            Pendant.Run(p =>
            {
                Viewer(p);
                p.Press("PIN");
                // The PIN is entered on a number pad, one digit button at a time, and then
                // confirmed with OK.
                Assert.IsType<TpuPopupNumPad>(p.Popup);
                Assert.Equal("PIN to lock the operating mode", p.PopupText());
                p.Answer("1", "2", "3", "4", "OK");
                Assert.Equal(RobOPModeLockState.PinSet, p.Controller.Safety.GetOPModePinCodeLockState());
                p.Pump(50);
                Assert.Equal("Unlock", p.Shortcut("PIN").Text);
                // A dark pixel at (202, 170) of the viewer marks the locked state, and the same
                // pixel turns white after unlocking.
                Assert.Equal("dark", Hue(Pendant.Pixel(Viewer(p), 202, 170)));

                p.Press("PIN");
                // A wrong PIN of 9 is refused, and the lock stays PinSet.
                p.Answer("9", "OK");
                Assert.Equal("Error: The operating mode could not be unlocked.", p.App.Message);
                Assert.Equal(RobOPModeLockState.PinSet, p.Controller.Safety.GetOPModePinCodeLockState());

                p.Press("PIN");
                // Entering the same four digits used to lock the mode unlocks it.
                p.Answer("1", "2", "3", "4", "OK");
                Assert.Equal(RobOPModeLockState.OPMODE_CODE_UNLOCKED, p.Controller.Safety.GetOPModePinCodeLockState());
                p.Pump(50);
                Assert.Equal("Lock", p.Shortcut("PIN").Text);
                Assert.Equal("white", Hue(Pendant.Pixel(Viewer(p), 202, 170)));
            });
        }

        [Fact]
        public void WithTheOverrideGrantUnlockOnlyAsksToConfirm()
        {
            // The grant is set on the User element of the settings, and the lock is then set with
            // PIN 7.
            Pendant.Run(Pendant.Settings(s => s.Element("User").SetAttributeValue("grants", "UAS_KL_MODE_SELECTOR")), p =>
            {
                Viewer(p);
                p.Press("PIN");
                p.Answer("7", "OK");
                // With the grant, the second press only asks for confirmation instead of opening
                // the number pad.
                p.Press("PIN");
                Assert.Equal("Unlock the operating mode without its PIN?", p.PopupText());
                p.Answer("OK");

                // The lock state changes asynchronously after confirming, so the test waits for
                // it.
                p.Until(() => p.Controller.Safety.GetOPModePinCodeLockState() == RobOPModeLockState.OPMODE_CODE_UNLOCKED, "the lock is toggled");
            });
        }

        [Fact]
        public void AFailedOverrideIsLogged()
        {
            Pendant.Run(Pendant.Settings(s => s.Element("User").SetAttributeValue("grants", "UAS_KL_MODE_SELECTOR")), p =>
            {
                Viewer(p);
                p.Press("PIN");
                p.Answer("7", "OK");
                // A subscriber to the lock state event that always throws makes the override fail,
                // and the test expects the exception's type and message in the log.
                p.Controller.Safety.OPModePinCodeLockStateChanged += (c, state) => { throw new InvalidOperationException("Connection to the controller lost"); };
                p.Press("PIN");
                p.Answer("OK");

                p.Until(() => p.Log.ToString().Contains("InvalidOperationException: Connection to the controller lost"), "the failure is logged");
            });
        }

        private static KeylessModeSwitchViewer Viewer(Pendant p)
        {
            p.Show<TpuOperatingModeSelector>();
            // The viewer is fetched by name from the screen's direct child controls.
            return p.Control<KeylessModeSwitchViewer>("keylessModeSwitchViewer");
        }

        private static string Enabled(Pendant p)
        {
            return string.Join(" ", new[] { "Automatic", "Manual", "ManualFullSpeed" }.Select(s => p.Shortcut(s).Enabled));
        }

        /// <summary>Tells whether the mode picture at each x is highlighted, just above the picture.</summary>
        private static string Highlights(Pendant p, params int[] xs)
        {
            // Any sampled colour that is not white counts as highlighted; for example, a value of
            // "white highlight white" means only the second picture is marked.
            return string.Join(" ", xs.Select(x => Hue(Pendant.Pixel(Viewer(p), x, 55)) == "white" ? "white" : "highlight"));
        }

        /// <summary>
        /// Classifies a colour coarsely: all channels above 240 is white, all below 100 is dark,
        /// otherwise blue when B exceeds R by more than 40, orange when G is above 100, else red.
        /// For example, (230, 140, 0) gives orange and (220, 30, 30) gives red.
        /// </summary>
        private static string Hue(Color c)
        {
            if (c.R > 240 && c.G > 240 && c.B > 240)
            {
                return "white";
            }

            if (c.R < 100 && c.G < 100 && c.B < 100)
            {
                return "dark";
            }

            return c.B > c.R + 40 ? "blue" : c.G > 100 ? "orange" : "red";
        }
    }
}
