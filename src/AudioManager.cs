/*
 * Loads music and sound clips from Resources and plays them through one persistent manager. All
 * playback state is static, so every instance shares the volumes, the music source, the title and
 * sound maps and the fade flag. Music is started by file with PlayMusic, or by a title registered
 * with AddMusicTitle. Sounds are either prefabs registered once with AddSound or clips played
 * directly with PlayClip. FadeMusic only sets a flag, and Update then lowers the music volume each
 * frame until the source stops.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

/// <summary>
/// Attribute that accepts a type argument and keeps nothing from it.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute (Type type)
    {
    }
}

/// <summary>
/// 播放和管理音频系统
/// </summary>
public class AudioManager : MonoBehaviour {

	#region 唯一实例
	static AudioManager _instance = null;
	static GameObject _container = null;

	/// <summary>
	/// Resolves lazily, first through the Helpers name lookup, then by creating a persistent object
	/// named AudioManager with this component added; only that created object becomes _container,
	/// which PlayMusic uses to hold the music source.
	/// </summary>
	public static AudioManager Instance{
		get {
			if( _instance == null ){
				_instance = Helpers.GetComponentByName( "AudioManager", typeof(AudioManager) ) as AudioManager;
				if( _instance == null ){
					_container = new GameObject();
					_container.name = "AudioManager";
					_instance = _container.AddComponent( typeof( AudioManager ) ) as AudioManager;
					DontDestroyOnLoad( _container );
				}
			}
			return _instance;
		}
	}
	#endregion
	static AudioClip sfxClip = null;
	static AudioClip bgmClip = null;
	static float volSFX = 1f;
	static float volBGM = 0.75f;
	static float volFade = 0.75f;
	static bool fading = false;

	/// <summary>
	/// These names let repeated requests for what is already playing be skipped; StopMusic and
	/// FadeMusic empty them so the same music can be started again.
	/// </summary>
	static string currTitle = string.Empty;
	static string currMusic = string.Empty;
	static AudioSource bgmSource = null;
	static Dictionary<string, GameObject> sfxMap = new Dictionary<string, GameObject>();
	static Dictionary<string, string> bgmMap = new Dictionary<string, string>();
	
	void Awake(){
		// A second instance destroys its own object. The state is static, so the first instance
		// keeps control; a scene copy that Instance already found is kept.
		if( !!_instance && _instance != this )
			DestroyImmediate( gameObject );
		else{
			_instance = this;
			DontDestroyOnLoad( gameObject );
		}
	}
	/// <summary>
	/// sfx is clamped to [0,1], and bgm is scaled by 0.75 and capped there, e.g. bgm 1 gives 0.75
	/// while bgm 0.06 gives 0.045, which drops to 0. Any value under 0.05 counts as muted, matching
	/// the 0.05 checks in the play methods.
	/// </summary>
	public void SetVolumn( float sfx, float bgm ){
		volSFX = sfx;
		if( volSFX<0.05f )
			volSFX = 0f;
		if( volSFX>1f )
			volSFX = 1f;
		volBGM = bgm*0.75f;
		if( volBGM<0.05f )
			volBGM = 0f;
		if( volBGM > 0.75f )
			volBGM = 0.75f;
		if( !!bgmSource ){
			bgmSource.maxDistance = volBGM;
			bgmSource.minDistance = volBGM;
			bgmSource.volume = volBGM;
		}
	}
	public void AddMusicTitle( string title, string musicFile ){
		if( !bgmMap.ContainsKey( title ) ){
			bgmMap.Add( title, musicFile );
		}
	}
	/// <summary>
	/// Returns true only when music volume exceeds 0.05, the file differs from currMusic and the
	/// clip loads; currMusic changes only on a successful load.
	/// </summary>
	public bool PlayMusic( string musicFile ){
		if( volBGM > 0.05f ){
			if( !currMusic.Equals( musicFile ) ){
				//场景中放置的实例没有容器时使用自身对象
				if( null == _container )
					_container = gameObject;
				//如果BGM播放器为null，则创建一个
				if( null == _container.audio || null == bgmSource )
					bgmSource = _container.AddComponent( typeof(AudioSource) ) as AudioSource;
				// Starting new music cancels any fade in progress, so Update stops lowering the
				// volume.
				fading = false;
				volFade = volBGM;
				//如果BGM正在播放则停止其播放
				if( bgmSource.isPlaying ){
					bgmSource.Stop();
				}
				//加载BGM
				bgmClip = Resources.Load( musicFile, typeof(AudioClip) ) as AudioClip;
				//如果BGM剪辑存在则
				if( !!bgmClip ){
					//如果BGM不为空
					currMusic = musicFile;
					//设定BGM播放器的声音
					bgmSource.clip = bgmClip;
					bgmSource.loop = true;
					bgmSource.playOnAwake = true;
					bgmSource.maxDistance = volBGM;
					bgmSource.minDistance = volBGM;
					bgmSource.volume = volBGM;
					//播放BGM
					bgmSource.Play();
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// currTitle is set only when PlayMusic succeeds, so a muted or failed attempt can be retried
	/// with the same title.
	/// </summary>
	public void PlayTitle( string title ){
		if( !currTitle.Equals( title ) ){
			//如果继续BGM与现有的不相同
			if( bgmMap.ContainsKey( title ) )
				//如果BGM库含有此Title定义，则播放
				if( PlayMusic( bgmMap[title] ) )
					currTitle = title;
		}
	}
	public void StopMusic(){
		//如果BGM播放器不为空
		if( !!bgmSource ){
			//停止BGM
			bgmSource.Stop();
			fading = false;
			volFade = volBGM;
			currTitle = string.Empty;
			currMusic = string.Empty;
		}
	}
	public void FadeMusic( ){
		if( volBGM > 0.05f ){
			if( !fading ){
				fading = true;
				volFade = volBGM;
				currTitle = string.Empty;
				currMusic = string.Empty;
			}
		}
	}
	public void CleanMusicList(){
		bgmMap.Clear();
	}
	public bool AddSound( string clipTitle, string prefabName ){
		// Each title instantiates its prefab once and keeps that instance across scene loads. A
		// repeated title returns false.
		if( !sfxMap.ContainsKey( clipTitle ) ){
			GameObject refsfx = Resources.Load( prefabName, typeof(GameObject) ) as GameObject;
			if( !!refsfx ){
				GameObject newsfx =  Instantiate( refsfx ) as GameObject;
				DontDestroyOnLoad( newsfx );
				sfxMap.Add( clipTitle, newsfx );
				return true;
			}
		}
		return false;
	}
	public GameObject GetSound( string clipTitle ){
		if( sfxMap.ContainsKey( clipTitle ) ){
			return sfxMap[clipTitle];
		}
		return null;
	}
	/// <summary>
	/// Plays the clip held by the AudioSource on the stored instance, at pos and at the SFX volume.
	/// </summary>
	public bool PlaySound( string clipTitle, Vector3 pos ){
		if( volSFX > 0.05f ){
			if( sfxMap.ContainsKey( clipTitle ) ){
				GameObject obj = sfxMap[clipTitle];
				AudioSource.PlayClipAtPoint( obj.audio.clip, pos, volSFX );
				return true;
			}
		}
		return false;
	}
	public bool PlayClip( string clipFile, Vector3 pos ){
		if( volSFX > 0.05f ){
			sfxClip = Resources.Load( clipFile, typeof( AudioClip ) ) as AudioClip;
			if( !!sfxClip ){
				AudioSource.PlayClipAtPoint( sfxClip, pos, volSFX );
				return true;
			}
		}
		return false;
	}
	public bool PlayClip( AudioClip singleClip, Vector3 pos ){
		if( volSFX > 0.05f ){
			if( !!singleClip ){
				AudioSource.PlayClipAtPoint( singleClip, pos, volSFX );
				return true;
			}
		}
		return false;
	}
	public void CleanSoundList(){
		foreach( GameObject sfx in sfxMap.Values )
			Destroy( sfx );
		sfxMap.Clear();
	}
	// Update is called once per frame
	void Update () {
		//如果BGM正在进行淡出
		if( fading ){
			// Volume falls by one unit per second of frame time: from 0.75 it passes below 0.05
			// after about 0.7 seconds, then the source stops and volFade returns to volBGM.
			if( !!bgmClip ){
				//淡出计数
				volFade -= Time.deltaTime;
				//如果计数已经到头
				if( volFade < 0.05f ){
					//停止BGM播放
					bgmSource.Stop( );
					//设定淡出标志
					fading = false;
					//恢复原来的声音
					volFade = volBGM;
				}
				//淡出过程中
				else{
					//设置BGM播放器的音量
					bgmSource.volume = volFade;
					//设置声音的最大距离
					bgmSource.maxDistance = volFade;
					//设置声音的最小距离
					bgmSource.minDistance = volFade;
				}
			}
		}
	}

	/// <summary>
	/// 场景切换事件
	/// </summary>
	void OnLevelWasLoaded(){
	}

	void Start () {
	}
	
}
