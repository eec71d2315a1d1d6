/*
 * Tabbed landing page that, when it is built, restores the last selected tab and sets a default
 * measurement unit from stored preferences. After that, each tab change is saved under the child
 * page's class name. The LoadComplete flag stops tab changes raised during construction from
 * overwriting the saved tab.
 */
using ZaldeTra.Components;
using ZaldeTra.Forms;
using ZaldeTra.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Globalization;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabLandingPage : TabbedPage
    {

        /// <summary>
        /// Stays false until the constructor finishes, so CurrentPageChanged events raised by
        /// InitializeComponent or SetCurrentTab are not saved.
        /// </summary>
        bool LoadComplete = false;
        public TabLandingPage()
        {
            InitializeComponent();            

            // Must follow InitializeComponent, because matching needs the Children collection to
            // be filled in.
            SetCurrentTab();
            SetDefaultMeasurementUnit();

            this.LoadComplete = true;
        }

        private void ToolbarItem_Settings(object sender, EventArgs e)
        {
            SettingsPage settingsPage = new SettingsPage();
            settingsPage.InitializePage();
            Navigation.PushAsync(settingsPage);
        }

        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {

            Title = CurrentPage.Title;
            if(this.LoadComplete && CurrentPage != null)
            {
                Preferences.Set("current_tab", CurrentPage.GetType().Name);
            }
        }

        private void SetDefaultMeasurementUnit()
        {
            // Read preference
            string measurementUnit = Preferences.Get("measurement_unit", "");

            // If not already set, check the locale and use Yards or Metres
            if (String.IsNullOrEmpty(measurementUnit))
            {
                try
                {
                    string localeCulture = CultureInfo.CurrentUICulture.Name;
                    // Only these two culture names get yards; for example, fr-FR or the invariant
                    // culture's empty name falls through to metres.
                    if (localeCulture == "en-US" || localeCulture == "en-GB")
                    {
                        Preferences.Set("measurement_unit", "YD");
                    }
                    else
                    {
                        Preferences.Set("measurement_unit", "MT");
                    }
                }
                catch 
                {
                    // Any exception while reading the culture falls back to metres.
                    Preferences.Set("measurement_unit", "MT");
                }
            }
        }

        private void SetCurrentTab()
        {

            var currentTab = Preferences.Get("current_tab", "");

            if (this.Children != null)
            {
                foreach (Page p in this.Children)
                {
                    // Picks the first child whose class name equals the saved value; an empty or
                    // unmatched value leaves the default tab selected.
                    if (currentTab == p.GetType().Name)
                    {
                        this.CurrentPage = p;
                        break;
                    }
                }
            }

        }
    }
}
