/*
 * One page of course search results with total record and page counts and the record range it
 * covers.
 */
using System.Collections.Generic;

namespace ZaldeTra.Models
{
    public class CourseSearchResultDetail
    {
        public int RecordCount { get; set; }
        public int PageCount { get; set; }

        public int StartRecord { get; set; }
        public int EndRecord { get; set; }

        public List<CourseSearchResult> Results { get; set; }
    }
}
