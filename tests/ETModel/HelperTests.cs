/*
 * Exercises the small ETModel helpers and widgets one fact at a time. Each test builds its own
 * GameObjects or calls a static helper, then moves time only by stepping Player.Frame in 0.02 s
 * frames. It asserts on what the helper leaves behind: texts, sizes, counters, paths or stored
 * lists. Frames turns a span of seconds into that many fixed frames, and the timing asserts below
 * are written with margins around it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ETModel;
using Network;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests.ETModel
{
	/// <summary>
	/// The small helpers and widgets, each used as its script or caller uses it over the
	/// Unity stand-in: frames run by Player.Frame, keys pressed through Player.PressKey.
	/// </summary>
	public sealed class HelperTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new class instance for every fact, so each test gets its own Host,
		/// released again in Dispose.
		/// </summary>
		private readonly Host host = new Host(false);

		public void Dispose()
		{
			host.Dispose();
		}

		/// <summary>
		/// Adds 0.02 s per step until the float sum reaches seconds, so 0.2 can run ten or eleven
		/// frames depending on how the sum rounds.
		/// </summary>
		private static void Frames(float seconds)
		{
			for (float t = 0; t < seconds; t += 0.02f)
			{
				UnityEngine.Player.Frame(0.02f);
			}
		}

		/// <summary>
		/// Only Utils.id2str reads this type, through the attribute's two numbers: 6 and 18 appear
		/// in its id as 0x06 and 0x12.
		/// </summary>
		[Message(6, 18)]
		private sealed class EventMsg { }

		/// <summary>
		/// Work runs on the pool and its callback on the thread that drains the queue (Init.Update);
		/// a delayed task waits its delay on an elapsed clock; an Action&lt;object&gt; takes null.
		/// </summary>
		[Fact]
		public void AsyncModel_RunsWorkOnThePool_CallbackAndDelayedTaskOnTheMainThread()
		{
			// AsyncModel is a process-wide singleton, so callbacks left queued by another test
			// would also run on these drains.
			AsyncModel model = Eldeto.Singleton<AsyncModel>.Instance;
			// The main thread here is whichever thread calls RunCallBackOnMainThread, which is the
			// test thread polling inside WaitFor.
			int main = Thread.CurrentThread.ManagedThreadId, worker = 0, callback = 0;
			// The work returns the pool thread's id, and the callback stores that id plus the id
			// of the thread it runs on.
			model.RunAsyncWithCB(() => Thread.CurrentThread.ManagedThreadId, id => { worker = id; callback = Thread.CurrentThread.ManagedThreadId; });
			Assert.True(TestLog.WaitFor(() => { model.RunCallBackOnMainThread(); return callback != 0; }));
			Assert.NotEqual(main, worker);
			Assert.Equal(main, callback);

			// A delayed task runs on the first drain after its delay, however the second hand stands.
			Stopwatch watch = Stopwatch.StartNew();
			// -1 marks "not run yet", because 0 ms would be a real elapsed time.
			long ranAt = -1;
			model.SubmitTaskToMainThread(() => ranAt = watch.ElapsedMilliseconds, 300);
			// Drained at once, so well before 300 ms: nothing may run yet, which the next line
			// checks.
			model.RunCallBackOnMainThread();
			Assert.Equal(-1, ranAt);
			Assert.True(TestLog.WaitFor(() => { model.RunCallBackOnMainThread(); return ranAt >= 0; }, 3000));
			// The upper bound leaves room for slow polling; only the 300 ms floor is strict.
			Assert.InRange(ranAt, 300, 2000);

			// Action<object> with a null argument, queued and from the pool.
			List<object> got = new List<object>();
			// The third argument is the object handed to the action; null arrives as null, and
			// "null" is stored only to make the call visible.
			model.SubmitTaskToMainThread(o => got.Add(o ?? "null"), 0, null);
			// The pool work queues its argument back to the main thread, so "pooled" lands after
			// the null entry queued before it.
			model.RunAsync(o => model.SubmitTaskToMainThread(p => got.Add(p), 0, o), "pooled");
			Assert.True(TestLog.WaitFor(() => { model.RunCallBackOnMainThread(); return got.Count == 2; }));
			Assert.Equal(new object[] { "null", "pooled" }, got);

			// A throwing callback does not stop the rest of its batch.
			bool after = false;
			// The exception is thrown inside the same drain that must still run the next queued
			// action.
			model.SubmitTaskToMainThread(() => { throw new InvalidOperationException("thrown on purpose"); });
			model.SubmitTaskToMainThread(() => after = true);
			model.RunCallBackOnMainThread();
			Assert.True(after);
		}

		[Fact]
		public void AudioController_PlaysPausesStops_AndReleasesAtTheClipsEnd()
		{
			GameObject go = new GameObject("Sound");
			go.AddComponent<AudioSource>();
			AudioController audio = go.AddComponent<AudioController>();
			int released = 0;
			audio.ReleaseAction = () => released++;
			// 22050 samples at 44100 Hz in one channel make a 0.5 s clip.
			AudioClip clip = AudioClip.Create("click", 22050, 1, 44100, false);

			audio.Play("click", clip, SoundType.Effect);
			Frames(0.2f);
			Assert.True(audio.AudioSource.isPlaying);
			Assert.True(audio.Pause("click"));
			Frames(0.1f);
			Assert.False(audio.AudioSource.isPlaying);
			Assert.True(audio.UnPause("click"));
			Frames(0.1f);
			// Only 0.3 s has played by now, because the paused 0.1 s does not count toward the
			// clip's end.
			Assert.Equal(0, released);
			// 0.5 s of sound: released once, after about 0.6 s with the pause.
			Frames(0.35f);
			Assert.Equal(1, released);
			// The release also clears the clip from the AudioSource.
			Assert.Null(audio.AudioSource.clip);
			Frames(0.2f);
			// Further frames after the end do not release a second time.
			Assert.Equal(1, released);

			// Paused past the clip's length, it keeps its clip and ends after it resumes.
			audio.Play("click", clip, SoundType.Effect);
			Frames(0.2f);
			Assert.True(audio.Pause("click"));
			// 0.2 s played, then 0.6 s paused: longer than the clip, yet no release, since paused
			// time is not counted.
			Frames(0.6f);
			Assert.Equal(1, released);
			Assert.True(audio.UnPause("click"));
			// 0.3 s remain after resuming, so 0.5 s of frames reaches the end.
			Frames(0.5f);
			Assert.Equal(2, released);
			Assert.Null(audio.AudioSource.clip);

			// Stop by name releases; a looping sound is not timed out, and a plain Stop does not release.
			audio.Play("click", clip, SoundType.Effect);
			// Stop by name returns whether the name matched the playing sound; "other" matches
			// nothing.
			Assert.True(audio.Stop("click") && !audio.Stop("other"));
			// 4410 samples at 44100 Hz is 0.1 s, so 0.4 s of frames spans four lengths of the
			// looping sound.
			audio.Play("loop", AudioClip.Create("loop", 4410, 1, 44100, false), SoundType.Music, 1, true);
			Frames(0.4f);
			Assert.True(audio.AudioSource.isPlaying && audio.Stop());
			// Three releases: the two timed endings plus the named Stop of "click".
			Assert.Equal(3, released);
		}

		[Fact]
		public void HelperKeyEvent_Escape_RunsTheNewestLiveRegistration()
		{
			List<string> ran = new List<string>();
			GameObject first = new GameObject("first"), second = new GameObject("second");
			HelperKeyEvent.Regist(first, "first", KeyCode.Escape, () => ran.Add("first"));
			HelperKeyEvent.Regist(second, "second", KeyCode.Escape, () => ran.Add("second"));
			// The key press is read during a frame, so each press is followed by one frame.
			Action escape = () => { UnityEngine.Player.PressKey(KeyCode.Escape); UnityEngine.Player.Frame(0.02f); };

			// Both are live, and the newest registration, "second", is the only one that runs.
			escape();
			UnityEngine.Object.Destroy(second);
			// Destroy takes effect at the end of a frame, and only then does escape fall back to
			// "first".
			UnityEngine.Player.Frame(0.02f);
			escape();
			// Registering an id again makes it the newest; a removed one no longer runs.
			HelperKeyEvent.Regist(second = new GameObject("again"), "second", KeyCode.Escape, () => ran.Add("again"));
			// Registering "first" again replaces its action, which is why the old "first" text
			// does not run after this.
			HelperKeyEvent.Regist(first, "first", KeyCode.Escape, () => ran.Add("first again"));
			escape();
			HelperKeyEvent.Remove("first", KeyCode.Escape);
			// With "first" removed, the newer "second" registration, "again", runs.
			escape();
			Assert.Equal(new[] { "second", "first", "first again", "again" }, ran);
		}

		[Fact]
		public void ActionHelper_RemoveRemovesWhatAddAdded_GameObjectHelperAndIsNull()
		{
			GameObject go = new GameObject("ui");
			Button button = go.AddComponent<Button>();
			Toggle toggle = go.AddComponent<Toggle>();
			int clicks = 0, toggles = 0;
			Action click = () => clicks++;
			Action<bool> changed = on => toggles++;
			// Add and Remove take plain Action delegates, and Remove has to find the same delegate
			// to detach it.
			button.onClick.Add(click);
			toggle.onValueChanged.Add(changed);
			button.onClick.Invoke();
			// Flipping isOn raises onValueChanged.
			toggle.isOn = !toggle.isOn;
			button.onClick.Remove(click);
			toggle.onValueChanged.Remove(changed);
			button.onClick.Invoke();
			toggle.isOn = !toggle.isOn;
			// The second invoke and the second flip reach no handler, so each counter stays at
			// one.
			Assert.Equal(new[] { 1, 1 }, new[] { clicks, toggles });

			ReferenceCollector rc = go.AddComponent<ReferenceCollector>();
			rc.data.Add(new ReferenceCollectorData { key = "button", gameObject = go });
			// Here nothing deserializes the component, so the test calls this itself after filling
			// data.
			rc.OnAfterDeserialize();
			Assert.Same(go, go.Get<GameObject>("button"));
			// An empty key throws a plain Exception, and its message carries the text checked
			// here.
			Assert.Contains("key 为空", Assert.Throws<Exception>(() => go.Get<GameObject>("")).Message);
			// A GameObject without a ReferenceCollector throws an Exception that wraps another as
			// its InnerException.
			Assert.NotNull(Assert.Throws<Exception>(() => new GameObject("bare").Get<GameObject>("button")).InnerException);

			Assert.False(go.IsNull());
			UnityEngine.Object.Destroy(go);
			UnityEngine.Player.Frame(0.02f);
			// The reference is still held, yet IsNull reports true once Destroy has completed.
			Assert.True(go.IsNull());
		}

		[Fact]
		public void LoopVerticalScrollRect_FillsItsViewFromTheTemplate_AndRecyclesWhileScrolling()
		{
			GameObject view = new GameObject("Scroll", typeof(RectTransform));
			((RectTransform)view.transform).sizeDelta = new Vector2(100, 200);
			GameObject content = new GameObject("Content", typeof(RectTransform));
			content.transform.SetParent(view.transform);
			GameObject template = new GameObject("Item", typeof(RectTransform));
			((RectTransform)template.transform).sizeDelta = new Vector2(100, 50);
			template.SetActive(false);
			LoopVerticalScrollRect scroll = view.AddComponent<LoopVerticalScrollRect>();
			scroll.prefabSource = template;
			scroll.totalCount = 20;
			// Names of content's first and last child, which are the rows currently built.
			Func<string> shown = () => content.transform.GetChild(0).name + ".." + content.transform.GetChild(content.transform.childCount - 1).name;

			scroll.RefillCells();
			UnityEngine.Player.Frame(0.02f);
			// A 200 px view with 50 px items holds four rows: Item 0 to Item 3.
			Assert.Equal("Item 0..Item 3", shown());

			// Scrolled down 25 px a frame to the end of the list (16 items down) and back: items come
			// in at the edge the view moves to and go at the other, never more than the view needs.
			int most = 0;
			Action<float> scrollBy = dy =>
			{
				// 32 steps of 25 px move 800 px, which is 16 rows of 50 px; with 20 items and 4 in
				// view, that ends at Item 19.
				for (int i = 0; i < 32; i++)
				{
					content.transform.localPosition += new Vector3(0, dy, 0);
					UnityEngine.Player.Frame(0.02f);
					// Records the largest row count seen, to show rows are recycled rather than
					// piled up.
					most = Math.Max(most, scroll.ItemCount);
				}
			};
			scrollBy(25);
			Assert.EndsWith("..Item 19", shown());
			scrollBy(-25);
			Assert.StartsWith("Item 0..", shown());
			// At least the four visible rows plus a partly shown one, and never the whole list.
			Assert.InRange(most, 5, 8);
		}

		[Fact]
		public void PropIconAdjuster_KeepsTheAspectWithinItsLimit()
		{
			PropIconAdjuster adjuster = new GameObject("icon").AddComponent<PropIconAdjuster>();
			Image image = adjuster.GetComponent<Image>();
			Func<int, int, Vector2> adjust = (w, h) =>
			{
				image.sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100);
				adjuster.AdjustWithLimitParam(new Vector2(150, 150));
				return image.rectTransform.sizeDelta;
			};
			// 300×150 into a 150×150 limit scales by 150/300 = 0.5, giving 150×75.
			Assert.Equal(new Vector2(150, 75), adjust(300, 150));
			// 100×600 scales by 150/600 = 0.25, giving 25×150.
			Assert.Equal(new Vector2(25, 150), adjust(100, 600));
			// 120×60 already fits and is not scaled up.
			Assert.Equal(new Vector2(120, 60), adjust(120, 60));
			image.sprite = null;
			adjuster.AdjustWithLimitParam(new Vector2(10, 10));
			// With no sprite the size is left as the previous call set it.
			Assert.Equal(new Vector2(120, 60), image.rectTransform.sizeDelta);
		}

		[Fact]
		public void UGUITextChangeEffect_CountsFromOldToNew_OverAboutItsChangeTime()
		{
			GameObject go = new GameObject("num");
			UGUITextChangeEffect effect = go.AddComponent<UGUITextChangeEffect>();
			Text text = go.GetComponent<Text>();
			List<int> shown = new List<int>();
			effect.SetChangeText(1000, 2000);
			float start = Time.time, end = -1;
			// At most 150 frames (3 s), stopping as soon as the text reads 2000.
			for (int i = 0; i < 150 && end < 0; i++)
			{
				UnityEngine.Player.Frame(0.02f);
				int value;
				// Stores each new value only once, so frames that show the same number add
				// nothing.
				if (int.TryParse(text.text, out value) && (shown.Count == 0 || shown[shown.Count - 1] != value))
				{
					shown.Add(value);
				}
				if (text.text == "2000")
				{
					end = Time.time - start;
				}
			}
			// 0.2 s delay, then about a second of steps rising from 1000.
			Assert.InRange(end, 1.05f, 1.5f);
			Assert.Equal(1000, shown[0]);
			// More than eight distinct steps on the way, so the count is not one jump.
			Assert.True(shown.Count > 8);
			for (int i = 1; i < shown.Count; i++)
			{
				Assert.True(shown[i] > shown[i - 1]);
			}

			// Equal numbers show at once.
			effect.SetChangeText(7, 7);
			// Equal from and to values set the text at once, without a frame.
			Assert.Equal("7", text.text);
		}

		[Fact]
		public void PathHelper_UrlsAndFolders()
		{
			// Remote URLs begin with the download prefix, the platform folder and the channel
			// name.
			string prefix = VersionManager.Instance.DownloadUrlPrefix + "android/" + ChannelSortUtil.ChannelName + "/";
			int code = HelperPlatform.GetVersionCode();
			// The version is taken from the argument (100) and files go under "common".
			Assert.Equal(prefix + "100/common/a.json", PathHelper.AppCommonConfigUrl(100, "a.json"));
			// Without a version argument the current version code is used.
			Assert.Equal(prefix + code + "/Version.json", PathHelper.GetDownloadVersionPath("Version.json"));
			// Placeholders are filled in this way: {$PREFIX} by prefix plus version code, {$ID} by
			// 3, {$PATHNAME} by "p", and {$NAME} by "a.zip".
			Assert.Equal(prefix + code + "/sub/3/p/a.zip", PathHelper.SubLobbyResUrl("{$PREFIX}/sub/{$ID}/{$PATHNAME}/{$NAME}", 3, "a.zip", "p"));
			// Here the "{$PREFIX}/" part is removed rather than filled in.
			Assert.Equal("game/x", PathHelper.AppSubConfigUrl("{$PREFIX}/game/x"));
			// Lowercased, trailing slashes dropped, and parts joined with "__": "FSF/", "ui/" and
			// "Main" give "fsf__ui__main".
			Assert.Equal("fsf__ui__main", PathHelper.GetBundleName("FSF/", "ui/", "Main"));

			string root = UnityEngine.Player.PersistentDataPath;
			Assert.Equal(root + "/common/", PathHelper.AppHotfixCommonResPath);
			Assert.Equal(root + "/sublobby/4/", PathHelper.AppHotfixSubResPath(4));
			// The game name is lowercased inside the path.
			Assert.Equal(root + "/Games/fsf/", PathHelper.AppHotfixLuaGamePath("FSF"));
			Assert.Equal(Application.streamingAssetsPath.TrimEnd('/') + "/x.zip", PathHelper.GetStreamingPath("x.zip"));
			// Format turns backslashes into forward slashes.
			Assert.Equal("a/b/c", PathHelper.Format("a\\b/c"));
		}

		[Fact]
		public void PlayerPrefsHelper_KeepsStringListsWithoutDuplicates()
		{
			PlayerPrefsHelper.SaveStringArrayToPlayerPrefs("list", "a", "b");
			PlayerPrefsHelper.AddStringToPlayerPrefs("list", "c");
			// "a" is already stored, so adding it again changes nothing.
			PlayerPrefsHelper.AddStringToPlayerPrefs("list", "a");
			PlayerPrefsHelper.RemoveStringFromPlayerPrefs("list", "b");
			// Removing a value that is not stored is a no-op.
			PlayerPrefsHelper.RemoveStringFromPlayerPrefs("list", "zz");
			Assert.Equal(new[] { "a", "c" }, PlayerPrefsHelper.GetStringListFromPlayerPrefs("list"));
			Assert.True(PlayerPrefsHelper.IsContainsValueFromPlayerPrefs("list", "c"));
			Assert.False(PlayerPrefsHelper.IsContainsValueFromPlayerPrefs("list", "b"));
			// An empty key gives null, not an empty array.
			Assert.Null(PlayerPrefsHelper.GetStringArrayFromPlayerPrefs(""));
			// Removing the last item leaves an empty list.
			PlayerPrefsHelper.RemoveStringFromPlayerPrefs("list", "a");
			PlayerPrefsHelper.RemoveStringFromPlayerPrefs("list", "c");
			// Emptied by removals, the key gives an empty array rather than null.
			Assert.Empty(PlayerPrefsHelper.GetStringArrayFromPlayerPrefs("list"));
			// A key never set reads as an empty list.
			Assert.False(PlayerPrefsHelper.IsContainsValueFromPlayerPrefs("new", ""));
			PlayerPrefsHelper.AddStringToPlayerPrefs("new", "r1");
			PlayerPrefsHelper.AddStringToPlayerPrefs("new", "r2");
			Assert.Equal(new[] { "r1", "r2" }, PlayerPrefsHelper.GetStringListFromPlayerPrefs("new"));
		}

		[Fact]
		public void Utils_IdsNumberTextMd5AndThePublicIpFromThePlatformCache()
		{
			// The id is "msg_" followed by the attribute's two numbers in two-digit hex (6 becomes
			// 0x06, 18 becomes 0x12) and two trailing zeros.
			Assert.Equal("msg_0x06_0x12_0_0", Utils.id2str<EventMsg>());
			Assert.Equal("msg_0x06_0x12_1_2", Utils.id2str(6, 18, 1, 2));
			// A type without the attribute gives back its full type name.
			Assert.Equal(typeof(HelperTests).ToString(), Utils.id2str<HelperTests>());
			// Below ten thousand the number is unchanged; 123456 / 10^4 = 12.3456 shows as 12.34
			// with 万, and 250000000 / 10^8 = 2.5 shows with 亿.
			Assert.Equal(new[] { "9999", "12.34万", "2.5亿" }, new long[] { 9999, 123456, 250000000 }.Select(Utils.NumToString));
			// Lowercase hex of the MD5 digest of the UTF text.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.MD5Encrypt("abc"));

			string address, city;
			// With nothing cached, the result is the local IPv4 address, and address is set to a
			// fixed text.
			Assert.Equal(IPManager.GetIP(ADDRESSFAM.IPv4), Utils.GetPublicIpInfoPCOnline(out address, out city));
			Assert.Equal("未知", address);
			// The cached JSON's ip, addr and cityCode fields become the return value, address and
			// city.
			PlayerPrefs.SetString(HelperPlatform.IpCacheKey, "{\"ip\":\"203.0.113.7\",\"addr\":\"广东省广州市\",\"cityCode\":\"440100\"}");
			Assert.Equal("203.0.113.7 广东省广州市 440100", Utils.GetPublicIpInfoPCOnline(out address, out city) + " " + address + " " + city);
		}

		[Fact]
		public void MessageItem_CloneKeepsEveryField()
		{
			byte[] body = { 1, 2 };
			// Two bytes combine into one opcode, high then low: 0x12 and 0x34 give 0x1234.
			MessageItem item = new MessageItem(0x12, 0x34, body, true);
			MessageItem clone = MessageItem.Clone((object)item);
			Assert.Equal(0x1234, clone.opcode);
			Assert.True(clone.isEncryption);
			// The clone shares the body array instead of copying it.
			Assert.Same(body, clone.msgBytes);
			// The parsed flag is not carried over and starts false.
			Assert.False(clone.parsed);
		}
	}
}
