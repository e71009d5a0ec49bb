/*
 * Exposes ReferenceCollector to Lua through tolua, so scripts can look up Unity objects by string
 * key and read or replace its data list. Register binds the callbacks. Each callback reads the
 * collector from stack index 1 and any argument from index 2, forwards to the C# member, and
 * returns how many results it pushed. Exceptions become Lua errors through toluaL_exception.
 */
using System;

public class ReferenceCollectorWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(ReferenceCollector), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("GetObj", new LuaInterface.LuaCSFunction(GetObj));
		L.RegFunction("GetObject", new LuaInterface.LuaCSFunction(GetObject));
		L.RegFunction("OnBeforeSerialize", new LuaInterface.LuaCSFunction(OnBeforeSerialize));
		L.RegFunction("OnAfterDeserialize", new LuaInterface.LuaCSFunction(OnAfterDeserialize));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		L.RegVar("data", new LuaInterface.LuaCSFunction(get_data), new LuaInterface.LuaCSFunction(set_data));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetObj(IntPtr L)
	{
		try
		{
			// Two arguments are required: the collector and a key, as in rc:GetObj(key).
			// CheckString raises a Lua error when the key cannot be read as a string.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ReferenceCollector obj = (ReferenceCollector)LuaInterface.ToLua.CheckObject<ReferenceCollector>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			UnityEngine.GameObject o = obj.GetObj(arg0);
			// GetObj is typed to return GameObject and is pushed with PushSealed. GetObject below
			// returns the base UnityEngine.Object and goes through Push instead.
			LuaInterface.ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetObject(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ReferenceCollector obj = (ReferenceCollector)LuaInterface.ToLua.CheckObject<ReferenceCollector>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			UnityEngine.Object o = obj.GetObject(arg0);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnBeforeSerialize(IntPtr L)
	{
		try
		{
			// Only the collector is passed, so Lua can run this step directly as
			// rc:OnBeforeSerialize().
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ReferenceCollector obj = (ReferenceCollector)LuaInterface.ToLua.CheckObject<ReferenceCollector>(L, 1);
			obj.OnBeforeSerialize();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnAfterDeserialize(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ReferenceCollector obj = (ReferenceCollector)LuaInterface.ToLua.CheckObject<ReferenceCollector>(L, 1);
			obj.OnAfterDeserialize();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Unity's overloaded == decides equality here, so destroyed objects follow Unity's
			// comparison rules.
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_data(IntPtr L)
	{
		object o = null;

		try
		{
			// There is no type check. A value of another type makes the cast throw, nil fails on
			// the member read, and the catch reports either one with the nil-index message.
			o = LuaInterface.ToLua.ToObject(L, 1);
			ReferenceCollector obj = (ReferenceCollector)o;
			System.Collections.Generic.List<ReferenceCollectorData> ret = obj.data;
			LuaInterface.ToLua.PushSealed(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index data on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_data(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ReferenceCollector obj = (ReferenceCollector)o;
			// CheckObject demands exactly a List<ReferenceCollectorData> at index 2 and raises a
			// Lua error otherwise. The assignment replaces the whole list rather than editing its
			// entries.
			System.Collections.Generic.List<ReferenceCollectorData> arg0 = (System.Collections.Generic.List<ReferenceCollectorData>)LuaInterface.ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<ReferenceCollectorData>));
			obj.data = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index data on a nil value");
		}
	}

}
