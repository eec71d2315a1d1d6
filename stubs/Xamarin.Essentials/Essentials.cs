// Stand-in for the Xamarin.Essentials package: device APIs answered from PhoneStandIn's hooks, and what the phone opens printed through PhoneStandIn.Output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(PhoneStandIn.AppDataDirectory).FullName;
    }

    public static class Preferences
    {
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static JsonObject Load() => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject();

        static T GetValue<T>(string key, T defaultValue) => Load().TryGetPropertyValue(key, out var v) && v != null ? v.GetValue<T>() : defaultValue;

        static void SetValue<T>(string key, T value)
        {
            var o = Load();
            if (value == null)
                o.Remove(key);
            else
                o[key] = JsonValue.Create(value);
            File.WriteAllText(FilePath, o.ToJsonString());
        }

        public static string Get(string key, string defaultValue) => GetValue(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => GetValue(key, defaultValue);
        public static int Get(string key, int defaultValue) => GetValue(key, defaultValue);
        public static void Set(string key, string value) => SetValue(key, value);
        public static void Set(string key, bool value) => SetValue(key, value);
        public static void Set(string key, int value) => SetValue(key, value);
        public static bool ContainsKey(string key) => Load().ContainsKey(key);

        public static void Remove(string key)
        {
            var o = Load();
            o.Remove(key);
            File.WriteAllText(FilePath, o.ToJsonString());
        }
    }

    public enum PermissionStatus
    {
        Unknown, Denied, Disabled, Granted, Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal abstract PermissionStatus Status { get; }
        }

        public class LocationWhenInUse : BasePermission
        {
            internal override PermissionStatus Status => PhoneStandIn.LocationPermission;
        }

        public class LocationAlways : LocationWhenInUse
        {
        }

        public class ContactsRead : BasePermission
        {
            internal override PermissionStatus Status => PhoneStandIn.ContactsPermission;
        }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(new T().Status);

        /// <summary>
        /// Shows no prompt and never changes the status: it reports the value held in PhoneStandIn,
        /// whereas the package asks the user and returns the answer.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new()
        {
            var status = new T().Status;
            PhoneStandIn.Output($"permission {typeof(T).Name}: {status}");
            return Task.FromResult(status);
        }
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default, Lowest, Low, Medium, High, Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Both calls return PhoneStandIn.LastKnownLocation, which is null before any location is
        /// set, and ignore the requested accuracy. The package's GetLocationAsync takes a new
        /// reading from the device.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync(null);

        // As the package does, a location needs the location permission; without it the call fails.
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => PhoneStandIn.LocationPermission == PermissionStatus.Granted
            ? Task.FromResult(PhoneStandIn.LastKnownLocation) : Task.FromException<Location>(new UnauthorizedAccessException("Location permission was not granted"));
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            PhoneStandIn.Output(string.Format(CultureInfo.InvariantCulture, "map: {0},{1} {2}", location.Latitude, location.Longitude, options?.Name));
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => PhoneStandIn.Output($"dial: {number}");
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred, External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            PhoneStandIn.Output($"browser: {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            PhoneStandIn.Output($"open: {uri}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            PhoneStandIn.Output($"email to {string.Join(", ", message.To ?? new List<string>())}: {message.Subject} / {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class SmsMessage
    {
        public List<string> Recipients { get; set; }
        public string Body { get; set; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            PhoneStandIn.Output($"sms to {string.Join(", ", message.Recipients ?? new List<string>())}: {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class ContactPhone
    {
        public string PhoneNumber { get; set; }
    }

    public class ContactEmail
    {
        public string EmailAddress { get; set; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }
        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
        public List<ContactEmail> Emails { get; set; } = new List<ContactEmail>();
    }

    public static class Contacts
    {
        public static Task<IEnumerable<Contact>> GetAllAsync() => Task.FromResult<IEnumerable<Contact>>(PhoneStandIn.Contacts.ToList());
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        /// <summary>
        /// No picker or camera opens. The result is whatever NextPhotoFile holds, and it is cleared
        /// after one use.
        /// </summary>
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Take("photo picked");

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Take("photo taken");

        static Task<FileResult> Take(string what)
        {
            var file = PhoneStandIn.NextPhotoFile;
            PhoneStandIn.NextPhotoFile = null;
            PhoneStandIn.Output($"{what}: {file ?? "(none)"}");
            return Task.FromResult(file == null ? null : new FileResult(file));
        }
    }

    /// <summary>
    /// Fixed values for one phone screen; the package reports the real display's size and density.
    /// </summary>
    public class DisplayInfo
    {
        public double Width { get; } = 1080;
        public double Height { get; } = 2340;
        public double Density { get; } = 3;
    }

    public static class DeviceDisplay
    {
        static bool keepScreenOn;

        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo();

        public static bool KeepScreenOn
        {
            get => keepScreenOn;
            set
            {
                keepScreenOn = value;
                PhoneStandIn.Output($"keep screen on: {value}");
            }
        }
    }

    public enum DevicePlatform
    {
        Unknown, Android, iOS
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android here; the package reports the platform the app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => PhoneStandIn.Output("app settings opened");
    }

    public class WebAuthenticatorResult
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public static class WebAuthenticator
    {
        /// <summary>
        /// Opens no browser. It follows the HTTP redirects itself until one lands on the callback
        /// scheme, then reads that URL's query string into Properties. Any failure, such as a
        /// response without a Location header, becomes a TaskCanceledException, the exception the
        /// package raises when the user cancels sign-in.
        /// </summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            PhoneStandIn.Output($"browser: {url}");
            try
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    for (var current = url; ;)
                    {
                        using (var response = await client.GetAsync(current))
                        {
                            current = new Uri(current, response.Headers.Location ?? throw new InvalidOperationException("no redirect"));
                        }
                        if (current.Scheme == callbackUrl.Scheme)
                        {
                            var result = new WebAuthenticatorResult();
                            foreach (var pair in current.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
                            {
                                var kv = pair.Split('=', 2);
                                result.Properties[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                            }
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TaskCanceledException("sign-in cancelled", ex);
            }
        }
    }
}
