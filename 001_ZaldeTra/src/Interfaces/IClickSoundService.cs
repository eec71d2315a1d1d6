/*
 * Single-method contract for a keyboard click sound.
 */
namespace ZaldeTra.Interfaces
{
    public interface IClickSoundService
    {
        void KeyboardClick();
    }
}
