// Stands in for the native core (a host program, not rebuilt) that loads the gateway: it fills StartupParams with
// API 0.1.x and its callback, calls Gateway.Startup, answers each SelroLixCommand plainly (printing it, keeping pushed
// configuration and global data in memory to hand back; GetHardwareInfo always answers with no serials, GetActionInfos
// with the action library's codes by name and the analytics actions the gateway maps events to) and passes each
// GatewayCommand read from standard input (protobuf JSON, one a line) to Gateway.HandleGatewayCommand, printing the result.
// `--setup FILE` loads the core's own saved setup (a HardwareSetup in protobuf JSON) before the start; it hands out no serials.
using System.Runtime.InteropServices;
using ALVEZO.Gng.PLC;
using Google.Protobuf;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.SelroLix;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;

namespace CoreStandIn;

public static unsafe class Program
{
    [StructLayout(LayoutKind.Sequential)]
    public struct StartupParams
    {
        public int ApiMajor;
        public int ApiMinor;
        public int ApiPatch;
        public CommandCallHandler executeSelroLixCommand;
    }

    static readonly CommandCallHandler Callback = HandleSelroLixCommand;
    static readonly RequestProtoBytesBuffer ResultBuffer = AllocResult;
    static readonly object Lock = new();
    static HardwareSetup _setup = new();
    static readonly Dictionary<string, ByteString> GlobalData = [];
    static byte[] _lastResult = [];
    static GCHandle _lastResultHandle;

    public static int Main(string[] args)
    {
        var setupArg = Array.IndexOf(args, "--setup");
        if (setupArg >= 0 && setupArg + 1 < args.Length)
            _setup = JsonParser.Default.Parse<HardwareSetup>(File.ReadAllText(args[setupArg + 1]));
        Console.WriteLine($"core stand-in: starting the gateway (API 0.1.0) returned {Start(0, 1, 0)}");
        string? line;
        while ((line = Console.ReadLine()) != null)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            try
            {
                var command = JsonParser.Default.Parse<GatewayCommand>(line);
                // The core hands its own setup on with a setup change; one given on the line becomes the core's setup.
                if (command.NotifySetupChanged is { } changed)
                    lock (GlobalData) { if (changed.HardwareSetup is null) changed.HardwareSetup = _setup.Clone(); else _setup = changed.HardwareSetup.Clone(); }
                Console.WriteLine($"GatewayCommand result: {HandleGatewayCommand(command)}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GatewayCommand failed: {ex.Message}");
            }
        }
        return 0;
    }

    /// <summary>Fills StartupParams with the given API version and the callback and starts the gateway.</summary>
    public static int Start(int major, int minor, int patch)
    {
        var startup = new StartupParams { ApiMajor = major, ApiMinor = minor, ApiPatch = patch, executeSelroLixCommand = Callback };
        var size = Marshal.SizeOf<StartupParams>();
        var buffer = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(startup, buffer, false);
            return Gateway.Startup(buffer, size);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    public static GatewayCommandResult? HandleGatewayCommand(GatewayCommand command)
    {
        var bytes = command.ToByteArray();
        fixed (byte* data = bytes)
        {
            lock (Lock)
            {
                _lastResult = [];
                if (!Gateway.HandleGatewayCommand(null, data, bytes.Length, ResultBuffer))
                    return null;
            }
        }
        return GatewayCommandResult.Parser.ParseFrom(_lastResult);
    }

    static void* AllocResult(void* context, int size)
    {
        if (_lastResultHandle.IsAllocated) _lastResultHandle.Free();
        _lastResult = new byte[size];
        _lastResultHandle = GCHandle.Alloc(_lastResult, GCHandleType.Pinned);
        return (void*)_lastResultHandle.AddrOfPinnedObject();
    }

    static readonly (string, ActionParameterType)[] Camera = [("Camera", ActionParameterType.Mediachannel)];
    static readonly (string, ActionParameterType)[] CameraSpeed = [.. Camera, ("Speed", ActionParameterType.Int)];

    /// <summary>The parameters of the core's actions; an action not named here takes its camera only.</summary>
    static readonly Dictionary<string, (string, ActionParameterType)[]> ActionParameters = new()
    {
        ["PanLeft"] = CameraSpeed, ["PanRight"] = CameraSpeed, ["TiltUp"] = CameraSpeed, ["TiltDown"] = CameraSpeed,
        ["ZoomIn"] = CameraSpeed, ["ZoomOut"] = CameraSpeed, ["FocusNear"] = CameraSpeed, ["FocusFar"] = CameraSpeed,
        ["PrePosCallUp"] = [.. Camera, ("Position", ActionParameterType.Int)],
        ["IPCameraRawCommand"] = [.. Camera, ("URL", ActionParameterType.Text), ("POST", ActionParameterType.Text)],
        ["IPCameraRawCommandEx"] = [.. Camera, ("URL", ActionParameterType.Text), ("HTTPRequestMethod", ActionParameterType.Text), ("HTTPMessageBody", ActionParameterType.Text)],
        ["CameraRAWOutput"] = [.. Camera, ("Output", ActionParameterType.Text), ("HTTPRequestMethod", ActionParameterType.Text), ("HTTPMessageBody", ActionParameterType.Text)],
        ["CodePlcRecordActionTourStart"] = [.. Camera, ("TourID", ActionParameterType.Int), ("TourName", ActionParameterType.Text)],
        ["CodePlcRecordActionSetOutput"] = [("Contact", ActionParameterType.Mediachannel), ("State", ActionParameterType.Int)],
    };

    /// <summary>The actions the core knows (the action library's codes, by name) with their parameters.</summary>
    static ActionInfosWrapper ActionInfos()
    {
        var infos = new ActionInfosWrapper();
        foreach (var name in Enum.GetNames<ActionCode.Code>())
        {
            var info = new ActionInfo { Name = name, Code = (int)Enum.Parse<ActionCode.Code>(name) };
            info.Parameters.Add(ActionParameters.GetValueOrDefault(name, Camera).Select(p => new ActionParameterInfo { Name = p.Item1, Type = p.Item2 }));
            infos.Actions.Add(info);
        }
        // The core's analytics actions: those that the gateway's predefined action mappings fill, with the parameters they fill.
        foreach (var mappings in SelroLixActionMappingConfigurationRoot.Default.SelroLixActionMappings.GroupBy(m => m.Action))
            infos.Actions.Add(new ActionInfo
            {
                Name = mappings.Key,
                Parameters = { mappings.SelectMany(m => m.ParameterTemplates.Keys).Distinct().Select(p => new ActionParameterInfo { Name = p, Type = AnalyticsParameterType(p) }) }
            });
        return infos;
    }

    static ActionParameterType AnalyticsParameterType(string name) => name switch
    {
        "Channel" => ActionParameterType.Channel,
        "TimeStamp" or "Time" or "Since" => ActionParameterType.Timestamp,
        "PositionX" or "PositionY" or "Confidence" => ActionParameterType.Double,
        "TotalCount" or "Age" or "VehicleClass" => ActionParameterType.Uint32,
        _ => ActionParameterType.String,
    };

    static bool HandleSelroLixCommand(void* context, void* commandWireData, int commandWireSize, RequestProtoBytesBuffer requestBuffer)
    {
        var command = SelroLixCommand.Parser.ParseFrom(new ReadOnlySpan<byte>(commandWireData, commandWireSize));
        Console.WriteLine($"SelroLixCommand: {command}");
        var result = new SelroLixCommandResult { Status = SelroLixCommandResult.Types.Status.Success };
        lock (GlobalData)
        {
            switch (command.ArgsCase)
            {
                case SelroLixCommand.ArgsOneofCase.GetConfiguration:
                    result.GetConfiguration = new GetConfigurationResult { HardwareSetup = _setup };
                    break;
                case SelroLixCommand.ArgsOneofCase.PushConfiguration:
                    _setup = command.PushConfiguration.HardwareSetup ?? new();
                    result.PushConfiguration = new PushConfigurationResult();
                    break;
                case SelroLixCommand.ArgsOneofCase.GetHardwareInfo:
                    // The core's licence: this stand-in hands out no serials.
                    result.GetHardwareInfo = new GetHardwareInfoResult();
                    break;
                case SelroLixCommand.ArgsOneofCase.GetActionInfos:
                    result.GetActionInfos = new GetActionInfosResult { Infos = ActionInfos() };
                    break;
                case SelroLixCommand.ArgsOneofCase.StoreGlobalData:
                    GlobalData[command.StoreGlobalData.Key] = command.StoreGlobalData.Bytes;
                    result.StoreGlobalData = new StoreGlobalDataResult();
                    break;
                case SelroLixCommand.ArgsOneofCase.ReadGlobalData:
                    result.ReadGlobalData = new ReadGlobalDataResult { Bytes = GlobalData.GetValueOrDefault(command.ReadGlobalData.Key, ByteString.Empty) };
                    break;
                case SelroLixCommand.ArgsOneofCase.ClearGlobalData:
                    GlobalData.Clear();
                    result.ClearGlobalData = new ClearGlobalDataResult();
                    break;
                case SelroLixCommand.ArgsOneofCase.GetAllGlobalData:
                    result.GetAllGlobalData = new GetAllGlobalDataResult { GlobalData = { GlobalData.Select(e => new GlobalDataEntry { Key = e.Key, Data = e.Value }) } };
                    break;
            }
        }

        var size = result.CalculateSize();
        result.WriteTo(new Span<byte>(requestBuffer(context, size), size));
        return true;
    }
}
