// Stand-in for the Unity engine's input, physics, sound device, animation and the phone's Java
// bridge (not Unity's code). The player sets the input; what plays is printed as "[audio] ...".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// Set by the player for each frame.
	/// </summary>
	public static class Input
	{
		public static Touch[] touches { get; set; } = new Touch[0];
		public static bool anyKey { get; set; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		/// <summary>
		/// Every enabled box collider on an active object, on the mask's layers, that the ray passes
		/// through within distance.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask = -1)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				// Only box colliders are tested, as axis-aligned boxes that ignore rotation and
				// scale, and a ray that starts inside a box hits it. Unity tests every collider
				// shape and skips colliders the ray starts in.
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 c = box.transform.position + box.center;
				float near = 0f, far = distance;
				if (_slab(ray.origin.x, ray.direction.x, c.x, box.size.x, ref near, ref far)
					&& _slab(ray.origin.y, ray.direction.y, c.y, box.size.y, ref near, ref far)
					&& _slab(ray.origin.z, ray.direction.z, c.z, box.size.z, ref near, ref far))
					hits.Add(new RaycastHit { collider = box });
			}
			return hits.ToArray();
		}

		static bool _slab(float origin, float dir, float center, float size, ref float near, ref float far)
		{
			float lo = center - size / 2f, hi = center + size / 2f;
			if (Math.Abs(dir) < 1e-6f) return origin >= lo && origin <= hi;
			float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// When a non-looping clip would have ended, isPlaying stays true until Stop, and
			// nothing plays on awake whatever playOnAwake says, unlike Unity.
			isPlaying = clip != null;
			if (isPlaying) Console.WriteLine("[audio] play " + clip.name + (loop ? " (loop)" : "") + _volume(volume));
		}

		public void Stop()
		{
			if (isPlaying) Console.WriteLine("[audio] stop " + clip.name);
			isPlaying = false;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			Console.WriteLine("[audio] play " + clip.name + " at " + position + _volume(volume));
		}

		static string _volume(float v) { return string.Format(CultureInfo.InvariantCulture, " volume {0:0.###}", v); }
	}

	public class AnimationEvent
	{
		public string functionName = string.Empty;
		public string stringParameter = string.Empty;
		public float time;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> _events = new List<AnimationEvent>();
		public float length;
		public void AddEvent(AnimationEvent evt) { _events.Add(evt); }
	}

	/// <summary>
	/// What Animation and Animator share here: clips given by the player, played as frames pass, each
	/// event sent to the object's scripts when the play time passes it.
	/// </summary>
	public abstract class Animated : Behaviour
	{
		readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
		AnimationClip _playing;
		float _time;

		public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }

		internal bool _play(string name, float normalizedTime)
		{
			if (!_clips.TryGetValue(name, out AnimationClip clip))
			{
				Debug.LogWarning("Animation state could not be played: " + name);
				return false;
			}
			_playing = clip;
			_time = normalizedTime * clip.length;
			return true;
		}

		internal void _advance(float deltaTime)
		{
			AnimationClip clip = _playing;
			if (clip == null) return;
			float from = _time;
			_time += deltaTime;
			bool ended = _time >= clip.length;
			if (ended) _playing = null;
			foreach (AnimationEvent e in clip._events.ToArray())
				if (e.time >= from && (e.time < _time || ended)) gameObject.SendMessage(e.functionName, e);
		}
	}

	public class Animation : Animated
	{
		public bool Play(string animation) { return _play(animation, 0f); }
	}

	public class Animator : Animated
	{
		/// <summary>
		/// The layer is ignored here, unlike Unity, which looks the state up on the layer given.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { _play(stateName, normalizedTime); }
	}

	/// <summary>
	/// The phone's Java classes, answered from the stand-in device: its activity, its content
	/// resolver and its secure settings table.
	/// </summary>
	public class AndroidJavaObject
	{
		public static readonly Dictionary<string, string> deviceSettings = new Dictionary<string, string>();

		protected readonly string className;

		public AndroidJavaObject(string className) { this.className = className; }

		public T Call<T>(string methodName, params object[] args)
		{
			if (className == "android.app.Activity" && methodName == "getContentResolver")
				return (T)(object)new AndroidJavaObject("android.content.ContentResolver");
			throw new InvalidOperationException("no such Java method: " + className + "." + methodName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw new InvalidOperationException("no such Java field: " + className + "." + fieldName);
		}

		// An unset setting reads as empty.
		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == "android.provider.Settings$Secure" && methodName == "getString")
				return (T)(object)(deviceSettings.TryGetValue((string)args[1], out string value) ? value : string.Empty);
			throw new InvalidOperationException("no such Java method: " + className + "." + methodName);
		}
	}
}
