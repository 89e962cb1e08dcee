// Stand-in for the Oculus Platform SDK (platform service). Not the SDK: requests answer at once, and
// the logged-in user and the friends are the host's input.
using System;
using System.Collections.Generic;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public static class Core
    {
        private static bool _initialized;
        public static bool IsInitialized() => _initialized;

        public static Request<PlatformInitialize> AsyncInitialize(string appId) =>
            new(new PlatformInitialize(), (_initialized = !string.IsNullOrEmpty(appId)) ? null : "No app id");

        public static void Reset()
        {
            _initialized = false;
            Users.LoggedInUser = null;
            Users.Friends.Clear();
            Users.FriendRequestsLaunched.Clear();
        }
    }

    public class Request<T>
    {
        private readonly Message<T> _message;
        public Request(T data, string error) => _message = new Message<T> { Data = data, Error = error };
        /// <summary>
        /// Calls back at once, inside this call; the Oculus Platform SDK instead queues the
        /// callback and runs it later, when its callbacks are pumped.
        /// </summary>
        public void OnComplete(Action<Message<T>> callback) => callback(_message);
    }

    public class Error
    {
        /// <summary>
        /// Fixed codes, whatever the failure, where the SDK reports the real ones.
        /// </summary>
        public int Code => 1;
        public int HttpCode => 400;
        public string Message { get; init; }
    }

    public class Message
    {
        internal string Error;
        public string Type => GetType().GenericTypeArguments[0].Name;
        public bool IsError => Error != null;
        public Error GetError() => new Error { Message = Error };
    }

    public class Message<T> : Message
    {
        public T Data { get; internal set; }
    }

    public static class Users
    {
        public static User LoggedInUser { get; set; }
        public static UserList Friends { get; } = new();
        public static List<ulong> FriendRequestsLaunched { get; } = new();

        public static Request<User> GetLoggedInUser() => new(LoggedInUser, LoggedInUser is null ? "No user is logged in" : null);
        public static Request<UserList> GetLoggedInUserFriends() => new(Friends, LoggedInUser is null ? "No user is logged in" : null);
        public static void LaunchFriendRequestFlow(ulong userID) => FriendRequestsLaunched.Add(userID);
    }
}

namespace Oculus.Platform.Models
{
    public enum PlatformInitializeResult { Success }
    public class PlatformInitialize { public PlatformInitializeResult Result { get; set; } }
    public class UserList : List<User> { }

    public class User
    {
        public string DisplayName { get; set; }
        public ulong ID { get; set; }
        public string OculusID { get; set; }
        public string Presence { get; set; }
        public string PresenceStatus { get; set; }
    }
}
