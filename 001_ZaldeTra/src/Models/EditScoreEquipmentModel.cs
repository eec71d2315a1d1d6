/*
 * Display item for an equipment choice while editing a score, with image, labels, integer value
 * and drive and approach flags.
 */
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class EditScoreEquipmentModel
    {
        public bool IsDrive { get; set; }
        public bool IsApproach { get; set; }
        public ImageSource ImageUri { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; }
        public int Value { get; set; }
        public bool ShowDriveClub { get; set; }
        public bool ShowApproachClub { get; set; }
    }
}
