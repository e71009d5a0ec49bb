using System;
using System.IO;
using ETModel;
using LuaInterface;
using UnityEngine;

namespace Lunity
{
	/// <summary>
	/// Hosts Lua: Awake starts a LuaState with the C# bindings, Start runs the downloaded code file
	/// that code.json (VersionManager.CodeJson) names, from the persistent folder. A file that is
	/// missing or fails shows the "LoadHotfixLuaExp" dialog.
	/// </summary>
	public class LuaManager : MonoBehaviour
	{
		public static LuaManager Instance;

		private LuaState mLuaState;

		private void Awake()
		{
			Instance = this;
			mLuaState = new LuaState();
			mLuaState.Start();
			LuaBinder.Bind(mLuaState);
		}

		private void Start()
		{
			string codeFile = null;
			try
			{
				codeFile = GetCodeFilePath();
				Log.Info("LuaManager run " + codeFile);
				mLuaState.DoFile(codeFile);
			}
			catch (Exception e)
			{
				Log.Exp("LuaManager load lua exp (" + codeFile + "):", e);
				Game.EventSystem.Run("ShowConfirmView2", "LoadHotfixLuaExp", e.Message);
			}
		}

		private static string GetCodeFilePath()
		{
			string codeJson = VersionManager.Instance.CodeJson;
			if (string.IsNullOrEmpty(codeJson))
			{
				throw new InvalidOperationException("code.json was not downloaded");
			}
			FileVersionInfo codeInfo = HelperJson.ToObject<FileVersionInfo>(codeJson);
			if (codeInfo == null || string.IsNullOrEmpty(codeInfo.File))
			{
				throw new InvalidOperationException("code.json names no code file: " + codeJson);
			}
			string path = Path.Combine(PathHelper.AppResPersistentPath, codeInfo.File);
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("code file missing: " + path, path);
			}
			return path;
		}

		private void OnDestroy()
		{
			if (mLuaState != null)
			{
				mLuaState.Dispose();
				mLuaState = null;
			}
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
