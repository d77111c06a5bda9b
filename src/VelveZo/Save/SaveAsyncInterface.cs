/*
 * Base for save back ends: a subclass is built for one container name and a local user, which may
 * be null as the file-system subclass passes, and implements save, load and delete, each reporting
 * its outcome through a callback.
 */
using VelveZo.Core.GameInstancing;

namespace VelveZo.Save
{
    public abstract class SaveAsyncInterface
    {
        protected readonly string _container = string.Empty;
		protected readonly GameLocalUser _user;

		public SaveAsyncInterface(GameLocalUser user, string container)
        {
            _user = user;
            _container = container;
        }

        public abstract void SaveAsync<T>(T data, SaveCallback<T> callback) where T : SaveData;
        public abstract void LoadAsync<T>(LoadCallback<T> callback) where T : SaveData;
        public abstract void DeleteAsync(DeleteCallback callback);
    }
}
