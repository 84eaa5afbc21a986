using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rhino.Runtime.RhinoAccounts;

namespace TelteRa.RhinoAccounts
{
    /// <summary>
    /// Represents an OAuth2 access token. OAuth2 Access tokens are used to make
    /// requests to Rhino Accounts.
    /// </summary>
    public class OAuth2Token : IOAuth2Token
    {
        /// <summary>
        /// Used by Json.NET when restoring a saved token; the parameter names must keep matching
        /// the serialized property names.
        /// </summary>
        [JsonConstructor]
        public OAuth2Token(string rawToken, DateTime? exp, IReadOnlyCollection<string> scope)
        {
            Exp = exp;
            Scope = scope;
            RawToken = rawToken;
        }

        /// <summary>
        /// From a token reply: the lifetime in seconds from now and the space-separated scopes.
        /// </summary>
        public OAuth2Token(string rawToken, int expiresIn, string scope)
            : this(rawToken, DateTime.UtcNow.AddSeconds(expiresIn), scope.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
        }

        /// <summary>
        /// The expiration time.
        /// </summary>
        public DateTime? Exp { get; private set; }
        /// <summary>
        /// The scopes this access token grants access to.
        /// </summary>
        public IReadOnlyCollection<string> Scope { get; private set; }
        /// <summary>
        /// The JWT that contains all of the information for this OAuth2 access token.
        /// </summary>
        public string RawToken { get; private set; }

        /// <summary>
        /// Returns <c>true</c> if this access token has expired and needs to be refreshed, <c>false</c> otherwise.
        /// </summary>
        [JsonIgnore]
        public bool IsExpired => Exp.HasValue && Exp < DateTime.UtcNow;

        public override bool Equals(object obj)
        {
            if (obj is OAuth2Token other)
            {
                // Scope is compared as a set, so order and duplicates are ignored; a null Scope on
                // either side makes the tokens unequal, even to themselves.
                return object.Equals(RawToken, other.RawToken) &&
                    object.Equals(Exp, other.Exp) &&
                    Scope != null && other.Scope != null && new HashSet<string>(Scope).SetEquals(other.Scope);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // RawToken must not be null here, or hashing throws.
            int result = RawToken.GetHashCode();
            if (Exp.HasValue) result ^= Exp.GetHashCode();
            // Scopes are sorted before joining so that equal sets give the same hash as Equals
            // requires.
            if (Scope != null) result ^= string.Join("", Scope.OrderBy(x => x)).GetHashCode();
            return result;
        }
    }
}
