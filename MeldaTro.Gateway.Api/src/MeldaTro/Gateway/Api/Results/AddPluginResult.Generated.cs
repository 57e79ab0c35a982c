// What OneOf.SourceGenerator emits for [GenerateOneOf] (the generator package is not served).
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Results;

namespace MeldaTro.Gateway.Api.Results;

public partial class AddPluginResult
{
    public AddPluginResult(OneOf<PluginDto, OverflowError, NotFound, Unknown, Unavailable> input) : base(input) { }

    public static implicit operator AddPluginResult(PluginDto value) => new(value);
    public static implicit operator AddPluginResult(OverflowError value) => new(value);
    public static implicit operator AddPluginResult(NotFound value) => new(value);
    public static implicit operator AddPluginResult(Unknown value) => new(value);
    public static implicit operator AddPluginResult(Unavailable value) => new(value);
}
