/*
 * Calls an async handler over and over on a thread-pool task, waiting a fixed interval after each
 * call finishes, until the shared token source is cancelled. Stop cancels and blocks until the
 * loop ends, and Dispose calls Stop and then disposes the source. Because one token source serves
 * the whole lifetime and cancellation cannot be undone, a loop started after Stop throws at its
 * first check.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IAStorCommon
{
    public class PollingManager : IDisposable
    {
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly Func<CancellationToken, Task> handler;
        /// <summary>
        /// Counted from the end of one handler call to the start of the next, so the period is the
        /// handler time plus this value.
        /// </summary>
        private readonly TimeSpan interval;
        private bool isDisposed;
        private Task pollingTask;

        public PollingManager(Func<CancellationToken, Task> handler, TimeSpan interval)
        {
            this.handler = handler;
            this.interval = interval;

            cancellationTokenSource = new CancellationTokenSource();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The returned task completes only when the loop ends, by cancellation (awaiting it then
        /// throws OperationCanceledException) or by an exception from the handler.
        /// </summary>
        public async Task StartAsync()
        {
            pollingTask = Task.Run(async () =>
            {
                while (true)
                {
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    await handler(cancellationTokenSource.Token).ConfigureAwait(false);

                    // Checked again after the handler, so a cancel during the call skips the
                    // delay.
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    await Task.Delay(interval, cancellationTokenSource.Token).ConfigureAwait(false);
                }
            }, cancellationTokenSource.Token);

            await pollingTask;
        }

        public void Stop()
        {
            cancellationTokenSource.Cancel();

            try
            {
                // Wait rethrows cancellation or handler failure wrapped in an AggregateException,
                // which is swallowed. If the manager was never started, only the cancel happens.
                pollingTask?.Wait();
            }
            catch (AggregateException)
            {
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return at once, so Stop and the source disposal run once.
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                Stop();
                // The token source is disposed here, not by the loop, so Stop can still cancel it
                // after the loop has ended.
                cancellationTokenSource.Dispose();
            }

            isDisposed = true;
        }
    }
}
