/*
 * Handler that ignores every packet and every close notification, exposed as one shared instance.
 */
namespace Alvezo.Streaming;

public class NullHandler: IPacketHandler, IPacketChannelHandler
{
  public static readonly NullHandler Instance = new NullHandler();
  public ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel) => ValueTask.CompletedTask;
  public ValueTask OnCloseAsync(CancellationToken cancel) => ValueTask.CompletedTask;
}
