/*
 * A span drawn underlined in the colour named by the application resource HyperlinkTextColor that
 * opens its bound Url with the platform launcher when tapped.
 */
using System;
using Xamarin.Forms;

namespace ZaldeTra.Components
{
    public class HyperlinkSpan : Span
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url),
            typeof(string), typeof(HyperlinkSpan));

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public HyperlinkSpan()
        {
            TextDecorations = TextDecorations.Underline;
            // The resource must already exist and hold a hex colour string when the span is
            // constructed.
            TextColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["HyperlinkTextColor"].ToString());

            // Url is read when the tap happens, so a value bound after construction is the one
            // that opens.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Xamarin.Essentials.Launcher.OpenAsync(Url))
            });
        }
    }
}
