using Microsoft.Extensions.Logging;
using PluginLoader.Enums;
using MeldaTro.Sdk.Modules;
using ServiceReference1;
using System.Collections.Concurrent;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifIoModule : IOModuleBase, IOnvifModule
    {
        public ILogger GetLogger() => Logger;

        public OnvifRuntimeData? RuntimeData
        {
            get { return _runtimeData; }
            set => _runtimeData = value;
        }

        private readonly SemaphoreSlim _eventListenerSemaphore;
        private volatile OnvifRuntimeData? _runtimeData;
        private OnvifEventListener? _eventListener;
        private RelayOutput[] _relayOutputs     = Array.Empty<RelayOutput>();
        private ConcurrentDictionary<int, DigitalInputState> _digitalInputs = new();
        private Task _lastOutputTask = Task.CompletedTask;

        public OnvifIoModule()
        {
            _eventListenerSemaphore = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Called after the device is connected and runtime data is ready
        /// </summary>
        public void OnRuntimeDataReady()
        {
            if (RuntimeData == null)
            {
                Logger?.LogWarning("RuntimeData is still null after OnRuntimeDataReady() is called.");
            }
            else
            {
                // Runs in the background so the caller is not blocked; failures are only logged.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await StartListener(RuntimeData);
                    }
                    catch (Exception exception)
                    {
                        Logger?.LogError(exception, "StartListener failed.");
                    }
                });
            }
        }

        /// <summary>
        /// This is called within IPluginSettings.set and could eventually lead to a deadlock.
        /// </summary>
        protected override void OnSettingsChanged()
        {
        }

        /// <summary>
        /// This is called after IPluginSettings.set has finished
        /// </summary>
        public void OnAfterSettingsChanged()
        {
        }

        private async ValueTask StartListener(OnvifRuntimeData runtimeData)
        {
            // Only one listener may be started at a time; a waiter that gets no slot within 120
            // seconds gives up without starting.
            if (!await _eventListenerSemaphore.WaitAsync(TimeSpan.FromSeconds(120)))
            {
                Logger?.LogWarning("IO: Waiting to start new event listener was blocked for a long time. Aborting.");
                return;
            }
            try
            {
                // The previous listener is cancelled before the new one replaces it, so events are
                // never delivered twice.
                _eventListener?.Cancel();

                // start events listener
                _eventListener = new OnvifEventListener(runtimeData, PluginSettings.DeviceSettings.ConnectionSettings, this)
                {
                    Callback = HandleDigitalInputEvent
                };
                _eventListener.Start();
            }
            finally
            {
                _eventListenerSemaphore.Release();
            }
        }

        /// <summary>
        /// WARNING: This method modifies the input configuration on the camera x and puts it
        /// into IdleState mode. The digital input X has to be reconfigured manually afterwards.
        /// This method is intended for debugging the digital inputs.
        /// </summary>
        public async Task SetDigitalInput()
        {
            if (RuntimeData == null)
            {
                return;
            }

            while (true)
            {
                try
                {
                    // Picks 0 or 1 at random, which is cast to an idle state; only the first input
                    // of the camera is changed.
                    var idle_state = new Random().Next(0, 2);
                    var input = new DigitalInput();
                    input.IdleState = (DigitalIdleState)idle_state;
                    var client = await RuntimeData.Helper.GetRequiredCachedClientAsync<DeviceIOPortClient>();
                    var inputs = (await client.GetDigitalInputsAsync()).DigitalInputs;
                    inputs[0].IdleState = input.IdleState;
                    await client.SetDigitalInputConfigurationsAsync(inputs);
                    await Task.Delay(5000);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            }
        }

        /// <summary>
        /// Get the available inputs and outputs from the camera and store them locally.
        /// <remarks>This seems not to work with all cameras. Some throw with security errors, some return device ID dependent result.</remarks>
        /// </summary>
        private async ValueTask GetInputAndOutputs()
        {
            // Returns early only when both inputs and outputs are known; only the relay outputs
            // are fetched here.
            if (RuntimeData == null || _digitalInputs.Count != 0 && _relayOutputs.Length != 0)
            {
                return;
            }
            var client = await RuntimeData.Helper.GetRequiredCachedClientAsync<DeviceIOPortClient>();
            try
            {
                var relayOutputs = await client.GetRelayOutputsAsync();
                _relayOutputs = relayOutputs.RelayOutputs;
            }
            catch (Exception)
            {
                // A failed query leaves an empty list, so every output ID is then rejected as
                // invalid and the query is retried on the next call.
                _relayOutputs = Array.Empty<RelayOutput>();
            }
        }

        private async Task HandleDigitalInputEvent(OnvifEventListener.OnvifDigitalInputEvent evt)
        {
            if (evt.EventType != OnvifEventListener.OnvifDigitalEventType.DigitalInput)
            {
                return;
            }

            // Level 0 maps to Low, 1 to High, and any other value to UnknownInputState.
            await SetDigitalInput(evt.LocalIndex,
                (int)evt.Level switch
            {
                0 => DigitalInputState.Low,
                1 => DigitalInputState.High,
                _ => DigitalInputState.UnknownInputState
            });
        }

        private ValueTask SetDigitalInput(long inputId, DigitalInputState inputState)
        {
            _digitalInputs.AddOrUpdate((int)inputId, _ => inputState, (_, _) => inputState);

            PublishInputChanged(
                new PluginLoader.Modules.OnInputStateChangedParams
                {
                    InputId    = (uint)inputId,
                    InputState = inputState
                });
            return ValueTask.CompletedTask;
        }

        protected override void SetDigitalOutput(long outputId, DigitalOutputState outputState)
        {
            // Blocks the caller until the relay list is loaded, because the ID check below depends
            // on it.
            GetInputAndOutputs().AsTask().Wait();
            if (outputId < 0 || outputId >= _relayOutputs.Length)
            {
                Logger.LogError("No device outputs found or invalid output ID");
                return;
            }

            // RelayOutput is a reference type, so changing its properties also changes the cached
            // entry read back by GetOutputState.
            var output = _relayOutputs[outputId];

            // Determine the new idle state based on the desired output state
            if (outputState == DigitalOutputState.Close)
            {
                output.Properties.IdleState = RelayIdleState.closed; // Closed when inactive
            }
            else if (outputState == DigitalOutputState.Open)
            {
                output.Properties.IdleState = RelayIdleState.open; // Open when active
            }
            else if (outputState == DigitalOutputState.Toggle)
            {
                output.Properties.IdleState =
                    _relayOutputs[outputId].Properties.IdleState == RelayIdleState.closed
                        ? RelayIdleState.open
                        : RelayIdleState.closed; // Toggle between closed and open
            }

            // Captured now so the queued request sends the state chosen here, not a later one.
            var localToken = _relayOutputs[outputId].token;
            var localProperties = new RelayOutputSettings
            {
                Mode      = _relayOutputs[outputId].Properties.Mode,
                DelayTime = _relayOutputs[outputId].Properties.DelayTime,
                IdleState = _relayOutputs[outputId].Properties.IdleState
            };

            if (RuntimeData != null)
            {
                // Requests are chained so relay updates reach the camera in the order they were
                // made; each failure is logged and does not stop the chain.
                _lastOutputTask = _lastOutputTask.ContinueWith(async _ =>
                {
                    try
                    {
                        // Call the SetRelayOutputSettings method
                        var client = await RuntimeData.Helper.GetRequiredCachedClientAsync<DeviceClient>();
                        await client.SetRelayOutputSettingsAsync(localToken, localProperties);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Failed to set relay output settings {token}", localToken);
                    }
                }).Unwrap();
            }
        }

        protected override DigitalInputState GetInputState(long inputId)
        {
            if (_digitalInputs.TryGetValue((int)inputId, out var inputState))
            {
                return inputState;
            }
            // Inputs with no event received yet are reported as not connected.
            return DigitalInputState.UnknownInputState;
        }

        protected override DigitalOutputState GetOutputState(long outputId)
        {
            GetInputAndOutputs().AsTask().Wait();
            // An unknown output ID, or an empty relay list after a failed query, has no state.
            if (outputId < 0 || outputId >= _relayOutputs.Length)
            {
                return DigitalOutputState.UnknownOutputState;
            }
            if (_relayOutputs.ElementAt((int)outputId).Properties.IdleState == RelayIdleState.open)
            {
                return DigitalOutputState.Open;
            }
            if (_relayOutputs.ElementAt((int)outputId).Properties.IdleState == RelayIdleState.closed)
            {
                return DigitalOutputState.Close;
            }
            return DigitalOutputState.Toggle;
        }

        protected override void OnDispose()
        {
            _eventListener?.Dispose();
        }
    }

    /// <summary>
    /// <para>Updated logger is protected with only a getter so this will get the logger.</para>
    /// </summary>
    public partial interface IOnvifModule
    {
        internal ILogger GetLogger();
    }
}
