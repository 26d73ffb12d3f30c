// Stand-in for the engine API (UnityEngine): renderers, meshes, colliders, animation, audio and
// particles. Nothing is drawn or heard; the components keep the state the game reads back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { mainTexture = source.mainTexture; color = source.color; name = source.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		private Material _material;
		public Material sharedMaterial { get => _material; set => _material = value; }
		/// <summary>
		/// Gives the shared material itself, and makes a blank one only when none is set. Unity
		/// instead copies the shared material on first access, so changes made through this
		/// property also reach every other user of that material.
		/// </summary>
		public Material material { get => _material ??= new Material(); set => _material = value; }
		/// <summary>
		/// True whenever the renderer is enabled on an active object. Unity's isVisible depends on
		/// whether any camera sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.active;
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 mn = vertices[0], mx = vertices[0];
			foreach (Vector3 v in vertices)
			{
				mn = new Vector3(Mathf.Min(mn.x, v.x), Mathf.Min(mn.y, v.y), Mathf.Min(mn.z, v.z));
				mx = new Vector3(Mathf.Max(mx.x, v.x), Mathf.Max(mx.y, v.y), Mathf.Max(mx.z, v.z));
			}
			bounds.SetMinMax(mn, mx);
		}
	}

	public class MeshFilter : Component
	{
		private Mesh _mesh;
		/// <summary>
		/// Returns the shared mesh itself, or a new empty one if none is set. Unity duplicates the
		/// shared mesh on first access.
		/// </summary>
		public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
		public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white, endColor = Color.white;
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	/// <summary>Plays for duration seconds (looping ones until stopped); no particles are simulated.</summary>
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop = true;
		public float duration = 1f;
		private bool _playing, _paused;
		private float _time;
		public bool isPlaying => _playing && !_paused;
		public bool isStopped => !_playing;
		public float time => _time;
		/// <summary>withChildren also plays the particle systems of child objects (likewise for Stop and Pause).</summary>
		public void Play(bool withChildren = true) { ForEach(withChildren, p => { if (!p._paused) p._time = 0f; p._playing = true; p._paused = false; }); }
		public void Stop(bool withChildren = true) { ForEach(withChildren, p => { p._playing = false; p._paused = false; }); }
		public void Pause(bool withChildren = true) { ForEach(withChildren, p => { if (p._playing) p._paused = true; }); }
		void ForEach(bool withChildren, System.Action<ParticleSystem> act)
		{
			foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) act(p);
		}
		public void Clear() { _time = 0f; }
		internal override void EngineAwake() { if (playOnAwake) Play(); }
		internal override void EngineTick(float dt)
		{
			if (!isPlaying) return;
			_time += dt;
			if (!loop && _time >= duration) _playing = false;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>World bounds of the collider (local box moved and scaled by the transform, no rotation).</summary>
		public virtual Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(local.center), size);
			}
		}
		internal virtual Bounds LocalBounds()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds();
		}
		/// <summary>Hits when the ray (along z, from the camera) passes through the bounds in x and y within maxDistance.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.active) return false;
			Bounds b = bounds;
			float d = ray.direction.z != 0 ? (b.center.z - ray.origin.z) / ray.direction.z : 0f;
			Vector3 p = ray.GetPoint(d);
			if (d < 0 || d > maxDistance || p.x < b.min.x || p.x > b.max.x || p.y < b.min.y || p.y > b.max.y) return false;
			hitInfo = new RaycastHit { point = p, distance = d, collider = this };
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds() => new Bounds(center, size);
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
	}

	/// <summary>Blank placeholder: clips have no keys; length 0 unless set.</summary>
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>Plays named clips for their length; a clip that was never added is a blank one of length 0.</summary>
	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
		private AnimationClip _playing;
		private float _time;

		public bool isPlaying => _playing != null;
		public bool IsPlaying(string name) => _playing != null && _playing.name == name;
		public AnimationClip GetClip(string name) => _clips.TryGetValue(name, out AnimationClip c) ? c : null;
		public int GetClipCount() => _clips.Count;
		public void AddClip(AnimationClip c, string newName) { if (c != null) _clips[newName] = c; }
		public bool Play() => Play(clip != null ? clip.name : _clips.Keys.FirstOrDefault() ?? "", PlayMode.StopSameLayer);
		/// <summary>
		/// The play mode is ignored here. Only one clip plays at a time, so StopAll and
		/// StopSameLayer act alike.
		/// </summary>
		public bool Play(PlayMode mode) => Play();
		public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
		public bool Play(string name, PlayMode mode)
		{
			if (!_clips.TryGetValue(name, out AnimationClip c))
			{
				// An unknown name gets a blank clip and Play returns true. Unity returns false
				// when no clip of that name exists.
				c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
				_clips[name] = c;
			}
			_playing = c;
			_time = 0f;
			return true;
		}
		public void Stop() => _playing = null;
		public void Stop(string name) { if (IsPlaying(name)) _playing = null; }
		internal override void EngineAwake() { if (playAutomatically && clip != null) Play(clip.name); }
		internal override void EngineTick(float dt)
		{
			if (_playing == null) return;
			_time += dt;
			WrapMode mode = _playing.wrapMode != WrapMode.Default ? _playing.wrapMode : wrapMode;
			if (_time >= _playing.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever) _playing = null;
		}
		public System.Collections.IEnumerator GetEnumerator() => _clips.Values.ToArray().GetEnumerator();
	}

	/// <summary>Blank placeholder sound: no samples, length 0 unless set.</summary>
	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Keeps play state and settings; a clip plays for its length (looping until stopped).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public int priority = 128;
		public float panLevel = 1f;
		public float dopplerLevel = 1f;
		private bool _playing;
		private float _time;
		public bool isPlaying => _playing;
		public float time => _time;
		public void Play() { _playing = clip != null; _time = 0f; }
		public void Stop() { _playing = false; }
		public void Pause() { _playing = false; }
		internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }
		internal override void EngineTick(float dt)
		{
			if (!_playing) return;
			_time += dt;
			if (!loop && _time >= clip.length) _playing = false;
		}
	}

	/// <summary>The ears of the scene (nothing is heard here).</summary>
	public class AudioListener : Behaviour { }

	/// <summary>Editor-only drawing: with no editor view there is nothing to draw.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		/// <summary>
		/// Encodes text as UTF-8, whereas Unity gives the asset's raw file bytes, which can differ
		/// for binary files.
		/// </summary>
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
		public override string ToString() => text;
	}
}
