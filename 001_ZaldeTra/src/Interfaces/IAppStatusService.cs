namespace ZaldeTra.Interfaces
{
	public interface IAppStatusService
	{
		/// <summary>
		/// Reports whether the app is currently running in the foreground.
		/// </summary>
		bool IsForeground();

		/// <summary>
		/// Gets the app version number.
		/// </summary>
		/// <returns>The app version number</returns>
		string GetVersionNumber();
	}
}
