using System.Threading;
using System.Threading.Tasks;

namespace Demo
{
    /// <summary>
    /// Pauses, resumes and cancels a run. The ribbon buttons call it on the UI thread while the
    /// readers check its token on pool threads.
    /// </summary>
    public class PauseOrCancelTokenSource
    {
        private readonly object sync = new object();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private TaskCompletionSource<bool> paused;

        public PauseOrCancelTokenSource()
        {
            this.Token = new PauseOrCancelToken(this);
        }

        public PauseOrCancelToken Token { get; }

        public bool IsPaused()
        {
            lock (this.sync)
            {
                return this.paused != null;
            }
        }

        public void Pause()
        {
            lock (this.sync)
            {
                if (this.paused == null)
                {
                    // Readers resume on the pool, not on the thread that calls Resume.
                    this.paused = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }
        }

        public void Resume()
        {
            TaskCompletionSource<bool> wasPaused;
            lock (this.sync)
            {
                wasPaused = this.paused;
                this.paused = null;
            }
            wasPaused?.TrySetResult(true);
        }

        public void Cancel()
        {
            this.cancel.Cancel();
        }

        internal Task WhenResumed()
        {
            lock (this.sync)
            {
                return this.paused == null ? Task.CompletedTask : this.paused.Task;
            }
        }

        internal CancellationToken CancellationToken
        {
            get { return this.cancel.Token; }
        }
    }

    public class PauseOrCancelToken
    {
        private readonly PauseOrCancelTokenSource source;

        public PauseOrCancelToken(PauseOrCancelTokenSource source)
        {
            this.source = source;
        }

        /// <summary>
        /// Completes at once unless the run is paused; while paused, it completes on Resume.
        /// </summary>
        public Task PauseIfRequested()
        {
            return this.source.WhenResumed();
        }

        /// <summary>
        /// Throws OperationCanceledException once Cancel was called.
        /// </summary>
        public void CancelIfRequested()
        {
            this.source.CancellationToken.ThrowIfCancellationRequested();
        }
    }
}
