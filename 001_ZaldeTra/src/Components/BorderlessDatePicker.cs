using Xamarin.Forms;

namespace ZaldeTra.Components
{
	/// <summary>
	/// A datepicker that does not display a bounding box in ios.
	/// </summary>
	public class BorderlessDatePicker : DatePicker
	{
	}
}
