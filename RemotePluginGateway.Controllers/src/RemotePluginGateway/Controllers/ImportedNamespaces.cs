// Namespaces the controllers import but whose types they no longer use; declared so the imports resolve.
namespace RemotePluginGateway.API.Interfaces { }
namespace GHub.Metadata.Api.Rest.Headers { }
