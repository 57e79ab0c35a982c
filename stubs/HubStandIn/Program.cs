// Stands in for the hub server that the hub SDK (Alvezo.GHub.Sdk) talks to: OAuth user and service tokens,
// OpenID configuration and its signing keys, service registration (ServiceConnect / Ping /
// ServiceDisconnect), permissions batch, resources, system settings and the config store.
// Run: dotnet run --project stubs/HubStandIn -- --urls "http://127.0.0.1:15003;https://127.0.0.1:15004" [--User admin --Password admin]
// (https uses a self-signed certificate made at start.)
HubStandIn.Hub.Build(args).Run();
