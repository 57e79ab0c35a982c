/*
 * A validation error raised for each required host service type that has no registration. It is
 * flagged as an error but does not ask for application termination.
 */
namespace Alvezo.Shared.Modules.MicroUi.ValidationMessages
{
    using System;

    using Alvezo.Shared.Modules.Interfaces;

    internal class MicroUiMissingHostService : IValidationMessage
    {
        public MicroUiMissingHostService(Type missingServiceType)
        {
            this.MissingService = missingServiceType;
        }

        public Type MissingService { get; init; }

        public string Message => $"No service of type {this.MissingService} was registered";

        public bool IsError => true;

        /// <inheritdoc/>
        public bool TerminateApplication => false;
    }
}
