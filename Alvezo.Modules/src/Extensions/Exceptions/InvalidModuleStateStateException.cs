/*
 * Reports a module found in an unexpected state. The state is exposed as ModuleState, while the
 * module type appears only in the message.
 */
namespace Alvezo.Modules.Extensions.Exceptions;
using System;
using Enumerations;

public class InvalidModuleStateStateException : ApplicationStateException
{
    public ModuleEntryState ModuleState { get; set; }
    
    public InvalidModuleStateStateException(Type moduleType, ModuleEntryState state) : 
        base($"The module {moduleType} has an invalid state {state}")
    {
        ModuleState = state;
    }
}
