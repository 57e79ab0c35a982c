/*
 * Every outgoing gRPC call made through this interceptor gets a new header collection. That
 * collection holds the client id given at construction, a fixed API version value, and then any
 * headers the caller already set. Each of the five call shapes routes its context through
 * GetPatchedContext before passing it to the base implementation, which invokes the continuation.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using MeldaTro.Api.Constants;
using System;

namespace MeldaTro.Grpc.Client;

/// <summary>
/// Client interceptor that injects authentication headers into all gRPC calls to the plugin host.
/// </summary>
public class PluginLoaderAuthenticationInterceptor : Interceptor
{
    /// <summary>
    /// Set once in the constructor and sent unchanged on every call for the interceptor's lifetime.
    /// </summary>
    private readonly Guid _clientId;

    public PluginLoaderAuthenticationInterceptor(Guid clientId)
    {
        _clientId = clientId;
    }

    /// <summary>
    /// Streaming calls are patched only when the call starts, so the added headers go out once per
    /// call, not per message.
    /// </summary>
    public override AsyncDuplexStreamingCall<TRequest, TResponse> AsyncDuplexStreamingCall<TRequest, TResponse>(ClientInterceptorContext<TRequest, TResponse> context,
        AsyncDuplexStreamingCallContinuation<TRequest, TResponse> continuation)
    {
        return base.AsyncDuplexStreamingCall(GetPatchedContext(context), continuation);
    }
    public override AsyncClientStreamingCall<TRequest, TResponse> AsyncClientStreamingCall<TRequest, TResponse>(ClientInterceptorContext<TRequest, TResponse> context,
        AsyncClientStreamingCallContinuation<TRequest, TResponse> continuation)
    {
        return base.AsyncClientStreamingCall(GetPatchedContext(context), continuation);
    }
    public override TResponse BlockingUnaryCall<TRequest, TResponse>(TRequest request, ClientInterceptorContext<TRequest, TResponse> context, BlockingUnaryCallContinuation<TRequest, TResponse> continuation)
    {
        return base.BlockingUnaryCall(request, GetPatchedContext(context), continuation);
    }

    public override AsyncServerStreamingCall<TResponse> AsyncServerStreamingCall<TRequest, TResponse>(TRequest request, ClientInterceptorContext<TRequest, TResponse> context,
        AsyncServerStreamingCallContinuation<TRequest, TResponse> continuation)
    {
        return base.AsyncServerStreamingCall(request, GetPatchedContext(context), continuation);
    }

    public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(TRequest request,
        ClientInterceptorContext<TRequest, TResponse> context, AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
    {
        return base.AsyncUnaryCall(request, GetPatchedContext(context), continuation);
    }

    /// <summary>
    /// Builds a fresh collection each time instead of caching one, because the caller's headers are
    /// appended to it afterwards and a shared instance would keep growing across calls.
    /// </summary>
    private Metadata GetHeaders()
    {
        var headers = new Metadata();
        
        // Add client ID header
        headers.Add("x-alvezo-client-id", _clientId.ToString());

        // Add API version header
        headers.Add("G-Remote-Api", GuidConstants.FirstGrpcApiVersion.ToString("D"));

        return headers;
    }

    private ClientInterceptorContext<TRequest, TResponse> GetPatchedContext<TRequest, TResponse>(
        ClientInterceptorContext<TRequest, TResponse> ctx) where TRequest : class where TResponse : class
    {
        // WithHeaders replaces any headers the caller set on this call, so the caller's entries
        // are copied into the new collection first.
        var headers = GetHeaders();
        // A call with no headers set goes out with just the two generated entries.
        if (ctx.Options.Headers != null)
        {
            foreach (var entry in ctx.Options.Headers)
            {
                // Caller entries come after the generated ones, so if a caller supplies the same
                // key, both values are sent.
                headers.Add(entry);
            }
        }
        var options = ctx.Options.WithHeaders(headers);
        // Method and host are carried over unchanged; only the options differ.
        return new ClientInterceptorContext<TRequest, TResponse>(ctx.Method, ctx.Host, options);
    }
}
