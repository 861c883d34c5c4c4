/*
 * Keeps one persistent InputsManager and a static registry mapping event names to listening
 * components. Dispatch broadcasts each event by SendMessage to every listener's GameObject, and
 * listeners destroyed with a scene are pruned after each load.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputsManager : MonoBehaviour
{
	/// <summary>
	/// Static, so registrations outlive any instance; a component added twice receives the event
	/// twice.
	/// </summary>
	private static Dictionary<string, List<Component>> Listeners = new Dictionary<string, List<Component>>();

	public int[] touchId = new int[3] {-1, -1, -1};

	private static InputsManager _instance = null;
	private static GameObject _container = null;

	public static InputsManager Instance
	{
		get
		{
			// Reuses an object named InputsManager if one is found, otherwise creates one.
			// AddComponent runs Awake at once, which records the instance and keeps it across
			// scene loads.
			if( _instance == null )
			{
				_instance = Helpers.GetComponentByName("InputsManager", typeof(InputsManager)) as InputsManager;
				
				if( _instance == null )
				{
					_container = new GameObject();
					_container.name = "InputsManager";
					_instance = _container.AddComponent( typeof( InputsManager ) ) as InputsManager;
					
					DontDestroyOnLoad(_container);
				}
			}
			return _instance;
		}		
	}
	
	void Awake()
	{
		if( _instance && _instance != this )
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad( gameObject );
		}
	}
	
	void Update()
	{
		if( _instance )
		{
		}

	}
		
	public void AddListener( Component Sender, string EventName )
	{
		if(!Listeners.ContainsKey(EventName))
		{
			Listeners.Add(EventName, new List<Component>());
		}
		Listeners[EventName].Add(Sender);
	}
	
	public void RemoveListener( Component Sender, string EventName )
	{
		if(!Listeners.ContainsKey(EventName))
			return;
		
		for(int i = (Listeners[EventName].Count-1); i >= 0; i--)
		{
			// Matches by instance ID and removes every duplicate entry of Sender.
			if(Listeners[EventName][i].GetInstanceID() == Sender.GetInstanceID())
			{
				Listeners[EventName].RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// SendMessage calls the method named EventName, passing Sender, on each script of the
	/// listener's GameObject; DontRequireReceiver lets objects without that method pass silently.
	/// </summary>
	public void Dispatch( Component Sender, string EventName )
	{
		if(!Listeners.ContainsKey(EventName))
			return;
		
		// A copy of the list, so a receiver may add or remove listeners of this event.
		foreach(Component component in Listeners[EventName].ToArray())
		{
			// Using SendMessage
			// http://unity3d.com/support/documentation/ScriptReference/GameObject.SendMessage.html
			component.SendMessage( EventName, Sender, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public void ClearListeners()
	{
		Listeners.Clear();
	}

	public void RemoveRedundancies()
	{
		Dictionary<string, List<Component>> Buffer = new Dictionary<string, List<Component>>();
		
		foreach(KeyValuePair<string, List<Component>> Item in Listeners)
		{
			for(int i = (Item.Value.Count-1); i >= 0; i--)
			{
				// Unity's == reports destroyed components as null, so this drops listeners lost
				// with their scene.
				if(Item.Value[i] == null)
				{
					Item.Value.RemoveAt(i);
				}
			}
			
			// Events left with no listeners lose their key.
			if(Item.Value.Count > 0)
			{
				Buffer.Add (Item.Key,Item.Value);
			}
		}

		// 這邊是有可能用到同一個reference吟...
		// 所以先暫存到一個新的再指派回來...
		// Replace listeners object with only valid listeners
		// Prevents throwing errors since the dictionary is being iterated in Dispatch
		Listeners = Buffer;
	}

	// When a new level is loaded, check for redundancies
	void OnLevelWasLoaded()
	{
		RemoveRedundancies();
	}
}
