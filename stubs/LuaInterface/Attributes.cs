// Stand-in for ToLua's LuaInterface attributes: MonoPInvokeCallbackAttribute marks a method that
// native Lua calls back (here MoonSharp calls it through LuaState), NoToLuaAttribute marks a
// member that the wrap generator leaves out. Both are markers only.
using System;

namespace LuaInterface
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public Type Type { get; private set; }

		public MonoPInvokeCallbackAttribute(Type t)
		{
			Type = t;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NoToLuaAttribute : Attribute
	{
	}
}
