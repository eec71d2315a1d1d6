/*
 * Popup page that collects comment text; clicking its add button closes the top popup and then
 * raises CommentAdded with the editor's text.
 */
namespace ZaldeTra.Forms
{
    using System;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCommentModalPage : PopupPage
    {
        public event EventHandler<string> CommentAdded;

        public AddCommentModalPage()
        {
            this.InitializeComponent();
        }

        private async void ButtonAddComment_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();

            // Raised only after PopAsync completes, so handlers run once the popup is already
            // closed.
            this.CommentAdded?.Invoke(this, this.EditorComment.Text);
        }
    }
}
