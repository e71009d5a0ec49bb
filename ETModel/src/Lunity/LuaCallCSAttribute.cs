using System;

namespace Lunity
{
	/// <summary>
	/// Marks a class that Lua calls into, so the wrap generator exports its members.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class LuaCallCSAttribute : Attribute
	{
	}
}
