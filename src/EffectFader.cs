/*
 * Plays a one-shot fade: SetStart shows the GameObject and plays the legacy Animation clip chosen
 * by fadeType. The clip's end event broadcasts FadeInEnded or FadeOutEnded through
 * EffectEventsManager, and the next Update then removes this component. Start hides the object
 * unless SetStart ran first.
 */
using System;
using UnityEngine;

public class EffectFader : MonoBehaviour
{
	public const string FadeInEnded = "FadeInEnded";
	public const string FadeOutEnded = "FadeOutEnded";
	
	const int FaderMode_FadeIn = 1;
	const int FaderMode_FadeOut = 2;
	
	public Sprite sprite;
	public string fadeType;
	
	private int fadeMode = 0;
	private bool started = false;
	private bool ended = false;
	
	public void SetStart()
	{
		// fadeType is matched case-insensitively here or in Start, whichever runs first; any other
		// text leaves fadeMode at 0, so the object is shown but no clip plays.
		if(0 == fadeMode)
		{
			if(String.Compare(fadeType, "fadein", true) == 0)
			{
				fadeMode = FaderMode_FadeIn;
			}
			else if(String.Compare(fadeType, "fadeout", true) == 0)
			{
				fadeMode = FaderMode_FadeOut;
			}
		}
		
		if(!ended && !started)
		{			
			this.gameObject.SetActive(true);
			
			started = true;
			
			if(animation)
			{
				if(fadeMode == FaderMode_FadeIn)
				{
					animation.Play("FaderFadeIn");
				}
				else if(fadeMode == FaderMode_FadeOut)
				{
					animation.Play("FaderFadeOut");
				}
			}
		}
	}
	
	void OnFaderIn_Ended(AnimationEvent animEvent)
	{
		EffectEventsManager.Instance.Dispatch(this, FadeInEnded);
		
		ended = true;
	}
	
	void OnFaderOut_Ended(AnimationEvent animEvent)
	{
		EffectEventsManager.Instance.Dispatch(this, FadeOutEnded);
		
		ended = true;
	}

	// Use this for initialization
	void Start ()
	{
		ended = false;
		
		if(!started)
		{
			this.gameObject.SetActive(false);
		}
		
		if(0 == fadeMode)
		{
			if(String.Compare(fadeType, "fadein", true) == 0)
			{
				fadeMode = FaderMode_FadeIn;
			}
			else if(String.Compare(fadeType, "fadeout", true) == 0)
			{
				fadeMode = FaderMode_FadeOut;
			}
		}
		
		// With no sprite the fader counts as ended, so SetStart will not show it.
		if(null== sprite)
		{
			ended = true ;
			return;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(sprite)
		{
		}
		
		if(ended)
		{
			// Removes only this component; the GameObject stays as it is.
			Destroy(this);
		}
	}
}
