/*
 * Starts the app by filling static service fields from DependencyService, setting up shadow
 * rendering and the file cache id, storing the database path, and picking the first page from a
 * saved session token. With a token, the tabbed landing page is shown inside a navigation stack
 * while a user refresh runs without being awaited; without one, the login page is shown. Incoming
 * score links become a round id passed to ViewScore. UpdateUserInfoAsync uses DB_PATH, which the
 * constructor sets before calling it.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

using ZaldeTra.Components;
using ZaldeTra.Forms;
using System.Threading.Tasks;
using ZaldeTra.Interfaces;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using SQLite;
using Newtonsoft.Json;
using Sharpnado.Shades;
using MonkeyCache.FileStore;

namespace ZaldeTra
{
    public partial class App : Application
    {
        /// <summary>
        /// These static handles are only assigned in the constructor, so static members that use
        /// them, such as UpdateUserInfoAsync, need an App instance to exist first.
        /// </summary>
        public static ILogInterface Log;
        public static IClickSoundService Effect;
        public static IAppStatusService Status;
        public static OSAppTheme CurrentTheme;
        public static IFirebaseAnalyticsService Analytics;

        public App(string dbPath)
        {
            InitializeComponent();

            Log = DependencyService.Get<ILogInterface>();
            Effect = DependencyService.Get<IClickSoundService>();
            Status = DependencyService.Get<IAppStatusService>();
            Analytics = DependencyService.Get<IFirebaseAnalyticsService>();

            CurrentTheme = Current.RequestedTheme;

            //Enable rounders shadows
            Initializer.Initialize(false);
            // Barrel uses this id to name its file cache storage, so changing it points the cache
            // somewhere else.
            Barrel.ApplicationId = "BrariViaGPS_FileCache";

            DB_PATH = dbPath;

            // The empty default means a missing key and a stored empty string both lead to the
            // login page.
            string sessionToken = Preferences.Get("session_token", "");
            if (string.IsNullOrEmpty(sessionToken))
            {
                Log.Info("App.xaml.cs", "New App Login");
                MainPage = new LoginPage();
            }
            else
            {
                //Go get an update on the user state, push it into the db
                UpdateUserInfoAsync(sessionToken, true);

                Analytics.LogEvent("user_existing_session");

                Navigation = new NavigationPage(new TabLandingPage());
                Log.Info("App.xaml.cs", "Existing App Login");
                MainPage = Navigation;
            }
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
            // The message type and the string key must both match what subscribers registered for.
            MessagingCenter.Send(new OnResumeNotificationMessage(), "OnResumeNotificationMessage");
        }

        /// <summary>
        /// This handles iOS universal URL posting and Android's app links
        /// </summary>
        /// <param name="uri"></param>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // A bad id makes new Guid throw. That exception and any other are logged, and the link
            // is ignored.
            try
            {
                //Currently this only handles Universal Links for the view score page. Will need to edit if RoundId changes
                //on the actual page.
                if (uri.Host.EndsWith("brarivia.com", StringComparison.OrdinalIgnoreCase)
                    && uri.LocalPath != null && uri.LocalPath.ToLower().StartsWith("/game/viewscore/"))
                {
                    // The path is lowercased first, so "/Game/ViewScore/{id}" and
                    // "/game/viewscore/{id}" both leave just the id text.
                    string roundId = uri.LocalPath.ToLower().Replace("/game/viewscore/", "");
                    ViewScore(new Guid(roundId));
                }
            }
            catch (Exception e)
            {
                Log.Error("App.xaml.cs", e.Message);
            }
        }

        /// <summary>
        /// Because this is async void, OnAppLinkRequestReceived returns before the page has loaded.
        /// </summary>
        public async void ViewScore(Guid roundId)
        {
            ViewScorePage page = new ViewScorePage();
            bool success = await page.InitializePage(roundId);

            // When InitializePage reports false, nothing is pushed and navigation stays as it was.
            if (success)
            {
                Analytics.LogEvent("deeplink_view_score", "score_id", roundId.ToString());
                // Pushed on the current main page: the tabs once signed in, by a saved session or
                // a fresh sign-in.
                await MainPage.Navigation.PushAsync(page);
            }
        }

        /// <summary>
        /// Returns null if the API gives no details or if anything throws.
        /// </summary>
        public static async Task<UserDetail> UpdateUserInfoAsync(string sessionToken, bool setAnalyticsUser = true)
        {
            try
            {
                UserDetail deets = await ApiClient.GetUserDetail(sessionToken);
                if (null != deets)
                {
                    // Passing false refreshes the stored details without changing the analytics
                    // user id.
                    if(setAnalyticsUser)
                    {
                        Analytics.SetUserId(deets.UserInfo.UserId.ToString());
                    }

                    // The whole UserDetail is stored as JSON text under the fixed key
                    // "current_user", so readers must deserialise it.
                    var userRecord = new UserDBRecord()
                    {
                        UserKey = "current_user",
                        UserDetail = JsonConvert.SerializeObject(deets)
                    };

                    using (var conn = new SQLiteConnection(DB_PATH))
                    {
                        // CreateTable lets the first refresh work on a fresh database, because it
                        // creates the table when it is missing.
                        conn.CreateTable<UserDBRecord>();
                        conn.InsertOrReplace(userRecord);
                    }

                    return deets;
                }
            }
            catch (Exception ex)
            {
                Log.Error("App.xaml.cs", ex.Message);
            }

            return null;
        }

        public async void OnBackButtonPressed(object sender, EventArgs e)
        {
            // Pops from the navigation stack that the constructor builds in its saved-session
            // branch.
            await Navigation.PopAsync();
        }
    }
}
