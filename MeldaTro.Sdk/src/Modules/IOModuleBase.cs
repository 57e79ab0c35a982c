/*
 * Adapts a digital I/O device to host plugin commands. The host's get-input, get-output and
 * set-output requests are unpacked into three abstract hooks that a derived class implements, and
 * each hook's result is wrapped in a PluginCommandReturnValue marked Success. Input changes travel
 * the other way: PublishInputChanged sends an event command tagged with this module's id.
 */
using System;
using PluginLoader;
using PluginLoader.Enums;
using PluginLoader.Modules;
using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;
using Models;

namespace MeldaTro.Sdk.Modules;
public abstract class IOModuleBase : PluginModuleBase, IIOModule
{
    protected abstract DigitalInputState GetInputState(long inputId);

    protected abstract DigitalOutputState GetOutputState(long outputId);

    protected abstract void SetDigitalOutput(long outputId, DigitalOutputState outputState);

    public PluginCommandReturnValue GetInputState(OnGetInputStateParams param)
    {
        var state = GetInputState(param.InputId);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
            ReturnValueInputState = state
        };
    }

    public PluginCommandReturnValue GetOutputState(OnGetOutputStateParams param)
    {
        var state = GetOutputState(param.OutputId);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
            ReturnValueOutputState = state
        };
    }

    public PluginCommandReturnValue SetDigitalOutput(OnSetDigitalOutputParams param)
    {
        // The hook runs before the reply is built, so Success is reported only if SetDigitalOutput
        // returns without throwing.
        SetDigitalOutput(param.OutputId, param.OutputState);
        return new()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
        };
    }

    /// <summary>
    /// Copies only InputId and InputState into a fresh message, so other fields set on the argument
    /// are not forwarded.
    /// </summary>
    protected void PublishInputChanged(OnInputStateChangedParams inputState)
    {
        CreateAndSendCommandAsync(new ModuleCommandParams()
        {
            ModuleId = (Uuid)ModuleId,
            IoModuleCommandParam = new IOModuleCommandParam
            {
                OnDigitalInputChangedParams = new OnInputStateChangedParams()
                {
                    InputId = inputState.InputId,
                    InputState = inputState.InputState
                }
            }
        });
    }

    public override Type GetModuleInterfaceType() => typeof(IIOModule);
}
