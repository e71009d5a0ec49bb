// Stand-in for ToLua's LuaCSFunction and LuaException, and the per-call stack that ToLua's
// functions read: each call from Lua gets a frame of MoonSharp values (slot 1 = first argument)
// and the IntPtr handed to the C# function is that frame's number among the live frames.
using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace LuaInterface
{
	/// <summary>A C# function called from Lua; returns how many of the values it pushed are its results.</summary>
	public delegate int LuaCSFunction(IntPtr L);

	/// <summary>A Lua error seen from C#.</summary>
	public class LuaException : Exception
	{
		public LuaException(string msg) : base(msg)
		{
		}

		public LuaException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}

	internal sealed class CallFrame
	{
		public readonly LuaState State;
		public readonly List<DynValue> Stack;
		public string Error;

		public CallFrame(LuaState state, IList<DynValue> args)
		{
			State = state;
			Stack = new List<DynValue>(args.Count + 2);
			for (int i = 0; i < args.Count; i++)
			{
				Stack.Add(args[i] == null ? DynValue.Nil : args[i].ToScalar());
			}
		}

		/// <summary>The value at a Lua stack index (negative counts from the top); nil past the top.</summary>
		public DynValue At(int index)
		{
			int i = index > 0 ? index - 1 : Stack.Count + index;
			if (index == 0 || i < 0 || i >= Stack.Count)
			{
				return DynValue.Nil;
			}
			return Stack[i];
		}

		public void Push(DynValue v)
		{
			Stack.Add(v ?? DynValue.Nil);
		}
	}

	internal static class CallFrames
	{
		static readonly object sync = new object();
		static readonly Dictionary<long, CallFrame> live = new Dictionary<long, CallFrame>();
		static long next;

		public static IntPtr Open(CallFrame frame)
		{
			lock (sync)
			{
				long id = ++next;
				live[id] = frame;
				return new IntPtr(id);
			}
		}

		public static void Close(IntPtr L)
		{
			lock (sync)
			{
				live.Remove(L.ToInt64());
			}
		}

		public static CallFrame Get(IntPtr L)
		{
			lock (sync)
			{
				CallFrame frame;
				if (live.TryGetValue(L.ToInt64(), out frame))
				{
					return frame;
				}
			}
			throw new LuaException("no Lua call is running for this handle");
		}
	}
}
