/*
 * Builds the privacy, terms and password-reset page links once, in the constructor, by appending
 * fixed paths that start with "/" to the ApiPath setting. That setting must therefore be loaded
 * before construction, and it should not end in a slash.
 */
using ZaldeTra.Components;

namespace ZaldeTra.Models
{
    public class LoginModel
    {
        public string PrivacyPolicyUrl { get; set; }
        public string TermsUrl { get; set; }
        public string PasswordResetUrl { get; set; }

        public LoginModel()
        {
            var webServer = AppSettingsManager.Settings["ApiPath"];

            PrivacyPolicyUrl = webServer + "/Home/Privacy";
            TermsUrl = webServer + "/Home/Terms";
            PasswordResetUrl = webServer + "/Home/ForgotPassword";
        }
    }
}
