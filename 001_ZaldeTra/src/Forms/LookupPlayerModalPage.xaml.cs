/*
 * Shows a popup list of followed players. When one is tapped, it closes itself and raises
 * PlayerSelected with that player's name, handicap and ID, plus the player number stored earlier.
 * LoadPlayers must run first: it records the slot number and binds the list through the view
 * model. The event result carries that number back so one page can serve several player slots.
 */
using ZaldeTra.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    public class LookupPlayerModalPageResult
    {
        public int PlayerNumber { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public double? Handicap { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LookupPlayerModalPage : PopupPage
    {
        public int PlayerNumber { get; set; }

        public event EventHandler<LookupPlayerModalPageResult> PlayerSelected;

        readonly LookupPlayerModalPageViewModel model = new LookupPlayerModalPageViewModel();


        public LookupPlayerModalPage()
        {
            InitializeComponent();
        }

        public async Task LoadPlayers(List<FollowingItem> following, int playerNumber)
        {
            PlayerNumber = playerNumber;

            model.Following = following;

            // The binding context is set only here, so the list stays empty until LoadPlayers has
            // run.
            BindingContext = model;
        }

        async void PlayerGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tap parameter is cast to FollowingItem, so a null parameter is skipped while a
            // parameter of any other type throws.
            var result = ((FollowingItem)((TappedEventArgs)e).Parameter);

            if (result != null)
            {
                // The popup is closed before the event fires, so handlers run after the page is
                // gone.
                await PopupNavigation.Instance.PopAsync(true);

                if (PlayerSelected != null)
                {
                    var modalResult = new LookupPlayerModalPageResult
                    {
                        PlayerNumber = PlayerNumber,
                        Name = result.PersonName,
                        Handicap = result.Handicap,
                        Id = result.UserID
                    };
                    PlayerSelected(this, modalResult);
                }
            }
        }
    }
}
