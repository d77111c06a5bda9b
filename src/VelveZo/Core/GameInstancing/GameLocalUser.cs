/*
 * Abstract base for a local player that fulfils Unity's ILocalUser and IUserProfile contracts and
 * leaves identity, input device, authentication, friends and image loading to each platform
 * subclass. It supplies two defaults: isFriend is false and image returns whatever a subclass
 * stored in _cachedImage. The asynchronous operations report their results through callbacks
 * rather than return values.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using InControl;

namespace VelveZo.Core.GameInstancing
{    
    /// <summary>
    /// Represents a single locally created instance of a game user.
    /// </summary>
	public abstract class GameLocalUser : ILocalUser, IUserProfile
	{
        /// <summary>
        /// Stays null until a subclass fills it, so image reports null until then.
        /// </summary>
        protected Texture2D                     _cachedImage;

		public virtual bool                     isFriend                { get { return false; } }

        public virtual Texture2D                image                   { get { return _cachedImage; } }

        public abstract string                  userName                { get; }
        public abstract string                  realName                { get; }
        public abstract string                  id						{ get; }
        public abstract int						localId					{ get; }
        public abstract InputDevice             currentDevice           { get; }
        public abstract bool                    authenticated           { get; }
        public abstract IUserProfile[]          friends                 { get; }
        public abstract UserState               state                   { get; }
        public abstract bool                    underage                { get; }

        public abstract void                    Authenticate(Action<bool> callback);
        public abstract void                    Authenticate(Action<bool, string> callback);
        public abstract void                    LoadFriends(Action<bool> callback);
        public abstract void                    LoadUserImageAsync(Action<bool> callback);
	}
}
