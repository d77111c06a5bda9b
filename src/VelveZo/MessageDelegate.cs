namespace VelveZo
{
	/// <summary>
	/// Callback shape that takes no arguments and returns nothing.
	/// </summary>
	public delegate void MessageDelegate();
}
