/*
 * Tests for the safety configuration and operating mode screens, driven through a pendant window.
 * Each test may first change the settings for configuration status, safety mode or user grants,
 * then shows a screen. It presses shortcuts by id and answers the popups that follow. It then
 * checks the grid text, the shortcut text and enabled state, the controller's safety information
 * and the logged lines.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using Xunit;

    /// <summary>The safety configuration view.</summary>
    public class ConfigurationViewTests
    {
        [Fact]
        public void ShowsTheConfigurationAndOpensTheChecksum()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetyConfigurationView>();
                TpuPropertyGrid grid = p.Screen.Controls.OfType<TpuPropertyGrid>().Single();

                // Before validation the grid's top level holds only the status item, and the
                // configuration details are its children.
                Assert.Equal(new[] { "Status: OK" }, grid.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(
                    new[] { "Name: PaintCell_1", "Checksum: 9f2c4e17b03a58d6c1e0f7a2b4d93e85", "Created by: Integrator", "Version: 1.0" },
                    grid.Nodes[0].Nodes.Cast<TreeNode>().Take(4).Select(n => n.Text));
                // Only the start of the text is compared, so anything after the time is not
                // checked.
                Assert.StartsWith("Date and time: 2026-11-02 09:30:00", grid.Nodes[0].Nodes[4].Text);

                // The checksum is the second child. OnKeyDown is protected on Control, so Enter is
                // delivered through reflection, reaching the same path a key press takes.
                grid.SelectedNode = grid.Nodes[0].Nodes[1];
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new KeyEventArgs(Keys.Enter) });
                p.Pump(50);
                // Choosing the checksum item opens a text popup holding the whole checksum.
                Assert.IsType<TpuPopupText>(p.Popup);
                Assert.Equal("9f2c4e17b03a58d6c1e0f7a2b4d93e85", p.PopupText());
            });
        }

        [Fact]
        public void ValidateRecordsTheUserAndTogglesTheShortcuts()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetyConfigurationView>();
                // The lock shortcut starts disabled while the configuration is not validated.
                Assert.False(p.Shortcut("LockAction").Enabled);
                p.Press("ValidateAction");
                Assert.Equal("Change the validation of the safety configuration?", p.PopupText());
                // Answering No to the question leaves the configuration unvalidated.
                p.Answer("No");
                Assert.False(p.Controller.Safety.GetSafetyConfigurationInfo().ValidationInfo.isValidated);

                p.Press("ValidateAction");
                // Confirming records the user as validator, renames the shortcut to Invalidate and
                // enables Lock. It also adds a second top-level item with the validation time as
                // its first child.
                p.Answer("OK");
                Assert.Equal("Operator", p.Controller.Safety.GetSafetyConfigurationInfo().ValidationInfo.validatedBy);
                Assert.Equal("Invalidate", p.Shortcut("ValidateAction").Text);
                Assert.True(p.Shortcut("LockAction").Enabled);
                TpuPropertyGrid grid = p.Screen.Controls.OfType<TpuPropertyGrid>().Single();
                Assert.Equal("Validated by: Operator", grid.Nodes[1].Text);
                // Only today's date is compared, not the time.
                Assert.StartsWith("Date and time: " + System.DateTime.Now.ToString("yyyy-MM-dd"), grid.Nodes[1].Nodes[0].Text);

                // Pressing again on a validated configuration invalidates it. This drops the
                // validator item, which leaves one top-level node, and disables Lock again.
                p.Press("ValidateAction");
                p.Answer("OK");
                Assert.False(p.Controller.Safety.GetSafetyConfigurationInfo().ValidationInfo.isValidated);
                Assert.Equal("Validate", p.Shortcut("ValidateAction").Text);
                Assert.False(p.Shortcut("LockAction").Enabled);
                Assert.Equal(1, grid.Nodes.Count);
            });
        }

        [Fact]
        public void LockDisablesValidateUntilUnlocked()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetyConfigurationView>();
                // Validation comes first because Lock is only enabled on a validated
                // configuration.
                p.Press("ValidateAction");
                p.Answer("OK");
                p.Press("LockAction");
                Assert.Equal("Change the lock of the safety configuration?", p.PopupText());
                p.Answer("OK");

                Assert.Equal("Operator", p.Controller.Safety.GetSafetyConfigurationInfo().LockInfo.LockedBy);
                // While locked, Validate is disabled, and a third top-level item names who locked
                // it.
                Assert.False(p.Shortcut("ValidateAction").Enabled);
                Assert.Equal("Unlock", p.Shortcut("LockAction").Text);
                TpuPropertyGrid grid = p.Screen.Controls.OfType<TpuPropertyGrid>().Single();
                Assert.Equal(new[] { "Status: OK", "Validated by: Operator", "Locked by: Operator" }, grid.Nodes.Cast<TreeNode>().Select(n => n.Text));

                // Unlocking re-enables Validate and renames the shortcut back to Lock.
                p.Press("LockAction");
                p.Answer("OK");
                Assert.False(p.Controller.Safety.GetSafetyConfigurationInfo().LockInfo.IsLocked);
                Assert.True(p.Shortcut("ValidateAction").Enabled);
                Assert.Equal("Lock", p.Shortcut("LockAction").Text);
            });
        }

        [Fact]
        public void AMismatchIsForcedUnlockedAndTheControllerRestarted()
        {
            Pendant.Run(Pendant.Settings(s => s.Element("Safety").SetAttributeValue("configStatus", "ConfigMismatch")), p =>
            {
                // The configuration is locked before the screen opens, so the screen meets a
                // locked configuration whose status is a mismatch.
                p.Controller.Safety.SetSafetyConfigurationLocked("Integrator");
                p.Show<TpuSafetyConfigurationView>();
                Assert.Equal("The safety configuration does not match the controller. Unlock it by force?", p.PopupText());
                p.Answer("OK");
                Assert.False(p.Controller.Safety.GetSafetyConfigurationInfo().LockInfo.IsLocked);
                Assert.Equal("Restart the controller now?", p.PopupText());
                p.Answer("OK");

                // Only WarnUser lines are kept, in order. Each is cut after its first ": ", which
                // follows the severity, since the time's colons have no space after them. For
                // example, "12:00:00 WarnUser: Pendant hardware reset" gives "Pendant hardware
                // reset". Trim removes a trailing carriage return left by splitting on '\n'.
                Assert.Equal(
                    new[] { "Configuration master granted", "RAPID master granted", "Controller restarted (ResetSystemParam)", "Pendant hardware reset" },
                    p.Log.ToString().Split('\n').Where(l => l.Contains("WarnUser")).Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()));
                // After the restart neither a message nor a popup remains.
                Assert.Equal(string.Empty, p.App.Message);
                Assert.Null(p.Popup);
            });
        }

        [Fact]
        public void AMismatchFromTheOperatingModeViewRestartsOnYes()
        {
            Pendant.Run(Pendant.Settings(s => s.Element("Safety").SetAttributeValue("configStatus", "ConfigMismatch")), p =>
            {
                p.Show<TpuSafetyOperatingModeView>();
                // Two Yes answers lead to the hardware reset, and the status reads ConfigOk
                // afterwards.
                p.Answer("Yes", "Yes");

                Assert.Contains("Pendant hardware reset", p.Log.ToString());
                Assert.Equal(Controller.IRC5.Safety.RobScorchConfigStatus.ConfigOk, p.Controller.Safety.GetConfigStatus());
            });
        }

        /// <summary>
        /// Two cases. The first is a mismatch for a user who has only UAS_SAFETY_SERVICES and so
        /// lacks the lock grant, which gives an information popup with OK. The second is error mode
        /// with the lock grant, which gives Restart and Cancel.
        /// </summary>
        [Theory]
        [InlineData("ConfigMismatch", "Active", "UAS_SAFETY_SERVICES", "Information: The safety configuration does not match the controller. A user allowed to lock it must unlock it and restart the controller.", "OK")]
        [InlineData("ConfigOk", "ErrorMode", "UAS_LOCK_SAFETY_CONFIG", "The safety controller is in error mode.", "Restart Cancel")]
        public void WithoutTheLockGrantOrInErrorModeAPopupInforms(string status, string mode, string grants, string text, string buttons)
        {
            string settings = Pendant.Settings(s =>
            {
                s.Element("Safety").SetAttributeValue("configStatus", status);
                s.Element("Safety").SetAttributeValue("mode", mode);
                s.Element("User").SetAttributeValue("grants", grants);
            });
            Pendant.Run(settings, p =>
            {
                p.Show<TpuSafetyConfigurationView>();
                Assert.Equal(text, p.PopupText());
                // The button texts are read from the popup's single FlowLayoutPanel and joined by
                // spaces, for example "Restart Cancel".
                Assert.Equal(buttons, string.Join(" ", p.Popup.Controls.OfType<FlowLayoutPanel>().Single().Controls.Cast<Control>().Select(b => b.Text)));
            });
        }
    }
}
