// Stand-in for the MonkeyCache.FileStore package: each entry is a file in the app-data folder, with its expiry time in a file beside it.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using MonkeyCache;

namespace MonkeyCache
{
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
        bool IsExpired(string key);
        bool Exists(string key);
        void Empty(params string[] key);
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        public static string ApplicationId { get; set; }

        public static IBarrel Current { get; } = new Barrel();

        static string PathOf(string key)
        {
            var dir = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, ApplicationId);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Uri.EscapeDataString(key));
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var path = PathOf(key);
            if (data is byte[] bytes)
                File.WriteAllBytes(path, bytes);
            else
                File.WriteAllText(path, JsonConvert.SerializeObject(data));
            File.WriteAllText(path + ".expires", DateTime.UtcNow.Add(expireIn).Ticks.ToString(CultureInfo.InvariantCulture));
        }

        public T Get<T>(string key)
        {
            var path = PathOf(key);
            if (!File.Exists(path))
                return default;
            if (typeof(T) == typeof(byte[]))
                return (T)(object)File.ReadAllBytes(path);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        public bool IsExpired(string key)
        {
            var path = PathOf(key) + ".expires";
            return !File.Exists(path) || long.Parse(File.ReadAllText(path), CultureInfo.InvariantCulture) < DateTime.UtcNow.Ticks;
        }

        public bool Exists(string key)
        {
            return File.Exists(PathOf(key));
        }

        public void Empty(params string[] key)
        {
            foreach (var k in key)
            {
                File.Delete(PathOf(k));
                File.Delete(PathOf(k) + ".expires");
            }
        }
    }
}
