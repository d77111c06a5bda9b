/*
 * Callback shapes that report save, load and delete outcomes. Load callbacks also receive the
 * data, typed as T in the generic form.
 */
namespace VelveZo.Save
{
	public delegate void SaveCallback<T>(bool success) where T : SaveData;
	public delegate void LoadCallback<T>(bool success, T data) where T : SaveData;
	public delegate void SaveCallback(bool success);
	public delegate void LoadCallback(bool success, SaveData data);
	public delegate void DeleteCallback(bool success);
}
