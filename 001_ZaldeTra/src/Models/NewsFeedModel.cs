/*
 * Holds the state for a news feed screen with two separately paged lists, "following" and
 * "personal", and the data for each feed entry. NewsFeedModel keeps a page number, a load-more
 * flag and a busy flag for each list; only the busy flags raise PropertyChanged. NewsFeedItem
 * carries one round's data and derives display values from it: photo and portrait image sources,
 * combined name and location strings, colours, and a like colour. Of its properties, only
 * LikeCount and UserLiked notify, and setting UserLiked also notifies LikeColor.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms.Extended;
using ZaldeTra.Components;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    /// <summary>
    /// Paging state is kept per list, so loading one feed never moves the other's counters. The two
    /// InfiniteScrollCollection properties are left null by the constructor.
    /// </summary>
    public class NewsFeedModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Auto-properties used as the backing stores for IsWorkingFollowing and IsWorkingPersonal;
        /// writing these directly skips the change notification.
        /// </summary>
        private bool _isworkingfollowing { get; set; }
        private bool _isworkingpersonal { get; set; }
        public Guid SessionToken { get; set; }
        public InfiniteScrollCollection<NewsFeedItem> FollowingNewsItems { get; set; }
        public InfiniteScrollCollection<NewsFeedItem> PersonalNewsItems { get; set; }

        public int FollowingPageNumber { get; set; }
        public int PersonalPageNumber { get; set; }
        public bool FollowingLoadMore { get; set; }
        public bool PersonalLoadMore { get; set; }

        /// <summary>
        /// Both lists start at page 0 with more pages assumed, so the first load of either feed is
        /// allowed.
        /// </summary>
        public NewsFeedModel()
        {
            FollowingPageNumber = 0;
            PersonalPageNumber = 0;
            FollowingLoadMore = true;
            PersonalLoadMore = true;
        }
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so bound busy
        /// indicators always refresh.
        /// </summary>
        public bool IsWorkingFollowing
        {
            get
            {
                return this._isworkingfollowing;
            }
            set
            {
                this._isworkingfollowing = value;

                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("IsWorkingFollowing"));
            }
        }

        public bool IsWorkingPersonal
        {
            get
            {
                return this._isworkingpersonal;
            }
            set
            {
                this._isworkingpersonal = value;

                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("IsWorkingPersonal"));
            }
        }
    }

    /// <summary>
    /// Only LikeCount and UserLiked notify; every other property, derived ones included, is read
    /// once by bindings unless the whole item is replaced.
    /// </summary>
    public class NewsFeedItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _likeCount;
        private bool _userLiked;

        public Guid PersonId { get; set; }
        public Guid RoundID { get; set; }
        public DateTime RoundDate { get; set; }
        public string Notes { get; set; }
        public Guid CourseID { get; set; }
        public string CourseName { get; set; }
        public string CourseCity { get; set; }
        public string CourseRegion { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int TotalScore { get; set; }
        public string PlayTypeCode { get; set; }
        public Guid PhotoS3ID { get; set; }
        public string ColorCode { get; set; }
        public string PersonPortraitKey { get; set; }
        public string CoursePortraitKey { get; set; }
        public int CommentCount { get; set; }
        public int? GhinScoreId { get; set; }

        /// <summary>
        /// True whenever GhinScoreId holds any value, zero included.
        /// </summary>
        public bool IsGhinScore { get { return GhinScoreId.HasValue; } }

        public int LikeCount
        {
            get
            {
                return _likeCount;
            }
            set
            {
                this._likeCount = value;

                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("LikeCount"));
            }
        }

        /// <summary>
        /// LikeColor is computed from _userLiked, so it is notified here as well, or a bound like
        /// icon would keep its old colour after a toggle.
        /// </summary>
        public bool UserLiked
        {
            get
            {
                return _userLiked;
            }
            set
            {
                this._userLiked = value;

                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("UserLiked"));

                handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("LikeColor"));
            }
        }

        public bool HasBackgroundPhoto
        {
            get
            {
                // Guid.Empty marks "no photo"; BackgroundPhotoUri uses the same test to decide
                // between a URI and null.
                return !PhotoS3ID.Equals(Guid.Empty);
            }
        }

        public bool HasNotes
        {
            get
            {
                return !string.IsNullOrEmpty(Notes);
            }
        }

        public ImageSource BackgroundPhotoUri
        {
            get
            {
                if (PhotoS3ID.CompareTo(Guid.Empty) != 0)
                {
                    // Nothing is inserted between the setting and "Medium/", so the PhotoPath
                    // setting must already end with a separator; the Guid is written in its
                    // default hyphenated form.
                    var photoUri = AppSettingsManager.Settings["PhotoPath"] + "Medium/" + PhotoS3ID.ToString() + ".jpg";
                    // The Uri constructor needs an absolute URI here, so a relative or malformed
                    // setting throws when the getter runs.
                    return ImageSource.FromUri(new Uri(photoUri));
                }
                else
                {
                    return null;
                }
            }
        }

        public ImageSource PersonPortraitUri
        {
            get
            {
                if (!string.IsNullOrEmpty(PersonPortraitKey))
                {
                    var photoUri = AppSettingsManager.Settings["PortraitPath"] + "Portraits/Small/" + PersonPortraitKey;
                    return ImageSource.FromUri(new Uri(photoUri));
                }
                else
                {
                    // With no portrait key, a fixed stock image URL is used instead.
                    return ImageSource.FromUri(new Uri("https://portraits.example/Stock/Thumb/StockUserMA.png"));
                }
            }
        }

        public string PersonName
        {
            get
            {
                // A null part becomes empty, so a missing last name yields the first name followed
                // by a trailing space.
                return FirstName + " " + LastName;
            }
        }

        public ImageSource CoursePortraitUri
        {
            get
            {
                if (!string.IsNullOrEmpty(CoursePortraitKey))
                {
                    var photoUri = AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + CoursePortraitKey;
                    return ImageSource.FromUri(new Uri(photoUri));
                }
                else
                {
                    return ImageSource.FromUri(new Uri("https://portraits.example/Stock/Thumb/StockCourse.png"));
                }
            }
        }

        public string CourseLocation
        {
            get
            {
                // A missing region still leaves the ", " separator, e.g. "Springfield, ".
                return CourseCity + ", " + CourseRegion;
            }
        }

        public string BackgroundColor
        {
            get
            {
                return Utilities.GetBackgroundColor(ColorCode);
            }
        }

        public string TextColor
        {
            get
            {
                return Utilities.GetTextColor(ColorCode);
            }
        }

        public Color LikeColor
        {
            get
            {
                // A liked item always takes the fixed like colour, whatever the theme.
                if (_userLiked)
                    return Color.FromHex(Utilities.LIKE_COLOR);

                // Reads the theme on every get; since a theme change raises no notification,
                // already bound colours only update when UserLiked is set again.
                if(App.CurrentTheme == OSAppTheme.Dark)
                    return (Color)Application.Current.Resources["ToolbarTextColorDark"];
                else
                    return (Color)Application.Current.Resources["ToolbarTextColor"];
            }
        }
    }
}
