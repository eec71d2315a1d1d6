using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using ApiServer;
using DeviceStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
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

        // Taps the element whose whole text (a tab title, a button without image) is text.
        public string Press(string text)
        {
            var m = Regex.Match(Phone.Screen, @"\[(\d+)\] " + Regex.Escape(text) + @"(?=\*?(\n| \[|$))");
            Assert.True(m.Success, $"no '{text}' on the screen:\n{Phone.Screen}");
            return Run("tap " + m.Groups[1].Value);
        }

        // The number of the nearest input element on or above (step -1) or below (step 1) the first line containing text:
        // the row, tap area or radio button that holds it.
        public int Near(string text, int step = -1)
        {
            var lines = Phone.Screen.Split('\n');
            int i = Array.FindIndex(lines, l => l.Contains(text));
            Assert.True(i >= 0, $"no '{text}' on the screen:\n{Phone.Screen}");
            while (!Regex.IsMatch(lines[i], @"\[\d+\]"))
                i += step;
            return int.Parse(Regex.Match(lines[i], @"\[(\d+)\]").Groups[1].Value);
        }

        public string TapNear(string text, int step = -1) => Run($"tap {Near(text, step)}");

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

        // Signs an existing account in through LoginPage; the tabs open.
        public string SignIn(string email, string password = "secret1")
        {
            Start();
            Press("button: Sign in");
            Type("entry (Email or username)", email);
            Type("entry (Password)", password);
            return Tap("button: Login");
        }

        // Runs change on the server's store under its gate, as a request (or another device's call) would.
        public T OnServer<T>(Func<Store, T> change)
        {
            Store.Gate.Wait();
            try
            {
                return change(Store);
            }
            finally
            {
                Store.Gate.Release();
            }
        }

        public void OnServer(Action<Store> change) => OnServer(s => { change(s); return 0; });

        public string Settings() => Tap("toolbar: Settings");

        // The Play tab's course search for phrase.
        public string FindCourse(string phrase)
        {
            Press("Play");
            TapNear("label: Search");
            return Run($"search {Number("search (")} {phrase}");
        }

        // The first course found for phrase, answered with choice and the background consent if it is asked.
        public string PlayCourse(string phrase, string choice = "Play golf with scoring")
        {
            FindCourse(phrase);
            Tap("row:");
            var screen = Run("answer " + choice);
            return screen.StartsWith("alert: Background location consent") ? Run("answer Consent") : screen;
        }

        // Opens a view from the GPS page's menu.
        public string Menu(string view)
        {
            Tap("button: Menu");
            return Run("answer " + view);
        }

        public void CloseGps()
        {
            Tap("button: Back");
            Run("answer Yes");
        }

        // The numbered canvas as drawn, in PNG.
        public byte[] Snap(int canvas)
        {
            var file = Path.Combine(DataDirectory, "snap.png");
            Run($"snap {canvas} {file}");
            return File.ReadAllBytes(file);
        }

        // A picture of one colour in the phone's storage; the command that makes it the photo picker's answer.
        public string Photo(int width, int height, SKColor colour)
        {
            var file = Path.Combine(DataDirectory, "photo.png");
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(colour);
                File.WriteAllBytes(file, SKImage.FromBitmap(bitmap).Encode().ToArray());
            }
            return "photo " + file;
        }

        public static int Rows(string screen) => Regex.Matches(screen, @"\] row:").Count;

        public void Dispose()
        {
            Phone.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(DataDirectory, true);
        }
    }

    // Accounts, rounds, follows and bags made through the web-API replacement, as another device would.
    static class Api
    {
        public const string Kestrel = "6f1c2a5e-3b7d-4c8e-9a10-2d4b6e8f0a11", Millbrook = "a3d5e7f9-1b2c-4d6e-8f01-3a5c7e9b1d22";
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri(ApiServerHost.Setting("ApiPath") + "/api/") };

        // Posts body (JSON, or the content given) with the session token.
        public static JsonElement Post(string path, object body, string token = null)
        {
            var m = new HttpRequestMessage(HttpMethod.Post, path) { Content = body as HttpContent ?? JsonContent.Create(body) };
            m.Headers.Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token);
            var r = Http.Send(m).EnsureSuccessStatusCode();
            return JsonDocument.Parse(r.Content.ReadAsStream()).RootElement;
        }

        // Registers an account (password "secret1"); returns its session token and user id.
        public static (string Token, Guid Id) Register(string email, string firstName = "Ann", string lastName = "Lee")
        {
            var r = Post("register", new { email, firstName, lastName, password = "secret1" });
            return (r.GetProperty("token").GetString(), r.GetProperty("userID").GetGuid());
        }

        // An 18-hole round rated 71.5 / 125 (9-hole: 35.5 / 125) with par 4 holes filled in by hole(h).
        public static void Round(string token, int daysAgo, Func<int, object> hole, string course = Kestrel, int holes = 18)
        {
            Post("score", new
            {
                scoreInformation = new
                {
                    courseId = course, courseName = course == Kestrel ? "Kestrel Hollow Golf Club" : "Millbrook Nine", roundDate = DateTime.Now.AddDays(-daysAgo),
                    holeTypeCode = holes == 18 ? "18" : "9O", playTypeCode = "ST", scoreTypeCode = "FL", courseRating = holes == 18 ? 71.5 : 35.5, slope = 125,
                    handicapEligible = true, scores = Enumerable.Range(1, holes).Select(hole).ToList()
                }
            }, token);
        }

        // Hole h: par 4, score 4 + over, 2 putts from 12, fairway hit on odd holes and missed left on even ones, green hit on odd holes.
        public static object Hole(int h, int over, int driveClub = 0, int approachClub = 0) => new
        {
            holeNumber = h, holeOrder = h, par = 4, handicap = h, score = 4 + over, putts = 2, fairway = 2 - h % 2, green = h % 2, driveClub, approachClub,
            driveDistance = driveClub == 0 ? (int?)null : 250, puttDistance = 12
        };

        // Puts clubs of the server's catalogue (by the end of their id) into the bag: (id end, description, distance, retired).
        public static void Bag(string token, params (string Id, string Description, int Distance, bool Retired)[] clubs)
        {
            Post("equipment", clubs.Select(c => new { equipmentID = "e0000000-0000-4000-8000-000000000" + c.Id, equipmentSubType = c.Description, distance = c.Distance, deleted = c.Retired }).ToList(), token);
        }
    }
}
