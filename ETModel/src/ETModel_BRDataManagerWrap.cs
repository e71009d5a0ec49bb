/*
 * Binds ETModel.BRDataManager into Lua through ToLua. Register declares the class and maps each
 * Lua name to one static callback. Each callback reads its arguments from the Lua stack, calls the
 * matching BRDataManager member, and returns how many values it pushed back. Every callback wraps
 * its work in try/catch, so a C# exception becomes a Lua error through toluaL_exception instead of
 * escaping across the native boundary. Instance methods expect the object itself at stack index 1,
 * which a Lua colon call supplies. AddCustomEvent is the one overloaded entry: it picks a branch
 * by argument count and fills the unsupplied trailing strings with empty strings.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Holds only static members and keeps no state between calls, so each call works solely from the
/// Lua stack it is given.
/// </summary>
public class ETModel_BRDataManagerWrap
{
	/// <summary>
	/// The RegFunction calls sit between BeginClass and EndClass, which put them in the
	/// BRDataManager class table, so their order relative to those two calls matters.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		// Passing Eldeto.Singleton<ETModel.BRDataManager> as the base type lets Lua fall back to
		// members registered for that base when a name is not found on BRDataManager itself.
		L.BeginClass(typeof(ETModel.BRDataManager), typeof(Eldeto.Singleton<ETModel.BRDataManager>));
		L.RegFunction("OnCommonCustomEvent", new LuaCSFunction(ETModel_BRDataManagerWrap.OnCommonCustomEvent));
		L.RegFunction("OnCustomEvent", new LuaCSFunction(ETModel_BRDataManagerWrap.OnCustomEvent));
		L.RegFunction("AddCustomEvent", new LuaCSFunction(ETModel_BRDataManagerWrap.AddCustomEvent));
		L.RegFunction("LoadLuaSuccess", new LuaCSFunction(ETModel_BRDataManagerWrap.LoadLuaSuccess));
		// Lua's BRDataManager.New maps to the constructor wrapper below.
		L.RegFunction("New", new LuaCSFunction(ETModel_BRDataManagerWrap._CreateETModel_BRDataManager));
		// Lets tostring() on a BRDataManager in Lua produce text through ToLua.op_ToString.
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback lets AOT platforms produce a native entry point that the Lua runtime can
	/// call. The same attribute sits on every callback in this class.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateETModel_BRDataManager(IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop gives the number of values on the stack, which for a constructor call is
			// the number of arguments. Only zero is accepted.
			int num = LuaDLL.lua_gettop(L);
			if (num == 0)
			{
				// A new instance is built on each call and pushed to Lua as the single return
				// value.
				ETModel.BRDataManager o = new ETModel.BRDataManager();
				ToLua.PushObject(L, o);
				result = 1;
			}
			else
			{
				// Any nonzero argument count raises a Lua error naming the constructor, so
				// BRDataManager.New(1) fails rather than ignoring its argument.
				result = LuaDLL.luaL_throw(L, "invalid arguments to ctor method: ETModel.BRDataManager.New");
			}
		}
		catch (Exception e)
		{
			// An exception thrown inside the try, for example by the constructor, is converted
			// into a Lua error here. The same pattern closes every callback in the file.
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnCommonCustomEvent(IntPtr L)
	{
		int result;
		try
		{
			// Exactly two stack values are required: the manager at index 1 and the event name at
			// index 2. Any other count raises an error before anything is read.
			ToLua.CheckArgsCount(L, 2);
			// CheckObject<T> requires a BRDataManager at index 1, so Lua must call this with colon
			// syntax or pass the object first.
			ETModel.BRDataManager bRDataManager = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
			string eventName = ToLua.CheckString(L, 2);
			bRDataManager.OnCommonCustomEvent(eventName);
			// Returning 0 tells Lua the call produced no values.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnCustomEvent(IntPtr L)
	{
		int result;
		try
		{
			// Three stack values are required: the manager, the event name and a string-to-string
			// dictionary.
			ToLua.CheckArgsCount(L, 3);
			ETModel.BRDataManager bRDataManager = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
			string eventName = ToLua.CheckString(L, 2);
			// The third argument is checked against the C# Dictionary<string, string> type, so Lua
			// must pass that C# object here; ToLua rejects a value of another type.
			Dictionary<string, string> table = (Dictionary<string, string>)ToLua.CheckObject(L, 3, typeof(Dictionary<string, string>));
			bRDataManager.OnCustomEvent(eventName, table);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddCustomEvent(IntPtr L)
	{
		int result;
		try
		{
			// The count includes the manager at index 1, so a count of N means N-1 strings. Counts
			// 4 through 18 map to 3 through 17 strings, with one branch each.
			int num = LuaDLL.lua_gettop(L);
			if (num == 4)
			{
				// Every branch reads the arguments in the same fixed order, so a caller can omit
				// only trailing fields, never one in the middle.
				ETModel.BRDataManager bRDataManager = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf = ToLua.CheckString(L, 2);
				string roomName = ToLua.CheckString(L, 3);
				string gameMode = ToLua.CheckString(L, 4);
				// With the minimum of three strings, the remaining fourteen of the seventeen
				// parameters receive empty strings.
				bRDataManager.AddCustomEvent(userYdf, roomName, gameMode, "", "", "", "", "", "", "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 5)
			{
				ETModel.BRDataManager bRDataManager2 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf2 = ToLua.CheckString(L, 2);
				string roomName2 = ToLua.CheckString(L, 3);
				string gameMode2 = ToLua.CheckString(L, 4);
				string battleProps = ToLua.CheckString(L, 5);
				bRDataManager2.AddCustomEvent(userYdf2, roomName2, gameMode2, battleProps, "", "", "", "", "", "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 6)
			{
				ETModel.BRDataManager bRDataManager3 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf3 = ToLua.CheckString(L, 2);
				string roomName3 = ToLua.CheckString(L, 3);
				string gameMode3 = ToLua.CheckString(L, 4);
				string battleProps2 = ToLua.CheckString(L, 5);
				string battleStyle = ToLua.CheckString(L, 6);
				// Example: the manager plus five strings gives a count of 6. userYdf, roomName,
				// gameMode, battleProps and battleStyle are read, and the last twelve parameters
				// receive empty strings.
				bRDataManager3.AddCustomEvent(userYdf3, roomName3, gameMode3, battleProps2, battleStyle, "", "", "", "", "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 7)
			{
				ETModel.BRDataManager bRDataManager4 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf4 = ToLua.CheckString(L, 2);
				string roomName4 = ToLua.CheckString(L, 3);
				string gameMode4 = ToLua.CheckString(L, 4);
				string battleProps3 = ToLua.CheckString(L, 5);
				string battleStyle2 = ToLua.CheckString(L, 6);
				string ranking = ToLua.CheckString(L, 7);
				bRDataManager4.AddCustomEvent(userYdf4, roomName4, gameMode4, battleProps3, battleStyle2, ranking, "", "", "", "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 8)
			{
				ETModel.BRDataManager bRDataManager5 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf5 = ToLua.CheckString(L, 2);
				string roomName5 = ToLua.CheckString(L, 3);
				string gameMode5 = ToLua.CheckString(L, 4);
				string battleProps4 = ToLua.CheckString(L, 5);
				string battleStyle3 = ToLua.CheckString(L, 6);
				string ranking2 = ToLua.CheckString(L, 7);
				string remainingPopulation = ToLua.CheckString(L, 8);
				bRDataManager5.AddCustomEvent(userYdf5, roomName5, gameMode5, battleProps4, battleStyle3, ranking2, remainingPopulation, "", "", "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 9)
			{
				ETModel.BRDataManager bRDataManager6 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf6 = ToLua.CheckString(L, 2);
				string roomName6 = ToLua.CheckString(L, 3);
				string gameMode6 = ToLua.CheckString(L, 4);
				string battleProps5 = ToLua.CheckString(L, 5);
				string battleStyle4 = ToLua.CheckString(L, 6);
				string ranking3 = ToLua.CheckString(L, 7);
				string remainingPopulation2 = ToLua.CheckString(L, 8);
				string time = ToLua.CheckString(L, 9);
				bRDataManager6.AddCustomEvent(userYdf6, roomName6, gameMode6, battleProps5, battleStyle4, ranking3, remainingPopulation2, time, "", "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 10)
			{
				ETModel.BRDataManager bRDataManager7 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf7 = ToLua.CheckString(L, 2);
				string roomName7 = ToLua.CheckString(L, 3);
				string gameMode7 = ToLua.CheckString(L, 4);
				string battleProps6 = ToLua.CheckString(L, 5);
				string battleStyle5 = ToLua.CheckString(L, 6);
				string ranking4 = ToLua.CheckString(L, 7);
				string remainingPopulation3 = ToLua.CheckString(L, 8);
				string time2 = ToLua.CheckString(L, 9);
				string killCount = ToLua.CheckString(L, 10);
				bRDataManager7.AddCustomEvent(userYdf7, roomName7, gameMode7, battleProps6, battleStyle5, ranking4, remainingPopulation3, time2, killCount, "", "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 11)
			{
				ETModel.BRDataManager bRDataManager8 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf8 = ToLua.CheckString(L, 2);
				string roomName8 = ToLua.CheckString(L, 3);
				string gameMode8 = ToLua.CheckString(L, 4);
				string battleProps7 = ToLua.CheckString(L, 5);
				string battleStyle6 = ToLua.CheckString(L, 6);
				string ranking5 = ToLua.CheckString(L, 7);
				string remainingPopulation4 = ToLua.CheckString(L, 8);
				string time3 = ToLua.CheckString(L, 9);
				string killCount2 = ToLua.CheckString(L, 10);
				string gameSpeed = ToLua.CheckString(L, 11);
				bRDataManager8.AddCustomEvent(userYdf8, roomName8, gameMode8, battleProps7, battleStyle6, ranking5, remainingPopulation4, time3, killCount2, gameSpeed, "", "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 12)
			{
				ETModel.BRDataManager bRDataManager9 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf9 = ToLua.CheckString(L, 2);
				string roomName9 = ToLua.CheckString(L, 3);
				string gameMode9 = ToLua.CheckString(L, 4);
				string battleProps8 = ToLua.CheckString(L, 5);
				string battleStyle7 = ToLua.CheckString(L, 6);
				string ranking6 = ToLua.CheckString(L, 7);
				string remainingPopulation5 = ToLua.CheckString(L, 8);
				string time4 = ToLua.CheckString(L, 9);
				string killCount3 = ToLua.CheckString(L, 10);
				string gameSpeed2 = ToLua.CheckString(L, 11);
				string quitReason = ToLua.CheckString(L, 12);
				bRDataManager9.AddCustomEvent(userYdf9, roomName9, gameMode9, battleProps8, battleStyle7, ranking6, remainingPopulation5, time4, killCount3, gameSpeed2, quitReason, "", "", "", "", "", "");
				result = 0;
			}
			else if (num == 13)
			{
				ETModel.BRDataManager bRDataManager10 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf10 = ToLua.CheckString(L, 2);
				string roomName10 = ToLua.CheckString(L, 3);
				string gameMode10 = ToLua.CheckString(L, 4);
				string battleProps9 = ToLua.CheckString(L, 5);
				string battleStyle8 = ToLua.CheckString(L, 6);
				string ranking7 = ToLua.CheckString(L, 7);
				string remainingPopulation6 = ToLua.CheckString(L, 8);
				string time5 = ToLua.CheckString(L, 9);
				string killCount4 = ToLua.CheckString(L, 10);
				string gameSpeed3 = ToLua.CheckString(L, 11);
				string quitReason2 = ToLua.CheckString(L, 12);
				string spendsTime = ToLua.CheckString(L, 13);
				// Count 13 supplies twelve strings, through spendsTime, so five empty strings fill
				// the rest.
				bRDataManager10.AddCustomEvent(userYdf10, roomName10, gameMode10, battleProps9, battleStyle8, ranking7, remainingPopulation6, time5, killCount4, gameSpeed3, quitReason2, spendsTime, "", "", "", "", "");
				result = 0;
			}
			else if (num == 14)
			{
				ETModel.BRDataManager bRDataManager11 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf11 = ToLua.CheckString(L, 2);
				string roomName11 = ToLua.CheckString(L, 3);
				string gameMode11 = ToLua.CheckString(L, 4);
				string battleProps10 = ToLua.CheckString(L, 5);
				string battleStyle9 = ToLua.CheckString(L, 6);
				string ranking8 = ToLua.CheckString(L, 7);
				string remainingPopulation7 = ToLua.CheckString(L, 8);
				string time6 = ToLua.CheckString(L, 9);
				string killCount5 = ToLua.CheckString(L, 10);
				string gameSpeed4 = ToLua.CheckString(L, 11);
				string quitReason3 = ToLua.CheckString(L, 12);
				string spendsTime2 = ToLua.CheckString(L, 13);
				string dropTowerTime = ToLua.CheckString(L, 14);
				bRDataManager11.AddCustomEvent(userYdf11, roomName11, gameMode11, battleProps10, battleStyle9, ranking8, remainingPopulation7, time6, killCount5, gameSpeed4, quitReason3, spendsTime2, dropTowerTime, "", "", "", "");
				result = 0;
			}
			else if (num == 15)
			{
				ETModel.BRDataManager bRDataManager12 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf12 = ToLua.CheckString(L, 2);
				string roomName12 = ToLua.CheckString(L, 3);
				string gameMode12 = ToLua.CheckString(L, 4);
				string battleProps11 = ToLua.CheckString(L, 5);
				string battleStyle10 = ToLua.CheckString(L, 6);
				string ranking9 = ToLua.CheckString(L, 7);
				string remainingPopulation8 = ToLua.CheckString(L, 8);
				string time7 = ToLua.CheckString(L, 9);
				string killCount6 = ToLua.CheckString(L, 10);
				string gameSpeed5 = ToLua.CheckString(L, 11);
				string quitReason4 = ToLua.CheckString(L, 12);
				string spendsTime3 = ToLua.CheckString(L, 13);
				string dropTowerTime2 = ToLua.CheckString(L, 14);
				string buff = ToLua.CheckString(L, 15);
				bRDataManager12.AddCustomEvent(userYdf12, roomName12, gameMode12, battleProps11, battleStyle10, ranking9, remainingPopulation8, time7, killCount6, gameSpeed5, quitReason4, spendsTime3, dropTowerTime2, buff, "", "", "");
				result = 0;
			}
			else if (num == 16)
			{
				ETModel.BRDataManager bRDataManager13 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf13 = ToLua.CheckString(L, 2);
				string roomName13 = ToLua.CheckString(L, 3);
				string gameMode13 = ToLua.CheckString(L, 4);
				string battleProps12 = ToLua.CheckString(L, 5);
				string battleStyle11 = ToLua.CheckString(L, 6);
				string ranking10 = ToLua.CheckString(L, 7);
				string remainingPopulation9 = ToLua.CheckString(L, 8);
				string time8 = ToLua.CheckString(L, 9);
				string killCount7 = ToLua.CheckString(L, 10);
				string gameSpeed6 = ToLua.CheckString(L, 11);
				string quitReason5 = ToLua.CheckString(L, 12);
				string spendsTime4 = ToLua.CheckString(L, 13);
				string dropTowerTime3 = ToLua.CheckString(L, 14);
				string buff2 = ToLua.CheckString(L, 15);
				string taskCompleted = ToLua.CheckString(L, 16);
				bRDataManager13.AddCustomEvent(userYdf13, roomName13, gameMode13, battleProps12, battleStyle11, ranking10, remainingPopulation9, time8, killCount7, gameSpeed6, quitReason5, spendsTime4, dropTowerTime3, buff2, taskCompleted, "", "");
				result = 0;
			}
			else if (num == 17)
			{
				ETModel.BRDataManager bRDataManager14 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf14 = ToLua.CheckString(L, 2);
				string roomName14 = ToLua.CheckString(L, 3);
				string gameMode14 = ToLua.CheckString(L, 4);
				string battleProps13 = ToLua.CheckString(L, 5);
				string battleStyle12 = ToLua.CheckString(L, 6);
				string ranking11 = ToLua.CheckString(L, 7);
				string remainingPopulation10 = ToLua.CheckString(L, 8);
				string time9 = ToLua.CheckString(L, 9);
				string killCount8 = ToLua.CheckString(L, 10);
				string gameSpeed7 = ToLua.CheckString(L, 11);
				string quitReason6 = ToLua.CheckString(L, 12);
				string spendsTime5 = ToLua.CheckString(L, 13);
				string dropTowerTime4 = ToLua.CheckString(L, 14);
				string buff3 = ToLua.CheckString(L, 15);
				string taskCompleted2 = ToLua.CheckString(L, 16);
				string operatingRoom = ToLua.CheckString(L, 17);
				// Count 17 supplies sixteen strings, so only the final parameter, where ywOpenId
				// goes, is filled with an empty string.
				bRDataManager14.AddCustomEvent(userYdf14, roomName14, gameMode14, battleProps13, battleStyle12, ranking11, remainingPopulation10, time9, killCount8, gameSpeed7, quitReason6, spendsTime5, dropTowerTime4, buff3, taskCompleted2, operatingRoom, "");
				result = 0;
			}
			else
			{
				// Count 18 is the largest accepted and fills all seventeen parameters. Any count
				// below 4 or above 18 falls into the error below.
				if (num != 18)
				{
					// The message names AddCustomEvent so the Lua side sees which call had a bad
					// argument count. The method returns without touching the manager.
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: ETModel.BRDataManager.AddCustomEvent");
					return result;
				}
				ETModel.BRDataManager bRDataManager15 = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
				string userYdf15 = ToLua.CheckString(L, 2);
				string roomName15 = ToLua.CheckString(L, 3);
				string gameMode15 = ToLua.CheckString(L, 4);
				string battleProps14 = ToLua.CheckString(L, 5);
				string battleStyle13 = ToLua.CheckString(L, 6);
				string ranking12 = ToLua.CheckString(L, 7);
				string remainingPopulation11 = ToLua.CheckString(L, 8);
				string time10 = ToLua.CheckString(L, 9);
				string killCount9 = ToLua.CheckString(L, 10);
				string gameSpeed8 = ToLua.CheckString(L, 11);
				string quitReason7 = ToLua.CheckString(L, 12);
				string spendsTime6 = ToLua.CheckString(L, 13);
				string dropTowerTime5 = ToLua.CheckString(L, 14);
				string buff4 = ToLua.CheckString(L, 15);
				string taskCompleted3 = ToLua.CheckString(L, 16);
				string operatingRoom2 = ToLua.CheckString(L, 17);
				string ywOpenId = ToLua.CheckString(L, 18);
				// No empty strings are needed here; every argument comes from Lua, including
				// ywOpenId at index 18.
				bRDataManager15.AddCustomEvent(userYdf15, roomName15, gameMode15, battleProps14, battleStyle13, ranking12, remainingPopulation11, time10, killCount9, gameSpeed8, quitReason7, spendsTime6, dropTowerTime5, buff4, taskCompleted3, operatingRoom2, ywOpenId);
				result = 0;
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadLuaSuccess(IntPtr L)
	{
		int result;
		try
		{
			// Only the manager itself is expected. Any extra argument makes CheckArgsCount raise
			// an error, and nothing is returned to Lua.
			ToLua.CheckArgsCount(L, 1);
			ETModel.BRDataManager bRDataManager = (ETModel.BRDataManager)ToLua.CheckObject<ETModel.BRDataManager>(L, 1);
			bRDataManager.LoadLuaSuccess();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
