using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Results;

namespace MeldaTro.Gateway.Api.Results;

[GenerateOneOf]
public partial class AddPluginResult : OneOfBase<PluginDto, OverflowError, NotFound, Unknown, Unavailable>
{
        
}
