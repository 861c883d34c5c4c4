/*
 * Animation events play their string parameter as a sound clip through the audio manager.
 */
using UnityEngine;

/// <summary>
/// 音频系统事件，可以播放SFX和音乐
/// </summary>
public class AudioEvents : MonoBehaviour {
	void OnAudioPlaySFX( AnimationEvent animEvt ){	//播放声
		AudioManager.Instance.PlayClip( animEvt.stringParameter, Vector3.zero );
	}
}
