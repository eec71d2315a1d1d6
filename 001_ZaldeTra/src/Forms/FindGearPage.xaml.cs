/*
 * Lets the user search for equipment through the API and open an add page for a chosen result. The
 * toolbar button switches between two steps: when the search form is hidden it clears the criteria
 * and shows the form, and when the form is visible it runs the search with the stored session
 * token and shows the results list. InitializePage must be called before the toolbar button is
 * used, because the click handler reads and writes the model.
 */
using ZaldeTra.Components;
using ZaldeTra.Models;
using Newtonsoft.Json;
using RestSharp;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using ZaldeTra.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindGearPage : ContentPage
    {
        /// <summary>
        /// Stays null until InitializePage runs; it is also the page's binding context.
        /// </summary>
        FindGearModel model;
        /// <summary>
        /// FindGearPage - constructor
        /// </summary>
        public FindGearPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OnAppearing - override event handler 
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Initialize page context data
        /// </summary>
        /// <returns></returns>
        public bool InitializePage()
        {
            // A fresh model clears any earlier criteria; the method always returns true.
            model = new FindGearModel();
            this.BindingContext = model;
            return true;
        }

        /// <summary>
        /// ToolbarItemSearchGear_Clicked - event handler for gear search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToolbarItemSearchGear_Clicked(object sender, EventArgs e)
        {
            // The form is hidden at first and after a successful search, so that click resets the
            // criteria instead of searching.
            if (!ContentViewSearchParams.IsVisible)
            {
                //set display panels
                ContentViewResults.IsVisible = false;
                ContentViewSearchParams.IsVisible = true;
                //initialize search params
                model.Name = "";
                model.SelectedEquipmentType = null;
                model.Manufacturer = null;
                ToolbarItemSearchGear.Text = ZaldeTra.Resources.Language.search;
            }
            else
            {
                // The busy popup is pushed here and popped after the search, including when no
                // token is stored.
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                //load equipment list data
                string authToken = Preferences.Get("session_token", "");
                // Without a session token no request is sent and the form stays visible.
                if (string.IsNullOrEmpty(authToken) == false)
                {
                    //search equipment
                    EquipmentSearchResultDetail results = await ApiClient.EquipmentSearchAsync(Guid.Parse(authToken),
                        model.Name, model.EquipmentType, model.ManufacturerId, 1);
                    // Null or empty results leave the form shown and raise an alert instead of
                    // clearing the list.
                    if (results != null && results.Results.Count > 0)
                    {
                        lvFindGear.ItemsSource = results.Results;

                        //set display panels
                        ContentViewResults.IsVisible = true;
                        ContentViewSearchParams.IsVisible = false;
                        ToolbarItemSearchGear.Text = ZaldeTra.Resources.Language.search_again;                        
                    }
                    else
                    {
                        await DisplayAlert(ZaldeTra.Resources.Language.find_gear, ZaldeTra.Resources.Language.no_results_were_found, ZaldeTra.Resources.Language.ok);
                    }
                }
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        /// <summary>
        /// lvFindGear_ItemSelected - event handler for item selected event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvFindGear_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so the null check skips
            // navigation.
            EquipmentSearchResult item = (EquipmentSearchResult)e.SelectedItem;
            if (item != null)
            {
                AddGearPage page = new AddGearPage();
                // The add page is pushed only if its initialization with the chosen item succeeds;
                // the push is not awaited.
                if(page.InitializePage(item))
                {
                    this.Navigation.PushAsync(page);
                }
            }
        }
    }
}
