using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and a fresh game, as at a new start of the program, with
/// the player's scenes and prefabs, a data folder of its own and the console captured.
/// </summary>
public abstract class GameTest : IDisposable
{
	static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "racing-tests-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter _console = Console.Out;
	readonly StringWriter _output = new StringWriter();
	int _mark;

	static readonly Dictionary<FieldInfo, object> FirstValues = new Dictionary<FieldInfo, object>();

	static GameTest()
	{
		foreach (Type type in typeof(TheGame).Assembly.GetTypes())
		{
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly) FirstValues[field] = field.GetValue(null);
		}
		Application.persistentDataPath = Path.Combine(DataRoot, "register");
		Scenes.Register();
	}

	protected GameTest()
	{
		Application.persistentDataPath = Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
		Restart();
		Console.SetOut(_output);
	}

	/// <summary>
	/// What a new start of the program gives: every object gone and the scripts' static state as
	/// first loaded; only the saved files stay.
	/// </summary>
	protected static void Restart()
	{
		Engine.Reset();
		AndroidJavaObject.deviceSettings.Clear();
		// The scripts' first collections are all empty.
		foreach (KeyValuePair<FieldInfo, object> first in FirstValues)
		{
			if (first.Value is IDictionary map) map.Clear();
			if (first.Value is IList list && !list.IsFixedSize) list.Clear();
			first.Key.SetValue(null, first.Value);
		}
	}

	/// <summary>
	/// What the game printed since the last call.
	/// </summary>
	protected string Output()
	{
		string all = _output.ToString();
		string text = all.Substring(_mark);
		_mark = all.Length;
		return text;
	}

	protected static string DataFile(string name) { return Path.Combine(Application.persistentDataPath, name); }

	protected static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	protected static string Text(string name) { return Find<TextMesh>(name).text; }

	public void Dispose()
	{
		Console.SetOut(_console);
		Assert.DoesNotContain("[exception]", _output.ToString());
	}
}
