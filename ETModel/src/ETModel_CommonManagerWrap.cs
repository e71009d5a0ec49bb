/*
 * Exposes a static CommonManager table to Lua whose single function, GetSettingConfig, checks for
 * exactly a string and a boolean, forwards both to ETModel.CommonManager and returns nothing to
 * Lua.
 */
using System;
using LuaInterface;
using UnityEngine;

public class ETModel_CommonManagerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginStaticLibs("CommonManager");
		L.RegFunction("GetSettingConfig", new LuaCSFunction(ETModel_CommonManagerWrap.GetSettingConfig));
		L.EndStaticLibs();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetSettingConfig(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string installDir = ToLua.CheckString(L, 1);
			bool valueIfExist = LuaDLL.luaL_checkboolean(L, 2);
			ETModel.CommonManager.GetSettingConfig(installDir, valueIfExist);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
