/*
 * Backs a game-analysis screen with three pickers (report, course and period) plus the ScoreTotals
 * list that the report displays. The report and period lists are fixed and built lazily. The
 * course list is built by PopulateFromUserInfo from an asynchronous API call, so Courses and
 * SelectedCourse return null until that has run. Each Selected* getter searches only its cached
 * list, and each setter stores the chosen Id, or an empty string on null. Only the ScoreTotals
 * setter raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ZaldeTra.Components;
using ZaldeTra.Resources;

namespace ZaldeTra.Models
{
    internal class GameAnalysisModel : INotifyPropertyChanged
    {
        #region Screen Fields
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Guid PersonId { get; set; }
        public int LicenseLevel { get; set; }
       
        public string Report { get; set; }
        public string Course { get; set; }
        public string Period { get; set; }

        private List<PickerItem> _reports;
        public List<PickerItem> Reports
        {
            get
            {
                if (_reports == null)
                {
                    // A single fixed entry, whose Id is what Report holds after selection.
                    _reports = new List<PickerItem>();
                    _reports.Add(new PickerItem() {Id = "scoring_summary", Name = Language.scoring_summary});
                }
                return _reports;
            }
        }

        public PickerItem SelectedReport
        {
            get
            {
                if (_reports != null)
                {
                    // Returns null until Reports has been read, since the lookup uses the cached
                    // field.
                    return _reports.FirstOrDefault(c => c.Id == Report);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    Report = value.Id;
                }
                else
                {
                    Report = "";
                }
            }

        }

        private List<PickerItem> _courses;
        public List<PickerItem> Courses
        {
            get
            {
                // There is no lazy build here: the list stays null until PopulateFromUserInfo
                // assigns it.
                return _courses;
            }
        }

        public PickerItem SelectedCourse
        {
            get
            {
                if (_courses != null)
                {
                    return _courses.FirstOrDefault(c => c.Id == Course);
                }
                return null;
            }
            set
            {
                // Null maps to an empty string, which is the Id of the leading all-courses entry,
                // so clearing the picker selects all courses.
                if (value != null)
                {
                    Course = value.Id;
                }
                else
                {
                    Course = "";
                }
            }
        }
        private  List<PickerItem> _periods;
        public List<PickerItem> Periods
        {
            get
            {
                if (_periods == null)
                {
                    // Eight fixed periods, whose Id strings become Period once chosen.
                    _periods = new List<PickerItem>();
                    _periods.Add(new PickerItem() { Id = "last_10", Name = Language.last_10 });
                    _periods.Add(new PickerItem() { Id = "last_20", Name = Language.last_20 });
                    _periods.Add(new PickerItem() { Id = "last_month", Name = Language.last_month });
                    _periods.Add(new PickerItem() { Id = "last_3_months", Name = Language.last_3_months });
                    _periods.Add(new PickerItem() { Id = "last_6_months", Name = Language.last_6_months });
                    _periods.Add(new PickerItem() { Id = "last_year", Name = Language.last_year });
                    _periods.Add(new PickerItem() { Id = "last_5_years", Name = Language.last_5_years });
                    _periods.Add(new PickerItem() { Id = "all_time", Name = Language.all_time });
                }
                return _periods;
            }
        }

        public PickerItem SelectedPeriod
        {
            get
            {
                if (_periods != null)
                {
                    return _periods.FirstOrDefault(c => c.Id == Period);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    Period = value.Id;
                }
                else
                {
                    Period = "";
                }
            }
        }
        #endregion

        #region Report Methods
        public async Task<Boolean> PopulateFromUserInfo(Guid sessionToken, UserInformation userInfo)
        {
            if (userInfo != null)
            {
                PersonId = userInfo.UserId;
                LicenseLevel = userInfo.LicenseLevel;

                // The list is reset with the all-courses entry before the API call, so it holds at
                // least that entry even when the call yields no list.
                _courses = new List<PickerItem>() { new PickerItem() { Id = "", Name = Language.all_courses } };

                List<ListDataItem> courses;

                //Build Courses List
                courses = await ApiClient.GetCoursesPlayedAsync(sessionToken, userInfo.UserId);

                // Returns true only when userInfo is non-null and the API returned a list, even an
                // empty one; otherwise it returns false. No notification is raised for Courses, so
                // a view bound beforehand is not told the list changed.
                if (courses != null)
                {
                    foreach (var course in courses)
                    {
                        _courses.Add(new PickerItem { Name = course.Name, Id = course.Value });
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Private backing property for ScoreTotals. The public setter below is the one that raises
        /// the notification.
        /// </summary>
        private List<ScoringTotals> _scoreTotals { get; set; }
        public List<ScoringTotals> ScoreTotals
        {
            get { return _scoreTotals; }
            set
            {
                _scoreTotals = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ScoreTotals"));
            }
        }
        #endregion
    }
}
