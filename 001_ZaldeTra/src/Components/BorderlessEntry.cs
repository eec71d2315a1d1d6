namespace ZaldeTra.Components
{
	using Xamarin.Forms;

	/// <summary>
	/// A text entry that does not display a bounding box in ios.
	/// </summary>
	public class BorderlessEntry : Entry
	{
	}
}
