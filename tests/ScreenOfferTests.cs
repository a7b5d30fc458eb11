/*
 * Checks which screens the pendant application offers, in what order, and with which shortcuts,
 * under the sample settings and under changed options, a trimmed safety configuration file or
 * another controller state. Each test starts a pendant through Pendant.Run, passing modified
 * settings from Pendant.Settings where needed, and inspects p.App.Screens.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    using Xunit;

    /// <summary>The pendant offers only the screens that apply, with their restrictions.</summary>
    public class ScreenOfferTests
    {
        [Fact]
        public void WithTheSampleSettingsAllFiveScreensAreOfferedWithTheirShortcuts()
        {
            Pendant.Run(p =>
            {
                // Each expected entry is a screen type name followed by its shortcut IDs in menu
                // order, so both the screen order and the shortcut order must match.
                Assert.Equal(
                    new[] { "TpuSafetyConfigurationView:ValidateAction,LockAction", "TpuSafetyOperatingModeView:Active,Commissioning,Service", "TpuSafetySynchronizationView:Sync", "TpuSafetyCyclicBrakeCheckView:Execute", "TpuOperatingModeSelector:Automatic,Manual,ManualFullSpeed,Motor,PIN" },
                    p.App.Screens.Select(s => s.GetType().Name + ":" + string.Join(",", s.Menu.Controls.Cast<DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar.TpuShortcut>().Select(c => c.ID))));
            });
        }

        [Theory]
        [InlineData("KLMODESWITCH2", "TpuOperatingModeSelector")]
        [InlineData("PROFISAFEFD", "TpuSafetyConfigurationView TpuSafetyOperatingModeView TpuSafetySynchronizationView TpuSafetyCyclicBrakeCheckView")]
        public void ScreensNeedTheirOptions(string options, string screens)
        {
            // With only one option set, only the screens that need that option remain, still in
            // their usual order.
            Pendant.Run(Pendant.Settings(s => s.SetAttributeValue("options", options)), p =>
            {
                Assert.Equal(screens, string.Join(" ", p.App.Screens.Select(s => s.GetType().Name)));
            });
        }

        [Fact]
        public void WithoutABrakeCheckTheBrakeCheckViewIsNotOffered()
        {
            string file = System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "internal/options/sc/sc_cfg.xml"));
            // Removes the CyclicBrakeCheck element by keeping the text before its opening tag and
            // the text after its closing tag, where 19 is the length of "</CyclicBrakeCheck>"; if
            // either tag is absent, IndexOf returns -1 and Substring throws.
            string withoutBrakeCheck = file.Substring(0, file.IndexOf("<CyclicBrakeCheck")) + file.Substring(file.IndexOf("</CyclicBrakeCheck>") + 19);

            Pendant.Run(Pendant.Settings(null, withoutBrakeCheck), p =>
            {
                // Four of the five sample screens remain.
                Assert.Equal(4, p.App.Screens.Count);
                Assert.DoesNotContain(p.App.Screens, s => s is TpuSafetyCyclicBrakeCheckView);
            });
        }

        [Theory]
        [InlineData("MotorOn", "TpuSafetyCyclicBrakeCheckView TpuOperatingModeSelector")]
        [InlineData("Guardstop", "TpuSafetyOperatingModeView TpuSafetySynchronizationView TpuOperatingModeSelector")]
        public void AScreenIsDisabledWhileTheControllerIsInARestrictedState(string state, string enabled)
        {
            Pendant.Run(Pendant.Settings(s => s.SetAttributeValue("state", state)), p =>
            {
                // In MotorOn, only the brake check and mode selector screens stay enabled; in
                // Guardstop, only the operating mode, synchronization and mode selector screens
                // do.
                Assert.Equal(enabled, string.Join(" ", p.App.Screens.Where(s => s.Enabled).Select(s => s.GetType().Name)));
                // Each screen's menu must be enabled exactly when its screen is.
                Assert.All(p.App.Screens, s => Assert.Equal(s.Enabled, s.Menu.Enabled));
            });
        }
    }
}
