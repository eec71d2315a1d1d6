/*
 * Popup that edits a custom tee's name, course rating and slope. PopulateValues writes the values
 * into the text fields. Submit parses them back and raises CustomTeeUpdated with a
 * CustomTeeModalPageResult before closing, and cancel closes without raising anything.
 */
using System;

using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomTeeModalPage : PopupPage
    {
        public event EventHandler<CustomTeeModalPageResult> CustomTeeUpdated;

        public CustomTeeModalPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Numbers are shown with ToString in the current culture, which the submit handler parses
        /// back.
        /// </summary>
        public void PopulateValues(string teeName, double courseRating, int slope)
        {
            txtCustomTeeName.Text = teeName;
            txtCustomCourseRating.Text = courseRating.ToString();
            txtCustomSlope.Text = slope.ToString();
        }

        private void ButtonCustomTeeCancel_Clicked(object sender, EventArgs e)
        {
            // Closes the popup without raising CustomTeeUpdated.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private void ButtonCustomTeeSubmit_Clicked(object sender, EventArgs e)
        {
            if (CustomTeeUpdated != null)
            {
                // Parsing uses the current culture, as the ToString calls in PopulateValues do.
                // Empty or non-numeric text is not taken, and the popup stays open.
                if (!double.TryParse(txtCustomCourseRating.Text, out double courseRating) || !int.TryParse(txtCustomSlope.Text, out int slope))
                    return;
                CustomTeeUpdated(this, new CustomTeeModalPageResult
                {
                    TeeName = txtCustomTeeName.Text,
                    CourseRating = courseRating,
                    Slope = slope
                });
            }
            // Also reached when nothing subscribes, so the popup closes without reporting the
            // values.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
