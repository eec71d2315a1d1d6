/*
 * Carries the custom tee name, course rating and slope that CustomTeeModalPage passes to its
 * CustomTeeUpdated handlers.
 */
using ZaldeTra.Components;
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    public class CustomTeeModalPageResult
    {
        public string TeeName { get; set; }
        public double CourseRating { get; set; }
        public int Slope { get; set; }
    }
}
