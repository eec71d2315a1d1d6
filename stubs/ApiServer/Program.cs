// Replacement for the app's web service: an ASP.NET Core minimal API on the address the app's appsettings.release.json names.
using System;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public static class ApiServerHost
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { IncludeFields = true };

        // A value of the app's appsettings.release.json, copied beside this assembly.
        public static string Setting(string key) =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.release.json"))).RootElement.GetProperty(key).GetString();

        // Starts the server on url (e.g. http://127.0.0.1:5180); StopAsync ends it. The Store is app.Services.GetRequiredService<Store>().
        public static WebApplication Start(string url)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.IncludeFields = true);
            var store = new Store();
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            Endpoints.Map(app, store, new Uri(Setting("PortraitPath")).AbsolutePath.TrimStart('/'), new Uri(Setting("PhotoPath")).AbsolutePath.TrimStart('/'));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var i = Array.IndexOf(args, "--urls");
            var url = i >= 0 && i + 1 < args.Length ? args[i + 1] : ApiServerHost.Setting("ApiPath");
            var app = ApiServerHost.Start(url);
            Console.WriteLine("ApiServer listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
