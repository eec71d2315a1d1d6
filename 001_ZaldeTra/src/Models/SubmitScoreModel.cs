/*
 * Gathers what is entered for a submitted round: a photo, course details, total score, tee and
 * rating, notes, optional course review scores, handicap mode, GHIN score type and a list of empty
 * holes. Only AddCourseReview, TeeName, CourseRating, Slope and Notes raise PropertyChanged. The
 * rest are plain properties, so bound views pick up their values only when they are read.
 * GhinScoreTypes is built lazily, and SelectedGhinScoreType translates between a picker entry and
 * the GhinScoreType code string.
 */
using System.Collections.Generic;
using SkiaSharp;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using ZaldeTra.Components;
using System.Linq;
namespace ZaldeTra.Models
{
    public class SubmitScoreModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Cache for GhinScoreTypes; it stays null until the getter is first read.
        /// </summary>
        List<PickerItem> _ghinScoreTypes;

        public event PropertyChangedEventHandler PropertyChanged;
        public SKBitmap RoundPhoto { get; set; }
        public string CourseName { get; set; }
        public string CourseLocation { get; set; }
        public ImageSource CoursePortraitUri { get; set; }
        public int TotalScore { get; set; }
        /// <summary>
        /// Private properties used as backing stores for the notifying public properties below.
        /// </summary>
        private string _teename { get; set; }
        private string _courserating { get; set; }
        private int? _slope { get; set; }
        private string _notes { get; set; }
        public string TextColor { get; set; }
        public string BackgroundColor { get; set; }
        private bool _addcoursereview { get; set; }
        public string HandicapMode { get; set; }
        /// <summary>
        /// Stores only the Id code of the chosen score type. SelectedGhinScoreType looks this code
        /// up and writes it, and neither raises PropertyChanged.
        /// </summary>
        public string GhinScoreType { get; set; }
        public ObservableCollection<EmptyHoleItem> EmptyHoles { get; set; }
        public SubmitScoreModel()
        {
            // Created up front so EmptyHoles is not null on a new instance, and bindings can
            // observe items added later.
            EmptyHoles = new ObservableCollection<EmptyHoleItem>();
        }
        public bool AddCourseReview
        {
            get
            {
                return _addcoursereview;
            }
            set
            {
                _addcoursereview = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AddCourseReview"));
            }
        }
        public string TeeName
        {
            get
            {
                return _teename;
            }
            set
            {
                _teename = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TeeName"));
            }
        }
        public string CourseRating
        {
            get
            {
                return _courserating;
            }
            set
            {
                _courserating = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CourseRating"));
            }
        }
        public int? Slope
        {
            get
            {
                return _slope;
            }
            set
            {
                _slope = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Slope"));
            }
        }
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                _notes = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Notes"));
            }
        }
        public int CourseReviewAmenities { get; set; }
        public int CourseReviewPrice { get; set; }
        public int CourseReviewPlayability { get; set; }
        public int CourseReviewConditions { get; set; }
        public int CourseReviewOverall { get; set; }
        public string CourseReviewComments { get; set; }
        public bool GhinScoreTypeVisible
        {
            get
            {
                // Exact, case-sensitive match, so a null or "gh" HandicapMode hides the picker. No
                // notification is raised when HandicapMode changes.
                if (HandicapMode == "GH")
                {
                    return true;
                }
                return false;
            }
        }
        public List<PickerItem> GhinScoreTypes
        {
            get
            {
                // Built on first read. The names are taken from Resources.Language at that moment
                // and then kept, so later reads return the same list and labels.
                if (_ghinScoreTypes == null)
                {
                    _ghinScoreTypes = new List<PickerItem>();
                    _ghinScoreTypes.Add(new PickerItem { Id = "H", Name = Resources.Language.home });
                    _ghinScoreTypes.Add(new PickerItem { Id = "A", Name = Resources.Language.away });
                    _ghinScoreTypes.Add(new PickerItem { Id = "C", Name = Resources.Language.competition });
                    _ghinScoreTypes.Add(new PickerItem { Id = "D", Name = Resources.Language.exclude_from_ghin });
                }
                return _ghinScoreTypes;
            }
        }
        public PickerItem SelectedGhinScoreType
        {
            get
            {
                if (GhinScoreTypes != null)
                {
                    // Returns null when GhinScoreType is null or matches none of the four codes,
                    // for example "X"; a stored "C" yields the competition item.
                    return GhinScoreTypes.FirstOrDefault(c => c.Id == GhinScoreType);
                }
                return null;
            }
            set
            {
                // A null assignment is ignored and keeps the previous code.
                if (value != null)
                {
                    GhinScoreType = value.Id;
                }
            }
        }
    }
}
