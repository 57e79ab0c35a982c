using System;

namespace Alvezo.Metadata.Utilities.Interfaces
{
    public interface IMetaDataProperties
    {
        public Guid ObjectId { get;set;}
        
        public MediaChannelKey MediaChannel { get;set;}

        public DataNode.Group GetBuffer();
        
    }

    /// <summary>
    /// The class constraint lets implementations take their own concrete type as the update source.
    /// </summary>
    public interface IMetaDataProperties<T> : IMetaDataProperties where T : class
    {
        /// <summary>
        /// Update the properties from another instance of the concrete type.
        /// </summary>
        /// <param name="props">Another instance of the same concrete type to copy values from.</param>
        /// <returns>True if any changes were made.</returns>
        public bool Update(T props);
    }
}
