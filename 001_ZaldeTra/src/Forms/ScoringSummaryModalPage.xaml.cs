/*
 * Popup page built from compiled XAML, carrying a settable course name and id.
 */
using Microcharts.Forms;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoringSummaryModalPage : PopupPage
    {
        public string CourseName { get; set; }
        public Guid CourseId { get; set; }

        public ScoringSummaryModalPage()
        {
            // Builds the XAML-defined content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
