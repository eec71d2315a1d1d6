/*
 * Holds one hole's number, order, par and editable score for a list of holes. Setting Score
 * notifies bound views, and HoleDescription fills a localized hole label with the hole number and
 * par.
 */
using ZaldeTra.Resources;
using System;
using System.ComponentModel;

namespace ZaldeTra.Models
{
    public class EditScoreHoleItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int HoleNumber { get; set; }
        public int HoleOrder { get; set; }
        public int? Par { get; set; }

        private int? _score { get; set; }

        public int? Score
        {
            get
            {
                return _score;
            }
            set
            {
                _score = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Score)));
            }
        }

        public string HoleDescription
        {
            get
            {
                // A missing par is passed to the label as 0.
                return String.Format(Language.hole_label, HoleNumber, Par.GetValueOrDefault());
            }
        }
    }
}
