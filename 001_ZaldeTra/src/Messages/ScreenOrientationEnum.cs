/*
 * Orientation values with explicit numbers, where Unspecified is -1 rather than zero.
 */
namespace ZaldeTra.Messages
{
	public enum ScreenOrientationEnum
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}
}
