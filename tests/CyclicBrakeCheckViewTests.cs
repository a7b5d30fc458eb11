/*
 * Drives the cyclic brake check screen through the shared pendant harness: each test shows the
 * screen, presses its Execute shortcut, answers the confirmation popup and then reads labels,
 * pictures, the application message or the captured log. The theory checks a successful run that
 * starts from two controller states. The facts check that two kinds of controller failure reach
 * the message line, and that a handler throwing from the view model's update event does not stop
 * the polling.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using Xunit;

    /// <summary>Watching and running the cyclic brake check.</summary>
    public class CyclicBrakeCheckViewTests
    {
        [Theory]
        [InlineData("MotorOff", "Warning: The motors are off, and the cyclic brake check needs them on. OK starts it.")]
        [InlineData("MotorOn", "Information: Execute the cyclic brake check now? The robot axes will be tested.")]
        public void ExecuteAsksThenRunsTheCheckAndTheScreenShowsItPassed(string state, string question)
        {
            // Only the root state attribute changes between the two rows, so both take the same
            // passing path and differ only in the popup wording given by the inline data.
            Pendant.Run(Pendant.Settings(s => s.SetAttributeValue("state", state)), p =>
            {
                p.Show<TpuSafetyCyclicBrakeCheckView>();
                // The labels are only filled by the screen's polling, so the test waits for the
                // first poll before reading them instead of reading right after the screen is
                // shown.
                p.Until(() => p.Control<TpuLabel>("lblStatusState").Text == "Warning", "the state is polled");
                Assert.Equal("24 h|now|NotTested|Drive 1", Texts(p));
                // A blue channel below 100 at the centre of the last-check picture is how the test
                // recognises the not-yet-tested picture.
                Assert.True(Pendant.Middle(p.Control<TpuPictureBox>("pbLastBrakeCheck").Image).B < 100);

                p.Press("Execute");
                Assert.Equal(question, p.PopupText());
                p.Answer("OK");
                // The check finishes asynchronously, so the test waits for polling to report Ok
                // rather than pumping for a fixed time.
                p.Until(() => p.Control<TpuLabel>("lblStatusState").Text == "Ok", "the passed check is polled");

                // After the check, the next-check label shows the interval instead of now, and the
                // last result reads Ok.
                Assert.Equal("24 h|24 h|Ok|Drive 1", Texts(p));
                // The log holds whatever was written to the console error stream during the test,
                // because the harness redirects that stream into it.
                Assert.Contains("RAPID module CBCMainModule.SYS created in T_ROB1", p.Log.ToString());
                // A green channel above 150 at the centre of the status picture is taken as the
                // passed picture.
                Assert.True(Pendant.Middle(p.Control<TpuPictureBox>("pbStatus").Image).G > 150);
                // An empty application message means no error reached the message line during the
                // run.
                Assert.Equal(string.Empty, p.App.Message);
            });
        }

        [Fact]
        public void WithoutAMotionTaskTheFailureCodeIsShown()
        {
            // Removing the task attribute from the MechanicalUnit element leaves the check without
            // a motion task, and the test expects the controller's failure code on the message
            // line.
            Pendant.Run(Pendant.Settings(s => s.Element("MechanicalUnit").SetAttributeValue("task", null)), p =>
            {
                p.Show<TpuSafetyCyclicBrakeCheckView>();
                p.Press("Execute");
                p.Answer("OK");
                // A fixed 50 ms pump is used here, so the error message has to appear within that
                // time.
                p.Pump(50);

                Assert.Equal("Error: controller returned NullReference (0xC0040005)", p.App.Message);
            });
        }

        [Fact]
        public void ARejectedCallIsShownAndRapidIsNotStarted()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetyCyclicBrakeCheckView>();
                // Another client holds the RAPID master, so no main module can be created.
                p.Controller.Rapid.RequestMaster();
                p.Press("Execute");
                p.Answer("OK");
                p.Pump(50);

                Assert.Equal("Error: controller returned IllegalState (0xC0040008)", p.App.Message);
            });
        }

        [Fact]
        public void PollingGoesOnAfterAFailedTick()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetyCyclicBrakeCheckView>();
                int ticks = 0;
                // The handler throws only on its second call, and Interlocked keeps the count
                // exact even if the event is raised off the UI thread.
                EventHandler<CyclicBrakeStateEventArgs> failsOnce = (sender, e) =>
                {
                    if (Interlocked.Increment(ref ticks) == 2)
                    {
                        throw new InvalidOperationException("Connection to the controller lost");
                    }
                };
                // The view model property and its update event are non-public, so reflection reads
                // the property from the shown screen and adds the handler through the event's
                // non-public add accessor.
                object vm = typeof(TpuSafetyCyclicBrakeCheckView).GetProperty("VM", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Screen);
                vm.GetType().GetEvent("CyclicBrakeStateUpdated", BindingFlags.NonPublic | BindingFlags.Instance).GetAddMethod(true).Invoke(vm, new object[] { failsOnce });

                // A third tick can only arrive if polling carried on after the exception thrown on
                // the second one.
                p.Until(() => ticks >= 3, "the tick after the failed one");
                Assert.Contains("Connection to the controller lost", p.Log.ToString());
            });
        }

        private static string Texts(Pendant p)
        {
            // The labels are joined with '|' in a fixed order: interval, next check, last result
            // and drive, giving for example "24 h|now|NotTested|Drive 1" before a check.
            return string.Join("|", new[] { "lblIntervalValue", "lblNextBrakeCheckValue", "lblLastBrakeCheckState", "lblDriveIdText" }.Select(n => p.Control<TpuLabel>(n).Text));
        }
    }
}
