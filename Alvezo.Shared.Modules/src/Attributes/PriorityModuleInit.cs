/*
 * Numeric priority scales for module initialization and configuration registration, with
 * framework, user and end bands from 0 to 200, named aliases, and values outside that range.
 */
namespace Alvezo.Shared.Modules.Attributes
{
    public enum PriorityModuleInit
    {
        /// <summary>
        /// Invalid shares -1 with SystemServiceLowest, and FrameworkLowest shares 50 with
        /// UserHighest, so each pair compares equal.
        /// </summary>
        Invalid = -1,
        SystemServiceHighest = -200,
        SystemServiceLowest = -1,
        FrameworkHighest = 0,
        FrameworkCommands = 10,
        FrameworkMid = 25,
        FrameworkLowest = 50,
        UserHighest = 50,
        UserMid = 75,
        UserLowest = 100,
        EndHighest = 150,
        EndMid = 175,
        EndLowest = 200,
        First = SystemServiceHighest,
        StartBefore = -100,
        Higher = FrameworkCommands,
        ResourceSessionIntlModule = FrameworkMid,
    }

    public enum PriorityModuleRegisterConfig
    {
        /// <summary>
        /// Invalid sits at int.MinValue, below First (-200); Last at 1000 lies above every band.
        /// </summary>
        Invalid = int.MinValue,
        FrameworkHighest = 0,
        FrameworkMid = 25,
        FrameworkLowest = 50,
        UserHighest = 50,
        UserMid = 75,
        UserLowest = 100,
        EndHighest = 150,
        EndMid = 175,
        EndLowest = 200,
        First = -200,
        StartBefore = -100,
        Normal = UserMid,
        Application = UserLowest,
        AspNetFrontend = EndHighest,
        Background = EndMid,
        LastEntries = EndLowest,
        Last = 1000,
    }
}
