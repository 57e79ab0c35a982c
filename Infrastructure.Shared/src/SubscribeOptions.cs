/*
 * Holds the options passed to Subscribe; SharedQueue stays false unless set.
 */
namespace Infrastructure.Shared
{
    public class SubscribeOptions
    {
        public bool SharedQueue { get; set; } = false;
    }
}
