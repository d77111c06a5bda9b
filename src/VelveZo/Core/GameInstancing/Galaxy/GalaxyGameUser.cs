/*
 * Local user for the Galaxy path, backed by Steamworks calls. The constructor keeps a Steam ID and
 * reads the persona name. The properties report that ID, the name, online state, no device, no
 * underage flag and the Steam logon status, and both Authenticate overloads only report that
 * status. LoadFriends rebuilds a cached list of immediate friends, which friends copies out.
 * LoadUserImageAsync turns the logged-in user's medium avatar into the inherited _cachedImage
 * texture, and both loaders invoke their callback before returning.
 */
using InControl;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace VelveZo.Core.GameInstancing.Galaxy
{
    /// <summary>
    /// A Steamworks active game user
    /// </summary>
    public class GalaxyGameUser : GameLocalUser
    {
        // Steam user
        CSteamID _steamUser;

        /// <summary>
        /// Empty until LoadFriends fills it; each call clears it first.
        /// </summary>
        List<IUserProfile> _cachedFriends = new List<IUserProfile>();

        string _userName = string.Empty;

        public GalaxyGameUser(CSteamID u)
        {
            _steamUser = u;
            _userName = SteamFriends.GetPersonaName();
        }

        public override string id
        {
            get { return _steamUser.m_SteamID.ToString(); }
        }

        public override int localId
        {
            // Returns 0 for every instance.
            get { return 0; }
        }

        public override string realName
        {
            get { return _userName; }
        }

        public override string userName
        {
            get { return _userName; }
        }

        public override UserState state
        {
            get { return UserState.Online; }
        }

        public override InputDevice currentDevice
        {
            get
            {
                return null;
            }
        }

        public override bool authenticated
        {
            get { return SteamUser.BLoggedOn(); }
        }

        public override IUserProfile[] friends
        {
            get { return _cachedFriends.ToArray(); }
        }

        public override bool underage
        {
            get { return false; }
        }

        public override void Authenticate(System.Action<bool> callback)
        {
            // Already authenticated by Steam
            callback.Invoke(authenticated);
        }

        public override void Authenticate(System.Action<bool, string> callback)
        {
            // Passes an empty message; the bool is the current Steam logon status.
            callback.Invoke(authenticated, string.Empty);
        }

        public override void LoadFriends(System.Action<bool> callback)
        {
            _cachedFriends.Clear();

            for (int i = 0; i < SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate); i++)
            {
                CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
                // Each profile is flagged as a friend with state Offline regardless of the
                // friend's real status.
                _cachedFriends.Add(new UserProfile(SteamFriends.GetFriendPersonaName(friend), friend.m_SteamID.ToString(), true, UserState.Offline, null));
            }

            Debug.Log("Loaded STEAMWORKS friends: " + _cachedFriends.Count);
            callback.Invoke(true);
        }

        public override void LoadUserImageAsync(System.Action<bool> callback)
        {
            // Reads the avatar of the logged-in Steam user, not of _steamUser.
            int imageInt = SteamFriends.GetMediumFriendAvatar(SteamUser.GetSteamID());

            uint width, height;

            bool success = SteamUtils.GetImageSize(imageInt, out width, out height);

            if (success && width > 0 && height > 0)
            {
                // Four bytes per pixel: a 184 x 184 image needs 184 * 184 * 4 = 135424 bytes.
                byte[] imageArr = new byte[width * height * 4];

                success = SteamUtils.GetImageRGBA(imageInt, imageArr, (int)(width * height * 4));
                // Steam gives the rows top-down and a texture holds them bottom-up, so their order is reversed.
                byte[] flipped = new byte[imageArr.Length];
                // Each row is width * 4 bytes; with height 184, row 0 lands at row slot 183 and
                // row 183 at slot 0.
                for (int row = 0; row < height; row++)
                    System.Array.Copy(imageArr, row * width * 4, flipped, (height - 1 - row) * width * 4, width * 4);

                // No mipmaps, and the final true makes the texture linear rather than sRGB.
                _cachedImage = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                _cachedImage.LoadRawTextureData(flipped);
                _cachedImage.Apply();
            }

            // Reports false when the size or pixel read failed; when the size check fails no
            // texture is created.
            callback.Invoke(success);
        }
    }
}
