// Stand-in for the Parse SDK's ParseUser and ParseException: sign-up and log-in against the local Parse store.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public class ParseException : Exception
    {
        /// <summary>
        /// Only four error codes are defined here; the Parse SDK's ParseException.ErrorCode has
        /// many more, such as ConnectionFailed.
        /// </summary>
        public enum ErrorCode
        {
            ObjectNotFound = 101,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202
        }

        public ParseException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; }
    }

    public class ParseUser : ParseObject
    {
        internal const string UserClass = "_User";
        private static ParseUser currentUser;
        private static bool currentLoaded;
        private string password;

        static ParseUser()
        {
            EngineLoop.OnReset += () =>
            {
                currentUser = null;
                currentLoaded = false;
            };
        }

        public ParseUser() : base(UserClass)
        {
        }

        public string Username
        {
            get => fields.TryGetValue("username", out object u) ? (string)u : null;
            set => fields["username"] = value;
        }

        public string Password
        {
            set => password = value;
        }

        public static ParseUser CurrentUser
        {
            get
            {
                if (!currentLoaded)
                {
                    currentLoaded = true;
                    currentUser = ParseStore.Use(root =>
                    {
                        string id = (string)root["currentUser"];
                        return id != null && ParseStore.Class(root, UserClass)[id] is JsonObject r ? Make(id, r) : null;
                    });
                }
                return currentUser;
            }
        }

        public Task SignUpAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(Username))
                {
                    throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
                }
                if (string.IsNullOrEmpty(password))
                {
                    throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
                }
                ParseStore.Use(root =>
                {
                    JsonObject users = ParseStore.Class(root, UserClass);
                    if (users.Any(u => (string)u.Value["username"] == Username))
                    {
                        throw new ParseException(ParseException.ErrorCode.UsernameTaken, "username " + Username + " already taken");
                    }
                    ObjectId = ParseStore.NewId();
                    // Only the username and password hash are stored, so other fields set on this
                    // user are not saved; the SDK's SignUpAsync saves all of the user's fields.
                    users[ObjectId] = new JsonObject { ["username"] = Username, ["passwordHash"] = Hash(password) };
                    root["currentUser"] = ObjectId;
                    return true;
                });
                SetCurrent(this);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            try
            {
                ParseUser user = ParseStore.Use(root =>
                {
                    foreach (var u in ParseStore.Class(root, UserClass))
                    {
                        var r = (JsonObject)u.Value;
                        if ((string)r["username"] == username && (string)r["passwordHash"] == Hash(password))
                        {
                            root["currentUser"] = u.Key;
                            return Make(u.Key, r);
                        }
                    }
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters");
                });
                SetCurrent(user);
                return Task.FromResult(user);
            }
            catch (Exception e)
            {
                return Task.FromException<ParseUser>(e);
            }
        }

        private static void SetCurrent(ParseUser user)
        {
            currentUser = user;
            currentLoaded = true;
        }

        private static ParseUser Make(string id, JsonObject record)
        {
            var user = new ParseUser();
            user.Fill(id, record);
            return user;
        }

        private static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s ?? "")));
    }
}
