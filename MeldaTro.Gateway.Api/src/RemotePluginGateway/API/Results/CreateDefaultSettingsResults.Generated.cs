// What OneOf.SourceGenerator emits for [GenerateOneOf] (the generator package is not served).
using OneOf;
using OneOf.Types;

namespace RemotePluginGateway.API.Results;

public partial class CreateDefaultSettingsResult
{
    public CreateDefaultSettingsResult(OneOf<Success, NotFound, Unknown, Error<string>> input) : base(input) { }

    public static implicit operator CreateDefaultSettingsResult(Success value) => new(value);
    public static implicit operator CreateDefaultSettingsResult(NotFound value) => new(value);
    public static implicit operator CreateDefaultSettingsResult(Unknown value) => new(value);
    public static implicit operator CreateDefaultSettingsResult(Error<string> value) => new(value);
}
