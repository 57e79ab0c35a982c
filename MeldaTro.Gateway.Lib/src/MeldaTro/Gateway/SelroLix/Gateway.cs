/*
 * Static entry points that forward startup and command handling to SelroLixBridge, adding metadata
 * mapping to both startup targets.
 */
using System;
using MeldaTro.Gateway.SelroLix.MetadataMapping;

namespace MeldaTro.Gateway.SelroLix
{
	public class Gateway
	{
		/// <summary>
		/// Blocks on the asynchronous bridge startup so callers get its integer result
		/// synchronously.
		/// </summary>
		public static int Startup(IntPtr buffer, int len) => SelroLixBridge.Startup(buffer, len, s => s.AddMetadataMapping(), m => m.AddMetadataMapping()).GetAwaiter().GetResult();

		public static unsafe bool HandleGatewayCommand(void* context, void* commandWireData, int commandWireSize, RequestProtoBytesBuffer requestResultBuffer)
			=> SelroLixBridge.HandleGatewayCommand(context, commandWireData, commandWireSize, requestResultBuffer);
	}
}
