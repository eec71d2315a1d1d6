// Stand-in hooks of the Xamarin.Essentials replacement through which the device stand-in (stubs/Device) plays the phone; the app never touches them.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    public static class PhoneStandIn
    {
        public static string AppDataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "phone-appdata");   // FileSystem.AppDataDirectory returns it
        public static Action<string> Output { get; set; } = Console.WriteLine;   // what the phone shows/opens outside the app
        public static Location LastKnownLocation { get; set; }          // the latest `geo fix`; null = no fix yet
        public static PermissionStatus LocationPermission { get; set; } = PermissionStatus.Granted;   // a user grants it; a test may deny
        public static PermissionStatus ContactsPermission { get; set; } = PermissionStatus.Granted;
        public static string NextPhotoFile { get; set; }                // file the next photo pick/capture returns
        public static List<Contact> Contacts { get; } = new List<Contact>();
    }
}
