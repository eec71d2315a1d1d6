/*
 * Represents one follower or followed user in a bindable list. It combines stored user fields with
 * computed display values for the name, location, thumbnail and action button. Pending is the only
 * property that raises PropertyChanged, and it does so for ButtonLabel, whose text depends on it.
 */
using ZaldeTra.Components;
using ZaldeTra.Resources;
using System;
using System.ComponentModel;

namespace ZaldeTra.Models
{
    public class FollowerItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int MemIndex { get; set; }
        public Guid UserID { get; set; }

        public string FirstName { get; set; }
        public string LastName{ get; set; }
        public string Email { get; set; }
        public bool EmailFriendAddScores { get; set; }
        public bool EmailFriendAddComments { get; set; }
        public string PortraitKey { get; set; }
        public bool Private { get; set; }

        public string CountryName { get; set; }
        public string RegionName { get; set; }
        public string City { get; set; }
        public DateTime LastVisitedDate { get; set; }

        public bool Editor { get; set; }
        public bool Notify { get; set; }
        public bool PostScore { get; set; }
        public bool Deleted { get; set; }

        private bool _pending { get; set; }

        public bool Mutual { get; set; }  


        //Calculated Fields
        public string PersonName
        {
            get
            {
                    // Plain concatenation: FirstName "Ann" with a null LastName gives "Ann " with
                    // a trailing space.
                    return FirstName + " " + LastName;
            }
        }

        public string Location
        {
            get
            {
                return Utilities.LocationString(CountryName, RegionName, City);
            }
        }

        public Xamarin.Forms.ImageSource ImageUri
        {
            get
            {
                // A null or empty PortraitKey falls back to a stock thumbnail path from Utilities.
                // Otherwise the key is appended under "Portraits/Thumb/". Both paths are joined to
                // the configured PortraitPath and rebuilt on each read.
                if (String.IsNullOrEmpty(PortraitKey))
                {
                    return Xamarin.Forms.ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + Utilities.Get_StockImage("Thumb", "PR", "MA")));
                }
                else
                {
                    return Xamarin.Forms.ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
                }
            }
        }

        public bool Pending
        {
            get { return _pending; }
            set
            {
                _pending = value;
                // Only ButtonLabel is announced, since that is the value views display from this
                // flag. No notification is raised for Pending itself.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ButtonLabel"));
            }
        }

        public string ButtonLabel
        {
            get
            {
                // True gives the approve label and false gives the options label.
                if (Pending)
                {
                    return Language.approve;
                }
                else
                {
                    return Language.options;
                }
            }
        }
    }
}
