// Namespaces imported by the gateway's files; the types that are used live in their own files.
namespace MeldaTro.Gateway.Cache { }
namespace RemotePluginGateway.Metadata.Common { }
namespace RemotePluginGateway.API.Exceptions { }
namespace RemotePluginGateway.API.Repository.Extensions { }
