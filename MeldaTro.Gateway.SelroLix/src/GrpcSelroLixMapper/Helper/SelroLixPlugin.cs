/*
 * Enums for command payload and resource kinds; values count from zero, except cdtEmpty, fixed at
 * -1.
 */
namespace GrpcSelroLixMapper.Helper;

public enum CommandDataType
{
    cdtImage,
    cdtAction,
    cdtApi,
    cdtStreamTaskResponse,
    cdtModuleInfo,
    cdtEmpty = -1
}

public enum RessourceType
{
    rtVideo,
    rtInput,
    rtOutput,
    rtPTZ
}
