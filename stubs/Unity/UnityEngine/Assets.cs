// Stand-in for Unity's engine runtime (UnityEngine): rendering, audio, particle, animation and collider components as plain data holders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public class Shader : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material(Shader shader) { }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>A blank texture: it keeps only its size (read from PNG/JPEG headers by LoadImage).</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void Apply() { }
		public bool LoadImage(byte[] data)
		{
			int w = 0, h = 0;
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length; )
				{
					if (data[i] != 0xFF) break;
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xC3) { h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; break; }
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
			}
			if (w <= 0 || h <= 0) return false;
			width = w;
			height = h;
			return true;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material material { get { return mat ?? (mat = new Material(null)); } set { mat = value; } }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	/// <summary>Holds play state: a non-looping system stops by itself after duration + startLifetime.</summary>
	public class ParticleSystem : Component
	{
		bool playing, paused;
		float stopAt;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public bool isPlaying { get { return playing && !paused && (loop || Time.time < stopAt); } }
		public bool isStopped { get { return !isPlaying && !paused; } }
		ParticleSystem[] Tree(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Tree(withChildren))
			{
				p.playing = true;
				p.paused = false;
				p.stopAt = Time.time + (p.duration + startLifetime) / Math.Max(p.playbackSpeed, 0.0001f);
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) p.playing = p.paused = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) p.paused = p.playing; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	/// <summary>Holds play state: a clip plays for its length (at its pitch) unless it loops.</summary>
	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt, pausedAt = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public bool isPlaying { get { return playing && pausedAt < 0f && (loop || clip == null || (Time.time - startedAt) * Math.Abs(pitch) < clip.length); } }
		public void Play()
		{
			if (pausedAt >= 0f) startedAt += Time.time - pausedAt;
			else startedAt = Time.time;
			playing = true;
			pausedAt = -1f;
		}
		public void Stop() { playing = false; pausedAt = -1f; }
		public void Pause() { if (isPlaying) pausedAt = Time.time; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		/// <summary>The calls the clip makes on its object's scripts as its play passes their time (scene data).</summary>
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	/// <summary>A call by name (with intParameter when the method takes one) at a time of its clip.</summary>
	public class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public int intParameter { get; set; }
	}

	/// <summary>One clip's play state in an Animation; it plays for length / speed unless it loops.</summary>
	[Serializable]
	public class AnimationState
	{
		internal float startedAt;
		internal bool playing;
		/// <summary>The clip time up to which this play has sent its events (MaxValue: none to send).</summary>
		internal float eventsSent = float.MaxValue;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
		internal float EndsAt { get { return startedAt + length / Math.Max(Math.Abs(speed), 0.0001f); } }
		internal bool Running
		{
			get
			{
				if (!playing) return false;
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || Time.time < EndsAt) return true;
				playing = false;
				return false;
			}
		}
	}

	/// <summary>Legacy animation: plays named clips for their length and sends their events once a play. The clips were
	/// scene data, so a name it does not hold gets a blank 1 s clip.</summary>
	public class Animation : Behaviour
	{
		static readonly List<Animation> withEvents = new List<Animation>();
		/// <summary>The clips the scene gave this animation, found by name.</summary>
		public AnimationClip[] clips = new AnimationClip[0];
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly Queue<string> queued = new Queue<string>();
		AnimationClip defaultClip;
		WrapMode mode;
		public WrapMode wrapMode { get { return mode; } set { mode = value; foreach (AnimationState s in states) s.wrapMode = value; } }
		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; if (value != null) State(value.name, value); } }

		AnimationState State(string name, AnimationClip c = null)
		{
			AnimationState s = states.FirstOrDefault(x => x.name == name);
			if (s == null)
			{
				s = new AnimationState { name = name, clip = c ?? clips.FirstOrDefault(x => x.name == name) ?? new AnimationClip { name = name }, wrapMode = mode };
				states.Add(s);
			}
			return s;
		}

		public AnimationState this[string name] { get { return State(name); } }
		public AnimationClip GetClip(string name) { return State(name).clip; }
		public bool isPlaying { get { AdvanceQueue(); return states.Any(s => s.Running); } }
		public bool IsPlaying(string name) { AdvanceQueue(); return states.Any(s => s.name == name && s.Running); }
		public bool Play() { return Play(defaultClip != null ? defaultClip.name : states.Count > 0 ? states[0].name : "Default"); }
		/// <summary>Plays the clip from its start, stopping the others of its layer.</summary>
		public bool Play(string name)
		{
			AnimationState s = State(name);
			foreach (AnimationState o in states) if (o.layer == s.layer) { o.playing = false; o.eventsSent = float.MaxValue; }
			queued.Clear();
			Begin(s, Time.time);
			return true;
		}
		void Begin(AnimationState s, float at)
		{
			s.playing = true;
			s.startedAt = at;
			s.eventsSent = -1f;
			if (s.clip.events.Length > 0 && !withEvents.Contains(this)) withEvents.Add(this);
		}
		/// <summary>Each frame after Update: every playing clip on an active object sends the events its time has passed.</summary>
		internal static void SendEvents()
		{
			foreach (Animation a in withEvents.ToArray())
			{
				if (a.destroyed) { withEvents.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
				a.AdvanceQueue();
				foreach (AnimationState s in a.states.ToArray())
				{
					if (s.eventsSent >= s.length) continue;
					float from = s.eventsSent, to = s.eventsSent = Math.Min((Time.time - s.startedAt) * Math.Abs(s.speed), s.length);
					foreach (AnimationEvent e in s.clip.events)
						if (e.time > from && e.time <= to && s.eventsSent == to)
							a.gameObject.SendMessage(e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		/// <summary>Plays after what is playing now has ended.</summary>
		public AnimationState PlayQueued(string name)
		{
			if (!isPlaying) Play(name);
			else queued.Enqueue(name);
			if (State(name).clip.events.Length > 0 && !withEvents.Contains(this)) withEvents.Add(this);
			return State(name);
		}
		void AdvanceQueue()
		{
			while (queued.Count > 0 && !states.Any(s => s.Running))
			{
				float endedAt = states.Max(s => s.EndsAt);
				Begin(State(queued.Dequeue()), Math.Min(endedAt, Time.time));
			}
		}
		public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.eventsSent = float.MaxValue; } queued.Clear(); }
		public void Sample() { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	/// <summary>A curve of keys; Evaluate interpolates between keys with their tangents (Hermite); an infinite tangent holds the value.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}
}
