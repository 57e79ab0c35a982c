using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace MeldaTro.Gateway
{
    /// <summary>
    /// Tracks connected plugin loader clients by ID; only one client per ID can be registered at a
    /// time.
    /// </summary>
    internal sealed class PluginLoaderClientManager : IPluginLoaderClientManager
    {
        IServiceProvider _services;
		private readonly ConcurrentDictionary<Guid, IPluginLoaderClient> _clients;
		private readonly ILogger _logger;

		public PluginLoaderClientManager(ILogger<PluginLoaderClientManager> logger, IServiceProvider services)
		{
            _services = services;
			_clients = new ConcurrentDictionary<Guid, IPluginLoaderClient>();
			_logger = logger;
		}

		public IReadOnlyList<KeyValuePair<Guid, IPluginLoaderClient>> ConnectedClients => [.. _clients];

		public event ClientConnectedEventHandler? OnClientConnected;
		public event ClientConnectedEventHandler? OnBeforeClientConnected;
		public event ClientDisconnectedEventHandler? OnBeforeClientDisconnected;
		public event ClientDisconnectedEventHandler? OnClientDisconnected;

		public bool TryGetPluginLoaderClient(Guid id, [NotNullWhen(true)] out IPluginLoaderClient? pluginLoaderClient)
		{
			return _clients.TryGetValue(id, out pluginLoaderClient);
		}

		/// <summary>
		/// Returns the new client, or null when a client with this ID is already connected.
		/// </summary>
		public IPluginLoaderClient? ClientConnected(
            Guid id, 
            PluginLoader.RegisterParameters parameters)
		{
			PluginLoaderClient.ContinueCommands(_logger);

			IPluginLoaderClient? client = null;
			bool isReconnect = false;

			// The add factory runs only when the ID is absent, so client stays null for a
			// duplicate ID and no connect events fire for it.
			_clients.AddOrUpdate(
				id,
				_ =>
				{
                    client = ActivatorUtilities.CreateInstance<PluginLoaderClient>(_services, id, parameters);
					client.Disconnected += ClientDisconnected;
					isReconnect = client.OnConnect();

					_logger.LogInformation(
						"Client ({ClientId}): Connected (re-connect: {IsReconnect})", id, isReconnect);

					return client;
				},
				(_, existing) =>
				{
					_logger.LogWarning("Connection refused. There is already a PluginLoader client with ID {id} connected to the server.", id);
					return existing;
				}
			);
			// Events fire outside AddOrUpdate so handlers never run inside the dictionary's
			// update.
			if (client is not null)
			{
				OnBeforeClientConnected?.Invoke(client, isReconnect);
				OnClientConnected?.Invoke(client, isReconnect);
			}
			return client;
		}

		/// <summary>
		/// Each cleanup step is wrapped so a throwing Disconnect or unsubscribe never stops the
		/// client from being removed.
		/// </summary>
		private void ClientDisconnected(IPluginLoaderClient client)
		{
			try { client.Disconnect(); } catch (Exception ex) { _logger.LogError(ex, "Exception in client.Disconnect()"); }
			try { client.Disconnected -= ClientDisconnected; } catch (Exception ex) { _logger.LogError(ex, "Exception in client.Disconnected -= ClientDisconnected"); }

			PluginLoaderClient.CancelCurrentAndStopFutureCommands(_logger);

			// TryRemove guards against raising the disconnect events twice for the same client.
			if (_clients.TryRemove(client.Id, out _))
			{
				_logger.LogInformation("Client ({ClientId}): Disconnected", client.Id);

				OnBeforeClientDisconnected?.Invoke(client);
				OnClientDisconnected?.Invoke(client);
			}
		}
	}
}
