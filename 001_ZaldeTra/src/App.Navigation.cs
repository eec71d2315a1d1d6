/*
 * Builds the app shell at startup: it sets the cache id, roots a navigation stack at the login
 * page, exposes that stack statically and colors its bar.
 */
using ZaldeTra.Components;
using ZaldeTra.Forms;
using MonkeyCache.FileStore;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra
{
    public partial class App : Application
    {
        public App()
        {
            // Loads the XAML resources first, because the bar text color is read from them below.
            InitializeComponent();
            Barrel.ApplicationId = "zaldetra";
            
            Navigation = new NavigationPage(new LoginPage());
            MainPage = Navigation;

            Navigation.BarBackgroundColor = Color.FromRgb(2, 70, 163);
            Navigation.BarTextColor = (Color)Current.Resources["NavigationBarTextColor"];
        }

        /// <summary>
        /// Stays null until the constructor runs, and each new App replaces it.
        /// </summary>
        public static NavigationPage Navigation = null;
        public static string DB_PATH = string.Empty;

        public static float IdealWidth = 1080;
        public static float IdealHeight = 2340;
    }
}
