using System.Collections.Generic;
using UnityEngine;

public class EventsManager : MonoBehaviour
{
	/// <summary>
	/// Static and shared by all instances, kept across scene loads until ClearListeners.
	/// </summary>
	private static Dictionary<string, List<Component>> Listeners = new Dictionary<string, List<Component>>();
	
	private static EventsManager _instance = null;
	private static GameObject _container = null;
	
	public static EventsManager Instance
	{
		get
		{
			if( _instance == null )
			{
				// Prefers a scene object named EventsManager before creating a new container.
				_instance = Helpers.GetComponentByName("EventsManager", typeof(EventsManager)) as EventsManager;
				
				if( _instance == null )
				{
					_container = new GameObject();
					_container.name = "EventsManager";
					_instance = _container.AddComponent( typeof( EventsManager ) ) as EventsManager;
					
					DontDestroyOnLoad(_container);
				}
			}
			return _instance;
		}		
	}
	
	void Awake()
	{
		// Duplicates arriving with a later scene are removed immediately, whole GameObject
		// included; a scene copy that Instance already found is kept.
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
	
	/// <summary>
	/// Duplicates are not rejected; each added entry receives its own SendMessage.
	/// </summary>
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
		
		// Reverse loop so RemoveAt is safe; every matching entry is removed.
		for(int i = (Listeners[EventName].Count-1); i >= 0; i--)
		{
			// Fails on destroyed entries still in the list; RemoveRedundancies clears those on
			// level load.
			if(Listeners[EventName][i].GetInstanceID() == Sender.GetInstanceID())
			{
				Listeners[EventName].RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// SendMessage calls the method named EventName; listeners without it are ignored.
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
	
	// Remove redundancies
	// Scans the Listeners Dictionary for nulls and removes them,
	// this is to prevent having components in there
	// destroyed externally (ex: all components of a scene when switching scene)
	public void RemoveRedundancies()
	{
		// Fresh dictionary so keys whose lists end up empty are not carried over.
		Dictionary<string, List<Component>> Buffer = new Dictionary<string, List<Component>>();
		
		// Scan
		foreach(KeyValuePair<string, List<Component>> Item in Listeners)
		{
			for(int i = (Item.Value.Count-1); i >= 0; i--)
			{
				// Unity null comparison, which also catches components destroyed with the previous
				// scene.
				if(Item.Value[i] == null)
				{
					Item.Value.RemoveAt(i);
				}
			}
			
			// If there are still listeners, store them
			if(Item.Value.Count > 0)
			{
				Buffer.Add (Item.Key,Item.Value);
			}
		}
		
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
