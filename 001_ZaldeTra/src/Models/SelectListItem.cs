/*
 * Holds a text and value pair for one selectable list entry. Only IsSelected raises
 * PropertyChanged, and it fires on every set, even when the value is unchanged.
 */
using System.ComponentModel;
namespace ZaldeTra.Models
{
    public class SelectListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Text { get; set; }
        public string Value { get; set; }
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
    }
}
