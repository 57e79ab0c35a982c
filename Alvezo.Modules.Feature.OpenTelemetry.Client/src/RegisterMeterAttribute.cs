/*
 * Attributes placed on module classes to declare meter and trace source names; the telemetry
 * client reads them from each enumerated module and subscribes those names.
 */
using System;
using System.Linq;

namespace Alvezo.Modules.Feature.OpenTelemetry.Client
{
    /// <summary>
    /// Should be used classes that registers
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RegisterMeterAttribute : Attribute
    {
        public string[] MeterNames { get; }

        /// <summary>
        /// Splits on commas, trimming names and dropping empty ones, so "A, B,,C" gives [A, B, C].
        /// </summary>
        public RegisterMeterAttribute(string meterNames) 
            => MeterNames = meterNames.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RegisterTraceAttribute : Attribute
    {
        public string[] MeterNames { get; }

        public RegisterTraceAttribute(string meterNames) 
            => MeterNames = meterNames.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }
}
