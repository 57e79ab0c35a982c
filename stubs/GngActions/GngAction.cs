// Stands in for the action objects of the core's action library (namespace ALVEZO.Gng.Actions), written from MeldaTro.Gateway.SelroLix's
// callers (the older GngAction overloads of ActionToGrpcMapping and CameraControlActionAnalyzer).
using ALVEZO.Gng.PLC;
using MeldaTro.Gateway;

namespace ALVEZO.Gng.Actions;

/// <summary>
/// An action with its code and named, typed parameters.
/// </summary>
public class GngAction
{
    public ActionCode.Code ActionCode { get; set; }

    public Dictionary<string, TParameter> Parameters { get; } = [];

    public class TParameter(ParameterType parameterType, object value)
    {
        public ParameterType ParameterType { get; } = parameterType;

        public int AsNumeric32Bit() => Convert.ToInt32(value);

        public string AsString() => value.ToString() ?? string.Empty;

        public ActionStringParser.MediaChannel AsMediaChannel() => (ActionStringParser.MediaChannel)value;
    }
}
