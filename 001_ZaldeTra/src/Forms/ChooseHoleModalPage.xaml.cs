/*
 * Shows a popup list of holes plus a leading auto-detect entry and reports which one the user
 * taps. SetCurrent builds the list the view binds to, so it needs to run before the user can
 * choose. Tapping an item closes the popup and then raises ChooseHoleSelected with the chosen
 * order and whether auto-detect was picked.
 */
using System;
using System.Collections.Generic;
using ZaldeTra.Components;
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    public class HoleSequenceItem
    {
        public string Label { get; set; }
        public int HoleNumber { get; set; }
        public int HoleOrder { get; set; }
        public bool AutoTriggered { get; set; }
        public bool Selected { get; set; }

        /// <summary>
        /// Worked out from Selected on each read, so a copied item keeps the bold state of its
        /// source.
        /// </summary>
        public FontAttributes LabelFontAttributes
        {
            get { return Selected ? FontAttributes.Bold : FontAttributes.None; }
        }
    }

    public class ChooseHoleModalPageResult
    {
        public bool Detect { get; set; }
        public int HoleOrder { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseHoleModalPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public event EventHandler<ChooseHoleModalPageResult> ChooseHoleSelected;

        public ChooseHoleModalPage()
        {
            InitializeComponent();
        }

        public void SetCurrent(List<HoleSequenceItem> holes)
        {
            var holesList = new List<HoleSequenceItem>();

            // The -99 order marks this entry, and the selection handler compares against it to set
            // Detect.
            holesList.Add(new HoleSequenceItem() { HoleNumber = -99, HoleOrder = -99, Label = Language.auto_detect });

            if (holes != null)
                foreach (var hole in holes)
                {
                    holesList.Add(new HoleSequenceItem() { HoleNumber = hole.HoleNumber, HoleOrder = hole.HoleOrder, Label = hole.Label, Selected = hole.Selected });
                }

            ListViewChooseHole.ItemsSource = holesList;
        }

        private async void ListViewChooseHole_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var result = (HoleSequenceItem)e.SelectedItem;
            if (result != null)
                if (ChooseHoleSelected != null)
                {
                    // With no subscriber the tap is ignored and the popup stays open.
                    await PopupNavigation.Instance.PopAsync(true);
                    ChooseHoleSelected(this, new ChooseHoleModalPageResult() { Detect = result.HoleOrder == -99, HoleOrder = result.HoleOrder });
                }
        }
    }
}
