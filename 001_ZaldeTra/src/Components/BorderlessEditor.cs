namespace ZaldeTra.Components
{
	using Xamarin.Forms;

	/// <summary>
	/// A multiline entry that does not display a bounding box in ios.
	/// </summary>
	public class BorderlessEditor : Editor
	{
	}
}
