// Stand-in for Facebook.Unity.AccessToken (Facebook SDK): the signed-in local user's token.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        private static AccessToken current;

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            TokenString = "local-token-" + userId;
            Permissions = permissions;
            LastRefresh = DateTime.UtcNow;
            ExpirationTime = DateTime.UtcNow.AddDays(60);
        }

        /// <summary>
        /// Null until FB.Init has run for this data folder, and while no one is signed in.
        /// </summary>
        public static AccessToken CurrentAccessToken
        {
            get { return FB.IsInitialized ? current : null; }
            internal set { current = value; }
        }

        public string UserId { get; private set; }

        public string TokenString { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public DateTime? LastRefresh { get; private set; }
    }
}
