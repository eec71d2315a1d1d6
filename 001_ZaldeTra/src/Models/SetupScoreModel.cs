/*
 * Collects the choices for setting up a score entry: course details, hole and play-type lists,
 * tees, handicap mode, and up to three extra players with names and handicaps. Its plain
 * properties raise no notifications. After changing player fields directly, callers use the
 * ClearPlayer methods or UpdatePlayers to refresh bindings. A picker binds to GhinScoreTypes and
 * SelectedGhinScoreType, which read and write GhinScoreType by its one-letter Id.
 */
using ZaldeTra.Components;
using ZaldeTra.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZaldeTra.Models
{
    /// <summary>
    /// Only the methods below raise PropertyChanged; assigning any property directly leaves bound
    /// views showing the old value.
    /// </summary>
    public class SetupScoreModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Built on first read of GhinScoreTypes and kept for the object's lifetime.
        /// </summary>
        private List<PickerItem> _ghinScoreTypes;

        //Course Info
        public Guid CourseId { get; set; }
        public CourseDetail Course { get; set; }
        public string CourseName { get; set; }
        public string CourseCity { get; set; }
        public string CourseRegion { get; set; }
        public string PortraitKey { get; set; }

        //Score Info
        public List<SelectListItem> HolesPlayed { get; set; }
        public List<SelectListItem> TypeOfPlay { get; set; }
        public List<TeeRatingItem> Tees { get; set; }
        public string HandicapMode { get; set; }
        public string GhinScoreType { get; set; }
        public bool ShowAdditionalPlayers { get; set; }

        //Player Info
        public double? Handicap { get; set; }
        public string Player2Name { get; set; }
        public string Player3Name { get; set; }
        public string Player4Name { get; set; }
        public double? Player2Handicap { get; set; }
        public double? Player3Handicap { get; set; }
        public double? Player4Handicap { get; set; }

        /// <summary>
        /// Name becomes an empty string rather than null, while the handicap becomes null; both are
        /// notified so the bound fields clear.
        /// </summary>
        public void ClearPlayer2()
        {
            Player2Name = string.Empty;
            Player2Handicap = null;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player2Name"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player2Handicap"));
        }

        public void ClearPlayer3()
        {
            Player3Name = string.Empty;
            Player3Handicap = null;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player3Name"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player3Handicap"));
        }

        public void ClearPlayer4()
        {
            Player4Name = string.Empty;
            Player4Handicap = null;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player4Name"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player4Handicap"));
        }

        /// <summary>
        /// Notifies all six extra-player properties after they were assigned directly, e.g. when
        /// filling them in from another screen.
        /// </summary>
        public void UpdatePlayers()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player2Name"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player2Handicap"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player3Name"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player3Handicap"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player4Name"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player4Handicap"));
        }

        public bool GhinScoreTypeVisible
        {
            get
            {
                // True only for the exact code "GH"; the match is case-sensitive and null gives
                // false, and a change of HandicapMode raises no notification for this property.
                if (HandicapMode == "GH")
                    return true;

                return false;
            }
        }

        public List<PickerItem> GhinScoreTypes
        {
            get
            {
                if (_ghinScoreTypes == null)
                {
                    // The localized names are read once, so a language change after first access
                    // does not update them.
                    _ghinScoreTypes = new List<PickerItem>();
                    _ghinScoreTypes.Add(new PickerItem() { Id = "H", Name = Language.home });
                    _ghinScoreTypes.Add(new PickerItem() { Id = "A", Name = Language.away });
                    _ghinScoreTypes.Add(new PickerItem() { Id = "C", Name = Language.competition });
                    _ghinScoreTypes.Add(new PickerItem() { Id = "D", Name = Language.exclude_from_ghin });
                }

                return _ghinScoreTypes;
            }
        }

        public PickerItem SelectedGhinScoreType
        {
            get
            {
                if (GhinScoreTypes != null)
                    return GhinScoreTypes.FirstOrDefault(c => c.Id == GhinScoreType);

                return null;
            }
            set
            {
                // A null selection is ignored, so clearing the picker keeps the previous
                // GhinScoreType; the setter raises no notification either.
                if(value != null)
                    this.GhinScoreType = value.Id;
            }
        }
    }
}
