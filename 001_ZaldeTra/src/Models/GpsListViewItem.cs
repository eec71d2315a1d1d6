/*
 * Presents one feature in a GPS list with its image, description and distance from the green. Its
 * reach and carry distances are shown as whole-number text. Each setter notifies only the matching
 * display property, and the remaining properties raise no change notifications.
 */
using System.ComponentModel;

using Xamarin.Forms;
using ZaldeTra.Components;

namespace ZaldeTra.Models
{
    public class GpsListViewItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        double? reachDistance;
        double? carryDistance;

        public ImageSource FeatureImage { get; set; }
        public string Description { get; set; }
        public double DistanceFromGreen { get; set; }
        public GpsPosition ReachPostion { get; set; }
        public GpsPosition CarryPostion { get; set; }
        public double? ReachDistance { 
            get { return reachDistance; }
            set { 
                reachDistance = value;
                // Only ReachDisplay is signalled, not ReachDistance, so bindings to the raw value
                // are not refreshed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ReachDisplay"));
            } 
        }
        public double? CarryDistance
        {
            get { return carryDistance; }
            set
            {
                carryDistance = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CarryDisplay"));
            }
        }

        public string ReachDisplay
        {
            get
            {
                // A missing distance or one of 1000 or more shows "--". Anything below that is
                // rounded to a whole number, e.g. 152.6 gives "153" and 999.7 gives "1000".
                if (reachDistance.HasValue && reachDistance.Value < 1000)
                {
                    return reachDistance.Value.ToString("0");
                }
                return "--";
            }
        }

        public string CarryDisplay
        {
            get
            {
                // Uses the same rule as ReachDisplay: null or any value of at least 1000 shows
                // "--".
                if (carryDistance.HasValue && carryDistance.Value < 1000)
                {
                    return carryDistance.Value.ToString("0");
                }
                return "--";
            }
        }
    }
}
