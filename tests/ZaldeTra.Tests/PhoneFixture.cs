using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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

        // The number of the first input element on the screen whose line contains text.
        public int Number(string text)
        {
            var line = Phone.Screen.Split('\n').FirstOrDefault(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]"));
            Assert.True(line != null, $"no element '{text}' on the screen:\n{Phone.Screen}");
            return int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }

        public string Tap(string text) => Run($"tap {Number(text)}");

        public string Type(string text, string value) => Run($"type {Number(text)} {value}");

        // Signs up a new account through LoginPage as a user does; the tabs open.
        public string SignUp(string email, string firstName = "Ann", string lastName = "Lee", string password = "secret1")
        {
            Start();
            Tap("button: Sign up");
            Type("entry (Email)", email);
            Type("entry (First name)", firstName);
            Type("entry (Last name)", lastName);
            Type("entry (Password)", password);
            return Tap("button: Create account");
        }

        public void Dispose()
        {
            Phone.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(DataDirectory, true);
        }
    }
}
