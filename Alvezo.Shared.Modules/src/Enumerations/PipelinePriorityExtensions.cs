/*
 * Shifts a PipelinePriority by a step, building priorities that sort after or before a reference
 * value.
 */
namespace Alvezo.Shared.Modules.Enumerations
{
    public static class PipelinePriorityExtensions
    {
        public static PipelinePriority After(this PipelinePriority priority, int step = 500)
        {
            // For example, a priority of 1000 becomes 1500 with the default step. Checked
            // arithmetic throws OverflowException instead of wrapping at the int bounds.
            return (PipelinePriority)checked((int)priority + step);
        }

        /// <param name="priority">The reference priority.</param>
        /// <returns>Calculated Priority based on step</returns>
        public static PipelinePriority Before(this PipelinePriority priority, int step = 500)
        {
            return (PipelinePriority)checked((int)priority - step);
        }
    }
}
