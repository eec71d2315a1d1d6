/*
 * Carries a problem message about one course, identified by id and name.
 */
using System;

namespace ZaldeTra.Models
{
    public class WebApiReportProblemRequest
    {
        public Guid CourseId { get; set; }
        public string CourseName { get; set; }
        public string Message { get; set; }
    }
}
