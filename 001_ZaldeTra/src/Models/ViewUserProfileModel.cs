/*
 * Holds a user profile for a bound view: the detail record, name, handicap, license level,
 * follower counts, career charts and fairway strings. Only PortraitKey notifies, raising both
 * itself and PersonPortraitUri so a bound image reloads when the key changes. Every other property
 * is a plain auto-property and raises nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZaldeTra.Components;
using Microcharts;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class ViewUserProfileModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public UserDetail Detail { get; set; }

        /// <summary>
        /// This private auto-property is the backing store for PortraitKey.
        /// </summary>
        private string _portraitkey { get; set; }
        public string Name { get; set; }
        public double? Handicap { get; set; }
        public string LicenseLevel { get; set; }
        public string GenderTypeCode { get; set; }

        public int Followers { get; set; }
        public int Following { get; set; }

        public List<UserStatistic> CareerStatistics { get; set; }

        public DonutChart CareerStatisticsChart { get; set; }

        public DonutChart PuttingStatisticsChart { get; set; }

        public bool ShowStatFairways { get; set; }
        public bool ShowStatPutts { get; set; }

        public string FairwaysLeft { get; set; }
        public string FairwaysHit { get; set; }
        public string FairwaysRight { get; set; }
        public string FairwaysNotSpecified { get; set; }

        public string PortraitKey
        {
            get { return _portraitkey; }
            set
            {
                _portraitkey = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PortraitKey"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PersonPortraitUri"));
            }
        }

        public ImageSource PersonPortraitUri
        {
            get
            {
                // With a key, the address is the PortraitPath setting + "Portraits/Thumb/" + key.
                // Otherwise it is the "FE" stock image, or the male one for any other gender code.
                // Setting GenderTypeCode alone does not refresh this binding.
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
        public string HandicapDisplay
        {
            get
            {
                // Handicap is nullable: null shows as empty text, and a value gets one decimal in
                // the current culture, e.g. 18 gives "18.0".
                if (Handicap != null)
                {
                    return Handicap.Value.ToString("0.0");
                }
                return string.Empty;
            }
        }
    }
}
