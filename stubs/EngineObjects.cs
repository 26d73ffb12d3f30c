// Stand-in for the engine API (UnityEngine): objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private string _name = "";
		internal bool _destroyed;

		public virtual string name { get => _name; set => _name = value; }

		/// <summary>As in the engine, a destroyed object compares equal to null.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a._destroyed, bn = b is null || b._destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o == null);
		/// <summary>
		/// Compares references only, so a destroyed object is not Equals to null here, even though
		/// == says it is. Unity's Equals follows the same destroyed-is-null rule as ==.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		/// <summary>
		/// Gives the short type name, e.g. "Player (GameObject)". Unity prints the full type name
		/// with its namespace.
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static Object Instantiate(Object original) => Runtime.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Runtime.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Runtime.Clone(original, null, null);
		public static void Destroy(Object obj) => Runtime.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Runtime.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// Called on a child, this marks the child's whole root hierarchy as kept. Unity only
			// honours DontDestroyOnLoad on root objects and warns for others.
			if (go != null) go.transform.root.gameObject._persistent = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true;
		internal bool _asset;
		internal bool _persistent;
		public int layer;
		/// <summary>
		/// Any string is taken as a tag. Unity throws when setting a tag that its tag list does not
		/// define.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_asset = Runtime.LoadingAssets > 0;
			Transform t = new Transform();
			t._go = this;
			_components.Add(t);
			transform = t;
			Runtime.Register(this);
			foreach (Type c in components) AddComponent(c);
		}

		public Transform transform { get; }

		/// <summary>The object's own active flag (children keep theirs, as in the engine's 3.x API).</summary>
		public bool active { get => _active; set => Runtime.SetActive(this, value); }
		public bool activeSelf => _active;
		public void SetActive(bool value) => active = value;

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform._children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public T GetComponent<T>() => (T)(object)_components.FirstOrDefault(c => c is T && !c._destroyed);
		public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
		public Component GetComponent(string type) => _components.FirstOrDefault(c => c.GetType().Name == type && !c._destroyed);
		public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();
		public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();

		/// <summary>Depth first from this object; inactive objects are skipped unless includeInactive.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool inactive, List<T> found)
		{
			if (!go._active && !inactive) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform._children) Collect(child.gameObject, inactive, found);
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
			=> GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}
		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => Runtime.AddComponent(this, type);
		public Component AddComponent(string type) => AddComponent(Runtime.FindType(type));

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
			=> Runtime.SendMessage(this, methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();
		public Collider collider => GetComponent<Collider>();
		public AudioSource audio => GetComponent<AudioSource>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken, _started;
		public GameObject gameObject => _go;
		public Transform transform => _go?.transform;
		public override string name { get => _go != null ? _go.name : base.name; set { if (_go != null) _go.name = value; else base.name = value; } }
		public string tag { get => _go.tag; set => _go.tag = value; }

		public T GetComponent<T>() => _go.GetComponent<T>();
		public Component GetComponent(Type type) => _go.GetComponent(type);
		public Component GetComponent(string type) => _go.GetComponent(type);
		public T[] GetComponents<T>() => _go.GetComponents<T>();
		public Component[] GetComponents(Type type) => _go.GetComponents(type);
		public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
		public Component GetComponentInChildren(Type type) => _go.GetComponentInChildren(type);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _go.GetComponentsInChildren(type, includeInactive);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
			=> _go.SendMessage(methodName, value, options);

		public Renderer renderer => _go.renderer;
		public Animation animation => _go.animation;
		public Collider collider => _go.collider;
		public AudioSource audio => _go.audio;
		public ParticleSystem particleSystem => _go.particleSystem;

		/// <summary>Called by the runtime when the engine would wake a built-in component.</summary>
		internal virtual void EngineAwake() { }
		/// <summary>Called by the runtime once per frame for built-in components that advance by themselves.</summary>
		internal virtual void EngineTick(float dt) { }
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				// Checks only this object's own active flag, not its parents'. Unity sends
				// OnEnable and OnDisable only when the object is active in the hierarchy.
				if (_go != null && !_go._asset && _go._active && _awoken) Runtime.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		private Vector3 _localPosition;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }
		public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies scales axis by axis up the chain and ignores rotations. Unity derives
		/// lossyScale from the world matrix, so rotated parents with non-uniform scale give other
		/// values there.
		/// </summary>
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
		}

		/// <summary>Setting the parent keeps the world position, rotation and (axis-aligned) scale.</summary>
		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (newParent == _parent) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scl = lossyScale;
			_parent?._children.Remove(this);
			_parent = newParent;
			newParent?._children.Add(this);
			if (!worldPositionStays) return;
			position = pos; rotation = rot;
			Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
			_localScale = new Vector3(ps.x != 0 ? scl.x / ps.x : scl.x, ps.y != 0 ? scl.y / ps.y : scl.y, ps.z != 0 ? scl.z / ps.z : scl.z);
		}
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];

		/// <summary>Finds a direct child by name, or a descendant by a "a/b" path.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t._children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		/// <summary>
		/// Moves in the parent's space, so a parent scale other than 1 scales the step. Unity moves
		/// by d along the world-rotated local axes, unscaled. For example, under a parent scaled by
		/// 2 with no rotation, Translate(1,0,0) moves 2 world units here and 1 in Unity.
		/// </summary>
		public void Translate(Vector3 d) => _localPosition += _localRotation * d;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 euler, Space space = Space.Self)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) _localRotation = _localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space space = Space.Self) => Rotate(new Vector3(x, y, z), space);
		public void Rotate(Vector3 axis, float angle, Space space = Space.Self)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (space == Space.Self) _localRotation = _localRotation * q;
			else rotation = q * rotation;
		}

		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
