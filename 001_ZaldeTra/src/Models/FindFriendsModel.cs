/*
 * Holds the people-search and follow data exchanged with the web API and bound to views.
 * Page-level containers group following, followers, suggestions, search results and contacts,
 * while the item types add computed name, location, portrait and button-label properties. Portrait
 * and location values are rebuilt on each get from the PortraitPath setting and shared utility
 * helpers. The request and response pairs carry the flags for following, unfollowing and updating
 * a follower, and the follow-state flags on each item pick the localized label its button shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZaldeTra.Models
{
    public class FindFriendsModel
    {
        public List<FollowingItem> Following { get; set; }

        /// <summary>
        /// Suggestions, SearchResults and Contacts are ObservableCollections, so adds and removes
        /// raise change notifications to bound lists; Following is a plain List and raises none.
        /// </summary>
        public ObservableCollection<WebApiFriendResult> Suggestions { get; set; }

        public ObservableCollection<WebApiFriendResult> SearchResults { get; set; }

        public ObservableCollection<ContactDetail> Contacts { get; set; }
    }

	/// <summary>
	/// Followers and PendingFollowers reuse FollowerItem, while Following and MutualFollowing reuse
	/// FollowingItem, so each direction shares one row shape.
	/// </summary>
	public class FollowersModel
	{
		public UserInformation UserInfo { get; set; }

		public List<FollowerItem> Followers { get; set; }

		public List<FollowingItem> Following { get; set; }

		public List<FollowerItem> PendingFollowers { get; set; }

		public List<FollowingItem> MutualFollowing { get; set; }
	}

    public class FollowingItem
    {
		public int MemIndex { get; set; }

		public Guid UserID { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string Email { get; set; }

		/// <summary>
		/// Nullable, so a user without a handicap keeps null rather than zero.
		/// </summary>
		public double? Handicap { get; set; }

		public string PortraitKey { get; set; }

		public bool Private { get; set; }

		public bool Pending { get; set; }

		public string CountryName { get; set; }

		public string RegionName { get; set; }

		public string City { get; set; }

		public DateTime LastVisitedDate { get; set; }

		public bool Deleted { get; set; }


		// Computed properties

        public string PersonName
        {
            get
            {
                // Concatenation treats a null FirstName or LastName as empty, so a missing first
                // name yields a leading space.
                return FirstName + " " + LastName;
            }
        }

		public string Location
		{
			get
			{
                return Components.Utilities.LocationString(CountryName, RegionName, City);
			}
		}

		public Xamarin.Forms.ImageSource ImageUri
		{
			get
			{
				// A missing PortraitKey falls back to one fixed stock portrait thumbnail rather
				// than one chosen per user. The joined string must form an absolute URI, or the
				// Uri constructor throws.
				if (String.IsNullOrEmpty(PortraitKey))
				{
					return Xamarin.Forms.ImageSource.FromUri(new Uri(Components.AppSettingsManager.Settings["PortraitPath"] + Components.Utilities.Get_StockImage("Thumb", "PR", "MA")));
				}
				else
				{
					return Xamarin.Forms.ImageSource.FromUri(new Uri(Components.AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
				}
			}
		}

        public string ButtonLabel
        {
            get
            {
                // Only two labels come out here: pending when Pending is set, otherwise unfollow.
                // This type never offers a follow label.
                if (Pending)
                {
                    return Resources.Language.pending;
                }
                else
                {
                    return Resources.Language.unfollow;
                }
            }
        }
    }

    public class WebApiUpdateFollowerRequest
    {
        public Guid FollowerId { get; set; }

		public bool Notify { get; set; }

		public bool PostScore { get; set; }

		public bool Delete { get; set; }
	}

    public class WebApiUpdateFollowerResponse
    {
        public bool Success { get; set; }
    }

    /// <summary>
    /// A single request carries both the target FollowId and the Unfollow flag, and its response
    /// carries only a FollowingCount.
    /// </summary>
    public class WebApiToggleFollowUserRequest
    {
        public Guid FollowId { get; set; }

        public bool Unfollow { get; set; }
    }

    public class WebApiToggleFollowUserResponse
    {
        public int FollowingCount { get; set; }
    }

    public class WebApiFriendSearchResponse
    {
        public int RecordCount { get; set; }

        public int PageCount { get; set; }

        public int StartRecord { get; set; }

        public int EndRecord { get; set; }

        public List<WebApiFriendResult> Results { get; set; }
    }

    public class WebApiFriendResult
    {
        /// <summary>
        /// Each result row repeats a RecordCount alongside the paging totals held in
        /// WebApiFriendSearchResponse.
        /// </summary>
        public int RecordCount { get; set; }

        public Guid UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PortraitKey { get; set; }

        public string GenderTypeCode { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string RegionCode { get; set; }

        public string RegionName { get; set; }

        public string City { get; set; }

        public bool IsExisting { get; set; }

        public bool IsPending { get; set; }

        public bool Private { get; set; }

        // Computed properties

        public Xamarin.Forms.ImageSource PortraitUri
        {
            get
            {
                if (String.IsNullOrEmpty(PortraitKey))
                {
                    return Xamarin.Forms.ImageSource.FromUri(new Uri(Components.AppSettingsManager.Settings["PortraitPath"] + Components.Utilities.Get_StockImage("Thumb", "PR", "MA")));
                }
                else
                {
                    return Xamarin.Forms.ImageSource.FromUri(new Uri(Components.AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
                }
            }
        }

        public string PersonName
        {
            get
            {
                return FirstName + " " + LastName;
            }
        }

        public string Location
        {
            get
            {
                return  Components.Utilities.LocationString(CountryName, RegionName, City);
            }
        }

        public string ButtonLabel
        {
            get
            {
                // There are three outcomes. IsExisting false gives follow whatever IsPending
                // holds, IsExisting with IsPending gives pending, and IsExisting alone gives
                // unfollow.
                if (IsExisting)
                {
                    if (IsPending)
                    {
                        return Resources.Language.pending;
                    }
                    else
                    {
                        return Resources.Language.unfollow;
                    }
                }
                else
                {
                    return Resources.Language.follow;
                }
            }
        }
    }

    public class ContactDetail
    {
        public Guid UserId { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public bool HasEmail
        {
            get
            {
                // Null and empty both count as no email, while whitespace-only text still counts
                // as present; HasPhone applies the same rule to Phone.
                return !String.IsNullOrEmpty(Email);
            }
        }

        public bool HasPhone
        {
            get
            {
                return !String.IsNullOrEmpty(Phone);
            }
        }
    }
}
