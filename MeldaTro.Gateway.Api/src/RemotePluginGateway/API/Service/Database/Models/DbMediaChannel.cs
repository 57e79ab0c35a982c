/*
 * LiteDB document for a media channel, keyed by Guid. It has an optional source module, local and
 * global numbers, display text, frame rate, an optional location and two flags.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models
{
    public class DbMediaChannel
    {
        [BsonId]
        public Guid Id { get; set; }
        
        public Guid? ModuleId { get; set; }
        public int LocalId { get; set; }
        public string? DisplayName { get; set; }
        public string? Description { get; set; }
        public DbFps Fps { get; set; }
        public DbGeoLocation? Location { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Becomes Globalnumber in MediaChannelDto, and is the number that IMediaChannelService
        /// uses for lookups, updates and deletes.
        /// </summary>
        public int GlobalId { get; set; }
        public bool CreatedInSelroLix { get; set; }
    }
}
