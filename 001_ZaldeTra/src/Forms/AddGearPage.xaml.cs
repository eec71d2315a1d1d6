/*
 * Lets the user choose subtypes of one equipment item and save them to the server and the local
 * database. InitializePage must be called with a non-null item before the save button is used,
 * because the save handler reads the model it creates. On save, the handler shows an activity
 * popup and collects the selected subtypes. It sends them with the stored session token, puts the
 * returned list into the cached user detail and upserts that as JSON into SQLite. It then leaves
 * the page and closes the popup.
 */
using System;
using System.Collections.Generic;
using ZaldeTra.Components;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddGearPage : ContentPage
    {
        /// <summary>
        /// Stays null until InitializePage receives a non-null item.
        /// </summary>
        private AddGearModel model;
        public AddGearPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// On a null item, returns false and leaves the model and binding context unset.
        /// </summary>
        public bool InitializePage(EquipmentSearchResult equipmentItem)
        {
            if (equipmentItem != null)
            {
                 model = new AddGearModel(equipmentItem);
                this.BindingContext = model;
                return true;
            }
            return false;                
        }
        private async void ToolbarItemSaveGear_Clicked(object sender, EventArgs e)
        {
            // The popup stays open across every await below and is closed at the end, whichever
            // branch runs.
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
            //added selected subtypes to new list
            List<SelectedEquipmentItem> selectedGearList = new List<SelectedEquipmentItem>();
            if (model.EquipmentSubTypes != null)
            {
                foreach (PickerItem clubSubTypeItem in model.EquipmentSubTypes)
                {
                    if (clubSubTypeItem.Selected)
                    {
                        // Each entry pairs the same equipment id with one selected subtype name.
                        selectedGearList.Add(new SelectedEquipmentItem { EquipmentID = model.SearchResult.EquipmentId, EquipmentSubType = clubSubTypeItem.Name });
                    }
                }
            }
            // With nothing selected, no request is made and the page stays open; only the popup is
            // closed.
            if (selectedGearList.Count > 0)
            {
                //call to api end point to save new clubs to server
                List<SelectedEquipmentItem> returnEquipment = await ApiClient.UpdateEquipmentAsync(Preferences.Get("session_token", ""), selectedGearList);
                // A null result skips the local save and the navigation.
                if (returnEquipment != null)
                {
                    //retrieve saved record
                    UserDetail _record = Utilities.GetUserDetail();
                    if (_record != null)
                    {
                        // Replaces the stored selection with the server's list rather than
                        // merging.
                        _record.SelectedEquipment = returnEquipment;
                        //create db record to save to database
                        UserDBRecord _userRecord = new UserDBRecord
                        {
                            UserKey = "current_user",
                            UserDetail = JsonConvert.SerializeObject(_record)
                        };
                        //save to database
                        using (var db = new SQLiteConnection(App.DB_PATH, true))
                        {
                            //create db table(s) if missing
                            db.CreateTable<UserDBRecord>();
                            //insert or update current user detail rec added new clubs
                            db.InsertOrReplace(_userRecord);
                        }
                        //navigate back
                        await this.Navigation.PopAsync();
                    }
                }
            }
            //pop modal
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
