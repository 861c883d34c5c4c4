// The player: it does the engine's part and no more. It registers the scenes and prefabs, loads
// Title, then runs frames and delivers input from the commands read on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Player
{
	public static void Main()
	{
		Scenes.Register();
		Load("Title");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			try { Command(words); }
			catch (Exception e) { Console.WriteLine("[player] " + e.Message); }
		}
	}

	static void Command(string[] w)
	{
		string arg = w.Length > 1 ? w[1] : null;
		switch (w[0])
		{
			case "load": Load(arg); break;
			case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "tap": Tap(arg, w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : 0f); break;
			case "key": Key(); break;
			case "send": Send(arg); break;
			case "call": Call(arg, w[2], w.Length > 3 ? w[3] : null); break;
			case "platform":
				// Scripts read the platform when they start, so the scene starts again on it.
				Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), arg, true);
				Load(Application.loadedLevelName);
				break;
			case "look": Look(); break;
			default:
				Console.WriteLine("[player] commands: load SCENE, wait SECONDS, tap NAME [SECONDS], key, send EVENT, call OBJECT METHOD [ARG], platform NAME, look, quit");
				break;
		}
	}

	// The scene is built at once and its scripts start in the frame that follows.
	public static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Engine.Frame();
	}

	/// <summary>
	/// Presses the named button and releases it after the seconds given: by mouse on a desktop, by a
	/// touch at its collider on a phone.
	/// </summary>
	public static void Tap(string name, float seconds = 0f)
	{
		// A frame first, so a button made just now has started before it is pressed.
		Engine.Frame();
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.WriteLine("[player] no active object " + name);
			return;
		}
		int held = (int)Math.Round(seconds / Time.deltaTime);
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Vector3 at = go.transform.position + go.GetComponent<BoxCollider>().center;
			Touch touch = new Touch { fingerId = 0, position = new Vector2(at.x, at.y), phase = TouchPhase.Began };
			for (int frame = 0; frame <= held + 1; frame++)
			{
				touch.phase = frame == 0 ? TouchPhase.Began : frame <= held ? TouchPhase.Stationary : TouchPhase.Ended;
				Input.touches = new[] { touch };
				Engine.Frame();
			}
			Input.touches = new Touch[0];
			return;
		}
		go.SendMessage("OnMouseOver", null, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
		for (int frame = 0; frame < held; frame++)
		{
			go.SendMessage("OnMouseOver", null, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseDrag", null, SendMessageOptions.DontRequireReceiver);
			Engine.Frame();
		}
		go.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
	}

	public static void Key()
	{
		Input.anyKey = true;
		Engine.Frame();
		Input.anyKey = false;
	}

	// What the parts of the game that are not in this code would dispatch.
	public static void Send(string eventName)
	{
		EventsManager.Instance.Dispatch(null, eventName);
		HudEventsManager.Instance.Dispatch(null, eventName);
	}

	// What a menu that is not in this code would set, e.g. "call TheGame SetMode 2".
	public static void Call(string objectName, string method, string arg)
	{
		GameObject go = GameObject.Find(objectName);
		if (go == null)
		{
			Console.WriteLine("[player] no active object " + objectName);
			return;
		}
		object value = arg;
		if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) value = i;
		else if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) value = f;
		else if (bool.TryParse(arg, out bool b)) value = b;
		go.SendMessage(method, value);
	}

	public static void Look()
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
		{
			string line = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) line = t.name + "/" + line;
			TextMesh mesh = go.GetComponent<TextMesh>();
			if (mesh) line += " text=\"" + mesh.text.Replace("\n", "\\n") + "\"";
			if (go.guiText) line += " text=\"" + go.guiText.text.Replace("\n", "\\n") + "\"";
			if (go.renderer) line += " material=" + string.Join(",", go.renderer.materials.Select(m => m == null ? "none" : m.name + " " + m.color));
			if (go.camera) line += go.camera.enabled ? " camera=on" : " camera=off";
			Console.WriteLine(line);
		}
	}
}
