/*
 * Styles a span as an underlined hyperlink and raises its Clicked event whenever the span is
 * tapped.
 */
using System;
using Xamarin.Forms;

namespace ZaldeTra.Components
{
	public class ClickableSpan: Span
	{
		public event EventHandler Clicked;
		public ClickableSpan()
		{
			TextDecorations = TextDecorations.Underline;
			// The colour is read from the app-wide HyperlinkTextColor resource as a hex string
			// when the span is built.
			TextColor = Color.FromHex(Application.Current.Resources["HyperlinkTextColor"].ToString());
			var tap = new TapGestureRecognizer();
			tap.Tapped += (s, e) =>
			{
				Clicked?.Invoke(this, new EventArgs());
			};
			GestureRecognizers.Add(tap);

		}
	}
}
