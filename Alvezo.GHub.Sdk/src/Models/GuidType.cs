/*
 * Labels which kind of entity an identifier belongs to, numbered from zero.
 */
namespace Alvezo.GHub.Sdk.Models
{
    public enum GuidType
    {
        Service,
        User,
        Group,
        Permission,
        Resource,
        Generic,
    }
}
