using OneOf;
using OneOf.Types;

namespace RemotePluginGateway.API.Results;

[GenerateOneOf]
public partial class CreateDefaultSettingsResult : OneOfBase<Success, NotFound, Unknown, Error<string>>
{
        
}
