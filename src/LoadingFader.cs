/*
 * Drives the loading overlay held in the LoadingFader prefab. StartFadeIn blacks out the screen
 * and can show a circle, text and tutorial art; StartFadeOut hides them and plays the fade-out.
 * HideAll turns everything off, and Rewind replays both fades from their start. Child objects are
 * found by name on first use and cached in static fields.
 */
using UnityEngine;

public class LoadingFader : MonoBehaviour
{
	private static LoadingFader _instance = null;
	
	public static LoadingFader Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = Helpers.GetComponentByName("LoadingFader", typeof(LoadingFader)) as LoadingFader;
				
				if( _instance == null )
				{
					// With none in the scene, the prefab is instantiated and given this component;
					// AddComponent runs Awake, which records the instance and keeps it across
					// scene loads.
					_container = Instantiate(Resources.Load("Prefabs/LoadingFader")) as GameObject;

					
					_instance = _container.AddComponent( typeof( LoadingFader ) ) as LoadingFader;
					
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

	void OnLevelWasLoaded()
	{
	}
	
	public void Rewind()
	{
		// Acts only on children already cached by StartFadeIn or StartFadeOut; playing at
		// normalized time 0 restarts each fade.
		if(blackIn)
		{
			blackIn.SetActive(true);
			
			Animator controller = blackIn.GetComponent<Animator>();
			if(controller)
			{
				controller.Play("LoadingFadeIn", -1, 0.0f);
			}
		}
		
		if(blackOut)
		{
			blackOut.SetActive(true);
			
			Animator controller = blackOut.GetComponent<Animator>();
			if(controller)
			{
				controller.Play("LoadingFadeOut", -1, 0.0f);
			}
		}
	} 
	
	public void StartFadeIn(bool showCircle, bool showTutor = false, bool showText = false)
	{
		showTutorial = showTutor;
		
		// disable loading fader out
		if(blackOut)
		{
			blackOut.SetActive(false);
		}
		
		// get loading fader in
		if(null == blackIn)
		{
			// Unity's == treats a destroyed object as null, so a stale cached child is looked up
			// again by depth-first name search.
			Transform blackInTrans = Helpers.GetTransform(gameObject.transform, "LoadingBlackIn");
			if(blackInTrans)
			{
				blackIn = blackInTrans.gameObject;
			}
		}

		if(null == loadingCircle)
		{
			Transform loadingCircleTrans = Helpers.GetTransform(gameObject.transform, "LoadingCircle");
			if(loadingCircleTrans)
			{
				loadingCircle = loadingCircleTrans.gameObject;
			}
		}

		if(null == loadingText)
		{
			Transform loadingTextTrans = Helpers.GetTransform(gameObject.transform, "LoadingText");
			if(loadingTextTrans)
			{
				loadingText = loadingTextTrans.gameObject;
			}
		}

		if(null == loadingTutor)
		{
			Transform loadingTutorTrans = Helpers.GetTransform(gameObject.transform, "LoadingTutor");
			if(loadingTutorTrans)
			{
				loadingTutor = loadingTutorTrans.gameObject;
			}
		}

		// With showText the black fade-in is not started; the text is shown instead further down.
		if(blackIn && !showText)
		{
			blackIn.SetActive(true);
			
			Animator controller = blackIn.GetComponent<Animator>();
			if(controller)
			{
				controller.Play("LoadingFadeIn", -1, 0.0f);
			}
		}
		
		if(showTutorial)
		{
			// Expects a child named LoadingTutor to have been found above.
			loadingTutor.SetActive(true);
			
			int index = 1;
			// RandomInt excludes 100, giving 1 to 99: 1-25 picks image 01, 26-50 picks 02, 51-75
			// picks 03 and 76-99 picks 04. For example, 60 loads ui_loading_tutors_03.
			int randIndex = Helpers.RandomInt(1, 100);
			if(randIndex > 75) 
			{
				index = 4;
			}
			else if(randIndex > 50)
			{
				index = 3;
			}
			else if(randIndex > 25)
			{
				index = 2;
			}
			
			string resPath = string.Format("Materials/UI/ui_loading_tutors_{0:00}", index);
			Helpers.SetMaterial(loadingTutor, resPath);
		}

		if(loadingText && showText)
		{
			loadingText.SetActive(true);
		}
		
		if(loadingCircle && showCircle)
		{
			loadingCircle.SetActive(true);
		}
	}
	
	public void StartFadeOut()
	{
		// Deactivate the all animations
		
		if(blackIn)
		{
			// Fade-in overlays are switched off first, so none of them stays over the fade-out.
			blackIn.SetActive(false);
		}
		
		if(loadingText)
		{
			loadingText.SetActive(false);
		}
		
		if(loadingCircle)
		{
			loadingCircle.SetActive(false);
		}

		if(loadingTutor)
		{
			loadingTutor.SetActive(false);
		}

		if(null == blackOut)
		{
			Transform blackOutTrans = Helpers.GetTransform(gameObject.transform, "LoadingBlackOut");
			if(blackOutTrans)
			{
				blackOut = blackOutTrans.gameObject;
			}
		}
		
		if(blackOut)
		{
			blackOut.SetActive(true);
			
			Animator controller = blackOut.GetComponent<Animator>();
			if(controller)
			{
				controller.Play("LoadingFadeOut", -1, 0.0f);
			}
		}
	}
	
	public void HideAll()
	{
		if(blackIn)
		{
			blackIn.SetActive(false);
		}
		
		if(blackOut)
		{
			blackOut.SetActive(false);
		}
		
		if(loadingText)
		{
			loadingText.SetActive(false);
		}
		
		if(loadingCircle)
		{
			loadingCircle.SetActive(false);
		}

		if(loadingTutor)
		{
			loadingTutor.SetActive(false);
		}
	}
	
	/// <summary>
	/// Static, so the cached children are shared by every LoadingFader and outlive a destroyed
	/// instance.
	/// </summary>
	private static GameObject _container;
	private static GameObject blackIn;
	private static GameObject blackOut;
	private static GameObject loadingText;
	private static GameObject loadingCircle;
	private static GameObject loadingTutor;
	
	private static bool showTutorial;
}
