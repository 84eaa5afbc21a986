/*
 * Turns a raw OpenID Connect ID token into typed identity data. The public constructor passes the
 * JWT to Utilities.ValidateJWT, reads the standard claims from the returned payload, and then
 * fills the profile fields, emails, locale and three group maps either from that payload or from a
 * separately supplied userinfo dictionary. The private parse helpers each read one part of that
 * dictionary and never return null. The standard claims are JsonIgnore'd, so a deserialized token
 * re-parses RawToken through the JsonConstructor and only then lays the stored profile values over
 * it. Equality and hashing use the raw token, profile, emails and group ids, but no timestamps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jose;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Runtime.RhinoAccounts;

namespace TelteRa.RhinoAccounts
{
    /// <summary>
    /// Encapsulates an OpenID Connect token, used for authentication with Rhino Accounts
    /// and other TelteRa online services.
    /// </summary>
    public class OpenIDConnectToken : IOpenIDConnectToken
    {
        /// <summary>
        /// A group entry from the token or userinfo; JToken.ToObject builds it by matching the JSON
        /// "id" and "name" properties to the constructor parameters.
        /// </summary>
        public class RhinoAccountsGroup
        {
            public RhinoAccountsGroup(string id, string name)
            {
                Id = id;
                Name = name;
            }
            public string Id { get; }
            public string Name { get; }
        }

        /// <summary>
        /// Taken from the "sub" claim of the JWT even when a userinfo dictionary is supplied.
        /// </summary>
        public string Sub { get; private set; }

        /// <summary>
        /// Keyed by group id; after any constructor runs, each of the three maps is non-null,
        /// though it may be empty.
        /// </summary>
        public IReadOnlyDictionary<string, RhinoAccountsGroup> MemberGroups { get; private set; }
        public IReadOnlyDictionary<string, RhinoAccountsGroup> AdminGroups { get; private set; }
        public IReadOnlyDictionary<string, RhinoAccountsGroup> OwnerGroups { get; private set; }
        /// <summary>
        /// Builds a new dictionary on every read; if one group id appears in more than one of the
        /// three maps, ToDictionary throws ArgumentException.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<string, RhinoAccountsGroup> AllGroups => new ReadOnlyDictionary<string, RhinoAccountsGroup>(MemberGroups.ToList().Concat(AdminGroups.ToList()).Concat(OwnerGroups.ToList()).ToDictionary(x => x.Key, x => x.Value));

        // `updatedAt` is the time the user information was updated from the server
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>
        /// Not serialized: because the JsonConstructor re-parses RawToken, this and the other
        /// ignored claims below come back from the JWT itself.
        /// </summary>
        [JsonIgnore]
        public DateTime? Iat { get; private set; }
        [JsonIgnore]
        public DateTime? Exp { get; private set; }
        [JsonIgnore]
        public string Iss { get; private set; }
        [JsonIgnore]
        public string Aud { get; private set; }
        [JsonIgnore]
        public DateTime? AuthTime { get; private set; }
        [JsonIgnore]
        public string Nonce { get; private set; }
        [JsonIgnore]
        public string AtHash { get; private set; }

        public IReadOnlyCollection<string> Emails { get; private set; }
        public bool? EmailVerified { get; private set; }
        public string Name { get; private set; }
        public string Phone { get; private set; }
        public string Locale { get; private set; }
        public string Picture { get; private set; }

        /// <summary>
        /// The JWT string; a deserialized token rebuilds all of its claims from this value, so it
        /// must stay a parseable token.
        /// </summary>
        public string RawToken { get; private set; }

        /// <summary>
        /// Returns <c>true</c> if this ID token has expired and needs to be refreshed, <c>false</c> otherwise.
        /// </summary>
        [JsonIgnore]
        public bool IsExpired => Exp.HasValue && Exp < DateTime.UtcNow;


        /// <summary>
        /// False for a token built from the JWT alone, because UpdatedAt is then set to Iat; true
        /// once userinfo was applied and UpdatedAt became the current time.
        /// </summary>
        [JsonIgnore]
        public bool IsUpdated => !object.Equals(Iat, UpdatedAt);

        /// <summary>
        /// Each group claim must hold a JToken array; entries without both "id" and "name" are
        /// skipped, and a later entry with a repeated id overwrites the earlier one.
        /// </summary>
        private Tuple<ReadOnlyDictionary<string, RhinoAccountsGroup>, ReadOnlyDictionary<string, RhinoAccountsGroup>, ReadOnlyDictionary<string, RhinoAccountsGroup>> _ParseGroups(IDictionary<object, object> payload)
        {
            Dictionary<string, RhinoAccountsGroup> member_groups = new Dictionary<string, RhinoAccountsGroup>();
            Dictionary<string, RhinoAccountsGroup> admin_groups = new Dictionary<string, RhinoAccountsGroup>();
            Dictionary<string, RhinoAccountsGroup> owner_groups = new Dictionary<string, RhinoAccountsGroup>();
            if (payload.ContainsKey("com.rhino3d.accounts.member_groups"))
            {
                var groups = (JToken)payload["com.rhino3d.accounts.member_groups"];
                foreach (JToken group in groups)
                {
                    if (group.Value<JToken>("id") != null && group.Value<JToken>("name") != null)
                    {
                        member_groups[group["id"].ToString()] = group.ToObject<RhinoAccountsGroup>();
                    }
                }
            }
            if (payload.ContainsKey("com.rhino3d.accounts.admin_groups"))
            {
                var groups = (JToken)payload["com.rhino3d.accounts.admin_groups"];
                foreach (JToken group in groups)
                {
                    if (group.Value<JToken>("id") != null && group.Value<JToken>("name") != null)
                    {
                        admin_groups[group["id"].ToString()] = group.ToObject<RhinoAccountsGroup>();
                    }
                }
            }
            if (payload.ContainsKey("com.rhino3d.accounts.owner_groups"))
            {
                var groups = (JToken)payload["com.rhino3d.accounts.owner_groups"];
                foreach (JToken group in groups)
                {
                    if (group.Value<JToken>("id") != null && group.Value<JToken>("name") != null)
                    {
                        owner_groups[group["id"].ToString()] = group.ToObject<RhinoAccountsGroup>();
                    }
                }
            }
            return Tuple.Create(
                new ReadOnlyDictionary<string, RhinoAccountsGroup>(member_groups),
                new ReadOnlyDictionary<string, RhinoAccountsGroup>(admin_groups),
                new ReadOnlyDictionary<string, RhinoAccountsGroup>(owner_groups));
        }

        /// <summary>
        /// Prefers the custom emails list; only when it is absent does it fall back to the single
        /// standard "email" claim, and with neither it yields an empty list rather than null.
        /// </summary>
        private ReadOnlyCollection<string> _ParseEmails(IDictionary<object, object> payload)
        {
            var emails = new List<string>();
            if (payload.ContainsKey("com.rhino3d.accounts.emails"))
            {
                var recvEmails = (JToken)payload["com.rhino3d.accounts.emails"];
                foreach (var email in recvEmails)
                {
                    emails.Add(email.ToString());
                }
            }
            else if (payload.ContainsKey("email"))
            {
                emails.Add(payload["email"].ToString());
            }
            return new ReadOnlyCollection<string>(emails);
        }

        /// <summary>
        /// Worked examples: locale "EN" with address.country "us" gives "en-US"; locale "en-GB"
        /// (length 5) gives "en-gb" and ignores the country; with no locale the result is null even
        /// if a country is present.
        /// </summary>
        private string _ParseLocale(IDictionary<object, object> payload)
        {
            string country = null;
            if (payload.ContainsKey("address") && ((JToken)payload["address"]).Value<JToken>("country") != null)
            {
                country = ((JToken)payload["address"])["country"].ToString();
            }
            string locale = payload.ContainsKey("locale") ? payload["locale"]?.ToString() : null;
            if (locale != null)
            {
                if (locale.Length == 2 && country != null && country.Length == 2)
                {
                    return locale.ToLower() + "-" + country.ToUpper();
                }
                return locale.ToLower();
            }
            return null;
        }

        /// <summary>
        /// Chaining to this(rawToken) fills every claim, group map and email list from the JWT
        /// first, so the null checks below only keep those defaults when a stored value is missing.
        /// </summary>
        [JsonConstructor]
        public OpenIDConnectToken(string name, string phone, string locale, string picture, bool? emailVerified, IReadOnlyCollection<string> emails, IReadOnlyDictionary<string, RhinoAccountsGroup> memberGroups, IReadOnlyDictionary<string, RhinoAccountsGroup> adminGroups, IReadOnlyDictionary<string, RhinoAccountsGroup> ownerGroups, string rawToken, DateTime? updatedAt) : this(rawToken)
        {
            // Despite being `null`, we still need to modify the properties for tokens
            // loaded via deserialization
            if (name != null) Name = name;
            if (phone != null) Phone = phone;
            if (locale != null) Locale = locale;
            if (picture != null) Picture = picture;
            if (emailVerified.HasValue) EmailVerified = emailVerified;
            if (emails != null) Emails = emails;
            if (memberGroups != null) MemberGroups = memberGroups;
            if (adminGroups != null) AdminGroups = adminGroups;
            if (ownerGroups != null) OwnerGroups = ownerGroups;
            // Restores the stored time, so IsUpdated stays true for a token that had userinfo
            // applied before it was saved.
            if (updatedAt.HasValue) UpdatedAt = updatedAt;
        }

        /// <summary>
        /// Returns a new <c>OpenIDConnectToken</c> from a raw token, optionally updating
        /// the fields with a new <c>IDictionary&lt;string, object&gt;</c> dictionary.
        /// </summary>
        /// <param name="rawToken"></param>
        /// <param name="updatedUserInfo">
        /// This param is the result of the <c>userinfo?schema=openid+rhino</c> endpoint.
        /// Providing an argument for this parameter sets <c>UpdatedAt</c> accordingly.
        /// </param>
        /// <exception cref="RhinoAccountsInvalidTokenException">
        /// An invalid token exception is thrown when any part of the JWT parsing fails.
        /// </exception>
        public OpenIDConnectToken(string rawToken, IDictionary<object, object> updatedUserInfo = null)
        {
            IDictionary<object, object> jsonPayload;
            try
            {
                // Wraps FormatException and JoseException as RhinoAccountsInvalidTokenException;
                // any other exception type passes through unchanged.
                jsonPayload = Utilities.ValidateJWT(rawToken);
            }
            catch (Exception e) when (e is FormatException || e is JoseException)
            {
                throw new RhinoAccountsInvalidTokenException(e);
            }

            Sub = jsonPayload.ContainsKey("sub") ? jsonPayload["sub"]?.ToString() : null;
            // The cast to long assumes the payload holds the Unix time as a long, so another
            // numeric type throws InvalidCastException.
            Iat = jsonPayload.ContainsKey("iat") ? Utilities.DateTimeFromUnixTime((long)jsonPayload["iat"]) : (DateTime?)null;
            Exp = jsonPayload.ContainsKey("exp") ? Utilities.DateTimeFromUnixTime((long)jsonPayload["exp"]) : (DateTime?)null;
            Iss = jsonPayload.ContainsKey("iss") ? jsonPayload["iss"]?.ToString() : null;
            Aud = jsonPayload.ContainsKey("aud") ? jsonPayload["aud"]?.ToString() : null;
            AuthTime = jsonPayload.ContainsKey("auth_time") ? Utilities.DateTimeFromUnixTime((long)jsonPayload["auth_time"]) : (DateTime?)null;
            Nonce = jsonPayload.ContainsKey("nonce") ? jsonPayload["nonce"]?.ToString() : null;
            AtHash = jsonPayload.ContainsKey("at_hash") ? jsonPayload["at_hash"]?.ToString() : null;
            RawToken = rawToken;

            // Without userinfo the JWT payload doubles as the profile source; with userinfo,
            // profile claims missing from it become null or empty even if the JWT carried them.
            if (updatedUserInfo == null)
            {
                updatedUserInfo = jsonPayload;
                UpdatedAt = Iat;
            }
            else
            {
                UpdatedAt = DateTime.UtcNow;
            }

            var groups = _ParseGroups(updatedUserInfo);
            MemberGroups = new ReadOnlyDictionary<string, RhinoAccountsGroup>(groups.Item1);
            AdminGroups = new ReadOnlyDictionary<string, RhinoAccountsGroup>(groups.Item2);
            OwnerGroups = new ReadOnlyDictionary<string, RhinoAccountsGroup>(groups.Item3);

            Name = updatedUserInfo.ContainsKey("name") ? updatedUserInfo["name"]?.ToString() : null;
            // Using "as bool?" turns any non-boolean value into null instead of throwing.
            EmailVerified = updatedUserInfo.ContainsKey("email_verified") ? updatedUserInfo["email_verified"] as bool? : null;
            Emails = _ParseEmails(updatedUserInfo);
            Phone = updatedUserInfo.ContainsKey("phone") ? updatedUserInfo["phone"]?.ToString() : null;
            Picture = updatedUserInfo.ContainsKey("picture") ? updatedUserInfo["picture"]?.ToString() : null;
            Locale = _ParseLocale(updatedUserInfo);
        }

        /// <summary>
        /// Emails and group ids are compared as sets, so order is irrelevant; EmailVerified,
        /// UpdatedAt, group names and which map a group belongs to are all ignored.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is OpenIDConnectToken other &&
            object.Equals(other.RawToken, RawToken) &&
            object.Equals(Name, other.Name) &&
            object.Equals(Phone, other.Phone) &&
            object.Equals(Locale, other.Locale) &&
            object.Equals(Picture, other.Picture) &&
            new HashSet<string>(Emails).SetEquals(other.Emails) &&
            new HashSet<string>(AllGroups.Keys).SetEquals(other.AllGroups.Keys);

        /// <summary>
        /// Emails and group ids are sorted before joining, so two tokens that are equal as sets
        /// produce the same hash regardless of order.
        /// </summary>
        public override int GetHashCode()
        {
            int result = RawToken.GetHashCode();
            if (Name != null) result ^= Name.GetHashCode();
            if (Phone != null) result ^= Phone.GetHashCode();
            if (Locale != null) result ^= Locale.GetHashCode();
            if (Picture != null) result ^= Picture.GetHashCode();
            result ^= string.Join("", Emails.OrderBy(x => x)).GetHashCode();
            result ^= string.Join("", AllGroups.Keys.OrderBy(x => x)).GetHashCode();
            return result;
        }
    }
}
