/*
 * Represents one tee's rating for a course and builds a display line for it. Description picks the
 * total, front-nine or back-nine number pair according to Display and prefixes a gender label. For
 * custom tees it uses the tee name with the total pair instead. The TeeName, TCR, TSL and Display
 * setters also announce Description so bound labels refresh; the front and back values,
 * GenderTypeCode and IsCustom do not notify.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ZaldeTra.Components;
using ZaldeTra.Resources;
namespace ZaldeTra.Models
{
    public class TeeRatingItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string GenderTypeCode { get; set; }
        public double F9CR { get; set; }
        public int F9SL { get; set; }
        public double B9CR { get; set; }
        public int B9SL { get; set; }
        public bool IsCustom { get; set; }
        private double _tcr { get; set; }
        private int _tsl { get; set; }
        /// <summary>
        /// Selects which number pair Description shows; the default value is total.
        /// </summary>
        public enum TeeRatingDisplay
        {
            total,
            front,
            back
        }
        private TeeRatingDisplay _display { get; set; }
        public TeeRatingDisplay Display
        {
            set
            {
                _display = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Display"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }

            get
            {
                return _display;
            }
        }
        private bool _isselected { get; set; }
        public bool IsSelected
        {
            get
            {
                return _isselected;
            }
            set
            {
                _isselected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
        private string _teename { get; set; }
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
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }
        }
        public double TCR
        {
            get
            {
                return _tcr;
            }
            set
            {
                _tcr = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TCR"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }
        }
        public int TSL
        {
            get
            {
                return _tsl;
            }
            set
            {
                _tsl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TSL"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }
        }
        public string Description
        {
            get
            {
                if (IsCustom)
                {
                    // A custom tee still named with the localized custom_tee text shows just that
                    // name, without numbers.
                    if (TeeName == Language.custom_tee)
                    {
                        return TeeName;
                    }
                    // Custom tees always use the totals, and Display is ignored here.
                    return $"{TeeName} - {TCR}/{TSL}";
                }

                // The totals are the starting point and stay in use when Display is total.
                var tcr = TCR;
                var tsl = TSL;

                // Example: with Display front, F9CR 35.2, F9SL 118, GenderTypeCode "MA" and
                // TeeName "Blue", the result is the mens label followed by "Blue - 35.2/118".
                if (_display == TeeRatingDisplay.front)
                {
                    tcr = F9CR;
                    tsl = F9SL;
                }
                else if (_display == TeeRatingDisplay.back)
                {
                    tcr = B9CR;
                    tsl = B9SL;
                }

                switch (GenderTypeCode)
                {
                    case "MA":
                        // The rating doubles are formatted with the current culture, so 35.2 may
                        // appear as 35,2.
                        return $"{Language.mens} {TeeName} - {tcr}/{tsl}";
                    case "FE":
                        return $"{Language.ladies} {TeeName} - {tcr}/{tsl}";
                    // Any gender code other than "MA" or "FE", including null, yields an empty
                    // line.
                    default:
                        return string.Empty;
                }
            }
        }
        public Color TeeColor
        {
            get
            {
                // Computed on each read by passing TeeName through two Utilities helpers and
                // Color.FromHex. TeeName changes do not raise a TeeColor notification.
                return Color.FromHex(Utilities.GetBackgroundColor(Utilities.GetColorCodeFromName(TeeName)));
            }
        }
    }
}
