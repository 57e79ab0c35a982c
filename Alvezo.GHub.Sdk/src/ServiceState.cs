/*
 * Two immutable records each pair a health-state value with a text message, one for services and
 * one for resources.
 */
using Alvezo.GHub.Sdk.Utils;

namespace Alvezo.GHub.Sdk;

public record ServiceStateMessage(ServiceHealthState State, string Message);

public record ResourceStateMessage(ResourceHealthState State, string Message);
