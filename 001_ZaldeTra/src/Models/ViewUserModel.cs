/*
 * Holds a user's profile for a bound view: identity, stats, equipment, career charts, fairway
 * strings, follower counts and the follow relationship. Two flags, IsExisting and IsPending, drive
 * the follow state. Each of their setters notifies its own name and the four values derived from
 * both, so bound buttons and visibility update together. IsFollowing needs an existing,
 * non-pending relation, and IsProfileVisible shows a public profile to anyone but a private one
 * only to a follower. Name, location and handicap fall back to empty text when UserInfo is
 * missing, and the portrait falls back to a stock image chosen by gender code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZaldeTra.Components;
using ZaldeTra.Resources;
using Microcharts;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class ViewUserModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid UserId { get; set; }
        public UserInformation UserInfo { get; set; }
        public StatisticsItem UserStats { get; set; }
        public List<SelectedEquipmentItem> SelectedEquipment { get; set; }
        public string PortraitKey { get; set; }
        public string GenderTypeCode { get; set; }
        public bool Private { get; set; }

        /// <summary>
        /// These private auto-properties serve as backing stores for the notifying Followers,
        /// Following, IsExisting and IsPending properties below.
        /// </summary>
        private int _followers { get; set; }
        private int _following { get; set; }
        private bool _isexisting { get; set; }
        private bool _ispending { get; set; }

        public List<UserStatistic> CareerStatistics { get; set; }

        public DonutChart CareerStatisticsChart { get; set; }

        public DonutChart PuttingStatisticsChart { get; set; }

        public bool ShowStatFairways { get; set; }
        public bool ShowStatPutts { get; set; }

        public string FairwaysLeft { get; set; }
        public string FairwaysHit { get; set; }
        public string FairwaysRight { get; set; }
        public string FairwaysNotSpecified { get; set; }

        public ImageSource PersonPortraitUri
        {
            get
            {
                // With a key, the address is the PortraitPath setting + "Portraits/Thumb/" + key.
                // Without one, a stock thumbnail is picked: the female one for "FE" and the male
                // one for any other code, including null. PortraitKey is a plain auto-property
                // here, so changing it raises no notification for this value.
                if (!string.IsNullOrEmpty(PortraitKey))
                {
                    return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"]
                                                       + "Portraits/Thumb/" + PortraitKey));
                }
                else
                {
                    if (GenderTypeCode == "FE")
                    {
                        return ImageSource.FromUri(new Uri("https://portraits.example/Stock/Thumb/StockUserFE.png"));
                    }
                    else
                    {
                        return ImageSource.FromUri(new Uri("https://portraits.example/Stock/Thumb/StockUserMA.png"));
                    }
                }
            }
        }

        public int Followers
        {
            get { return _followers; }
            set
            {
                _followers = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Followers"));
            }
        }
        public int Following
        {
            get { return _following; }
            set
            {
                _following = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Following"));
            }
        }
        public bool IsPending
        {
            get { return _ispending; }
            set
            {
                _ispending = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsPending"));
                // The label and the profile's visibility depend on both flags.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToggleFollowingLabel"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsFollowing"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsProfileVisible"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsProfileHidden"));
            }
        }
        public bool IsExisting
        {
            get { return _isexisting; }
            set
            {
                _isexisting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsExisting"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToggleFollowingLabel"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsFollowing"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsProfileVisible"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsProfileHidden"));
            }
        }

        public bool IsFollowing
        {
            get
            {
                // True only for an existing, accepted relation. existing=true with pending=false
                // gives true, existing=true with pending=true gives false, and existing=false
                // gives false whatever pending is.
                if (_isexisting && !_ispending)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsProfileVisible
        {
            get
            {
                // Private is a plain auto-property, so changing it does not notify
                // IsProfileVisible or IsProfileHidden. Example: Private=true, IsExisting=true,
                // IsPending=true gives false, so the profile stays hidden while the request waits.
                if (!Private) return true;
                if (IsFollowing && !IsPending)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsProfileHidden { get { return !IsProfileVisible; } }

        public string ToggleFollowingLabel
        {
            get
            {
                // There are three states: no relation shows follow, a pending one shows pending,
                // and an accepted one shows unfollow.
                if (IsExisting)
                {
                    if (IsPending)
                    {
                        return Language.pending;
                    }
                    return Language.unfollow;
                }
                return Language.follow;
            }
        }

        public string Name
        {
            get
            {
                if (UserInfo != null)
                {
                    // A null part becomes empty in the concatenation, so FirstName "A" with a null
                    // LastName gives "A " with a trailing space.
                    return UserInfo.FirstName + " " + UserInfo.LastName;
                }
                return string.Empty;
            }
        }
        public string Location
        {
            get
            {
                if (UserInfo != null)
                {
                    return Utilities.LocationString(UserInfo.CountryName, UserInfo.RegionName, UserInfo.City);
                }
                return string.Empty;
            }
        }
        public string HandicapDisplay
        {
            get
            {
                if (UserInfo != null)
                {
                    // A null Handicap gives an empty string. Otherwise the value gets one decimal
                    // in the current culture, e.g. 12.34 gives "12.3" and 7 gives "7.0".
                    if (UserInfo.Handicap != null)
                    {
                        return UserInfo.Handicap.Value.ToString("0.0");
                    }
                }
                return string.Empty;
            }
        }
    }
}
