namespace ZaldeTra.Components
{
	using Xamarin.Forms;

	/// <summary>
	/// A picker that does not display a bounding box in ios.
	/// </summary>
	public class BorderlessPicker : Picker
	{
	}
}
