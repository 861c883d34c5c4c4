/*
 * Announces the end of the loading fade-in to HudEventsManager listeners when its animation event
 * fires.
 */
using UnityEngine;

public class LoadingFadeIn : MonoBehaviour
{
	public const string OnEndedEvent = "OnLoadingInEnded";

	void OnLoadingFadeInEnded(AnimationEvent animEvent)
	{
		HudEventsManager.Instance.Dispatch(this, OnEndedEvent);
	}
}
