using Android.Views;
using Xamarin.Essentials;
using ZaldeTra.Interfaces;

namespace ZaldeTra.Droid.Helpers
{
    /// <summary>
    /// Plays the system click sound through the current activity's content view.
    /// </summary>
    public class ClickSoundServiceImplementation : IClickSoundService
    {
        public View root;

        public void KeyboardClick()
        {
            // The view is cached on first use and looked up again when the activity changes.
            if (root == null || root.Context != Platform.CurrentActivity)
                root = Platform.CurrentActivity.FindViewById(Android.Resource.Id.Content);

            root.PlaySoundEffect(SoundEffects.Click);
        }
    }
}
