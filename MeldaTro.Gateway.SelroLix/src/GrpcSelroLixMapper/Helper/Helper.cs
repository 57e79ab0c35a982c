/*
 * Defines the data for a plugin mapping: a packed struct that carries pointer and length pairs for
 * a module id and a command payload, plus settings classes that link global resource numbers to
 * remote modules. PluginMapperSettings keeps modules in three lists, for image, IO and PTZ. Its
 * lookups pick a list by resource type and return the first module whose assigned resources
 * contain a matching global number. ModuleSettings then narrows the search within one module to a
 * single assigned resource entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

namespace GrpcSelroLixMapper.Helper
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the fields in declaration order with no padding
    /// between them, so reordering or retyping a field changes the memory layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MappedCommandDataHolder
    {
        public nint ModuleIdPtr;
        public int ModuleIdLen;
        public nint MappedCommandDataPtr;
        public int MappedCommandDataLen;
        public int MappedCommandDataType;

        // Default initializer
        public MappedCommandDataHolder()
        {
            // Zero pointers with zero lengths mean a fresh holder points at no buffers.
            ModuleIdPtr = IntPtr.Zero;
            ModuleIdLen = 0;
            MappedCommandDataPtr = IntPtr.Zero;
            MappedCommandDataLen = 0;
            MappedCommandDataType = -1;
        }

        /// <summary>
        /// Sets the same empty pointers and lengths as the default constructor, but stores the
        /// enum's integer value as the data type instead of -1.
        /// </summary>
        public MappedCommandDataHolder(CommandDataType type)
        {
            ModuleIdPtr = IntPtr.Zero;
            ModuleIdLen = 0;
            MappedCommandDataPtr = IntPtr.Zero;
            MappedCommandDataLen = 0;
            MappedCommandDataType = (int)type;
        }
    }

    public class SelroLixIdNodeIdModuleIdTrippel
    {
        public int GlobalNumber { get; set; }
        public Guid SelroLixNodeId { get; set; }
        public Guid ModuleId { get; set; }
    }

    public class MediaChannel
    {
        public int GlobalNumber { get; set; }
        public Guid MediaChannelNode { get; set; }
    }

    public class MediaChannelSettings
    {
        public IList<MediaChannel>? MediaChannels { get; set; }
    }
    public class SettingField
    {
        public string? Parameter { get; set; }
        public object? Value { get; set; }
    }
    public class ModuleSettings
    {
        public Guid ModuleId { get; set; }
        public MeldaTro.Gateway.Protobuf.PluginModuleType RemoteModuleType { get; set; }
        /// <summary>
        /// Starts as an empty list, so a lookup on a new instance returns null instead of throwing.
        /// </summary>
        public List<RessourceMappingParams> AssignedRessources { get; set; } = new List<RessourceMappingParams>();
        public RessourceMappingParams? FindAssignedRessourceByGlobalNo(int globalNumber, RessourceType ressourceType)
        {
            // The resource type is stored as an int, so the enum is cast before comparing. Both
            // the global number and the type must match, and the first entry in list order is
            // returned.
            return AssignedRessources?.Where(x => x.GlobalNumber == globalNumber && x.MappedRessourceType == (int)ressourceType).FirstOrDefault();
        }
    }
    public class RessourceMappingParams
    {
        public int GlobalNumber {  get; set; }
        public int RemoteNumber { get; set; }
        /// <summary>
        /// Holds a RessourceType as its integer value, and every lookup in this file compares it
        /// against the cast enum.
        /// </summary>
        public int MappedRessourceType { get; set; }
        public Guid RemoteModuleGuid { get; set; }
        public Guid SelroLixResourceGuid { get; set; }
        public long MappedId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }   
    }
    public class PluginMapperSettings
    {
        public Guid RemotePluginId { get; set; }
        public List<ModuleSettings> ImageModules { get; set; } = new List<ModuleSettings>();
        public List<ModuleSettings> IOModules { get; set; } = new List<ModuleSettings>();
        public List<ModuleSettings> PTZModules { get; set; } = new List<ModuleSettings>();
        public ModuleSettings? FindModuleSettingsByGlobalNumber(int globalNumber, RessourceType ressourceType)
        {
            // rtInput and rtOutput both search IOModules, but each is still filtered by its own
            // type. Any other type returns null without searching.
            switch (ressourceType)
            {
                case RessourceType.rtVideo:
                    // The comparison with true turns a null AssignedRessources, which makes the ?.
                    // chain yield null, into false, so that module is skipped.
                    return ImageModules?.Where(x => x.AssignedRessources?.Any(y => y.GlobalNumber == globalNumber && y.MappedRessourceType == (int)ressourceType) == true).FirstOrDefault();

                case RessourceType.rtInput:
                case RessourceType.rtOutput:
                    return IOModules?.Where(x => x.AssignedRessources?.Any(y => y.GlobalNumber == globalNumber && y.MappedRessourceType == (int)ressourceType) == true).FirstOrDefault();

                case RessourceType.rtPTZ:
                    return PTZModules?.Where(x => x.AssignedRessources?.Any(y => y.GlobalNumber == globalNumber && y.MappedRessourceType == (int)ressourceType) == true).FirstOrDefault();

                default:
                    return null;
            }
        }

        public ModuleSettings? FindImageModuleByGlobalNumber(int globalNumber)
        {
            // The video type is fixed here instead of being passed in, so this only finds what is
            // stored with MappedRessourceType rtVideo (0).
            return ImageModules?.Where(x => 
                x.AssignedRessources?.Any(y => y.GlobalNumber == globalNumber && y.MappedRessourceType == (int)RessourceType.rtVideo) == true
            ).FirstOrDefault();
        }
        public ModuleSettings? FindIOModuleByGlobalNumber(int globalNumber, RessourceType ressourceType)
        {
            return IOModules?.Where(x => x.AssignedRessources?.Any(y => y.GlobalNumber == globalNumber && y.MappedRessourceType == (int)ressourceType) == true).FirstOrDefault();
        }

        public ModuleSettings? FindPTZModuleByGlobalNumber(int globalNumber)
        {
            // Matches on the global number alone, whatever MappedRessourceType the resource has.
            return PTZModules?.Where(x =>
                x.AssignedRessources?.Any(y => y.GlobalNumber == globalNumber) == true
            ).FirstOrDefault();
        }
    }
}
