/*
 * Presents one piece of equipment in a GPS list with its image, description, distance and shot
 * statistics. The statistics are also offered as text built from localized format templates in
 * Language. Remaining is the only property that raises change notifications, and it also signals
 * RemainingDisplay because that text is computed from the same backing value. All other properties
 * raise none, so changes made after binding are not shown.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;

using ZaldeTra.Resources;

namespace ZaldeTra.Models
{
    public class GpsEquipmentViewItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int EqIndex { get; set; }
        public ImageSource ImageUri { get; set; }
        public string Description { get; set; }
        public string EquipmentSubType { get; set; }
        public int Distance { get; set; }
        public int Attempts { get; set; }
        public double AverageScore { get; set; }
        public int GreensHit { get; set; }
        public double Average1stPutt { get; set; }

        private int? _remaining { get; set; }
        public int? Remaining
        {
            get { return _remaining; }
            set
            {
                // An item with zero Distance never holds a remaining value, because any assignment
                // is stored as null; Distance therefore has to be set before Remaining.
                if (Distance == 0)
                    _remaining = null;
                else
                    _remaining = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Remaining"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RemainingDisplay"));
            }
        }
        public string RemainingDisplay
        {
            get
            {
                if (!_remaining.HasValue)
                    return "--";
                // Values above 1000 show as "--", the same as a missing value. For example, 1200
                // gives "--" and 150 gives "150".
                if (_remaining > 1000)
                    return "--";
                if (_remaining > 0)
                    return _remaining.ToString();
                // A zero or negative remaining value is shown as a plus sign followed by the
                // absolute value, e.g. -12 gives "+12" and 0 gives "+0".
                return "+" + Math.Abs(_remaining.Value).ToString();
            }
        }

        public bool HasStats { get { return Attempts > 0;  } }

        public string AttemptsDisplay { get { return String.Format(Language.no_attempts, Attempts.ToString()); } }
        /// <summary>
        /// AverageScore is formatted with two decimals using the current culture, e.g. 4.2 gives
        /// "4.20".
        /// </summary>
        public string AvgScoreDisplay { get { return String.Format(Language.avg_score_, AverageScore.ToString("0.00")); } }
        /// <summary>
        /// Hits and attempts are passed to the template as a single string, e.g. 3 greens in 5
        /// attempts gives "3/5".
        /// </summary>
        public string GreensHitDisplay { get { return String.Format(Language.greens_hit, GreensHit.ToString() + "/" + Attempts.ToString()); } }
        public string Avg1stPuttDisplay { get { return String.Format(Language.avg_1st_putt, Average1stPutt.ToString("0.0")); } }
    }
}
