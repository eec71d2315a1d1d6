/*
 * Holds the state for managing one person's followers: the person's Id, the selected follower, and
 * observable follower and following collections that notify bound views when items are added or
 * removed.
 */
using System;
using System.Collections.ObjectModel;

namespace ZaldeTra.Models
{
    public class ManageFollowersModel
    {
        public FollowerItem SelectedFollower { get; set; }
        public Guid PersonId { get; set; }
        public ObservableCollection<FollowerItem> Followers { get; set; }
        public ObservableCollection<FollowingItem> Following { get; set; }
    }
}
