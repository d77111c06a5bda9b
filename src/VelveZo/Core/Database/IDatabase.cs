using System.Collections;

namespace VelveZo.Core.Database
{
	/// <summary>
	/// A list of entries, each with a unique id.
	/// </summary>
	public interface IDatabase<T> where T : DatabaseEntry
	{
		IList listRef { get; }
		T GetEntry(string id);
		void Add(T entry);
		void Remove(T entry);
	}
}
