/*
 * Holds an authentication type, user name and password set only by the constructors; the
 * two-argument constructor passes AuthenticationTypes.Unknown as the type.
 */
using System;

namespace BestHTTP.Authentication
{
    public sealed class Credentials
    {
        public Credentials(string userName, string password)
            :this(AuthenticationTypes.Unknown, userName, password)
        { }
        
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }
        
        public AuthenticationTypes Type { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
    }
}
