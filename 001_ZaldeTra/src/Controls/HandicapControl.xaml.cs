/*
 * An entry that edits a nullable handicap. Negative values are shown with a leading "+" and their
 * absolute value, and user text is mapped back the same way when the field loses focus. Setting
 * Handicap stores the bindable property and raises OnHandicapChanged. The property change then
 * rewrites Text, so the displayed text is always reformatted from the stored value.
 */
using System;
using ZaldeTra.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HandicapControl : BorderlessEntry
    {
        public delegate void HandicapChangedHandler(object sender, EventArgs e);

        public event HandicapChangedHandler OnHandicapChanged;

        public static readonly BindableProperty HandicapProperty =
            BindableProperty.Create("Handicap", typeof(double?), typeof(HandicapControl), null,
                BindingMode.TwoWay);

        public double? Handicap
        {
            get => (double?) GetValue(HandicapProperty);
            set
            {
                SetValue(HandicapProperty, value);
                // Only assignments through this setter raise the event; a binding that writes the
                // bindable property directly does not.
                OnHandicapChanged?.Invoke(this, new EventArgs());
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if(propertyName == HandicapProperty.PropertyName)
            {
                if(Handicap != null)
                {
                    var value = "";
                    // For example, -2.5 is shown as "+2.5", and 3 is shown as "3".
                    if(Handicap < 0) value = "+";
                    value += Math.Abs((decimal)Handicap);
                    Text = value;
                }
                else
                {
                    Text = "";
                }
            }
        }

        public HandicapControl()
        {
            InitializeComponent();
        }

        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            var value = Text;
            if (!string.IsNullOrEmpty(value))
            {
                // Every "-" is removed, so a typed "-3" is stored as a positive 3.
                if (value.Contains("-"))
                    value = value.Replace("-", "");

                // Every "+" becomes "-", so "+4" is parsed as -4.
                if (value.StartsWith("+"))
                    value = value.Replace("+", "-");

                // A trailing separator gets a zero, so "12." parses as 12.0.
                if (value.EndsWith(".") || value.EndsWith(","))
                    value = value + "0";
                try
                {
                    var newvalue = double.Parse(value, System.Globalization.CultureInfo.CurrentCulture);
                    // Only the upper end is capped, so "+60" stays at -60.
                    if (newvalue > 54)
                        newvalue = 54;
                    newvalue = System.Math.Round(newvalue, 1);
                    Handicap = newvalue;
                }
                catch
                {
                    // Unparseable text clears the handicap, which also empties Text.
                    Handicap = null;
                }
            }
            else
            {
                Handicap = null;
            }
        }
    }
}
