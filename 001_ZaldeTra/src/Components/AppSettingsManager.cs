/*
 * Loads an embedded JSON resource into a lazily created single instance and answers
 * colon-separated key paths against it. The constructor reads and parses the resource once and
 * swallows any failure, leaving _secrets null. The indexer walks the path one segment at a time
 * and returns the text of the last token, or an empty string when any step fails.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;

namespace ZaldeTra.Components
{
    public class AppSettingsManager
    {
        // lazy initialization
        private static AppSettingsManager _instance;
        private JObject _secrets;

        private const string Namespace = "ZaldeTra";
        private const string FileName = "appsettings.release.json";

        private AppSettingsManager()
        {
            try
            {
                // The resource name is the namespace and file name joined by a dot; if no such
                // resource exists the stream is null, StreamReader throws, and the catch below
                // absorbs it.
                using (var resStream = new StreamReader(typeof(AppSettingsManager).GetTypeInfo().Assembly.GetManifestResourceStream($"{Namespace}.{FileName}")))
                {
                    var jsonResult = resStream.ReadToEnd();
                    _secrets = JObject.Parse(jsonResult);
                }
            }
            catch (Exception e)
            {
                // unable to load appsettings json file
            }
        }

        public static AppSettingsManager Settings
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppSettingsManager();
                }
                return _instance;
            }
        }

        public string this[string name]
        {
            get
            {
                try
                {
                    // For example "Api:Key" reads _secrets["Api"] and then ["Key"] on that token.
                    var path = name.Split(':');
                    JToken token = _secrets[path[0]];
                    for (int i = 1; i < path.Length; i++)
                    {
                        token = token[path[i]];
                    }
                    return token.ToString();
                }
                catch (Exception e)
                {
                    // A missing segment gives a null token, so the next index or ToString throws
                    // and lands here; a null _secrets after a failed load ends here the same way.
                    return string.Empty;
                }
            }
        }
    }
}
