using System;

namespace Alvezo.GHub.Sdk.Models
{
    /// <summary>
    /// Interface for resource base implementation.
    /// </summary>      
    public interface IResourceBase
    {
        /// <summary>
        /// Settable so the id can be assigned after construction.
        /// </summary>
        Guid Id { get; set; }
    }
}
