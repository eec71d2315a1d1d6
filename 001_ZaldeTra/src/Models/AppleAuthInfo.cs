/*
 * Holds a single authorization code string.
 */
namespace ZaldeTra.Models
{
    public class AppleAuthInfo
    {
        public string AuthCode { get; set; }
    }
}
