using System.Collections.Generic;
using UnityEngine;

public class EffectEventsManager : MonoBehaviour
{
	/// <summary>
	/// Listeners is static, so every instance shares one table; it outlives the singleton object
	/// and is only emptied by ClearListeners.
	/// </summary>
	private static Dictionary<string, List<Component>> Listeners = new Dictionary<string, List<Component>>();
	
	private static EffectEventsManager _instance = null;
	private static GameObject _container = null;
	
	public static EffectEventsManager Instance
	{
		get
		{
			if( _instance == null )
			{
				// Adopts a manager already placed in the scene by name before creating one, so the
				// scene copy wins.
				_instance = Helpers.GetComponentByName("EffectEventsManager", typeof(EffectEventsManager)) as EffectEventsManager;
				
				if( _instance == null )
				{
					_container = new GameObject();
					_container.name = "EffectEventsManager";
					_instance = _container.AddComponent( typeof( EffectEventsManager ) ) as EffectEventsManager;
					
					// Created containers persist across scene loads; Awake also does this for
					// scene-placed ones.
					DontDestroyOnLoad(_container);
				}
			}
			return _instance;
		}		
	}
	
	void Awake()
	{
		// A second copy, such as one placed in the next loaded scene, destroys its whole
		// GameObject, not just this component.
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
	/// No duplicate check: adding the same component twice makes it receive each dispatch twice.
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
		
		// Walks backwards so RemoveAt does not skip the next entry; removes every duplicate of
		// Sender.
		for(int i = (Listeners[EventName].Count-1); i >= 0; i--)
		{
			// Throws if a stored listener has been destroyed, so call RemoveRedundancies first
			// after scene changes.
			if(Listeners[EventName][i].GetInstanceID() == Sender.GetInstanceID())
			{
				Listeners[EventName].RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// The event name is also the method name invoked on each listener's GameObject, with Sender as
	/// its argument.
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
		// Builds a new table so events whose lists became empty are dropped entirely.
		Dictionary<string, List<Component>> Buffer = new Dictionary<string, List<Component>>();
		
		// Scan
		foreach(KeyValuePair<string, List<Component>> Item in Listeners)
		{
			for(int i = (Item.Value.Count-1); i >= 0; i--)
			{
				// Uses Unity's overloaded null check, which is true for destroyed components.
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
