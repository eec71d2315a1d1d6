/*
 * Holds the editable copy of a user's profile and settings for data binding. PopulateFromUserInfo
 * copies values in from a UserInformation, and the picker properties convert between the stored
 * string codes and PickerItem objects. The country, region and handicap-mode lists are built
 * lazily on first read and cached in private fields, so each Selected* getter finds a match only
 * after its list property has been read once. Choosing a country or a handicap mode raises change
 * notifications so that the region list and the three handicap panels are read again. No other
 * property raises a notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZaldeTra.Components;
using ZaldeTra.Resources;

namespace ZaldeTra.Models
{
    public class EditUserProfileModel : INotifyPropertyChanged
    {
        #region User Information
        public string PortraitKey { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Built on every read by appending "Portraits/Thumb/" and PortraitKey to the configured
        /// PortraitPath. The Uri constructor throws if the joined text is not an absolute URI.
        /// </summary>
        public Xamarin.Forms.ImageSource PersonPortraitUri
        {
            get
            {
                return Xamarin.Forms.ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
            }
        }

        public string CountryCode { get; set; }
        public string RegionCode { get; set; }
        public string City { get; set; }
        public string Summary { get; set; }
        public bool Private { get; set; }
        public bool ShowAdditionalStats { get; set; }

        public int LicenseLevel { get; set; }

        private List<PickerItem> _countries;
        public List<PickerItem> Countries
        {
            get
            {
                // Fetched once and kept, so later reads return the same list instance.
                if (_countries == null)
                {
                    _countries = ListManager.GetCountries();
                }
                return _countries;
            }
        }

        public PickerItem SelectedCountry
        {
            get
            {
                // Looks only in the cached field, so this returns null until Countries has been
                // read at least once. It also returns null when no item's Id equals CountryCode.
                if (_countries != null)
                {
                    return _countries.FirstOrDefault(c => c.Id == CountryCode);
                }
                return null;
            }

            set
            {
                // Clearing the picker stores an empty string, as for the region.
                CountryCode = value != null ? value.Id : "";
                // Regions is filtered by CountryCode, so raising this makes a bound region picker
                // fetch the list for the newly chosen country.
                OnPropertyChanged("Regions");
            }
        }

        private List<PickerItem> _regions;
        public List<PickerItem> Regions
        {
            get
            {
                if (_regions == null)
                {
                    // The full list of every country's regions is cached once. The filter below
                    // runs on each read and yields a new list.
                    _regions = ListManager.GetRegions();
                }

                if (!String.IsNullOrEmpty(CountryCode))
                {
                    // Example: with CountryCode "US", only items whose ParentId is "US" are
                    // returned. An empty or null CountryCode yields null rather than an empty
                    // list.
                    return _regions.Where(r => r.ParentId == CountryCode).ToList();
                }
                return null;
            }
        }

        public PickerItem SelectedRegion
        {
            get
            {
                if (_regions != null)
                {
                    // Matching ParentId as well means that a RegionCode left over from another
                    // country selects nothing.
                    return _regions.FirstOrDefault(c => c.Id == RegionCode && c.ParentId == CountryCode);
                }
                return null;
            }
            set
            {
                // A cleared picker stores an empty string, not null. No change notification is
                // raised here.
                if (value != null)
                {
                    RegionCode = value.Id;
                }
                else
                {
                    RegionCode = "";
                }
                
            }
        }

     
        #endregion

        #region User Settings
        public string HandicapMode { get; set; }
        public DateTime HandicapStartDate { get; set; }
        public string HandicapNumber { get; set; }
        public double? Handicap { get; set; }

        private List<PickerItem> _handicapModes;
        public List<PickerItem> HandicapModes
        {
            get
            {
                // Three fixed modes with localized names. Their Ids are the codes stored in
                // HandicapMode and compared in the setter below.
                if (_handicapModes == null)
                {
                    _handicapModes = new List<PickerItem>();
                    _handicapModes.Add(new PickerItem() {Id = "GF", Name = Language.calculated_by_brarivia });
                    _handicapModes.Add(new PickerItem() {Id = "OV", Name = Language.manually_entered});
                    _handicapModes.Add(new PickerItem() {Id = "GH", Name = Language.managed_through_ghin});
                }
                return _handicapModes;
            }
        }

        public PickerItem SelectedHandicapMode
        {
            get
            {
                if (HandicapModes != null)
                {
                    return HandicapModes.FirstOrDefault(c => c.Id == HandicapMode);
                }
                return null;
            }
            set
            {
                // A null selection is ignored, so HandicapMode and the visibility flags keep their
                // previous values.
                if (value != null)
                {
                    HandicapMode = value.Id;

                    // Each of the three known codes turns on exactly one panel. An unrecognised
                    // code leaves the flags as they were, but the three notifications below are
                    // still raised.
                    if (HandicapMode == "GF")
                    {
                        IsBrariViaHandicapVisible = true;
                        IsManualHandicapVisible = false;
                        IsGhinHandicapVisible = false;
                    }
                    else if (HandicapMode == "OV")
                    {
                        IsBrariViaHandicapVisible = false;
                        IsManualHandicapVisible = true;
                        IsGhinHandicapVisible = false;
                    }
                    else if (HandicapMode == "GH")
                    {
                        IsBrariViaHandicapVisible = false;
                        IsManualHandicapVisible = false;
                        IsGhinHandicapVisible = true;
                    }

                    // The flags are plain auto-properties, so these explicit notifications are
                    // what make bound views update.
                    OnPropertyChanged("IsBrariViaHandicapVisible");
                    OnPropertyChanged("IsManualHandicapVisible");
                    OnPropertyChanged("IsGhinHandicapVisible");
                }
            }
        }

        public bool IsBrariViaHandicapVisible { get; set; }
        public bool IsManualHandicapVisible { get; set; }
        public bool IsGhinHandicapVisible { get; set; }
        public string GhinPassword { get; set; }
        public bool PostScoresToGhin { get; set; }
        
        public bool ShowStatPutts { get; set; }
        public bool ShowStatFairways { get; set; }
        public bool ShowStatGIR { get; set; }
        public bool ShowStatDriveDistance { get; set; }
        public bool ShowStatDriveClub { get; set; }
        public bool ShowStatApproachClub { get; set; }
        public bool ShowStatPuttDistance { get; set; }
        public bool ShowStatChipping { get; set; }
        public bool ShowStatSandSaves { get; set; }
        public bool ShowStatPenaltys { get; set; }
        public bool ShowStatStableford { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void PopulateFromUserInfo(UserInformation userInfo)
        {
            // A null argument leaves every property unchanged. Values are assigned directly, so no
            // PropertyChanged is raised and the three handicap visibility flags are not set here.
            if (userInfo != null)
            {
                PortraitKey = userInfo.PortraitKey;
                FirstName = userInfo.FirstName;
                LastName = userInfo.LastName;
                CountryCode = userInfo.CountryCode;
                RegionCode = userInfo.RegionCode;
                City = userInfo.City;
                Summary = userInfo.Summary;
                Private = userInfo.Private;

                HandicapStartDate = userInfo.HandicapStartDate;
                HandicapNumber = userInfo.HandicapNumber;
                HandicapMode = userInfo.HandicapMode;
                Handicap = userInfo.Handicap;
                GhinPassword = userInfo.GhinPassword;
                PostScoresToGhin = userInfo.PostScoresToGhin;


                ShowStatPutts = userInfo.ShowStatPutts;
                ShowStatFairways = userInfo.ShowStatFairways;
                ShowStatGIR = userInfo.ShowStatGIR;
                ShowStatDriveClub = userInfo.ShowStatDriveClub;
                ShowStatApproachClub = userInfo.ShowStatApproachClub;
                ShowStatDriveDistance = userInfo.ShowStatDriveDistance;
                ShowStatPuttDistance = userInfo.ShowStatPuttDistance;
                ShowStatSandSaves = userInfo.ShowStatSandSaves;
                ShowStatChipping = userInfo.ShowStatChipping;
                ShowStatStableford = userInfo.ShowStatStableford;
                ShowStatPenaltys = userInfo.ShowStatPenaltys;

                // Any non-zero level enables additional stats. Level 0 gives false, while levels 1
                // and 2 give true.
                ShowAdditionalStats = userInfo.LicenseLevel == 0 ? false : true;
                LicenseLevel = userInfo.LicenseLevel;
            }
        }
    }
}
