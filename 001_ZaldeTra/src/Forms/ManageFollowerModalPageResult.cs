/*
 * Holds three separate true/false settings, each false by default.
 */
namespace ZaldeTra.Forms
{
    public class ManageFollowerModalPageResult
    {
        public bool Notify { get; set; }

        public bool PostScore { get; set; }

        public bool Mute { get; set; }
    }
}
