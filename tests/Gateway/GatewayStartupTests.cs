using System.Runtime.InteropServices;
using MeldaTro.Gateway.SelroLix;
using Xunit;

namespace BackEnd.Tests.Gateway;

public unsafe class GatewayStartupTests
{
    [StructLayout(LayoutKind.Sequential)]
    struct StartupParams
    {
        public int ApiMajor;
        public int ApiMinor;
        public int ApiPatch;
        public CommandCallHandler ExecuteSelroLixCommand;
    }

    static bool NoCore(void* context, void* data, int size, RequestProtoBytesBuffer buffer) => false;

    static int Start(int major, int minor, int patch)
    {
        var startup = new StartupParams { ApiMajor = major, ApiMinor = minor, ApiPatch = patch, ExecuteSelroLixCommand = NoCore };
        var size = Marshal.SizeOf<StartupParams>();
        var buffer = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(startup, buffer, false);
            return MeldaTro.Gateway.SelroLix.Gateway.Startup(buffer, size);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    [Theory]
    [InlineData(1, 0, 0)]
    [InlineData(0, 2, 0)]
    public void Startup_refuses_a_core_with_another_major_or_a_newer_minor_api(int major, int minor, int patch)
    {
        var ex = Assert.Throws<InvalidOperationException>(() => Start(major, minor, patch));
        Assert.Contains($"SelroLix: {major}.{minor}.{patch}", ex.Message);
    }

    [Fact]
    public void Gateway_commands_before_startup_are_refused()
    {
        Assert.Throws<InvalidOperationException>(() => MeldaTro.Gateway.SelroLix.Gateway.HandleGatewayCommand(null, null, 0, (c, s) => null));
    }
}
