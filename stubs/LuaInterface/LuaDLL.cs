// Stand-in for ToLua's LuaDLL: the Lua C API calls that the wraps make, working on the current
// call's stack of MoonSharp values instead of a native lua_State.
using System;
using MoonSharp.Interpreter;

namespace LuaInterface
{
	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr L)
		{
			return CallFrames.Get(L).Stack.Count;
		}

		public static void lua_pushstring(IntPtr L, string str)
		{
			CallFrames.Get(L).Push(str == null ? DynValue.Nil : DynValue.NewString(str));
		}

		public static void lua_pushboolean(IntPtr L, bool value)
		{
			CallFrames.Get(L).Push(DynValue.NewBoolean(value));
		}

		public static void lua_pushnumber(IntPtr L, double number)
		{
			CallFrames.Get(L).Push(DynValue.NewNumber(number));
		}

		/// <summary>Requires a boolean (not just any value) at the slot.</summary>
		public static bool luaL_checkboolean(IntPtr L, int stackPos)
		{
			DynValue v = CallFrames.Get(L).At(stackPos);
			if (v.Type != DataType.Boolean)
			{
				throw new LuaException(ToLua.BadArgument(stackPos, "boolean", v));
			}
			return v.Boolean;
		}

		/// <summary>A number, or a string that reads as one (as Lua does); anything else is an error.</summary>
		public static double luaL_checknumber(IntPtr L, int stackPos)
		{
			DynValue v = CallFrames.Get(L).At(stackPos);
			double? d = v.Type == DataType.Number || v.Type == DataType.String ? v.CastToNumber() : null;
			if (d == null)
			{
				throw new LuaException(ToLua.BadArgument(stackPos, "number", v));
			}
			return d.Value;
		}

		/// <summary>Raises a Lua error with the message once the C# function returns.</summary>
		public static int luaL_throw(IntPtr L, string message)
		{
			CallFrames.Get(L).Error = message ?? "error";
			return 0;
		}

		/// <summary>
		/// Turns a C# exception caught in a wrap into a Lua error. When the receiver o is missing and
		/// msg is given (an accessor called on nil), msg is the error; otherwise the exception's.
		/// </summary>
		public static int toluaL_exception(IntPtr L, Exception e, object o = null, string msg = null)
		{
			string text = o == null && msg != null ? msg : (e == null ? msg : e.Message);
			return luaL_throw(L, text);
		}
	}
}
