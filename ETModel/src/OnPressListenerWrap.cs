/*
 * Exposes OnPressListener to Lua through tolua. Register declares the class in the Lua state with
 * MonoBehaviour as its base, then binds each Lua-visible name to one of the static callbacks
 * below. Every callback reads its inputs off the Lua stack: index 1 is the instance and index 2 is
 * the argument or new value. It then calls the matching C# member, pushes any result and returns
 * how many values it pushed. Exceptions are caught inside each callback and handed to
 * toluaL_exception, so a failure surfaces as a Lua error in the calling script.
 */
using System;

public class OnPressListenerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// All registrations for this class must sit between BeginClass and EndClass, which open
		// and close its class table. The base type links this binding to the MonoBehaviour
		// binding; the null third argument passes no extra value to BeginClass.
		L.BeginClass(typeof(OnPressListener), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Get", new LuaInterface.LuaCSFunction(Get));
		L.RegFunction("OnPointerDown", new LuaInterface.LuaCSFunction(OnPointerDown));
		L.RegFunction("OnPointerUp", new LuaInterface.LuaCSFunction(OnPointerUp));
		L.RegFunction("OnPointerClick", new LuaInterface.LuaCSFunction(OnPointerClick));
		// __eq and __tostring are Lua metamethods, so == and tostring() on these objects from Lua
		// are routed into C#.
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// RegVar pairs a getter with a setter, so each name reads and writes like a plain field
		// from Lua. A read runs get_X with the instance at index 1, and an assignment runs set_X
		// with the new value at index 2.
		L.RegVar("OnListen", new LuaInterface.LuaCSFunction(get_OnListen), new LuaInterface.LuaCSFunction(set_OnListen));
		L.RegVar("onClick", new LuaInterface.LuaCSFunction(get_onClick), new LuaInterface.LuaCSFunction(set_onClick));
		L.RegVar("onDown", new LuaInterface.LuaCSFunction(get_onDown), new LuaInterface.LuaCSFunction(set_onDown));
		L.RegVar("onUp", new LuaInterface.LuaCSFunction(get_onUp), new LuaInterface.LuaCSFunction(set_onUp));
		L.RegVar("onCancle", new LuaInterface.LuaCSFunction(get_onCancle), new LuaInterface.LuaCSFunction(set_onCancle));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the method as a callback that native Lua code may invoke, which
	/// ahead-of-time compiled builds need in order to produce a native entry point for it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Get(IntPtr L)
	{
		try
		{
			// Exactly one argument is accepted, because this is a static call with no instance, as
			// in OnPressListener.Get(go).
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises a Lua type error when index 1 is not a GameObject, before Get is
			// ever reached.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			OnPressListener o = OnPressListener.Get(arg0);
			LuaInterface.ToLua.Push(L, o);
			// Returning 1 tells Lua that one value, the listener, was pushed as the call's result.
			return 1;
		}
		catch (System.Exception e)
		{
			// toluaL_exception turns the caught C# exception into a Lua error raised in the script
			// that made the call.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnPointerDown(IntPtr L)
	{
		try
		{
			// Two arguments are required: the listener at index 1, as with
			// listener:OnPointerDown(data), and the pointer event data at index 2. A dot call
			// without the instance fails this count.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			OnPressListener obj = (OnPressListener)LuaInterface.ToLua.CheckObject<OnPressListener>(L, 1);
			UnityEngine.EventSystems.PointerEventData arg0 = (UnityEngine.EventSystems.PointerEventData)LuaInterface.ToLua.CheckObject<UnityEngine.EventSystems.PointerEventData>(L, 2);
			obj.OnPointerDown(arg0);
			// Nothing is pushed, so 0 means the Lua call yields no values.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnPointerUp(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			OnPressListener obj = (OnPressListener)LuaInterface.ToLua.CheckObject<OnPressListener>(L, 1);
			UnityEngine.EventSystems.PointerEventData arg0 = (UnityEngine.EventSystems.PointerEventData)LuaInterface.ToLua.CheckObject<UnityEngine.EventSystems.PointerEventData>(L, 2);
			// Same stack layout and checks as OnPointerDown; only the forwarded method differs.
			obj.OnPointerUp(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnPointerClick(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			OnPressListener obj = (OnPressListener)LuaInterface.ToLua.CheckObject<OnPressListener>(L, 1);
			UnityEngine.EventSystems.PointerEventData arg0 = (UnityEngine.EventSystems.PointerEventData)LuaInterface.ToLua.CheckObject<UnityEngine.EventSystems.PointerEventData>(L, 2);
			// Same stack layout and checks as OnPointerDown; only the forwarded method differs.
			obj.OnPointerClick(arg0);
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
			// ToObject does not check types. A non-Unity value makes the cast throw, and the catch
			// reports that as a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Unity's overloaded == is used rather than plain reference equality, so the result
			// follows Unity's rules for destroyed objects.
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
	static int get_OnListen(IntPtr L)
	{
		// o is declared outside the try so that the catch can pass it, together with the nil-index
		// message, to toluaL_exception.
		object o = null;

		try
		{
			// There is no type check here. A value of another type makes the cast below throw
			// InvalidCastException, and nil makes the member access throw NullReferenceException;
			// both go to the catch.
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			bool ret = obj.OnListen;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index OnListen on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_onClick(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> ret = obj.onClick;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onClick on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_onDown(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> ret = obj.onDown;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onDown on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_onUp(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> ret = obj.onUp;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onUp on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_onCancle(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> ret = obj.onCancle;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onCancle on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_OnListen(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			// luaL_checkboolean rejects a value at index 2 that is not a Lua boolean, so the flag
			// is left unchanged in that case.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.OnListen = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index OnListen on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_onClick(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			// CheckDelegate converts the value at index 2 into an Action<GameObject,
			// PointerEventData>, or raises a Lua error if it cannot. A Lua function stored this
			// way receives two arguments whenever the delegate is invoked.
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> arg0 = (System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>)LuaInterface.ToLua.CheckDelegate<System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>>(L, 2);
			obj.onClick = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onClick on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_onDown(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> arg0 = (System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>)LuaInterface.ToLua.CheckDelegate<System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>>(L, 2);
			obj.onDown = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onDown on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_onUp(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> arg0 = (System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>)LuaInterface.ToLua.CheckDelegate<System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>>(L, 2);
			obj.onUp = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onUp on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_onCancle(IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OnPressListener obj = (OnPressListener)o;
			System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData> arg0 = (System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>)LuaInterface.ToLua.CheckDelegate<System.Action<UnityEngine.GameObject,UnityEngine.EventSystems.PointerEventData>>(L, 2);
			obj.onCancle = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index onCancle on a nil value");
		}
	}

}
