/*
 * Shows the user's selected equipment in two lists, current and retired, split by each item's
 * Deleted flag, and the radio buttons choose which list's view is visible. Both lists are rebuilt
 * from the user detail each time the page appears. Choosing an item shows a wait popup, prepares a
 * detail page, navigates to it only if that preparation succeeded, and then removes the popup.
 */
using ZaldeTra.Components;
using ZaldeTra.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageGearPage : ContentPage
    {
        public ManageGearPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refresh this page because the user might have changed the selected bag
            Refresh_Page();
        }

        private void Refresh_Page()
        {
            UserDetail user = Utilities.GetUserDetail();
            // With no user detail, both lists keep the items they already had.
            if (user != null)
            {
                ListViewCurrent.ItemsSource = user.SelectedEquipment.Where(e => e.Deleted == false);
                ListViewRetired.ItemsSource = user.SelectedEquipment.Where(e => e.Deleted == true);
            }
        }

        private void btnFindGear_Clicked(object sender, EventArgs e)
        {
            FindGearPage findGearPage = new FindGearPage();
            // Navigation happens only when the page reports successful setup; otherwise the tap
            // has no visible effect.
            if (findGearPage.InitializePage())
            {
                Navigation.PushAsync(findGearPage);
            }
        }

        private void RadioButtonTabs_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // If neither radio button is checked, both views keep their current visibility.
            if (RadioButtonCurrent.IsChecked == true)
            {
                ContentViewCurrent.IsVisible = true;
                ContentViewRetired.IsVisible = false;
            }
            else if (RadioButtonRetired.IsChecked == true) 
            {
                ContentViewCurrent.IsVisible = false;
                ContentViewRetired.IsVisible = true;
            }
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectedEquipmentItem gearItem = (SelectedEquipmentItem)e.SelectedItem;

            // A null selection is ignored, so no popup or navigation happens.
            if (gearItem != null)
            {
                // Show this "Please wait..." modal because the next operation could take a while to complete
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                ViewGearPage viewGearPage = new ViewGearPage();
                bool pageReadied = await viewGearPage.InitializePage(gearItem);
                if (pageReadied)
                {
                    await Navigation.PushAsync(viewGearPage);
                }

                // The popup is removed whether or not navigation happened, so it does not stay
                // over the list when setup fails.
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
