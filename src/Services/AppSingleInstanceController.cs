/*
 * Holds a named mutex in the session-local namespace. Only the process that creates it counts as
 * the running instance, and any later process gets false from TryStart.
 */
using System;
using System.Threading;

namespace TvWeatherClock.Services
{
    public sealed class AppSingleInstanceController : IDisposable
    {
        public const string MutexName = @"Local\TvWeatherClock.SingleInstance";

        private readonly string _mutexName;
        private Mutex? _mutex;
        private bool _ownsMutex;

        public AppSingleInstanceController()
            : this(MutexName)
        {
        }

        internal AppSingleInstanceController(string mutexName)
        {
            _mutexName = mutexName;
        }

        public bool TryStart()
        {
            // Ownership is granted only when this call creates the mutex. If it already exists,
            // the handle is closed and the mutex is left to its owner.
            _mutex = new Mutex(true, _mutexName, out _ownsMutex);
            if (_ownsMutex)
            {
                return true;
            }

            _mutex.Dispose();
            _mutex = null;
            return false;
        }

        public void Dispose()
        {
            if (_mutex is null)
            {
                return;
            }

            try
            {
                // Release happens only for an owned mutex. The finally block closes the handle
                // even if release throws, and nulling the field makes repeat calls no-ops.
                if (_ownsMutex)
                {
                    _mutex.ReleaseMutex();
                }
            }
            finally
            {
                _mutex.Dispose();
                _mutex = null;
                _ownsMutex = false;
            }
        }
    }
}
