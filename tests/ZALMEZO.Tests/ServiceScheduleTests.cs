using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZALMEZO.Tests;

/// <summary>
/// The Windows service's timer job, run as the real program with its clock set by faketime (the
/// rule reads the local time) against an HTTP stand-in of the API's two routes.
/// </summary>
public class ServiceScheduleTests
{
    internal static readonly string ServiceBuild = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "ZALMEZO.WindowsService", "bin", "Debug", "net10.0"));

    /// <summary>
    /// Runs the service from 15:00:02 for two timer ticks with these schedule settings; gives the
    /// number of settings reads and of RemoveOldDevices calls it made.
    /// </summary>
    static async Task<(int Reads, int Removals, string Body)> Run(int hour, int zone)
    {
        var folder = Directory.CreateTempSubdirectory("zalmezo-service-").FullName;
        foreach (var file in Directory.GetFiles(ServiceBuild))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var config = Path.Combine(folder, "ZALMEZO.WindowsService.dll.config");
        File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:5080/api", $"http://127.0.0.1:{port}/api"));

        int reads = 0, removals = 0;
        string body = null;
        using var api = new HttpListener();
        api.Prefixes.Add($"http://127.0.0.1:{port}/");
        api.Start();
        _ = Task.Run(async () =>
        {
            while (api.IsListening)
            {
                var context = await api.GetContextAsync();
                var answer = "{}";
                if (context.Request.Url.AbsolutePath.EndsWith("/zalmezo/Settings/GetExchangeSettings"))
                {
                    Interlocked.Increment(ref reads);
                    answer = $"{{\"isOk\":true,\"data\":{{\"exchangeScheduleJobSettingsItem\":{{\"isActive\":true,\"hour\":{hour},\"zone\":{zone}}},\"excahngeOldDeviceDeleteSettingsItem\":{{\"month\":6}}}}}}";
                }
                else if (context.Request.Url.AbsolutePath.EndsWith("/zalmezo/Exchange/RemoveOldDevices"))
                {
                    Interlocked.Increment(ref removals);
                    body = new StreamReader(context.Request.InputStream).ReadToEnd();
                }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        });

        var start = new ProcessStartInfo("faketime", $"-f \"@{DateTime.Today:yyyy-MM-dd} 15:00:02\" dotnet ZALMEZO.WindowsService.dll") { WorkingDirectory = folder };
        start.Environment["TMPDIR"] = folder;
        start.Environment["ZALMEZO_SERVICES_DIR"] = folder;
        using var service = Process.Start(start);
        await Task.Delay(TimeSpan.FromSeconds(40));
        service.Kill(true);
        api.Stop();
        return (reads, removals, body);
    }

    [Fact]
    public async Task AtTheSettingsHourAndZone_TheOldDevicesAreRemovedOnceAnHour_AtAnotherHourNot()
    {
        var afternoon = Run(3, 1);
        var morning = Run(3, 0);

        var (reads, removals, body) = await afternoon;
        Assert.True(reads >= 2, $"{reads} reads");
        Assert.Equal(1, removals);
        Assert.Contains("\"Month\":6", body);
        Assert.Equal(0, (await morning).Removals);
    }
}
