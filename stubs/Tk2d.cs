// Stand-in for the sprite/text toolkit (tk2d): sprites, sprite collections and text meshes.
// No art exists: a collection answers every sprite name with a blank sprite of one fixed size.
using System.Linq;
using UnityEngine;

/// <summary>One sprite of a collection: a blank BlankSize x BlankSize pixel frame covering its whole texture.</summary>
public class tk2dSpriteDefinition
{
	public string name;
	public Vector2[] uvs = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
	public Material material;
	public bool flipped;
	/// <summary>Centre and size of the sprite's mesh, in world units (pixels / pixelsPerUnit).</summary>
	public Vector3[] boundsData;
	public Vector3[] untrimmedBoundsData;
}

/// <summary>Blank sprite collection: every name asked for gets a blank definition of BlankSize pixels.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public const int BlankSize = 64;
	/// <summary>Pixels per world unit the collection was built for (the camera's 384).</summary>
	public const float PixelsPerUnit = 384f;
	public string spriteCollectionName;
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Texture[] textures = { new Texture { width = BlankSize, height = BlankSize } };

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i].name == name) return i;
		float size = BlankSize / PixelsPerUnit;
		Material material = new Material { name = spriteCollectionName, mainTexture = textures[0] };
		Vector3[] bounds = { Vector3.zero, new Vector3(size, size, 0) };
		tk2dSpriteDefinition def = new tk2dSpriteDefinition { name = name, material = material, boundsData = bounds, untrimmedBoundsData = bounds };
		spriteDefinitions = spriteDefinitions.Concat(new[] { def }).ToArray();
		return spriteDefinitions.Length - 1;
	}
}

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] private tk2dSpriteCollectionData _collection;
	[SerializeField] private int _spriteId;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData collection { get => _collection; set { _collection = value; Build(); } }
	public int spriteId { get => _spriteId; set { _spriteId = value; Build(); } }
	public Color color { get => _color; set => _color = value; }
	/// <summary>Mesh scale (the transform's scale is separate); a negative axis flips the sprite.</summary>
	public Vector3 scale { get => _scale; set { _scale = value; Build(); } }
	public BoxCollider boxCollider => GetComponent<BoxCollider>();
	public MeshCollider meshCollider => GetComponent<MeshCollider>();

	public tk2dSpriteDefinition GetCurrentSpriteDef()
		=> _collection != null && _spriteId >= 0 && _spriteId < _collection.spriteDefinitions.Length ? _collection.spriteDefinitions[_spriteId] : null;
	public int GetSpriteIdByName(string name) => _collection.GetSpriteIdByName(name);

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		_collection = newCollection;
		_spriteId = newSpriteId;
		Build();
	}

	/// <summary>Rebuilds the mesh (and a box collider, if any) from the current sprite and scale.</summary>
	public void Build()
	{
		Bounds b = GetBounds();
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf != null)
		{
			mf.mesh.vertices = new[] { b.min, new Vector3(b.max.x, b.min.y, 0), new Vector3(b.min.x, b.max.y, 0), b.max };
			tk2dSpriteDefinition def = GetCurrentSpriteDef();
			if (def != null) mf.mesh.uv = def.uvs.ToArray();
			mf.mesh.RecalculateBounds();
		}
		BoxCollider box = boxCollider;
		if (box != null) { box.center = b.center; box.size = new Vector3(b.size.x, b.size.y, box.size.z); }
	}

	/// <summary>Sets the scale to one texel per screen pixel, keeping flips.</summary>
	public void MakePixelPerfect()
	{
		scale = new Vector3(Mathf.Sign(_scale.x), Mathf.Sign(_scale.y), 1f);
	}

	/// <summary>Local bounds of the sprite's mesh, scale included.</summary>
	public Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 c = def.boundsData[0], s = def.boundsData[1];
		return new Bounds(Vector3.Scale(c, _scale), new Vector3(Mathf.Abs(s.x * _scale.x), Mathf.Abs(s.y * _scale.y), Mathf.Abs(s.z * _scale.z)));
	}

	public Bounds GetUntrimmedBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 c = def.untrimmedBoundsData[0], s = def.untrimmedBoundsData[1];
		return new Bounds(Vector3.Scale(c, _scale), new Vector3(Mathf.Abs(s.x * _scale.x), Mathf.Abs(s.y * _scale.y), Mathf.Abs(s.z * _scale.z)));
	}

	public void FlipX() => scale = new Vector3(-_scale.x, _scale.y, _scale.z);
	public void FlipY() => scale = new Vector3(_scale.x, -_scale.y, _scale.z);
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>Text mesh with a fixed-width font: every character is CharWidth wide, lines are LineHeight apart (world units).</summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	public const float CharWidth = 16f / 384f;
	public const float LineHeight = 32f / 384f;
	[SerializeField] private string _text = "";
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	public int maxChars = 16;

	public string text { get => _text; set => _text = value; }
	public Color color { get => _color; set => _color = value; }
	public Vector3 scale { get => _scale; set => _scale = value; }

	/// <summary>Rebuilds the mesh from the current text.</summary>
	public void Commit()
	{
		Vector2 d = GetMeshDimensionsForString(_text ?? "");
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) return;
		mf.mesh.vertices = new[] { new Vector3(0, d.y, 0), new Vector3(d.x, 0, 0) };
		mf.mesh.RecalculateBounds();
	}

	/// <summary>Width of the longest line and (negative, downward) height of all lines, scale included.</summary>
	public Vector2 GetMeshDimensionsForString(string str)
	{
		string[] lines = str.Split('\n');
		int widest = lines.Max(l => l.Length);
		return new Vector2(widest * CharWidth * _scale.x, -lines.Length * LineHeight * _scale.y);
	}
}
