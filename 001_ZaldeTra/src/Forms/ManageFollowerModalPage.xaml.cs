/*
 * Shows a follower's name and three checkbox settings in a popup. Callers fill it with SetCurrent
 * and subscribe to ManageFollowerUpdated. Submit raises that event with the checked values and
 * then closes the popup, while cancel closes it without raising the event.
 */
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageFollowerModalPage
    {
        public event EventHandler<ManageFollowerModalPageResult> ManageFollowerUpdated = null;

        public ManageFollowerModalPage()
        {
            InitializeComponent();
        }

        public void SetCurrent(String name, bool notify, bool postScore, bool mute)
        {
            LabelFollowerName.Text = name;
            CheckBoxNotify.IsChecked = notify;
            CheckBoxPostScores.IsChecked = postScore;
            CheckBoxMute.IsChecked = mute;
        }

        void ButtonManageFollowerSubmit_Clicked(System.Object sender, System.EventArgs e)
        {
            // With no subscriber, the chosen values are dropped, but the popup still closes below.
            if (ManageFollowerUpdated != null)
            {
                ManageFollowerUpdated(this, new ManageFollowerModalPageResult
                {
                    Notify = CheckBoxNotify.IsChecked,
                    PostScore = CheckBoxPostScores.IsChecked,
                    Mute = CheckBoxMute.IsChecked
                });
            }

            // Pops the topmost popup with animation, after subscribers have already run
            // synchronously.
            PopupNavigation.Instance.PopAsync(true);
        }

        void ButtonManageFollowerCancel_Clicked(System.Object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
