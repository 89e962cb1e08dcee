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
            new(Message.MessageType.Platform_InitializeAndroidAsynchronous, new PlatformInitialize(),
                (_initialized = !string.IsNullOrEmpty(appId)) ? null : "No app id");

        // A new run: no platform session and no input yet.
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
        public Request(Message.MessageType type, T data, string error) => _message = new Message<T> { Type = type, Data = data, Error = error };
        public void OnComplete(Action<Message<T>> callback) => callback(_message);
    }

    public class Error
    {
        public int Code { get; set; }
        public int HttpCode { get; set; }
        public string Message { get; set; }
    }

    public class Message
    {
        public enum MessageType { Platform_InitializeAndroidAsynchronous, User_GetLoggedInUser, User_GetLoggedInUserFriends }

        internal string Error;
        public MessageType Type { get; internal set; }
        public bool IsError => Error != null;
        public Error GetError() => new Error { Code = 1, HttpCode = 400, Message = Error };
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

        public static Request<User> GetLoggedInUser() => new(Message.MessageType.User_GetLoggedInUser, LoggedInUser, NoUser());
        public static Request<UserList> GetLoggedInUserFriends() => new(Message.MessageType.User_GetLoggedInUserFriends, Friends, NoUser());
        public static void LaunchFriendRequestFlow(ulong userID) => FriendRequestsLaunched.Add(userID);
        private static string NoUser() => LoggedInUser is null ? "No user is logged in" : null;
    }
}

namespace Oculus.Platform.Models
{
    public enum PlatformInitializeResult { Success }
    public enum UserPresenceStatus { Unknown, OnlineVisible }
    public class PlatformInitialize { public PlatformInitializeResult Result { get; set; } }
    public class UserList : List<User> { }

    public class User
    {
        public string DisplayName { get; set; }
        public ulong ID { get; set; }
        public string OculusID { get; set; }
        public string Presence { get; set; }
        public UserPresenceStatus PresenceStatus { get; set; }
    }
}
