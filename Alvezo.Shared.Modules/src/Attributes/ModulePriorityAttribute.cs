/*
 * Marks a class or struct, at most once, with a module init priority and a configuration
 * registration priority.
 */
namespace Alvezo.Shared.Modules.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class ModulePriorityAttribute(
        PriorityModuleInit initPriority,
        PriorityModuleRegisterConfig configurePriority) : Attribute
    {
        /// <summary>
        /// Invalid pairs the two enums' Invalid members (-1 and int.MinValue); Default pairs both
        /// UserMid values (75).
        /// </summary>
        public static (PriorityModuleInit Init, PriorityModuleRegisterConfig Config) Invalid =
            new(PriorityModuleInit.Invalid, PriorityModuleRegisterConfig.Invalid);

        public static (PriorityModuleInit Init, PriorityModuleRegisterConfig Config) Default =
            new(PriorityModuleInit.UserMid, PriorityModuleRegisterConfig.UserMid);
    }
}
