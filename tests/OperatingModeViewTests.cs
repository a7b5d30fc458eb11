/*
 * Tests the safety controller mode screen. Its three radio buttons and shortcuts follow the
 * controller's safety mode, a Yes/No popup names both the current mode and the target mode, and
 * the user's grants together with the controller's operating mode decide which radios are enabled.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System.Linq;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using Xunit;

    /// <summary>Changing the safety controller's mode.</summary>
    public class OperatingModeViewTests
    {
        [Fact]
        public void AskedFromCurrentToTargetYesSetsTheModeAndNoKeepsIt()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetyOperatingModeView>();
                // The controller starts in Active, shown as Safety Supervision Mode, so only that
                // radio is checked.
                Assert.Equal("Safety Supervision Mode:True Commissioning Mode:False Service Mode:False", Radios(p));
                // The shortcut for the current mode is expected to be disabled, while the other
                // two stay enabled.
                Assert.Equal("False True True", string.Join(" ", new[] { "Active", "Commissioning", "Service" }.Select(s => p.Shortcut(s).Enabled)));

                p.Press("Commissioning");
                Assert.Equal("Information: Change the safety controller from Safety Supervision Mode to Commissioning Mode?", p.PopupText());
                // Answering No leaves the controller in Active.
                p.Answer("No");
                Assert.Equal(RobScorchSafetyMode.Active, p.Controller.Safety.GetSafeyModeStatus());

                p.Press("Commissioning");
                p.Answer("Yes");
                // Answering Yes applies the mode, and both the radios and the shortcuts move to
                // Commissioning.
                Assert.Equal(RobScorchSafetyMode.Commissioning, p.Controller.Safety.GetSafeyModeStatus());
                Assert.Equal("Safety Supervision Mode:False Commissioning Mode:True Service Mode:False", Radios(p));
                Assert.Equal("True False True", string.Join(" ", new[] { "Active", "Commissioning", "Service" }.Select(s => p.Shortcut(s).Enabled)));
                Assert.Equal(string.Empty, p.App.Message);
            });
        }

        [Theory]
        [InlineData("Automatic", "UAS_SAFETY_SERVICES UAS_SAFETY_COMMISSIONING_MODE", "True True False")]
        [InlineData("Manual", "UAS_SAFETY_SERVICES", "True False True")]
        [InlineData("Manual", "UAS_SAFETY_COMMISSIONING_MODE", "False False False")]
        public void ModesAreAllowedByGrantsAndControllerMode(string mode, string grants, string enabled)
        {
            // One change sets both the root mode attribute and the User grants on the copied
            // settings.
            string settings = Pendant.Settings(s =>
            {
                s.SetAttributeValue("mode", mode);
                s.Element("User").SetAttributeValue("grants", grants);
            });
            Pendant.Run(settings, p =>
            {
                TpuSafetyOperatingModeView view = p.Show<TpuSafetyOperatingModeView>();
                // The rows expect Automatic with both grants to enable the first two radios,
                // Manual with only the services grant to enable the first and third, and Manual
                // with only the commissioning grant to enable none.
                Assert.Equal(enabled, string.Join(" ", view.Controls.OfType<TpuRadioButton>().Reverse().Select(r => r.Enabled)));
            });
        }

        private static string Radios(Pendant p)
        {
            // Reversing the collection puts the radios in the order the expected strings list
            // them, each written as text:checked.
            return string.Join(" ", p.Screen.Controls.OfType<TpuRadioButton>().Reverse().Select(r => r.Text + ":" + r.Checked));
        }
    }
}
