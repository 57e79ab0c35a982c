/*
 * Base for history entries that stamps each new entry with the current UTC time when it is
 * constructed.
 */
using Alvezo.Apis.RemotePluginManagement;
using RemotePluginGateway.API.Service;
using System;

namespace RemotePluginGateway.Controllers.History;

internal abstract class HistoryEntryBase : IHistoryEntry
{
    public DateTimeOffset Time { get; }
    public HistoryEntryBase()
    {
        Time = DateTimeOffset.UtcNow;
    }
}
