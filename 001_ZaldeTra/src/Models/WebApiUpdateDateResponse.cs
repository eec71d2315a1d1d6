/*
 * Pairs one course Guid with its update date.
 */
using System;

namespace ZaldeTra.Models
{
    public class WebApiUpdateDateResponse
    {
        public Guid CourseId { get; set; }
        public DateTime UpdateDate{ get; set; }
    }
}
