/// <summary>
/// An asset whose name must be unique among the assets of its kind.
/// </summary>
public interface IUniquelyNamedObject
{
	string uniqueName { get; }
	void Register();
}
