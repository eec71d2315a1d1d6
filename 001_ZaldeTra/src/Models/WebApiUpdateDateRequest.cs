/*
 * Carries a list of course Guids for an update-date query.
 */
using System;
using System.Collections.Generic;

namespace ZaldeTra.Models
{
    public class WebApiUpdateDateRequest
    {
        public List<Guid> CourseIds { get; set; }
    }
}
