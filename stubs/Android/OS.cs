// Stand-in for Android.OS, Android.Runtime, Android.Util and Java.Lang of the Android OS (Mono.Android).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public override string ToString() => "Bundle[{" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}]";
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The SDK level here is always Tiramisu (33). Android reports the device's own API
            /// level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The app's resource ids are final here; there are no library resources to renumber.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    // Log lines go to stderr, as logcat is apart from the screen.
    public static class Log
    {
        static void Write(char level, string tag, string msg) => Console.Error.WriteLine($"{level}/{tag}: {msg}");

        public static void Debug(string tag, string msg) => Write('D', tag, msg);
        public static void Error(string tag, string msg) => Write('E', tag, msg);
        public static void Info(string tag, string msg) => Write('I', tag, msg);
        public static void Verbose(string tag, string msg) => Write('V', tag, msg);
        public static void Warn(string tag, string msg) => Write('W', tag, msg);
    }
}

namespace Java.Lang
{
    public class Object
    {
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}
