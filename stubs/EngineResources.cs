// Stand-in for the engine API (UnityEngine): Resources loading. Prefabs are XML trees
// (Resources/<path>.prefab), data files are TextAssets (.xml/.txt), sprite collections
// (<name>_Data/data), sounds and animation clips are blank placeholders handed back by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static string _root;

		/// <summary>The Resources folder: env GAME_RESOURCES_DIR, else the first "Resources" folder found walking up from
		/// the current directory, then from the program's folder.</summary>
		public static string Root
		{
			get
			{
				if (_root != null) return _root;
				string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				if (!string.IsNullOrEmpty(env)) return _root = Path.GetFullPath(env);
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return _root = Path.Combine(d.FullName, "Resources");
				return null;
			}
			set => _root = value;
		}

		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.Name;
			if (_cache.TryGetValue(key, out Object cached) && cached != null) return cached;
			Object o = Find(path, type);
			if (o != null) _cache[key] = o;
			return o;
		}

		static Object Find(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				string file = Locate(path + ".prefab");
				if (file != null) return Prefab.Load(file);
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = Locate(path + ".xml") ?? Locate(path + ".txt");
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = name };
			}
			if (type.IsAssignableFrom(typeof(GameObject)) && path.EndsWith("_Data/data", StringComparison.OrdinalIgnoreCase))
			{
				string collection = path.Substring(0, path.Length - "_Data/data".Length);
				Runtime.LoadingAssets++;
				try
				{
					GameObject go = new GameObject("data");
					go.AddComponent<tk2dSpriteCollectionData>().spriteCollectionName = collection.Substring(collection.LastIndexOf('/') + 1);
					return go;
				}
				finally { Runtime.LoadingAssets--; }
			}
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			// A blank clip still takes a moment, so what waits for its end sees it playing first.
			if (type == typeof(AnimationClip)) return new AnimationClip { name = name, length = 1f };
			return null;
		}

		/// <summary>Finds a file under the Resources folder, matching names without regard to case as the engine does.</summary>
		static string Locate(string relative)
		{
			string dir = Root;
			if (dir == null) return null;
			string[] parts = relative.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				string exact = Path.Combine(dir, parts[i]);
				bool last = i == parts.Length - 1;
				if (last ? File.Exists(exact) : Directory.Exists(exact)) { dir = exact; continue; }
				if (!Directory.Exists(dir)) return null;
				string match = (last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
					.FirstOrDefault(p => string.Equals(Path.GetFileName(p), parts[i], StringComparison.OrdinalIgnoreCase));
				if (match == null) return null;
				dir = match;
			}
			return dir;
		}

		/// <summary>Drops the loaded-asset cache; objects still referenced stay usable.</summary>
		public static void UnloadUnusedAssets() => _cache.Clear();

		internal static void ClearCache() { _cache.Clear(); _root = null; }
	}

	/// <summary>
	/// Reads a prefab XML tree: one element per object, name/components/x/y/z/active (also sx/sy/sz scale, rz rotation
	/// in degrees, layer, tag), nested elements are children. collection="SpriteCollections/UI/x" sprite="name" give a
	/// tk2d sprite its (blank) sprite, as the editor would have set it (collection alone is an object reference as below). Every other attribute sets the public field or property of that
	/// name on each of the object's components that has one (string, number, bool, enum, Vector2/3 and Color as
	/// "a,b[,c[,d]]", arrays and lists as comma lists, and object references as a path of child names, searched from the
	/// object itself, then from the prefab's root).
	/// </summary>
	static class Prefab
	{
		internal static GameObject Load(string file)
		{
			XElement xml = XDocument.Load(file).Root;
			List<(GameObject, XElement)> made = new List<(GameObject, XElement)>();
			Runtime.LoadingAssets++;
			try
			{
				GameObject root = Build(xml, null, made);
				foreach ((GameObject go, XElement e) in made) SetMembers(go, e, root, file);
				return root;
			}
			finally { Runtime.LoadingAssets--; }
		}

		static readonly HashSet<string> _own = new HashSet<string> { "name", "components", "x", "y", "z", "sx", "sy", "sz", "rz", "active", "layer", "tag", "sprite" };

		static GameObject Build(XElement e, Transform parent, List<(GameObject, XElement)> made)
		{
			GameObject go = new GameObject((string)e.Attribute("name") ?? e.Name.LocalName);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = new Vector3(F(e, "x", 0), F(e, "y", 0), F(e, "z", 0));
			go.transform.localScale = new Vector3(F(e, "sx", 1), F(e, "sy", 1), F(e, "sz", 1));
			go.transform.localRotation = Quaternion.Euler(0, 0, F(e, "rz", 0));
			go._active = (string)e.Attribute("active") != "false";
			go.layer = (int)F(e, "layer", 0);
			go.tag = (string)e.Attribute("tag") ?? go.tag;
			foreach (string c in ((string)e.Attribute("components") ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Type t = Runtime.FindType(c);
				if (t == null || !typeof(Component).IsAssignableFrom(t)) throw new InvalidDataException("Prefab component type not found: " + c);
				if (!go._components.Any(x => x.GetType() == t)) go.AddComponent(t);
			}
			made.Add((go, e));
			foreach (XElement child in e.Elements()) Build(child, go.transform, made);
			return go;
		}

		static float F(XElement e, string a, float d) => e.Attribute(a) == null ? d : float.Parse((string)e.Attribute(a), CultureInfo.InvariantCulture);

		static void SetMembers(GameObject go, XElement e, GameObject root, string file)
		{
			foreach (XAttribute a in e.Attributes())
			{
				string n = a.Name.LocalName;
				if (n == "sprite" && e.Attribute("collection") == null) throw new InvalidDataException(file + ": '" + go.name + "' has a sprite but no collection");
				if (n == "collection" && e.Attribute("sprite") != null)
				{
					tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
					tk2dSpriteCollectionData data = ((GameObject)Resources.Load(a.Value + "_Data/data")).GetComponent<tk2dSpriteCollectionData>();
					sprite.SwitchCollectionAndSprite(data, data.GetSpriteIdByName((string)e.Attribute("sprite")));
					continue;
				}
				if (_own.Contains(n)) continue;
				bool set = false;
				foreach (Component c in go._components)
				{
					const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					for (Type t = c.GetType(); t != null && !set; t = t.BaseType)
					{
						FieldInfo f = t.GetField(n, all | BindingFlags.DeclaredOnly);
						if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						{ f.SetValue(c, Convert(a.Value, f.FieldType, go, root)); set = true; }
						PropertyInfo p = set ? null : t.GetProperty(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
						if (p != null && p.CanWrite)
						{ p.SetValue(c, Convert(a.Value, p.PropertyType, go, root)); set = true; }
					}
				}
				if (!set) throw new InvalidDataException(file + ": no component of '" + go.name + "' has a member '" + n + "'");
			}
		}

		static object Convert(string v, Type t, GameObject self, GameObject root)
		{
			if (t == typeof(string)) return v;
			if (t.IsEnum) return Enum.Parse(t, v, true);
			if (t == typeof(bool)) return bool.Parse(v);
			if (t.IsPrimitive) return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			float[] n() => v.Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
			if (t == typeof(Vector2)) { float[] f = n(); return new Vector2(f[0], f[1]); }
			if (t == typeof(Vector3)) { float[] f = n(); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
			if (t == typeof(Color)) { float[] f = n(); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				object[] items = v.Length == 0 ? new object[0] : v.Split(',').Select(s => Convert(s.Trim(), et, self, root)).ToArray();
				Array arr = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
				return t.IsArray ? arr : Activator.CreateInstance(t, arr);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				Transform found = self.transform.Find(v) ?? (v == root.name ? root.transform : root.transform.Find(v));
				if (found == null) throw new InvalidDataException("Prefab reference not found: " + v);
				return t == typeof(GameObject) ? found.gameObject : (object)found.gameObject.GetComponent(t);
			}
			throw new InvalidDataException("Prefab attribute of unsupported type " + t.Name + ": " + v);
		}
	}
}
