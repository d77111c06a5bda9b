// Stand-in for Unity's Social, UnityEngine.SocialPlatforms (with Impl.UserProfile) and SystemInfo: a local platform whose user signs in at once, and this machine's device facts.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    // The editor's local platform: sign-in and reports succeed at once.
    class LocalPlatform : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUser();
        public void Authenticate(ILocalUser user, Action<bool> callback) => user.Authenticate(callback);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(true); }
    }

    class LocalUser : ILocalUser
    {
        public string userName => "Local User";
        public string id => "1000";
        public bool isFriend => false;
        public UserState state => UserState.Online;
        public Texture2D image => null;
        public IUserProfile[] friends => new IUserProfile[0];
        public bool authenticated { get; private set; }
        public bool underage => false;
        public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        public void LoadFriends(Action<bool> callback) { callback?.Invoke(true); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        public UserProfile(string name, string id, bool friend, UserState state, Texture2D image)
        {
            userName = name; this.id = id; isFriend = friend; this.state = state; this.image = image;
        }

        public string userName { get; }
        public string id { get; }
        public bool isFriend { get; }
        public UserState state { get; }
        public Texture2D image { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser => Active.localUser;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Starts as, and resets to, a fixed "PC" in this stub, where Unity reports the machine's
        /// model as the system gives it.
        /// </summary>
        static string _deviceModel = "PC";
        static SystemInfo() { Engine.Resetting += () => _deviceModel = "PC"; }
        static string _deviceId;

        public static string deviceModel => _deviceModel;
        // UNITY_DEVICE_ID when set, else a fixed hash of the machine name.
        public static string deviceUniqueIdentifier => _deviceId ??= Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") is string env && env.Length > 0
            ? env : Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        /// <summary>
        /// Returns .NET's RuntimeInformation.OSDescription as it is, whose wording differs from the
        /// string Unity's SystemInfo.operatingSystem builds.
        /// </summary>
        public static string operatingSystem => RuntimeInformation.OSDescription;

        // --- Stand-in only (Engine.Reset restores "PC").
        public static void SetDeviceModel(string value) { _deviceModel = value; }
    }
}
