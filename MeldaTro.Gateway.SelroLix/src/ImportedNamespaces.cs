// Namespaces imported by the bridge's files whose types they no longer use; declared so the imports resolve.
namespace MeldaTro.Api.Gateway.v2.Models { }
namespace RemotePluginGateway.Messages { }
namespace RemotePluginGateway.Sdk { }
namespace Alvezo.Shared.Common.ActionMapping { }
