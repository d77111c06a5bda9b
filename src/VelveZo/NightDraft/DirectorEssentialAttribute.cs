/*
 * Marks a member with a tag string read back through reflection.
 */
using System;

namespace VelveZo.NightDraft
{
	public class DirectorEssentialAttribute : System.Attribute
	{
		public string tag = string.Empty;
		
		public DirectorEssentialAttribute(string _tag)
		{
			tag = _tag;
		}
	}
}
