using System.Collections.Generic;
using UnityEngine;

public class HudEventsManager : MonoBehaviour
{
	private static Dictionary<string, List<Component>> Listeners = new Dictionary<string, List<Component>>();
	
	private static HudEventsManager _instance = null;
	private static GameObject _container = null;
	
	public static HudEventsManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = Helpers.GetComponentByName("HudEventsManager", typeof(HudEventsManager)) as HudEventsManager;
				
				if( _instance == null )
				{
					_container = new GameObject();
					_container.name = "HudEventsManager";
					_instance = _container.AddComponent( typeof( HudEventsManager ) ) as HudEventsManager;
					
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
	
	// the events which need to listen...
	public void AddListener( Component Sender, string EventName )
	{
		// Same table for every HUD listener; the same component can be added twice and then gets
		// each message twice.
		if(!Listeners.ContainsKey(EventName))
		{
			Listeners.Add(EventName, new List<Component>());
		}
		Listeners[EventName].Add(Sender);
	}
	
	public void RemoveListener( Component Sender, string EventName )
	{
		// no key... return
		if(!Listeners.ContainsKey(EventName))
			return;
		
		// Backward removal so indexes stay valid; all copies of Sender are removed.
		for(int i = (Listeners[EventName].Count-1); i >= 0; i--)
		{
			// Entries destroyed by a scene change make this call fail until RemoveRedundancies has
			// run.
			if(Listeners[EventName][i].GetInstanceID() == Sender.GetInstanceID())
			{
				Listeners[EventName].RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// EventName doubles as the receiving method name; Sender is passed as its only argument.
	/// </summary>
	public void Dispatch( Component Sender, string EventName )
	{
		if(!Listeners.ContainsKey(EventName))
			return;
		
		// A copy of the list, so a receiver may add or remove listeners of this event.
		foreach(Component component in Listeners[EventName].ToArray())
		{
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
		// A new dictionary keeps only events that still have live listeners.
		Dictionary<string, List<Component>> Buffer = new Dictionary<string, List<Component>>();
		
		foreach(KeyValuePair<string, List<Component>> Item in Listeners)
		{
			for(int i = (Item.Value.Count-1); i >= 0; i--)
			{
				// Unity's null check also matches destroyed components.
				if(Item.Value[i] == null)
				{
					Item.Value.RemoveAt(i);
				}
			}
			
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
		// Runs on every level load, pruning listeners destroyed with the old scene.
		RemoveRedundancies();
	}
}
