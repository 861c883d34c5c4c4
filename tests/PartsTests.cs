/*
 * Exercises the game's UI and support parts one at a time on a fresh engine: buttons, the four
 * events managers, audio, the loading and effect faders, the debug text, Helpers, ads and the sky
 * dome. A Listener registered with a manager records the name of each message that reaches it and
 * who sent it, and Got hands these back and clears them, so each assertion sees only what happened
 * since the one before. Buttons are driven by Player taps, raw touch lists or SendMessage, and
 * time moves with Engine.Run and Engine.Frame. Printed audio, ads and error lines are checked
 * through GameTest's Output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class PartsTests : GameTest
{
	/// <summary>
	/// Records, by the part after the underscore, each message an events manager sends it.
	/// </summary>
	public class Listener : MonoBehaviour
	{
		/// <summary>
		/// Message names in arrival order, emptied by Got.
		/// </summary>
		readonly List<string> _got = new List<string>();
		/// <summary>
		/// The Component passed with the most recent message, so a test can check which part
		/// dispatched.
		/// </summary>
		public Component sender;
		/// <summary>
		/// When set to a manager, Ping removes this listener from it while that manager is still
		/// dispatching. Being dynamic, it works with any of the managers' RemoveListener.
		/// </summary>
		public dynamic leaveOnPing;

		/// <summary>
		/// Joins with spaces, for example "Down Tap Up", then clears, so a second call straight
		/// after returns "".
		/// </summary>
		public string Got() { string got = string.Join(" ", _got); _got.Clear(); return got; }

		/// <summary>
		/// CallerMemberName fills message with the handler's own name, and only the text after the
		/// first underscore is kept: "Btn_Down" gives "Down". A name with no underscore gives
		/// IndexOf -1, so Substring(0) keeps all of "Ping".
		/// </summary>
		void R(Component from, [CallerMemberName] string message = null)
		{
			sender = from;
			_got.Add(message.Substring(message.IndexOf('_') + 1));
		}

		/// <summary>
		/// Handler names are "&lt;button name&gt;_&lt;event&gt;" for the built "Btn" and the Title
		/// scene's "ButtonTerms", the same strings Hud registers, so a dispatch by method name
		/// finds them.
		/// </summary>
		void Btn_Down(Component c) { R(c); }
		void Btn_Up(Component c) { R(c); }
		void Btn_Tap(Component c) { R(c); }
		void Btn_Hold(Component c) { R(c); }
		void Btn_Trigger(Component c) { R(c); }
		void ButtonTerms_Down(Component c) { R(c); }
		void ButtonTerms_Up(Component c) { R(c); }
		void ButtonTerms_Tap(Component c) { R(c); }
		void ButtonTerms_Hold(Component c) { R(c); }
		/// <summary>
		/// Leaves after recording, so only the first of two dispatches reaches this listener.
		/// </summary>
		void Ping(Component c) { R(c); leaveOnPing?.RemoveListener(this, "Ping"); }
		/// <summary>
		/// These handler names are the ended-event names of the loading and effect faders that the
		/// fader tests listen for.
		/// </summary>
		void OnLoadingInEnded(Component c) { R(c); }
		void OnLoadingOutEnded(Component c) { R(c); }
		void FadeInEnded(Component c) { R(c); }
		void FadeOutEnded(Component c) { R(c); }
	}

	/// <summary>
	/// Each built button gets a child with each of these names, and a field of the same name on the
	/// button kind is pointed at that child.
	/// </summary>
	static readonly string[] Looks = { "buttonIdle", "buttonOver", "buttonDown", "buttonHold", "buttonDisable", "buttonTrigger" };
	/// <summary>
	/// The loading overlays, checked with Shown to see which of them are active.
	/// </summary>
	static readonly string[] Overlays = { "LoadingBlackIn", "LoadingBlackOut", "LoadingCircle", "LoadingText", "LoadingTutor" };

	/// <summary>
	/// DontDestroyOnLoad keeps the listener through the level loads some tests make. Each name is
	/// passed to AddListener as given, so a repeated name registers twice.
	/// </summary>
	static Listener Listen(dynamic manager, params string[] events)
	{
		GameObject go = new GameObject("Listener");
		UnityEngine.Object.DontDestroyOnLoad(go);
		Listener listener = go.AddComponent<Listener>();
		foreach (string name in events) manager.AddListener(listener, name);
		return listener;
	}

	/// <summary>
	/// Registers all five button events of the given button name with the HUD events manager.
	/// </summary>
	static Listener Hud(string button)
	{
		return Listen(HudEventsManager.Instance, button + "_Down", button + "_Up", button + "_Tap", button + "_Hold", button + "_Trigger");
	}

	/// <summary>
	/// ButtonBasic is the Title scene's terms button, ready once the fade-out ends; the other kinds
	/// are built like it, with a child object for each look.
	/// </summary>
	static Component Button(Type kind)
	{
		// The Title scene's own terms button is used for ButtonBasic, after 0.6 s of the scene has
		// run.
		if (kind == typeof(ButtonBasic))
		{
			Player.Load("Title");
			Engine.Run(0.6f);
			return Find<ButtonBasic>("ButtonTerms");
		}
		// A screen box at (100, 40) sized 120 by 50 spans x 40..160 and y 15..65. A touch from At
		// at x=100 lands on it, while x=300 or x=500 misses it.
		GameObject go = new GameObject("Btn");
		go.transform.position = new Vector3(100f, 40f, 10f);
		go.AddComponent<Renderer>().material = new Material { name = "Btn" };
		go.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load("Audios/SFX/UI/click");
		go.AddComponent<BoxCollider>().size = new Vector3(120f, 50f, 1f);
		// dynamic lets the fields that every kind has, isEnable, allowInputs and inputCamera, be
		// set without a shared static type.
		dynamic button = go.AddComponent(kind);
		foreach (string look in Looks)
		{
			GameObject child = new GameObject(look);
			child.transform.parent = go.transform;
			// GetField returns null for a kind without that look field, and ?. then skips the
			// assignment.
			kind.GetField(look)?.SetValue(button, child);
		}
		button.isEnable = true;
		button.allowInputs = true;
		button.inputCamera = new GameObject("Cam").AddComponent<Camera>();
		Engine.Frame();
		return button;
	}

	/// <summary>
	/// Keeps, in the given order, only the names GameObject.Find resolves, which are those of
	/// active objects; for example "LoadingBlackIn LoadingCircle LoadingTutor".
	/// </summary>
	static string Shown(params string[] names) { return string.Join(" ", names.Where(n => GameObject.Find(n) != null)); }

	/// <summary>
	/// A 0.5 s clip whose one event, at its very end, calls endEvent with parameter, so a test must
	/// run just past 0.5 s to see it.
	/// </summary>
	static AnimationClip Clip(string endEvent, string parameter = "")
	{
		AnimationClip clip = new AnimationClip { length = 0.5f };
		clip.AddEvent(new AnimationEvent { functionName = endEvent, time = 0.5f, stringParameter = parameter });
		return clip;
	}

	/// <summary>
	/// The fade-in and fade-out clips end by calling OnFaderIn_Ended and OnFaderOut_Ended on the
	/// fader's object.
	/// </summary>
	static EffectFader Fader(string type, Sprite sprite)
	{
		GameObject go = new GameObject("Fader");
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(Clip("OnFaderIn_Ended"), "FaderFadeIn");
		anim.AddClip(Clip("OnFaderOut_Ended"), "FaderFadeOut");
		EffectFader fader = go.AddComponent<EffectFader>();
		fader.sprite = sprite;
		fader.fadeType = type;
		return fader;
	}

	/// <summary>
	/// Replaces the whole touch list, so a finger left out of a call is absent for that frame.
	/// </summary>
	static void Touches(params Touch[] touches)
	{
		Input.touches = touches;
		Engine.Frame();
	}

	/// <summary>
	/// y=40 and the default x=100 put the touch at the centre of the built button.
	/// </summary>
	static Touch At(int finger, TouchPhase phase, float x = 100f)
	{
		return new Touch { fingerId = finger, phase = phase, position = new Vector2(x, 40f) };
	}

	/// <summary>
	/// Reads a manager's private static Listeners table through reflection. Its keys are event
	/// names, so the test can see which events still have receivers.
	/// </summary>
	static IDictionary Listeners(object manager)
	{
		return (IDictionary)manager.GetType().GetField("Listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	[Theory]
	[InlineData(typeof(ButtonBasic))]
	[InlineData(typeof(ButtonBasicEx))]
	[InlineData(typeof(ButtonTrigger))]
	[InlineData(typeof(ButtonTriggerEx))]
	public void ButtonsSendDownTapUpByMouseAndTouchHoldAfterTwoSecondsTriggerEveryOtherTapAndNothingWhenDisabled(Type kind)
	{
		// The trigger kinds report Trigger on the second of two taps instead of Tap, giving "Down
		// Tap Up Down Trigger Up".
		string second = kind.Name.StartsWith("ButtonTrigger") ? "Trigger" : "Tap";
		// One pass with mouse input and one with touch input, each on a freshly built button.
		foreach (RuntimePlatform platform in new[] { RuntimePlatform.WindowsPlayer, RuntimePlatform.Android })
		{
			Application.platform = platform;
			dynamic button = Button(kind);
			string name = button.name;
			Listener hud = Hud(name);
			// Discards what building the button printed, so the click check looks only at the
			// taps.
			Output();
			Player.Tap(name);
			// 0.2 s between taps keeps the two presses apart.
			Engine.Run(0.2f);
			Player.Tap(name);
			Engine.Run(0.2f);
			Assert.Equal("Down Tap Up Down " + second + " Up", hud.Got());
			Assert.Same(button, hud.sender);
			Assert.Contains("[audio] play click at (0, 0, 0) volume 1", Output());
			// Only the mouse pass checks holding: a 2.1 s press passes the two-second mark, so
			// Hold comes instead of Tap.
			if (platform == RuntimePlatform.WindowsPlayer)
			{
				Player.Tap(name, 2.1f);
				Assert.Equal("Down Hold Up", hud.Got());
			}
			// Once disabled, a tap produces no messages at all.
			button.SetEnable(false);
			Player.Tap(name);
			Assert.Equal("", hud.Got());
			// Removed at once, so the next pass's new "Btn" is the only one Player can find.
			UnityEngine.Object.DestroyImmediate(button.gameObject);
		}
	}

	[Fact]
	public void EventManagersDispatchByMethodNameRemoveEveryDuplicateDropDestroyedListenersOnLoadAndStaySingle()
	{
		// Loading this empty scene removes scene objects that were not kept across loads.
		Engine.RegisterScene("Empty", () => { });
		// Its own Awake after Instance found it by name, as for one placed in a scene.
		foreach (Component single in new Component[] { EventsManager.Instance, HudEventsManager.Instance, InputsManager.Instance,
			EffectEventsManager.Instance, AudioManager.Instance, TheGame.Instance, StateManager.Instance, LoadingFader.Instance, DebugText.Instance })
		{
			// Unity's object-to-bool check shows each single instance is still alive after its own
			// Awake.
			single.SendMessage("Awake");
			Assert.True(single);
		}
		foreach (dynamic manager in new object[] { EventsManager.Instance, HudEventsManager.Instance, InputsManager.Instance, EffectEventsManager.Instance })
		{
			// kept is registered twice, so one dispatch reaches it twice. gone is an ordinary
			// scene object that the level load will destroy.
			Listener kept = Listen(manager, "Ping", "Ping");
			Listener gone = new GameObject("Gone").AddComponent<Listener>();
			manager.AddListener(gone, "Ping");
			manager.AddListener(gone, "Pong");
			// kept is passed as the sender, and gone.sender shows the sender is forwarded to each
			// receiver.
			manager.Dispatch(kept, "Ping");
			Assert.Equal("Ping Ping", kept.Got());
			Assert.Equal("Ping", gone.Got());
			Assert.Same(kept, gone.sender);

			// A single RemoveListener drops both of kept's registrations, so kept receives
			// nothing.
			manager.RemoveListener(kept, "Ping");
			manager.Dispatch(null, "Ping");
			Assert.Equal("", kept.Got());
			Assert.Equal("Ping", gone.Got());

			manager.AddListener(kept, "Ping");
			// The load destroys gone. "Pong" had only gone as a receiver, so its key disappears
			// and "Ping" is the only key left.
			Application.LoadLevel("Empty");
			IDictionary listeners = Listeners((object)manager);
			Assert.Equal(new[] { "Ping" }, listeners.Keys.Cast<string>().ToArray());
			manager.Dispatch(null, "Ping");
			Assert.Equal("Ping", kept.Got());

			// A second object carrying the same manager type is destroyed (false), and Instance
			// still returns the first.
			GameObject second = new GameObject(manager.name);
			second.AddComponent(manager.GetType());
			Assert.False(second);
			Assert.Same(manager, manager.GetType().GetProperty("Instance").GetValue(null));

			// A receiver that leaves while the event is dispatched.
			Listener other = Listen(manager, "Ping");
			// kept removes itself during the first dispatch and gets one Ping. other, registered
			// after it, still gets both, so a removal mid-dispatch does not skip the remaining
			// receivers.
			kept.leaveOnPing = manager;
			manager.Dispatch(null, "Ping");
			manager.Dispatch(null, "Ping");
			Assert.Equal("Ping", kept.Got());
			Assert.Equal("Ping Ping", other.Got());
			// Empties this manager's listeners before the next manager goes through the same
			// steps.
			manager.ClearListeners();
		}
	}

	[Fact]
	public void AudioPlaysFirstRegisteredTitlesFadesOutScalesVolumesAndPlaysSoundsClipsAndAnimationEvents()
	{
		AudioManager audio = AudioManager.Instance;
		// The game instance is created before any music titles are played.
		Assert.NotNull(TheGame.Instance);
		// "Menu" already has a track, so this registration does not replace it and "menu" is what
		// plays.
		audio.AddMusicTitle("Menu", "Audios/Music/racing03");
		audio.PlayTitle("Menu");
		audio.PlayTitle("Racing02");
		// At full scale the music plays at volume 0.75.
		Assert.Equal("[audio] play menu (loop) volume 0.75\n[audio] stop menu\n[audio] play racing02 (loop) volume 0.75\n", Output());
		Assert.True(audio.PlayMusic("Audios/Music/racing01"));
		// Asking for the track that is already playing returns false and prints nothing.
		Assert.False(audio.PlayMusic("Audios/Music/racing01"));
		Assert.Equal("[audio] stop racing02\n[audio] play racing01 (loop) volume 0.75\n", Output());
		// The fade prints nothing by 0.65 s and stops the music by 0.75 s.
		audio.FadeMusic();
		Engine.Run(0.65f);
		Assert.Equal("", Output());
		Engine.Run(0.1f);
		Assert.Equal("[audio] stop racing01\n", Output());
		// A track that cannot be loaded returns false.
		Assert.False(audio.PlayMusic("Audios/Music/none"));

		// The first argument scales sounds and the second music. At (2, 1.2) the output still
		// shows music 0.75 and sound 1, so values above 1 act as 1. At (0.5, 0.5) music is 0.75 ×
		// 0.5 = 0.375 and sounds 0.5.
		audio.SetVolumn(2f, 1.2f);
		audio.PlayTitle("Racing03");
		Assert.True(audio.PlayClip("Audios/SFX/UI/01_touched", new Vector3(1f, 2f, 0f)));
		Assert.False(audio.PlayClip("Audios/SFX/UI/none", Vector3.zero));
		audio.SetVolumn(0.5f, 0.5f);
		audio.PlayTitle("Menu");
		audio.PlayClip("Audios/SFX/UI/01_touched", Vector3.zero);
		Assert.True(audio.PlayClip((AudioClip)Resources.Load("Audios/SFX/UI/click"), Vector3.zero));
		Assert.Equal("[audio] play racing03 (loop) volume 0.75\n[audio] play 01_touched at (1, 2, 0) volume 1\n"
			+ "[audio] stop racing03\n[audio] play menu (loop) volume 0.375\n"
			+ "[audio] play 01_touched at (0, 0, 0) volume 0.5\n[audio] play click at (0, 0, 0) volume 0.5\n", Output());

		audio.SetVolumn(1f, 1f);
		// A second sound under the same key returns false and keeps the first. A missing prefab
		// returns false. The "(Clone)" name shows that the stored sound is an instance of the
		// prefab.
		Assert.True(audio.AddSound("bump", "Prefabs/Audios/sfx_carbump01"));
		Assert.False(audio.AddSound("bump", "Prefabs/Audios/sfx_carbump02"));
		Assert.False(audio.AddSound("none", "Prefabs/Audios/none"));
		Assert.Equal("sfx_carbump01(Clone)", audio.GetSound("bump").name);
		Assert.Null(audio.GetSound("none"));
		audio.SetVolumn(0.5f, 1f);
		Assert.True(audio.PlaySound("bump", new Vector3(3f, 0f, 0f)));
		Assert.False(audio.PlaySound("none", Vector3.zero));
		Assert.Contains("[audio] play sfx_carbump01 at (3, 0, 0) volume 0.5", Output());
		// The stored sound still plays after a level load.
		Engine.RegisterScene("Empty", () => { });
		Application.LoadLevel("Empty");
		Assert.True(audio.PlaySound("bump", Vector3.zero));
		Assert.Equal("[audio] play sfx_carbump01 at (0, 0, 0) volume 0.5\n", Output());

		// AudioEvents plays the clip named by an animation event's string parameter at the current
		// sound volume, here 0.5.
		GameObject tap = new GameObject("Tap");
		tap.AddComponent<AudioEvents>();
		Animator anim = tap.AddComponent<Animator>();
		anim.AddClip(Clip("OnAudioPlaySFX", "Audios/SFX/UI/tap2start"), "tap");
		anim.Play("tap");
		Engine.Run(0.6f);
		Assert.Equal("[audio] play tap2start at (0, 0, 0) volume 0.5\n", Output());

		// At these small scales, music, clips, sounds and animation-event sounds all refuse to
		// play. The only line printed is StopMusic's stop.
		audio.SetVolumn(0.04f, 0.06f);
		audio.StopMusic();
		Assert.False(audio.PlayMusic("Audios/Music/racing02"));
		Assert.False(audio.PlayClip("Audios/SFX/UI/click", Vector3.zero));
		Assert.False(audio.PlaySound("bump", Vector3.zero));
		anim.Play("tap");
		Engine.Run(0.6f);
		Assert.Equal("[audio] stop menu\n", Output());
	}

	[Fact]
	public void LoadingFaderFadesInAndOutWithItsOptionsRewindsAndHidesAll()
	{
		LoadingFader fader = LoadingFader.Instance;
		Listener hud = Listen(HudEventsManager.Instance, LoadingFadeIn.OnEndedEvent, LoadingFadeOut.OnEndedEvent);
		// The first two flags show the circle and tutor overlays and the third shows the text; the
		// fade-in's black overlay shows each time.
		fader.StartFadeIn(true, true, false);
		Assert.Equal("LoadingBlackIn LoadingCircle LoadingTutor", Shown(Overlays));
		// The tutor overlay gets one of four tutor materials.
		Assert.Matches("^ui_loading_tutors_0[1-4]$", Find<Renderer>("LoadingTutor").materials[0].name);
		// The ended event is not sent at 0.45 s but is sent by 0.55 s, the end of the 0.5 s fade.
		Engine.Run(0.45f);
		Assert.Equal("", hud.Got());
		Engine.Run(0.1f);
		Assert.Equal("OnLoadingInEnded", hud.Got());
		Assert.Same(Find<LoadingFadeIn>("LoadingBlackIn"), hud.sender);

		// Starting the fade-out leaves only its own black overlay shown.
		fader.StartFadeOut();
		Assert.Equal("LoadingBlackOut", Shown(Overlays));
		Engine.Run(0.55f);
		Assert.Equal("OnLoadingOutEnded", hud.Got());

		fader.StartFadeIn(false, false, true);
		Assert.Equal("LoadingText", Shown(Overlays));
		// Rewind shows both black overlays alongside the text and restarts both fades, so both
		// ended events arrive.
		fader.Rewind();
		Assert.Equal("LoadingBlackIn LoadingBlackOut LoadingText", Shown(Overlays));
		Engine.Run(0.55f);
		Assert.Equal("OnLoadingInEnded OnLoadingOutEnded", hud.Got());
		fader.HideAll();
		Assert.Equal("", Shown(Overlays));
	}

	[Fact]
	public void EffectFaderHidesUntilStartedPlaysItsFadeAndSendsItsEndedEventThenRemovesItself()
	{
		Listener effects = Listen(EffectEventsManager.Instance, EffectFader.FadeInEnded, EffectFader.FadeOutEnded);
		// The fade type is matched without regard to case, so "fadeOUT" works.
		foreach (string[] fade in new[] { new[] { "FadeIn", "FadeInEnded" }, new[] { "fadeOUT", "FadeOutEnded" } })
		{
			EffectFader fader = Fader(fade[0], new Sprite());
			GameObject go = fader.gameObject;
			// Before SetStart the object is inactive and sends nothing, even after a full second.
			Engine.Run(1f);
			Assert.False(go.activeSelf);
			Assert.Equal("", effects.Got());

			fader.SetStart();
			Assert.True(go.activeSelf);
			Engine.Run(0.55f);
			Assert.Equal(fade[1], effects.Got());
			Assert.Same(fader, effects.sender);
			// After the fade ends, the fader component is destroyed (false) while its object
			// remains (true).
			Assert.False(fader);
			Assert.True(go);
		}
	}

	[Fact]
	public void DebugTextShowsQueuedLinesDropsTheOldestEveryTwoAndAHalfSecondsUnderThePrintedLine()
	{
		DebugText debug = DebugText.Instance;
		// Queued lines appear at the next frame, one per line, at font size 16.
		debug.log("one");
		debug.log("two");
		Engine.Frame();
		GUIText text = debug.guiText;
		Assert.Equal("one\ntwo\n", text.text);
		Assert.Equal(16, text.fontSize);
		// The oldest line is still there at 2.4 s and gone by 2.55 s.
		Engine.Run(2.4f);
		Assert.Equal("one\ntwo\n", text.text);
		Engine.Run(0.15f);
		Assert.Equal("two\n", text.text);

		// Printed text takes a top line of its own: "lap 2" replaces "lap 1" above the queue. At
		// the next 2.5 s drop only the queued "two" goes.
		debug.print("lap 1");
		debug.print("lap 2");
		Engine.Frame();
		Assert.Equal("lap 2\ntwo\n", text.text);
		Engine.Run(2.5f);
		Assert.Equal("lap 2\n", text.text);
	}

	[Fact]
	public void HelpersReadConfigAndFilesEncryptFindObjectsSetMaterialsHitCollidersLoadAssetsAndIdTheDevice()
	{
		// Sections are [name] and # starts a comment. So "3# top" reads as "3", "#grip" is not a
		// key, and "last" is read without a trailing newline. A missing key or section gives "".
		string config = "[car]\nspeed=9\n[config]\nmaxspeed=3# top\nspeed=5\n#grip=2\nlast=7";
		Assert.Equal("9", Helpers.LoadValue(config, "speed", "car"));
		Assert.Equal("5", Helpers.LoadValue(config, "speed", "config"));
		Assert.Equal("3", Helpers.LoadValue(config, "maxspeed", "config"));
		Assert.Equal("7", Helpers.LoadValue(config, "last", "config"));
		Assert.Equal("", Helpers.LoadValue(config, "grip", "config"));
		Assert.Equal("", Helpers.LoadValue(config, "brake", "config"));
		Assert.Equal("", Helpers.LoadValue(config, "speed", "race"));

		string text;
		System.IO.File.WriteAllText(DataFile("a.txt"), "[a]\nb=1\n");
		// The third argument decides whether a missing file is an error. With false, the call
		// returns true with empty text and prints nothing; with true, it returns false and prints
		// the error.
		Assert.True(Helpers.LoadFromFile(DataFile("a.txt"), out text, true));
		Assert.Equal("[a]\nb=1\n", text);
		Assert.True(Helpers.LoadFromFile(DataFile("none.txt"), out text, false));
		Assert.Equal("", text + Output());
		Assert.False(Helpers.LoadFromFile(DataFile("none.txt"), out text, true));
		Assert.Equal("[error] (file '" + DataFile("none.txt") + "' couldn't be found)\n", Output());

		// Encrypt and Decrypt with the same key round-trip the text.
		string secret = Helpers.Encrypt("tutorID=3", "akuhgirubnafglhk");
		Assert.NotEqual("tutorID=3", secret);
		Assert.Equal("tutorID=3", Helpers.Decrypt(secret, "akuhgirubnafglhk"));

		GameObject root = new GameObject("Root");
		GameObject child = new GameObject("Child");
		GameObject deep = new GameObject("Deep");
		child.transform.parent = root.transform;
		deep.transform.parent = child.transform;
		// The search covers the root itself and every descendant, so a grandchild is found, and an
		// absent name gives null.
		Assert.Same(deep.transform, Helpers.GetTransform(root.transform, "Deep"));
		Assert.Same(root.transform, Helpers.GetTransform(root.transform, "Root"));
		Assert.Null(Helpers.GetTransform(root.transform, "None"));
		// Enable and disable reach direct children only, so the grandchild "Deep" is not found and
		// stays active.
		Assert.True(Helpers.DisableGameObj(root, "Child"));
		Assert.False(child.activeSelf);
		Assert.True(Helpers.EnableGameObj(root, "Child"));
		Assert.True(child.activeSelf);
		Assert.False(Helpers.DisableGameObj(root, "Deep"));
		Assert.True(deep.activeSelf);

		Renderer art = root.AddComponent<Renderer>();
		art.materials = new[] { new Material(), new Material() };
		// Every material slot of the renderer is replaced. A missing material, or an object
		// without a renderer, returns false.
		Assert.True(Helpers.SetMaterial(root, "Materials/UI/ui_loading_tutors_02"));
		Assert.Equal("ui_loading_tutors_02 ui_loading_tutors_02", string.Join(" ", art.materials.Select(m => m.name)));
		Assert.False(Helpers.SetMaterial(root, "Materials/UI/none"));
		Assert.False(Helpers.SetMaterial(child, "Materials/UI/ui_loading_tutors_02"));

		Camera cam = new GameObject("Cam").AddComponent<Camera>();
		deep.transform.position = new Vector3(50f, 60f, 10f);
		deep.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
		deep.layer = 3;
		// The box at (50, 60) sized 20 by 20 spans x 40..60 and y 50..70, so (55, 65) hits only
		// while the mask includes layer 3. x=80 misses even with the all-layers mask -1.
		Assert.True(Helpers.ScreenPointCollided(cam, new Vector3(55f, 65f, 0f), "Deep", 1 << 3));
		Assert.False(Helpers.ScreenPointCollided(cam, new Vector3(55f, 65f, 0f), "Deep", 1 << 4));
		Assert.False(Helpers.ScreenPointCollided(cam, new Vector3(80f, 65f, 0f), "Deep", -1));

		TextAsset asset = new TextAsset();
		Resources.Register("Data/parts", asset);
		// Each platform gets the same registered asset back, and asking for the wrong type gives
		// null.
		foreach (RuntimePlatform platform in new[] { RuntimePlatform.WindowsEditor, RuntimePlatform.OSXPlayer, RuntimePlatform.Android, RuntimePlatform.LinuxPlayer })
		{
			Application.platform = platform;
			Assert.Same(asset, Helpers.LoadAsset("Data/parts", typeof(TextAsset)));
		}
		Assert.Null(Helpers.LoadAsset("Data/parts", typeof(Material)));

		Assert.Equal((float)(Math.PI / 180), Helpers.Deg2Rad);
		// The device ID is read from the Android ID setting. After Restart clears the settings, a
		// fixed string is returned instead.
		AndroidJavaObject.deviceSettings["android_id"] = "9774d56d682e549c";
		Assert.Equal("9774d56d682e549c", Helpers.GetDeviceID());
		Restart();
		Assert.Equal("nmbxcvkjhsiunrgnbvmxncbvbjhsvhjb", Helpers.GetDeviceID());
	}

	[Fact]
	public void AdsLoadTheFirstFullscreenAdAndAFreshOneAfterEachShowThenShowAndHideTheBanner()
	{
		// Each full-screen Show is followed by loading a fresh ad. Hide prints nothing for it, and
		// a Request while an ad is loaded prints nothing. That yields load, show, load, show,
		// load.
		string interstitial = "[log] Interstitial Ad. loaded\n[ads] show interstitial unexpected_platform\n";
		GoogleAdMobScript.Request(GoogleAdMobScript.AD_FULLSCREEN);
		GoogleAdMobScript.Show();
		GoogleAdMobScript.Hide();
		GoogleAdMobScript.Request(GoogleAdMobScript.AD_FULLSCREEN);
		GoogleAdMobScript.Show();
		Assert.Equal(interstitial + interstitial + "[log] Interstitial Ad. loaded\n", Output());
		// The banner loads, shows and hides on request.
		GoogleAdMobScript.Request(GoogleAdMobScript.AD_BANNER);
		GoogleAdMobScript.Show();
		GoogleAdMobScript.Hide();
		Assert.Equal("[log] Banner Ad. loaded\n[ads] show banner unexpected_platform\n[ads] hide banner\n", Output());
		// With both ads already loaded, no load lines appear. Switching the request hides the
		// banner once, and Show then shows it.
		GoogleAdMobScript.Request(GoogleAdMobScript.AD_FULLSCREEN);
		GoogleAdMobScript.Request(GoogleAdMobScript.AD_BANNER);
		GoogleAdMobScript.Show();
		Assert.Equal("[ads] hide banner\n[ads] show banner unexpected_platform\n", Output());
	}

	[Fact]
	public void SkydomeFollowsTheRaceCameraRaisedByItsOffset()
	{
		Application.LoadLevel("easy_01");
		Find<RacingState>("RacingState").enabled = false;
		Skydome sky = Find<Skydome>("Skydome");
		sky.cam = Find<Camera>("CarCameraFollow");
		// The sky takes the camera's position with y raised by yOffset: (5, 2, -8) with -20 gives
		// (5, -18, -8).
		sky.yOffset = -20f;
		sky.cam.transform.position = new Vector3(5f, 2f, -8f);
		Engine.Frame();
		Assert.Equal("(5, -18, -8)", sky.transform.position.ToString());
		sky.cam.transform.position = new Vector3(40f, 3f, 12f);
		Engine.Frame();
		Assert.Equal("(40, -17, 12)", sky.transform.position.ToString());
	}

	// The rules the parts rest on.

	[Fact]
	public void ButtonHoldsOnlyAfterTwoSecondsTapsOncePerWindowAndExitOrDisableCancelsThePress()
	{
		ButtonBasic button = (ButtonBasic)Button(typeof(ButtonBasic));
		GameObject go = button.gameObject;
		Listener hud = Hud("ButtonTerms");
		// A 1.9 s press stays short of a hold and taps. An immediate second press only goes down
		// and up: one tap per window.
		Player.Tap("ButtonTerms", 1.9f);
		Player.Tap("ButtonTerms");
		Assert.Equal("Down Tap Up Down Up", hud.Got());
		Engine.Run(0.2f);
		// Leaving the button before release gives Down Up with no Tap. Disabling and re-enabling
		// during a 2.5 s press gives no Hold and no Tap either.
		go.SendMessage("OnMouseOver");
		go.SendMessage("OnMouseDown");
		go.SendMessage("OnMouseExit");
		go.SendMessage("OnMouseUp");
		go.SendMessage("OnMouseOver");
		go.SendMessage("OnMouseDown");
		button.SetEnable(false);
		button.SetEnable(true);
		Engine.Run(2.5f);
		go.SendMessage("OnMouseUp");
		Assert.Equal("Down Up Down Up", hud.Got());
		// With allowInputs off, a tap produces nothing.
		button.allowInputs = false;
		Player.Tap("ButtonTerms");
		Assert.Equal("", hud.Got());
	}

	[Theory]
	[InlineData(typeof(ButtonBasic))]
	[InlineData(typeof(ButtonBasicEx))]
	[InlineData(typeof(ButtonTrigger))]
	[InlineData(typeof(ButtonTriggerEx))]
	public void TouchedButtonAnswersOnlyTheFingerThatBeganOnItAndDropsAPressThatLeavesIt(Type kind)
	{
		Application.platform = RuntimePlatform.Android;
		Listener hud = Hud(Button(kind).name);
		GameObject other = new GameObject("Other");
		other.transform.position = new Vector3(300f, 40f, 10f);
		other.AddComponent<BoxCollider>().size = new Vector3(120f, 50f, 1f);
		// Finger 2 begins off the button at x=500 and ends on it, so nothing is sent. Finger 0
		// begins on it and sends Down, and finger 1 ending over it while 0 is held sends nothing.
		Touches(At(2, TouchPhase.Began, 500f));
		Touches(At(2, TouchPhase.Ended));
		Touches(At(0, TouchPhase.Began));
		Touches(At(0, TouchPhase.Stationary), At(1, TouchPhase.Ended));
		Assert.Equal("Down", hud.Got());
		// Slid off into empty space, then lifted over another button: each press is dropped.
		Touches(At(0, TouchPhase.Moved, 500f));
		Touches(At(0, TouchPhase.Ended, 500f));
		Touches(At(1, TouchPhase.Began));
		Touches(At(1, TouchPhase.Ended, 300f));
		Touches(At(0, TouchPhase.Began));
		Touches(At(0, TouchPhase.Ended));
		Assert.Equal("Down Down Tap Up", hud.Got());
	}

	[Fact]
	public void MusicTitleIsKeptOnlyOnceItPlaysAndANewTrackCancelsTheFade()
	{
		AudioManager audio = AudioManager.Instance;
		Assert.NotNull(TheGame.Instance);
		// With the music scale at 0 the title does not play and is not kept, so at scale 1 it
		// plays. The next "Menu" call is ignored, and an unknown title prints nothing.
		audio.SetVolumn(1f, 0f);
		audio.PlayTitle("Menu");
		audio.SetVolumn(1f, 1f);
		audio.PlayTitle("Menu");
		audio.PlayTitle("Menu");
		audio.PlayTitle("Unknown");
		Assert.Equal("[audio] play menu (loop) volume 0.75\n", Output());
		// A new title 0.3 s into the fade stops the old track and plays the new one. Nothing stops
		// it in the following second, so the fade was cancelled.
		audio.FadeMusic();
		Engine.Run(0.3f);
		audio.PlayTitle("Racing01");
		Engine.Run(1f);
		Assert.Equal("[audio] stop menu\n[audio] play racing01 (loop) volume 0.75\n", Output());
		// After StopMusic the same title is no longer current and plays again.
		audio.StopMusic();
		audio.PlayTitle("Racing01");
		Assert.Equal("[audio] stop racing01\n[audio] play racing01 (loop) volume 0.75\n", Output());
	}

	[Fact]
	public void LoadingFadeOutCancelsAPendingFadeInAndAFadeInRestartsFromItsStart()
	{
		LoadingFader fader = LoadingFader.Instance;
		Listener hud = Listen(HudEventsManager.Instance, LoadingFadeIn.OnEndedEvent, LoadingFadeOut.OnEndedEvent);
		// A fade-out 0.3 s into a fade-in cancels its pending end, so after a full second only the
		// fade-out's event has arrived.
		fader.StartFadeIn(false, false, false);
		Engine.Run(0.3f);
		fader.StartFadeOut();
		Engine.Run(1f);
		Assert.Equal("OnLoadingOutEnded", hud.Got());
		// Restarting a fade-in at 0.3 s moves its end to 0.5 s after the restart. At 0.4 s later
		// nothing has arrived and only its black overlay shows; by 0.55 s the event has come.
		fader.StartFadeIn(false, false, false);
		Engine.Run(0.3f);
		fader.StartFadeIn(false, false, false);
		Engine.Run(0.4f);
		Assert.Equal("LoadingBlackIn", Shown(Overlays) + hud.Got());
		Engine.Run(0.15f);
		Assert.Equal("OnLoadingInEnded", hud.Got());
	}

	[Fact]
	public void EffectFaderStartsOnceAndNeverWithoutASpriteOrAKnownFadeType()
	{
		Listener effects = Listen(EffectEventsManager.Instance, EffectFader.FadeInEnded, EffectFader.FadeOutEnded);
		// "fadein" is accepted in lower case. The type "fade" never starts, and the fader with a
		// null sprite never starts and stays inactive.
		EffectFader once = Fader("fadein", new Sprite()), unknown = Fader("fade", new Sprite()), blank = Fader("fadeout", null);
		Engine.Frame();
		once.SetStart();
		unknown.SetStart();
		blank.SetStart();
		Engine.Run(0.3f);
		// A second SetStart 0.3 s in does not restart the fade: the one ended event arrives 0.55 s
		// after the first start, and none comes later.
		once.SetStart();
		Engine.Run(0.25f);
		Assert.Equal("FadeInEnded", effects.Got());
		Engine.Run(1f);
		Assert.Equal("", effects.Got());
		Assert.False(blank.gameObject.activeSelf);
	}
}
