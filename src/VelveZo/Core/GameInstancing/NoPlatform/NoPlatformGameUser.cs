/*
 * A fixed offline user for devices without platform services: id "0", localId 0, constant names,
 * no input device and no friends. Each asynchronous call reports failure at once through its
 * callback, so callers never wait and never get an authenticated user.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using InControl;

namespace VelveZo.Core.GameInstancing.NoPlatform
{
    /// <summary>
    /// LocalUser for NoPlatform devices - i.e., PC.
    /// </summary>
	public class NoPlatformGameUser : GameLocalUser                
	{
        public override string              id                              { get { return "0"; } }
        /// <summary>
        /// Because localId is always 0, GameSession treats any two of these users as the same user.
        /// </summary>
        public override int					localId							{ get { return 0; } }
        public override string              realName                        { get { return "Game User"; }}
        public override string              userName		                { get { return "GameUser"; }}
        public override UserState           state                           { get { return UserState.Offline; } }
        public override InputDevice         currentDevice                   { get { return null; } }
        public override bool                authenticated                   { get { return false; } }
        public override bool                underage                        { get { return false; } }
        /// <summary>
        /// Each read creates a new empty array.
        /// </summary>
        public override IUserProfile[]      friends                         { get { return new IUserProfile[0]; } }

        public override void                Authenticate(System.Action<bool> callback)
        {
            callback(false);
        }
        public override void                Authenticate(System.Action<bool, string> callback)
        {
            // The message argument is an empty string alongside the failure flag.
            callback(false, string.Empty);
        }
        public override void                LoadFriends(System.Action<bool> callback)
        {
            callback(false);
        }
        public override void                LoadUserImageAsync(System.Action<bool> callback)
        {
            callback(false);
        }
	}
}
