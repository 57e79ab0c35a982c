/*
 * Exposes one 4 MB (4,194,304 byte) size limit as a static property.
 */
namespace MeldaTro.Api.Constants;

public static class IntConstants
{
    //http://grpc.github.io/grpc/core/group__grpc__arg__keys.html
    public static int GrpcMaxMessageSize { get; } = 4 * 1024 * 1024; // 4 MB
}
