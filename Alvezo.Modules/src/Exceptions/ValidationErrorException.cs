/*
 * Exception carrying a validation message and, optionally, the type of the module that raised it;
 * its Message is "Validation Error: " plus the message text.
 */
namespace Alvezo.Modules.Exceptions;
using System;
using Shared.Modules.Interfaces;
public sealed class ValidationErrorException : Exception {
    public Type? OriginModule { get; set; }
    public IValidationMessage ValidationMessage { get; set; }
    /// <summary>
    /// validationMessage must not be null, because the base call reads its Message before the body
    /// runs.
    /// </summary>
    public ValidationErrorException(Type? originModule, IValidationMessage validationMessage) : base("Validation Error: "+validationMessage.Message) {
        OriginModule = originModule;
        ValidationMessage = validationMessage;
    }
}
