/*
 * Checks the synchronization view: the grid of sync against actual joint positions, the status
 * picture whose middle pixel turns from yellow to green, and the Sync shortcut with its
 * confirmation popups, which is disabled in Automatic mode.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System.Drawing;
    using System.Linq;

    using DRAVEVIO.Robotics.Paint.TPU.Controls;
    using Xunit;

    /// <summary>Watching and synchronising the axes.</summary>
    public class SynchronizationViewTests
    {
        [Fact]
        public void ShowsSyncAndActualPositionsAndSynchronisesOnYes()
        {
            Pendant.Run(p =>
            {
                p.Show<TpuSafetySynchronizationView>();
                TpuGrid grid = p.Control<TpuGrid>("gridJointPositions");
                // Seven rows means a header row plus one row per joint, 1 to 6.
                p.Until(() => grid.Items.RowCount == 7, "the grid has a row per sync position");
                // Compares the header and rows 1, 2 and 6, each read as its three cell texts
                // joined by "|"; joints 1 and 2 differ from their sync positions, while joint 6
                // matches.
                Assert.Equal(
                    new[] { "Joint|Sync position|Actual position", "1|0.00 °|0.50 °", "2|-10.00 °|-10.25 °", "6|90.00 °|90.00 °" },
                    new[] { 0, 1, 2, 6 }.Select(r => string.Join("|", Enumerable.Range(0, 3).Select(c => grid.Items[c, r].Text))));
                Assert.Equal("Drive 1", p.Control<TpuLabel>("lblDriveIdText").Text);
                Assert.Equal("Status", p.Control<TpuLabel>("lblSyncStatusText").Text);
                TpuPictureBox status = p.Control<TpuPictureBox>("pbStatus");
                Assert.True(IsYellow(Pendant.Middle(status.Image)));
                Assert.True(p.Shortcut("Sync").Enabled);

                // The steps keep their order: press Sync, confirm with Yes, dismiss the
                // information with OK, then wait for the status to change.
                p.Press("Sync");
                Assert.Equal("Synchronize the axes with the safety controller?", p.PopupText());
                p.Answer("Yes");
                Assert.Equal("Information: The safety controller is synchronized.", p.PopupText());
                p.Answer("OK");
                p.Until(() => !IsYellow(Pendant.Middle(status.Image)), "the status turns green");
                // Green means G above 150 and R below 100.
                Assert.True(Pendant.Middle(status.Image).G > 150 && Pendant.Middle(status.Image).R < 100);
            });
        }

        [Fact]
        public void SyncIsOfferedInManualOnly()
        {
            Pendant.Run(Pendant.Settings(s => s.SetAttributeValue("mode", "Automatic")), p =>
            {
                p.Show<TpuSafetySynchronizationView>();
                Assert.False(p.Shortcut("Sync").Enabled);
            });
        }

        /// <summary>
        /// For example, (255, 200, 0) counts as yellow, while (0, 200, 0) fails R &gt; 200 and does
        /// not.
        /// </summary>
        private static bool IsYellow(Color color)
        {
            return color.R > 200 && color.G > 150 && color.B < 100;
        }
    }
}
