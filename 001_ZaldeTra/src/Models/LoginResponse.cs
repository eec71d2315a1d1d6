/*
 * Holds the outcome of a login: a success flag, a token, the user's identity and portrait key, and
 * a message. It also defines a request wrapper that carries one UserInformation for updating a
 * user.
 */
using SQLite;
using System;

namespace ZaldeTra.Models
{
    public class LoginResponse
    {
        public bool Success { get; set; }
        public Guid Token { get; set; }
        public Guid UserID { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PortraitKey { get; set; }
        public string Message { get; set; }
    }

    public class WebApiUpdateUserRequest
    {
        public UserInformation Information { get; set; }
    }
}
