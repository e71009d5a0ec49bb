using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ETModel;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests.ETModel
{
	/// <summary>
	/// Pause and the editor commands. Quit closes the process's socket for good, so
	/// it is shown through the UnityHost example, which quits at its end (UpdateFlowTests' example run).
	/// </summary>
	public sealed class LifecycleTests : IDisposable
	{
		private readonly Host host = new Host();

		public LifecycleTests()
		{
			host.MakeScene();
		}

		public void Dispose()
		{
			host.Dispose();
		}

		/// <summary>Runs the [ContextMenu(name)] method, as the editor's menu does.</summary>
		private static void Command(object target, string name)
		{
			target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Single(m => m.GetCustomAttributes(typeof(ContextMenu), false).Any(a => ((ContextMenu)a).menuItem == name))
				.Invoke(target, null);
		}

		/// <summary>
		/// Adds Init as the scene does, on a thread whose awaits come back through the frames (as on
		/// Unity's main thread); the host puts the test's context back.
		/// </summary>
		private Init StartInit()
		{
			SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
			return host.StartInit();
		}

		private static void Frames(float seconds)
		{
			for (float t = 0; t < seconds; t += 0.02f)
			{
				UnityEngine.Player.Frame(0.02f);
			}
		}

		[Fact]
		public void PauseHoldsTimersAndClearsTheMessagesForLua()
		{
			Init init = StartInit();
			Assert.True(Host.RunUntil(() => Lunity.GameController.Instance != null));
			bool[] paused = new bool[2];
			init.OnAppPause = p => paused[p ? 0 : 1] = true;
			Lunity.GameController.Instance.MessageList.Add(new MessageItem(6, 18, null));
			Frames(1);

			// Due in 0.5 s; the app is away 0.8 s (no frames run, as on a device) and comes back.
			bool fired = false;
			HelperTimer.Wait(0.5f, () => fired = true);
			UnityEngine.Player.Pause(true);
			Assert.Empty(Lunity.GameController.Instance.MessageList);
			Thread.Sleep(800);
			Lunity.GameController.Instance.MessageList.Add(new MessageItem(6, 18, null));
			UnityEngine.Player.Pause(false);
			Stopwatch resumed = Stopwatch.StartNew();
			Assert.Empty(Lunity.GameController.Instance.MessageList);
			Assert.Equal(new[] { true, true }, paused);
			Frames(0.1f);
			Assert.False(fired);
			Assert.True(Host.RunUntil(() => fired, 3));
			Assert.InRange(resumed.ElapsedMilliseconds, 300, 1500);
		}

		[Fact]
		public void EditorCommands()
		{
			Init init = StartInit();
			System.Collections.Generic.List<string> logged = new System.Collections.Generic.List<string>();
			Application.logMessageReceived += (text, stack, type) => logged.Add(text);

			// "webimage": downloaded from the CDN, cached, set as the Image's sprite.
			byte[] png = new byte[33];
			new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 }.CopyTo(png, 0);
			File.WriteAllBytes(Path.Combine(Host.Root, "cdn/avatar.png"), png);
			string url = "http://127.0.0.1:" + host.Cdn.Port + "/avatar.png";
			Image avatar = new GameObject("avatar").AddComponent<Image>();
			HelperWebImage.Set(avatar.gameObject, url);
			Assert.True(Host.RunUntil(() => avatar.sprite != null, 5));
			Assert.Equal(new Rect(0, 0, 64, 32), avatar.sprite.rect);
			Assert.True(File.Exists(PathHelper.AppHotfixImagePath + Utils.MD5Encrypt(url)));
			Image again = new GameObject("again").AddComponent<Image>();
			HelperWebImage.Set(again.gameObject, url);
			Assert.NotNull(again.sprite);
			Assert.Equal(1, host.Cdn.Requests.Count(r => r.EndsWith("avatar.png")));

			// "toast": shown after 0.2 s, removed 2 s later.
			Command(init, "toast");
			Func<GameObject> toast = () => GameObject.Find("Canvas/UGUIPanels/Panels/Toast");
			Frames(0.3f);
			Assert.StartsWith("服务器发生异常", toast().GetComponent<Text>().text);
			Frames(2);
			Assert.Null(toast());

			// "OtherLogin": logs the type of Prefabs/Test's 'daily_1' sprite.
			logged.Clear();
			Command(init, "OtherLogin");
			Assert.Equal(new[] { "UnityEngine.Sprite" }, logged);

			GameObject num = new GameObject("num");
			UGUITextChangeEffect effect = num.AddComponent<UGUITextChangeEffect>();
			Command(effect, "TestNumSmooth");
			Frames(1.5f);
			Assert.Equal("219867", num.GetComponent<Text>().text);

			PropIconAdjuster icon = new GameObject("icon").AddComponent<PropIconAdjuster>();
			icon.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(600, 300), new Rect(0, 0, 600, 300), new Vector2(0.5f, 0.5f), 100);
			Command(icon, "Adjust");
			Assert.Equal(new Vector2(150, 75), icon.GetComponent<Image>().rectTransform.sizeDelta);
		}
	}
}
