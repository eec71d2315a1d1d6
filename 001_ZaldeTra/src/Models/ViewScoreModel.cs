/*
 * Holds one score's data for a bound view: the score detail, per-round statistics, two donut
 * charts, fairway strings, and like and comment counters. The counters and UserLiked notify on
 * every set, but the plain auto-properties stay silent, so whoever fills them must call
 * RaiseAllProperties afterwards to refresh bindings. Several read-only properties derive display
 * values from ScoreDetail.ScoreInfo. These are photo addresses built from the PhotoPath setting,
 * localized hole and play type labels, and a like colour that depends on UserLiked and the current
 * app theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZaldeTra.Components;
using ZaldeTra.Resources;
using Microcharts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class ViewScoreModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid ScoreId { get; set; }

        public ScoreDetail ScoreDetail { get; set; }
        public List<UserRoundStatistic> RoundStatistics { get; set; }

        public DonutChart RoundScoringChart { get; set; }

        public DonutChart RoundPuttingChart { get; set; }

        public bool ShowStatFairways { get; set; }
        public bool ShowStatPutts { get; set; }

        public string FairwaysLeft { get; set; }
        public string FairwaysHit { get; set; }
        public string FairwaysRight { get; set; }
        public string FairwaysNotSpecified { get; set; }

        private int _likeCount;
        public int LikeCount
        {
            get { return _likeCount; }
            // Notifies on every assignment, even when the new value equals the old one;
            // CommentCount and UserLiked follow the same pattern.
            set
            {
                _likeCount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LikeCount"));
            }
        }
        private int _commentCount;
        public int CommentCount
        {
            get { return _commentCount; }
            set
            {
                _commentCount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CommentCount"));
            }
        }
        private bool _userLiked;
        public bool UserLiked
        {
            get { return _userLiked; }
            set
            {
                _userLiked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserLiked"));
                // LikeColor is computed from _userLiked, so it must be raised here or a bound like
                // icon keeps its old colour.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LikeColor"));
            }
        }

        public bool HasBackgroundPhoto
        {
            get
            {
                // Both levels are null-checked, and the photo counts as present only when
                // PhotoS3ID is not the empty Guid.
                if (ScoreDetail != null)
                    if (ScoreDetail.ScoreInfo != null)
                        return !ScoreDetail.ScoreInfo.PhotoS3ID.Equals(Guid.Empty);
                return false;
            }
        }

        public bool HasNotes
        {
            get
            {
                return ScoreDetail != null && ScoreDetail.ScoreInfo != null
                       && !string.IsNullOrEmpty(ScoreDetail.ScoreInfo.Notes);
            }
        }

        public ImageSource BackgroundPhotoUri
        {
            get
            {
                // Builds the PhotoPath setting + "Medium/" + the Guid in its default hyphenated
                // form + ".jpg". new Uri throws UriFormatException if the joined text is not an
                // absolute URI.
                if (ScoreDetail != null)
                    if (ScoreDetail.ScoreInfo != null)
                        return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PhotoPath"]
                            + "Medium/" + ScoreDetail.ScoreInfo.PhotoS3ID.ToString() + ".jpg"));
                return null;
            }
        }

        public string NormalBackgroundPhotoUri
        {
            get
            {
                // Uses the same path scheme as BackgroundPhotoUri but with the "Normal/" folder,
                // and returns a plain string; RaiseAllProperties does not raise it.
                if (ScoreDetail != null)
                    if (ScoreDetail.ScoreInfo != null)
                        return AppSettingsManager.Settings["PhotoPath"] + "Normal/" + ScoreDetail.ScoreInfo.PhotoS3ID.ToString() + ".jpg";
                return null;
            }
        }

        public string HoleTypeDisplay
        {
            get
            {
                // ScoreDetail and ScoreInfo are read without null checks here, so the score must
                // be loaded before a binding reads this. An unlisted code, or a null one, falls
                // through to the empty string.
                switch (ScoreDetail.ScoreInfo.HoleTypeCode)
                {
                    case "18":
                        return Language.holes_18;
                    case "18R":
                        return Language.holes_18r;
                    case "B9":
                        return Language.holes_9_back;
                    case "F9":
                        return Language.holes_9_front;
                    case "9O":
                        return Language.holes_9_once;
                    case "9T":
                        return Language.holes_9_twice;
                }
                return string.Empty;
            }
        }

        public string PlayTypeDisplay
        {
            get
            {
                // Only stroke play and match play are mapped; any other code, including null,
                // gives an empty string.
                switch (ScoreDetail.ScoreInfo.PlayTypeCode)
                {
                    case "ST":
                        return Language.stroke_play;
                    case "MP":
                        return Language.match_play;
                }
                return string.Empty;
            }
        }

        public Color LikeColor
        {
            get {
                // A liked score always uses the fixed like colour. Otherwise the toolbar text
                // colour for the current theme is looked up in the application resources, and the
                // unboxing cast throws if that resource is not a Color.
                if (_userLiked) return Color.FromHex(Utilities.LIKE_COLOR);
                if (App.CurrentTheme == OSAppTheme.Dark)
                {
                    return (Color)(Application.Current.Resources["ToolbarTextColorDark"]);
                }
                else{
                    return (Color)(Application.Current.Resources["ToolbarTextColor"]);
                }
            }
        }

        /// <summary>
        /// Raises change notifications for the silent auto-properties and the values derived from
        /// ScoreDetail, so call it after assigning them. The counters, UserLiked, LikeColor and
        /// NormalBackgroundPhotoUri are not included here; the first three already notify from
        /// their setters.
        /// </summary>
        public void RaiseAllProperties()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ScoreDetail"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RoundStatistics"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HoleTypeDisplay"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayTypeDisplay"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BackgroundPhotoUri"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasBackgroundPhoto"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasNotes"));

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowStatPutts"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowStatFairways"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FairwaysLeft"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FairwaysHit"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FairwaysRight"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FairwaysNotSpecified"));

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RoundScoringChart"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RoundPuttingChart"));
        }
    }
}
