/*
 * Code-behind for a popup page that only loads its compiled XAML layout when constructed.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityModalPage : PopupPage
    {
        public ActivityModalPage()
        {
            InitializeComponent();
        }
    }
}
