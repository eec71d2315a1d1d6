// Stand-in for the phone, as a console: it starts the app and prints the screen after each command read from stdin.
using System;
using System.IO;

namespace DeviceStandIn
{
    /// <summary>
    /// Runs each stdin line as a command and prints the settled screen; a failing command prints
    /// only its message.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--data");
            string data = i >= 0 && i + 1 < args.Length ? args[i + 1] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zaldetra-device");
            using (var phone = new Phone(data))
            {
                phone.OutputWritten += line => Console.WriteLine(">> " + line);
                phone.Start();
                Console.Write(phone.Screen);
                string command;
                while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
                {
                    try
                    {
                        Console.WriteLine("----");
                        Console.Write(phone.Run(command));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("? " + e.Message);
                    }
                }
            }
        }
    }
}
