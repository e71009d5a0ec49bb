/*
 * Exposes the static ETModel.ChannelSortUtil to Lua as a library table named ChannelSortUtil, with
 * five function wrappers and nine read-only property getters. Each function wrapper checks the Lua
 * argument count, converts any string argument, calls the static member and pushes one result
 * back. Each getter pushes its property's current value when Lua reads it, so Lua does not receive
 * a value captured at Register time. Exceptions in any callback are turned into Lua errors by
 * toluaL_exception.
 */
using System;
using System.Collections.Specialized;
using LuaInterface;
using UnityEngine;

public class ETModel_ChannelSortUtilWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// BeginStaticLibs makes a plain table rather than a class, so these are called as
		// ChannelSortUtil.Name(...) without an instance, and no constructor is registered.
		L.BeginStaticLibs("ChannelSortUtil");
		L.RegFunction("GetLoginChannel", new LuaCSFunction(ETModel_ChannelSortUtilWrap.GetLoginChannel));
		L.RegFunction("ParseWebUrl", new LuaCSFunction(ETModel_ChannelSortUtilWrap.ParseWebUrl));
		L.RegFunction("ParseWebUrlToUniMsg", new LuaCSFunction(ETModel_ChannelSortUtilWrap.ParseWebUrlToUniMsg));
		L.RegFunction("GetGameCopyRightNumber", new LuaCSFunction(ETModel_ChannelSortUtilWrap.GetGameCopyRightNumber));
		L.RegFunction("OpenWeChat", new LuaCSFunction(ETModel_ChannelSortUtilWrap.OpenWeChat));
		// Each RegVar passes null as the setter, so Lua can read these properties but has no
		// setter callback for assigning them.
		L.RegVar("BundleId", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_BundleId), null);
		L.RegVar("IsThirdChannel", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_IsThirdChannel), null);
		L.RegVar("Channel", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_Channel), null);
		L.RegVar("ChannelName", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_ChannelName), null);
		L.RegVar("SDKName", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_SDKName), null);
		L.RegVar("ChannelId", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_ChannelId), null);
		L.RegVar("WebSendMacUrl", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_WebSendMacUrl), null);
		L.RegVar("WebOppoPayCBUrl", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_WebOppoPayCBUrl), null);
		L.RegVar("WebOppoPayCBSandboxUrl", new LuaCSFunction(ETModel_ChannelSortUtilWrap.get_WebOppoPayCBSandboxUrl), null);
		L.EndStaticLibs();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetLoginChannel(IntPtr L)
	{
		int result;
		try
		{
			// No arguments are allowed. A colon call on the table would pass the table itself as
			// an argument and fail this count.
			ToLua.CheckArgsCount(L, 0);
			ETModel.EM_LoginChannel enumeral = ETModel.ChannelSortUtil.GetLoginChannel();
			ToLua.Push(L, enumeral);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ParseWebUrl(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string url = ToLua.CheckString(L, 1);
			NameValueCollection o = ETModel.ChannelSortUtil.ParseWebUrl(url);
			// The NameValueCollection is handed to Lua as a C# object reference, not converted
			// into a Lua table.
			ToLua.PushObject(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ParseWebUrlToUniMsg(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string url = ToLua.CheckString(L, 1);
			ETModel.UniWebUrlParseMsg o = ETModel.ChannelSortUtil.ParseWebUrlToUniMsg(url);
			// The UniWebUrlParseMsg result goes through the generic PushValue<T> path instead of
			// PushObject, which is ToLua's route for value types.
			ToLua.PushValue<ETModel.UniWebUrlParseMsg>(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetGameCopyRightNumber(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string modulesName = ToLua.CheckString(L, 1);
			string gameCopyRightNumber = ETModel.ChannelSortUtil.GetGameCopyRightNumber(modulesName);
			LuaDLL.lua_pushstring(L, gameCopyRightNumber);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OpenWeChat(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// The boolean from OpenWeChat is the single value returned to Lua.
			bool b = ETModel.ChannelSortUtil.OpenWeChat();
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_BundleId(IntPtr L)
	{
		int result;
		try
		{
			// The getter checks no arguments. It pushes the property value as its one result.
			LuaDLL.lua_pushstring(L, ETModel.ChannelSortUtil.BundleId);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_IsThirdChannel(IntPtr L)
	{
		int result;
		try
		{
			LuaDLL.lua_pushboolean(L, ETModel.ChannelSortUtil.IsThirdChannel);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Channel(IntPtr L)
	{
		int result;
		try
		{
			ToLua.Push(L, ETModel.ChannelSortUtil.Channel);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ChannelName(IntPtr L)
	{
		int result;
		try
		{
			LuaDLL.lua_pushstring(L, ETModel.ChannelSortUtil.ChannelName);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_SDKName(IntPtr L)
	{
		int result;
		try
		{
			LuaDLL.lua_pushstring(L, ETModel.ChannelSortUtil.SDKName);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ChannelId(IntPtr L)
	{
		int result;
		try
		{
			// lua_pushnumber takes a double, so ChannelId is converted before pushing, and Lua
			// sees it as a plain number.
			LuaDLL.lua_pushnumber(L, (double)ETModel.ChannelSortUtil.ChannelId);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_WebSendMacUrl(IntPtr L)
	{
		int result;
		try
		{
			LuaDLL.lua_pushstring(L, ETModel.ChannelSortUtil.WebSendMacUrl);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_WebOppoPayCBUrl(IntPtr L)
	{
		int result;
		try
		{
			LuaDLL.lua_pushstring(L, ETModel.ChannelSortUtil.WebOppoPayCBUrl);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_WebOppoPayCBSandboxUrl(IntPtr L)
	{
		int result;
		try
		{
			LuaDLL.lua_pushstring(L, ETModel.ChannelSortUtil.WebOppoPayCBSandboxUrl);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
