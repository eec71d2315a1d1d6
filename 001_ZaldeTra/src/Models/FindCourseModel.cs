/*
 * Holds the search state for a course-finding view: two result collections with their own page
 * numbers, the search phrase, the current location and the API session token. Only IsWorkingSearch
 * and IsWorkingLocation raise PropertyChanged, each under its own name, so bound busy indicators
 * update when they change. The other properties are read without any notification.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms.Extended;
using ZaldeTra.Components;

namespace ZaldeTra.Models
{
    public class FindCourseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private backing storage for the two busy flags exposed below.
        /// </summary>
        private bool _isworkingsearch { get; set; }
        private bool _isworkinglocation { get; set; }

        //We need to keep a record of the Api SessionToken, else we will start multiple sessions for every search
        public Guid SessionToken { get; set; }

        public InfiniteScrollCollection<CourseSearchResult> NameSearchResults { get; set; }
        public InfiniteScrollCollection<CourseSearchResult> LocationSearchResults { get; set; }

        public string NameSearchPhrase { get; set; }

        public int NameSearchPageNumber { get; set; }
        public int LocationSearchPageNumber { get; set; }

        public Xamarin.Essentials.Location CurrentLocation { get; set; }

        public int UpdateCount { get; set; }

        public string MeasurementUnit { get; set; }

        public bool IsWorkingSearch
        {
            get { return _isworkingsearch; }
            set
            {
                _isworkingsearch = value;
                // Raises the event directly, and sends nothing when no handler is attached.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsWorkingSearch"));
            }
        }

        public bool IsWorkingLocation
        {
            get { return _isworkinglocation; }
            set
            {
                _isworkinglocation = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsWorkingLocation"));
            }
        }
    }
}
