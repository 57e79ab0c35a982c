/*
 * Holds runtime state that owns a helper, a semaphore for gating encoder-options requests and a
 * concurrent map from string keys to module ids; disposing it disposes the helper.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifRuntimeData : IDisposable
    {
        public OnvifHelper Helper { get; }
        private bool _disposed;
        /// <summary>
        /// With a count of int.MaxValue, waits effectively never block unless the other constructor
        /// supplies a semaphore.
        /// </summary>
        private readonly SemaphoreSlim _dynacolorGetVideoEncoderConfigurationOptionsSemaphore = new SemaphoreSlim(int.MaxValue);

        /// <summary>
        /// Runs the helper constructor first, then replaces the unlimited default with the caller's
        /// semaphore, which other instances may also hold.
        /// </summary>
        public OnvifRuntimeData(OnvifHelper helper, SemaphoreSlim dynacolorGetVideoEncoderConfigurationOptionsSemaphore) : this(helper)
        {
            _dynacolorGetVideoEncoderConfigurationOptionsSemaphore = dynacolorGetVideoEncoderConfigurationOptionsSemaphore;
        }
        public SemaphoreSlim DynacolorGetVideoEncoderConfigurationOptionsSemaphore
        {
            get => _dynacolorGetVideoEncoderConfigurationOptionsSemaphore;
        }

        public ConcurrentDictionary<string, Guid> VideoSourceToModuleId { get; set; } = new ConcurrentDictionary<string, Guid>();

        public OnvifRuntimeData(OnvifHelper helper)
        {
            Helper = helper;
        }

        public void Dispose()
        {
            // Later calls return here, so the helper is disposed at most once.
            if (_disposed)
                return;

            // The null check is needed because the constructor accepts a null helper.
            Helper?.Dispose();
            _disposed = true;
        }
    }
}
