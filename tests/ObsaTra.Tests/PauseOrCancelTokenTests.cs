/*
 * Runs a PauseOrCancelTokenSource through pause, resume and cancel. A paused token keeps
 * PauseIfRequested pending until Resume. A looping reader held by a pause ends with
 * OperationCanceledException once the run is resumed and then cancelled.
 */
using System;
using System.Threading.Tasks;
using Demo;
using Xunit;

namespace ObsaTra.Tests
{
    public class PauseOrCancelTokenTests
    {
        /// <summary>
        /// A reader as the counting run has one: pause, cancel, then a row.
        /// </summary>
        private static async Task ReadRows(PauseOrCancelToken ct)
        {
            while (true)
            {
                await ct.PauseIfRequested();
                ct.CancelIfRequested();
                await Task.Delay(1);
            }
        }

        [Fact]
        public async Task PauseHoldsReaderUntilResume_AndStopOfPausedRunCancelsIt()
        {
            var cts = new PauseOrCancelTokenSource();
            cts.Pause();
            var waiting = cts.Token.PauseIfRequested();
            // Waiting 100 ms gives the pending wait time to finish if the pause failed to hold it.
            await Task.Delay(100);
            Assert.False(waiting.IsCompleted);
            cts.Resume();
            // The 5-second bound turns a wait that never ends into a TimeoutException instead of a
            // hung test.
            await waiting.WaitAsync(TimeSpan.FromSeconds(5));

            cts.Pause();
            var reader = ReadRows(cts.Token);
            await Task.Delay(100);
            Assert.False(reader.IsCompleted);
            // What BtnStop_Click does to a paused run.
            cts.Resume();
            // Resume releases the reader from PauseIfRequested, so its next CancelIfRequested
            // meets the cancellation.
            cts.Cancel();
            await Assert.ThrowsAsync<OperationCanceledException>(() => reader.WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }
}
