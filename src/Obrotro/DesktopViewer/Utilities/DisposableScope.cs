/*
 * Runs a supplied action on the first Dispose call and ignores later calls, while Empty runs
 * nothing. Because this is a struct, each copy keeps its own flag.
 */
using System;

namespace Obrotro.DesktopViewer.Utilities
{
    internal struct DisposableScope : IDisposable
    {
        public static readonly DisposableScope Empty = new DisposableScope(() => { });

        private readonly Action _disposeAction;

        // If DisposableScope needs to be thread-safe, use the safety properties of 'volatile'
        private volatile bool _disposed;

        public DisposableScope(Action disposeAction)
        {
            _disposed = false;
            _disposeAction = disposeAction;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposeAction?.Invoke();
                // The flag is set only after the action returns, so if the action throws, a later
                // Dispose runs it again.
                _disposed = true;
            }
        }
    }
}
