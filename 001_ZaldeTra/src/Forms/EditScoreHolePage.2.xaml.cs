using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldeTra.Forms;
using ZaldeTra.Components;
using Xamarin.Essentials;
using ZaldeTra.Controls;
namespace ZaldeTra.Forms
{
    public partial class EditScoreHolePage : ContentPage
    {
        /// <summary>
        /// Fills the named control fields declared in the other half of this partial class; runs
        /// once during page construction, before any handler reads those fields.
        /// </summary>
        private void __InitComponentRuntime ()
        {
            // Must run before every FindByName call, since the named elements exist only after the
            // XAML tree is loaded into this page.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::ZaldeTra.Forms.EditScoreHolePage));
            // FindByName returns null when no element carries the name, and the generic form casts
            // to the stated type, so each string must match an x:Name in the XAML and its element
            // type exactly.
            NumberPickerScore = this.FindByName<NumberPickerControl> ("NumberPickerScore");
            ButtonMatchResult = this.FindByName<Button> ("ButtonMatchResult");
            ImageButtonMatchResult = this.FindByName<ImageButton> ("ImageButtonMatchResult");
            NumberPickerPutts = this.FindByName<NumberPickerControl> ("NumberPickerPutts");
            ButtonFairway = this.FindByName<Button> ("ButtonFairway");
            ImageButtonFairway = this.FindByName<ImageButton> ("ImageButtonFairway");
            ButtonGreenInRegulation = this.FindByName<Button> ("ButtonGreenInRegulation");
            ImageButtonGreenInRegulation = this.FindByName<ImageButton> ("ImageButtonGreenInRegulation");
            NumberPickerPuttDist = this.FindByName<NumberPickerControl> ("NumberPickerPuttDist");
            NumberPickerChipShots = this.FindByName<NumberPickerControl> ("NumberPickerChipShots");
            ButtonSandSave = this.FindByName<Button> ("ButtonSandSave");
            ImageButtonSandSave = this.FindByName<ImageButton> ("ImageButtonSandSave");
            NumberPickerPenalties = this.FindByName<NumberPickerControl> ("NumberPickerPenalties");
            EntryDriveDistance = this.FindByName<BorderlessEntry> ("EntryDriveDistance");
            ContentViewEquipment = this.FindByName<ContentView> ("ContentViewEquipment");
            NumberPickerPlayer2Score = this.FindByName<NumberPickerControl> ("NumberPickerPlayer2Score");
            NumberPickerPlayer2Putts = this.FindByName<NumberPickerControl> ("NumberPickerPlayer2Putts");
            NumberPickerPlayer3Score = this.FindByName<NumberPickerControl> ("NumberPickerPlayer3Score");
            NumberPickerPlayer3Putts = this.FindByName<NumberPickerControl> ("NumberPickerPlayer3Putts");
            NumberPickerPlayer4Score = this.FindByName<NumberPickerControl> ("NumberPickerPlayer4Score");
            NumberPickerPlayer4Putts = this.FindByName<NumberPickerControl> ("NumberPickerPlayer4Putts");
        }
    }
}
