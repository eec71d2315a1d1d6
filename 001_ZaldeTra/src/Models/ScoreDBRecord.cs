/*
 * Maps one locally stored score row through SQLite attributes, keyed by ScoreKey, with the score
 * data held as a string beside its date and course name.
 */
using SQLite;
using System;

namespace ZaldeTra.Models
{
    public class ScoreDBRecord
    {
        /// <summary>
        /// Fixed key string exposed to callers; because ScoreKey is the primary key, at most one
        /// row can carry it.
        /// </summary>
        public const string CURRENT_SCORE_RECORD = "current_score";

        [PrimaryKey]
        public string ScoreKey { get; set; }

        public string ScoreInfo { get; set; }

        public DateTime ScoreDate { get; set; }

        public string CourseName { get; set; }
    }
}
