// Stand-in for the Unity engine's player loop (not Unity's code): frames, scene loads, resources,
// the application and the log, printed to the console. The player registers the scenes and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<Behaviour> _behaviours = new List<Behaviour>();
		static readonly List<Object> _pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static string _pendingLevel;
		static bool _inFrame;

		public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

		/// <summary>
		/// Start for scripts not yet started, Update for all, animations, then the destroys and the
		/// scene load asked for during the frame.
		/// </summary>
		public static void Frame()
		{
			_inFrame = true;
			Time.time += Time.deltaTime;
			Behaviour[] list = _behaviours.ToArray();
			foreach (Behaviour b in list)
			{
				if (b is MonoBehaviour mb && !mb._started && mb.isActiveAndEnabled)
				{
					mb._started = true;
					Call(mb, "Start");
				}
			}
			// Only Start and Update are sent to scripts. LateUpdate, FixedUpdate, OnEnable,
			// OnDisable and OnDestroy are never called, as Unity would call them.
			foreach (Behaviour b in list)
				if (b is MonoBehaviour mb && mb._started && mb.isActiveAndEnabled) Call(mb, "Update");
			foreach (Behaviour b in list)
				if (b is Animated a && a.isActiveAndEnabled) _guard(() => a._advance(Time.deltaTime));
			_inFrame = false;
			foreach (Object o in _pendingDestroy.ToArray()) DestroyNow(o);
			_pendingDestroy.Clear();
			if (_pendingLevel != null)
			{
				string level = _pendingLevel;
				_pendingLevel = null;
				_load(level);
			}
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Time.deltaTime)); i++) Frame();
		}

		/// <summary>
		/// A fresh engine: every object destroyed, the kept ones too, and time, input and level reset.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToArray()) DestroyNow(go);
			_pendingDestroy.Clear();
			_pendingLevel = null;
			Time.time = 0f;
			Input.touches = new Touch[0];
			Input.anyKey = false;
			Application.loadedLevelName = string.Empty;
			Application.platform = RuntimePlatform.LinuxPlayer;
		}

		internal static void LoadLevel(string name)
		{
			if (name == null || !_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (_inFrame) _pendingLevel = name;
			else _load(name);
		}

		static void _load(string name)
		{
			foreach (GameObject go in _objects.ToArray())
				if (go.transform._parent == null && !go._keep) DestroyNow(go);
			Application.loadedLevelName = name;
			_guard(_scenes[name]);
			foreach (GameObject go in _objects.ToArray())
				if (go) go.SendMessage("OnLevelWasLoaded", null, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Destroy(Object obj)
		{
			if (obj && !_pendingDestroy.Contains(obj)) _pendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
				foreach (Component c in go._components.ToArray()) DestroyNow(c);
				_objects.Remove(go);
			}
			else if (obj is Component c)
			{
				// Unity logs an error when a Transform is destroyed on its own; here the call is
				// silently ignored.
				if (c is Transform && c.gameObject) return;
				c.gameObject._components.Remove(c);
				if (c is Behaviour b) _behaviours.Remove(b);
			}
			obj._destroyed = true;
		}

		/// <summary>
		/// A script's message as the engine sends it: what the script throws is printed and the frame
		/// goes on.
		/// </summary>
		internal static void Call(Component target, string method)
		{
			_guard(() => Invoke(target, method, null));
		}

		static void _guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Console.WriteLine("[exception] " + e); }
		}

		static readonly Dictionary<string, List<MethodInfo>> _methods = new Dictionary<string, List<MethodInfo>>();

		internal static bool Invoke(Component target, string method, object value)
		{
			MethodInfo found = null;
			foreach (MethodInfo m in _candidates(target.GetType(), method))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					found = m;
					break;
				}
				if (ps.Length == 0 && found == null) found = m;
			}
			if (found == null) return false;
			try
			{
				found.Invoke(target, found.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		static List<MethodInfo> _candidates(Type type, string method)
		{
			string key = type.FullName + ":" + method;
			if (!_methods.TryGetValue(key, out List<MethodInfo> list))
			{
				list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == method) list.Add(m);
				_methods[key] = list;
			}
			return list;
		}
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsEditor, WindowsPlayer, OSXPlayer, IPhonePlayer, Android, WP8Player, BB10Player }

	public static class Application
	{
		static string _dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RacingGame");

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(_dataPath); return _dataPath; }
			set { _dataPath = value; }
		}

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }

		// There is no browser here.
		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
	}

	public static class Time
	{
		/// <summary>
		/// This is fixed at one sixtieth of a second, where Unity measures each frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed here, whatever the display.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>
		/// An asset under a path; it is named after the path's last part.
		/// </summary>
		public static void Register(string path, Object asset)
		{
			asset.name = Path.GetFileName(path);
			_assets[path] = asset;
		}

		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			Register(path, new GameObject(string.Empty, build));
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			return _assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		// Registered assets live in memory, so there is nothing to free.
		public static void UnloadAsset(Object assetToUnload) { Console.WriteLine("[resources] unloaded " + assetToUnload.name); }
	}
}
