/*
 * Carries the exceptions raised during configuration; the array can be replaced after
 * construction.
 */
namespace Alvezo.Modules.ModuleBuilderInternal;

using System;

public class ApplicationState {
    public Exception[] ConfigureErrors { get; set; }

    public ApplicationState(Exception[] configureErrors) {
        ConfigureErrors = configureErrors;
    }
}
