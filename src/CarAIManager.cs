using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The race scene's AI cars, its child objects.
/// </summary>
public class CarAIManager : MonoBehaviour {

	private static CarAIManager _instance = null;

	public static CarAIManager Instance {
		get {
			if( _instance == null ) {
				_instance = Helpers.GetComponentByName( "CarAIManager", typeof(CarAIManager) ) as CarAIManager;
			}
			return _instance;
		}
	}

	private List<GameObject> aiCars = new List<GameObject>();

	public int Count {
		get { return aiCars.Count; }
	}

	/// <summary>
	/// Lists the AI cars that take part, the active ones.
	/// </summary>
	public void PrepareRankings() {
		aiCars.Clear();
		for( int i = 0; i < transform.childCount; i++ ) {
			GameObject ai = transform.GetChild( i ).gameObject;
			if( ai.activeSelf ) {
				aiCars.Add( ai );
			}
		}
	}

	public void FinishedRacing() {
		foreach( GameObject ai in aiCars ) {
			ai.SetActive( false );
		}
	}
}
