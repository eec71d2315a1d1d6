/*
 * Local database row for a course: search fields plus a stored detail string, a fixed early
 * default modification date and an update flag.
 */
using System;
using Xamarin.Forms;
using SQLite;

namespace ZaldeTra.Models
{
    public class CourseDBRecord : CourseSearchResult
    {
        public CourseDBRecord()
        {
            this.LastModifyDate = new DateTime(2010, 01, 01);
        }

        public string CourseDetail { get; set; }
        public DateTime LastModifyDate { get; set; }

        public bool NeedsUpdate { get; set; }

    }
}
