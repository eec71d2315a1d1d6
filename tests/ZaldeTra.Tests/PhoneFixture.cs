using System;
using System.IO;
using ApiServer;
using DeviceStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The app and the phone stand-in keep process-wide state (one app, one main loop), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldeTra.Tests
{
    // The web-API replacement on the app's own ApiPath and a phone with a fresh app-data folder; the app starts on it
    // as on a phone, through its launcher activity.
    public sealed class PhoneFixture : IDisposable
    {
        readonly WebApplication server;

        public PhoneFixture()
        {
            server = ApiServerHost.Start(ApiServerHost.Setting("ApiPath"));
            Store = server.Services.GetRequiredService<Store>();
            DataDirectory = Path.Combine(Path.GetTempPath(), "zaldetra-test-" + Guid.NewGuid().ToString("N"));
            Phone = new Phone(DataDirectory);
        }

        public string DataDirectory { get; }
        public Phone Phone { get; }
        public Store Store { get; }

        public string Start()
        {
            Phone.Start();
            return Phone.Screen;
        }

        public string Run(string command) => Phone.Run(command);

        public void Dispose()
        {
            Phone.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(DataDirectory, true);
        }
    }
}
