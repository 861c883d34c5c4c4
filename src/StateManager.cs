using UnityEngine;

/// <summary>
/// Scene changes: remembers the scene left, starts the loading fader and loads the next scene.
/// </summary>
public class StateManager : MonoBehaviour {

	private static StateManager _instance = null;
	private static GameObject _container = null;

	public static StateManager Instance {
		get {
			if( _instance == null ) {
				_instance = Helpers.GetComponentByName( "StateManager", typeof(StateManager) ) as StateManager;
				if( _instance == null ) {
					_container = new GameObject();
					_container.name = "StateManager";
					_instance = _container.AddComponent( typeof( StateManager ) ) as StateManager;
					DontDestroyOnLoad( _container );
				}
			}
			return _instance;
		}
	}

	private string _prevState = string.Empty;

	void Awake() {
		if( _instance && _instance != this ) {
			DestroyImmediate( gameObject );
		} else {
			_instance = this;
			DontDestroyOnLoad( gameObject );
		}
	}

	/// <summary>
	/// With fader "loading" the loading screen fades in, with or without its circle, while the
	/// scene loads.
	/// </summary>
	public void Goto( string state, string fader, bool showCircle = true ) {
		_prevState = Application.loadedLevelName;

		if( fader == "loading" ) {
			LoadingFader.Instance.StartFadeIn( showCircle );
		}

		Application.LoadLevel( state );
	}

	public string GetPrevState() {
		return _prevState;
	}
}
