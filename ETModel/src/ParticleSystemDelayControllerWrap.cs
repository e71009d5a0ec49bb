/*
 * Exposes ParticleSystemDelayController to Lua through tolua. Register binds two methods, the
 * equality and tostring metamethods, and five read/write members to the static callbacks below.
 * Each callback takes the controller from Lua stack index 1; setters also take the new value from
 * index 2 and convert it to the member's C# type first. The methods and metamethods check their
 * argument count, while the member accessors do not and rely on the cast or member access to fail.
 * Any exception becomes a Lua error through toluaL_exception.
 */
using System;

public class ParticleSystemDelayControllerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(ParticleSystemDelayController), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("StopParticleSystem", new LuaInterface.LuaCSFunction(StopParticleSystem));
		L.RegFunction("PlayParticleSystem", new LuaInterface.LuaCSFunction(PlayParticleSystem));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		L.RegVar("DelayOnAwake", new LuaInterface.LuaCSFunction(get_DelayOnAwake), new LuaInterface.LuaCSFunction(set_DelayOnAwake));
		L.RegVar("DelayTimeSecond", new LuaInterface.LuaCSFunction(get_DelayTimeSecond), new LuaInterface.LuaCSFunction(set_DelayTimeSecond));
		L.RegVar("PlayWithChildren", new LuaInterface.LuaCSFunction(get_PlayWithChildren), new LuaInterface.LuaCSFunction(set_PlayWithChildren));
		L.RegVar("StopWithChildren", new LuaInterface.LuaCSFunction(get_StopWithChildren), new LuaInterface.LuaCSFunction(set_StopWithChildren));
		L.RegVar("DelayParticleSystems", new LuaInterface.LuaCSFunction(get_DelayParticleSystems), new LuaInterface.LuaCSFunction(set_DelayParticleSystems));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int StopParticleSystem(IntPtr L)
	{
		try
		{
			// Only the controller itself is accepted, as in ctrl:StopParticleSystem(). A dot call
			// without the instance fails this count check.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)LuaInterface.ToLua.CheckObject<ParticleSystemDelayController>(L, 1);
			obj.StopParticleSystem();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int PlayParticleSystem(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)LuaInterface.ToLua.CheckObject<ParticleSystemDelayController>(L, 1);
			// Nothing is pushed, so returning 0 gives the Lua call no results.
			obj.PlayParticleSystem();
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
			// ToObject does not check types, so a non-Unity value makes the cast throw, and the
			// catch turns that into a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Unity's overloaded == decides equality, so destroyed objects follow Unity's
			// comparison rules rather than plain reference identity.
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
	static int get_DelayOnAwake(IntPtr L)
	{
		// o lives outside the try so the catch can pass it to toluaL_exception together with the
		// nil-index message.
		object o = null;

		try
		{
			// This cast is unchecked. A different type throws InvalidCastException, nil throws
			// NullReferenceException on the member read, and both are reported through the catch.
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			bool ret = obj.DelayOnAwake;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index DelayOnAwake on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_DelayTimeSecond(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			float ret = obj.DelayTimeSecond;
			// The float is pushed as a Lua number, which is a double, so a stored 1.5f reads back
			// in Lua as exactly 1.5.
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index DelayTimeSecond on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_PlayWithChildren(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			bool ret = obj.PlayWithChildren;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index PlayWithChildren on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_StopWithChildren(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			bool ret = obj.StopWithChildren;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index StopWithChildren on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_DelayParticleSystems(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			UnityEngine.ParticleSystem[] ret = obj.DelayParticleSystems;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index DelayParticleSystems on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_DelayOnAwake(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			// luaL_checkboolean rejects a value that is not a Lua boolean, so the member keeps its
			// old value.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.DelayOnAwake = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index DelayOnAwake on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_DelayTimeSecond(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			// luaL_checknumber returns a double, and the cast narrows it to float. Assigning 0.1
			// from Lua stores the nearest float, which get_DelayTimeSecond then returns as about
			// 0.100000001 rather than 0.1.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.DelayTimeSecond = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index DelayTimeSecond on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_PlayWithChildren(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.PlayWithChildren = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index PlayWithChildren on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_StopWithChildren(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.StopWithChildren = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index StopWithChildren on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_DelayParticleSystems(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			ParticleSystemDelayController obj = (ParticleSystemDelayController)o;
			// CheckObjectArray converts the value at index 2 into a ParticleSystem[], or raises a
			// Lua error if it cannot. The resulting array replaces the member's previous value as
			// a whole.
			UnityEngine.ParticleSystem[] arg0 = LuaInterface.ToLua.CheckObjectArray<UnityEngine.ParticleSystem>(L, 2);
			obj.DelayParticleSystems = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index DelayParticleSystems on a nil value");
		}
	}

}
