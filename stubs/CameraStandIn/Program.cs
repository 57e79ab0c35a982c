// Stands in for a camera (a device): starts the stand-in on this machine until Ctrl+C.
// Usage: dotnet run --project stubs/CameraStandIn -- [--http-port 8080] [--rtsp-port 8554] [--user admin] [--password admin]
using CameraStandIn;

string Arg(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
await using var camera = new Camera(Arg("--user", "admin"), Arg("--password", "admin"));
await camera.StartAsync(int.Parse(Arg("--http-port", "8080")), int.Parse(Arg("--rtsp-port", "8554")));
Console.WriteLine($"Camera stand-in: ONVIF http://127.0.0.1:{camera.HttpPort}/onvif/device_service, RTSP rtsp://127.0.0.1:{camera.RtspPort}/stream1");
Console.WriteLine($"Raise the digital input: GET http://127.0.0.1:{camera.HttpPort}/standin/input?state=true; requests seen: /standin/requests");
var done = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.TrySetResult(); };
await done.Task;
