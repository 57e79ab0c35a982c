/*
 * Two const header key strings, inlined into the calling code at compile time.
 */
namespace MeldaTro.Api.Constants;

public static class StringConstants
{
    public const string GrpcClientIdHeaderKey = "x-alvezo-client-id";

    public const string GrpcClientNameHeaderKey = "x-alvezo-client-name";
}
