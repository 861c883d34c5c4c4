/*
 * Announces the end of the loading fade-out to HudEventsManager listeners when its animation event
 * fires.
 */
using UnityEngine;

public class LoadingFadeOut : MonoBehaviour
{
	public const string OnEndedEvent = "OnLoadingOutEnded";

	void OnLoadingFadeOutEnded(AnimationEvent animEvent)
	{
		HudEventsManager.Instance.Dispatch(this, OnEndedEvent);
	}
}
