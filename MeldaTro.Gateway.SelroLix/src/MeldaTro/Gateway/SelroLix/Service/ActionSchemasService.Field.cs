using MeldaTro.Gateway.Protobuf;

namespace MeldaTro.Gateway.SelroLix.Service;

public partial class ActionSchemasService
{
    private ActionInfosWrapper? _actionInfos;
}
