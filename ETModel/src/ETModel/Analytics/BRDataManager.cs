using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BuryingPoint.JsonMsg;
using BuryingPoint.Network;
using Eldeto;
using Newtonsoft.Json;

namespace ETModel
{
	/// <summary>
	/// Reports analytics records to the burying-point collector. Start connects once; every event
	/// after that is built on the caller's thread from UserInfo, ChannelSortUtil and
	/// VersionManager and sent (main id 6, sub id 18) on a worker, one record after another in the
	/// order they were made. The state is shared, so an instance Lua makes with New() reports
	/// the same way as Instance.
	/// </summary>
	public class BRDataManager : Singleton<BRDataManager>
	{
		/// <summary>
		/// Records made this long after Start wait for the first connection instead of being
		/// dropped by SocketManager while it is still connecting.
		/// </summary>
		private const int ConnectWaitMs = 5000;

		private const string LaunchEventId = "launch";
		private const string CustomEventId = "custom_event";
		private const string LoadLuaSuccessEventId = "load_lua_success";

		private static readonly object s_SendLock = new object();
		private static Task s_SendTask = Task.CompletedTask;
		private static DateTime s_ConnectDeadline = DateTime.MinValue;
		private static string s_Ip = "";

		/// <summary>
		/// Routes BuryingPoint's log into ETModel.Log, reads the public IP and city code the
		/// platform cached, prepares the launch record (sent by SocketManager once connected) and
		/// connects to the collector named in InfoConfig (collector_host, collector_port).
		/// </summary>
		public void Start()
		{
			BuryingPoint.Common.Log = new BRLogger();

			string address;
			string cityCode;
			s_Ip = Utils.GetPublicIpInfoPCOnline(out address, out cityCode) ?? "";
			UserInfo.IpCityCode = cityCode ?? "";

			string extra = JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "cityCode", UserInfo.IpCityCode },
				{ "address", address ?? "" }
			});
			BuryingPoint.Common.LaunchInfoBRMsg = CreateReq(LaunchEventId, extra);

			var config = HelperConfig.Load("InfoConfig");
			string host = config.GetString("collector_host");
			int port = config.GetInt("collector_port");
			lock (s_SendLock)
			{
				s_ConnectDeadline = DateTime.UtcNow.AddMilliseconds(ConnectWaitMs);
			}
			bool started = SocketManager.Instance.Connect(host, port);
			Log.Info($"BRDataManager Start: connect {host}:{port} started = {started}, ip = {s_Ip}, cityCode = {UserInfo.IpCityCode}");
		}

		/// <summary>
		/// An event with nothing but its name.
		/// </summary>
		public void OnCommonCustomEvent(string eventName)
		{
			Send(CreateReq(eventName, ""));
		}

		/// <summary>
		/// An event whose parameters go out as the JSON object in the record's extra field.
		/// </summary>
		public void OnCustomEvent(string eventName, Dictionary<string, string> table)
		{
			string extra = table == null ? "" : JsonConvert.SerializeObject(table);
			Send(CreateReq(eventName, extra));
		}

		/// <summary>
		/// A "custom_event" record with the game's fields, as Lua passes them.
		/// </summary>
		public void AddCustomEvent(string userYdf, string roomName, string gameMode, string battleProps, string battleStyle, string ranking, string remainingPopulation, string time, string killCount, string gameSpeed, string quitReason, string spendsTime, string dropTowerTime, string buff, string taskCompleted, string operatingRoom, string ywOpenId)
		{
			AddCustomEvent(CustomEventId, userYdf, roomName, gameMode, battleProps, battleStyle, ranking, remainingPopulation, time, killCount, gameSpeed, quitReason, spendsTime, dropTowerTime, buff, taskCompleted, operatingRoom, ywOpenId);
		}

		/// <summary>
		/// A record named eventName with the game's fields as a JSON object in extra, keyed by
		/// field name. Fields left "" (or null) are left out, so the record stays within extra's cap.
		/// </summary>
		public void AddCustomEvent(string eventName, string userYdf, string roomName, string gameMode, string battleProps, string battleStyle, string ranking, string remainingPopulation, string time, string killCount, string gameSpeed, string quitReason, string spendsTime, string dropTowerTime, string buff, string taskCompleted, string operatingRoom, string ywOpenId)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			AddField(fields, "userYdf", userYdf);
			AddField(fields, "roomName", roomName);
			AddField(fields, "gameMode", gameMode);
			AddField(fields, "battleProps", battleProps);
			AddField(fields, "battleStyle", battleStyle);
			AddField(fields, "ranking", ranking);
			AddField(fields, "remainingPopulation", remainingPopulation);
			AddField(fields, "time", time);
			AddField(fields, "killCount", killCount);
			AddField(fields, "gameSpeed", gameSpeed);
			AddField(fields, "quitReason", quitReason);
			AddField(fields, "spendsTime", spendsTime);
			AddField(fields, "dropTowerTime", dropTowerTime);
			AddField(fields, "buff", buff);
			AddField(fields, "taskCompleted", taskCompleted);
			AddField(fields, "operatingRoom", operatingRoom);
			AddField(fields, "ywOpenId", ywOpenId);
			Send(CreateReq(eventName, JsonConvert.SerializeObject(fields)));
		}

		/// <summary>
		/// Lua reports that its entry file has run.
		/// </summary>
		public void LoadLuaSuccess()
		{
			Send(CreateReq(LoadLuaSuccessEventId, ""));
		}

		private static void AddField(Dictionary<string, string> fields, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				fields[name] = value;
			}
		}

		/// <summary>
		/// The device, channel and version parts are read here, on the caller's thread.
		/// </summary>
		private static BuryingPointReq CreateReq(string eventId, string extra)
		{
			string mac = UserInfo.MachineNumber;
			if (string.IsNullOrEmpty(mac))
			{
				mac = UserInfo.UUID;
			}
			return new BuryingPointReq(
				eventId ?? "",
				mac ?? "",
				(ushort)ChannelSortUtil.ChannelId,
				UserInfo.DeviceBrandModel ?? "",
				UserInfo.DeviceSysVer ?? "",
				0,
				s_Ip,
				VersionManager.Instance.ShowVersion ?? "",
				extra ?? "");
		}

		/// <summary>
		/// Queues the record behind the ones before it; the socket work runs on the thread pool.
		/// While Init is quitting (started, no longer playing) the caller waits for it, since the
		/// socket is closed right after.
		/// </summary>
		private static void Send(BuryingPointReq req)
		{
			Task task;
			lock (s_SendLock)
			{
				task = s_SendTask = s_SendTask.ContinueWith(t => SendNow(req), TaskScheduler.Default);
			}
			if (Init.Instance != null && !Init.IsPlaying)
			{
				task.Wait(2000);
			}
		}

		private static void SendNow(BuryingPointReq req)
		{
			try
			{
				DateTime deadline;
				lock (s_SendLock)
				{
					deadline = s_ConnectDeadline;
				}
				while (!SocketManager.Instance.IsConnected && DateTime.UtcNow < deadline)
				{
					Thread.Sleep(50);
				}
				SocketManager.Instance.Send(req, 6, 18);
			}
			catch (Exception e)
			{
				Log.Exp("BRDataManager send exp:", e);
			}
		}
	}
}
