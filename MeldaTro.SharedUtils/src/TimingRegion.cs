/*
 * Times a using block: the stopwatch starts on construction, and Dispose stops it and passes the
 * elapsed time to the report callback, which by default logs it with the label.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace MeldaTro.SharedUtils;

public class TimingRegion : IDisposable
{
  private readonly Stopwatch _sw = new();
  private readonly Action<TimeSpan> _report;

  public TimingRegion(string label, ILogger logger, LogLevel level = LogLevel.Debug)
    : this(t => logger.Log(level, "{label} took {time}", label, t))
  {
  }

  public TimingRegion(Action<TimeSpan> report)
  {
    _report = report;
    _sw.Start();
  }

  public void Dispose()
  {
    _sw.Stop();
    _report(_sw.Elapsed);
  }
}
