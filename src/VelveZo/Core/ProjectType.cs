namespace VelveZo.Core
{
	/// <summary>
	/// The projects built on this core. Values run 0, 1, 2 without gaps.
	/// </summary>
	public enum ProjectType
	{
		Ralrania
	}
}
