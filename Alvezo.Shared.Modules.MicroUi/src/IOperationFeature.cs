/*
 * Contract for features that fill an operation context by reference.
 */
namespace Alvezo.Shared.Modules.MicroUi
{
    using Microsoft.AspNetCore.Mvc;

    public interface IOperationFeature
    {
        void PopulateContext(ref OperationFeatureContext context);
    }
}
