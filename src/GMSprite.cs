/*
 * Extends the tk2d sprite with a hit box in screen pixels and with positioning in screen pixels. A
 * sprite is loaded from a collection prefab found by name, and its hit box is then built from the
 * rendered bounds. Switching sprite, moving or scaling keeps that box in step; once a custom box
 * is set, only its centre follows the sprite. Positions go in and out as pixels through
 * ScreenUtils, while z stays in world units.
 */
using UnityEngine;


public class GMSprite : tk2dSprite
{
    private SpriteDetails _spriteDetail;
    private GmBox _hitbox;
    public Vector2 _pixelSize;
    /// <summary>
    /// True after SetHitBox(center, size); UpdateHitBox then keeps that size instead of rebuilding
    /// it from the bounds.
    /// </summary>
    private bool _customHitBox;
    private Vector2 _anchor;
    /// <summary>
    /// Tracks only SetRotation; rotation applied to the transform in other ways, such as
    /// GMSpriteObject.Rotate, is not reflected here.
    /// </summary>
    private float _rotation;

    public void SetSpriteDetails(string collectionname, string image)
    {
        // The collection is the prefab at "<collectionname>_Data/data"; when it is absent, the
        // sprite is left unchanged.
        GameObject clonecollection = PrefabManager.GetInstance().GetPrefab(collectionname + "_Data/data");
        if (clonecollection == null)
        {
            return;
        }
        _spriteDetail._collection = collectionname;
        _spriteDetail._name = image;
        tk2dSpriteCollectionData collection = clonecollection.GetComponent<tk2dSpriteCollectionData>();
        int imageid = collection.GetSpriteIdByName(_spriteDetail._name);
        // The sprite is switched, built and made pixel-perfect before SetHitBox reads its bounds,
        // so the box matches the final size.
        SwitchCollectionAndSprite(collection,imageid);
        Build();
        renderer.castShadows = false;
        renderer.receiveShadows = false;
        MakePixelPerfect();
        SetHitBox();
        _rotation = 0;
    }

    public void SetSpriteDetails(string collectionname, int imageID)
    {
        GameObject clonecollection = PrefabManager.GetInstance().GetPrefab(collectionname + "_Data/data");
        if (clonecollection == null)
        {
            return;
        }
        // Unlike the name overload, this leaves _spriteDetail._name as it was.
        _spriteDetail._collection = collectionname;
        tk2dSpriteCollectionData collection = clonecollection.GetComponent<tk2dSpriteCollectionData>();
        SwitchCollectionAndSprite(collection, imageID);
        Build();
        renderer.castShadows = false;
        renderer.receiveShadows = false;
        MakePixelPerfect();
        SetHitBox();
        _rotation = 0;
    }

    public void SwitchSprite(string spriteName)
    {
        // Looks the name up in the current collection only, then refreshes the hit box for the new
        // sprite.
        SwitchCollectionAndSprite(collection, collection.GetSpriteIdByName(spriteName));
        UpdateHitBox();
    }

    public SpriteDetails GetSpriteDetails()
    {
        return _spriteDetail;
    }

    public void SetDetailsQuick(tk2dSpriteCollectionData spriteCollection, int id)
    {

        // Unlike SetSpriteDetails, this applies no Build, MakePixelPerfect or shadow settings and
        // does not update _spriteDetail.
        SwitchCollectionAndSprite(spriteCollection, id);
        SetHitBox();
        _rotation = 0;

    }

    public void SetHitBox()
    {
        _customHitBox = false;
        // Pixel size comes from the bounds extents through tk2dSizeToPixel; the anchor is half of
        // it.
        _pixelSize.x = ScreenUtils.tk2dSizeToPixel(GetBounds().extents.x);
        _pixelSize.y = ScreenUtils.tk2dSizeToPixel(GetBounds().extents.y);
        _anchor = _pixelSize / 2f;
        // With the anchor at half the size the offsets cancel, so the centre is the sprite's
        // screen position: size (40, 20) at (100, 200) gives x = 100 - 20 + 20 = 100 and y = 200 +
        // 10 - 10 = 200.
        Vector2 center = new Vector2(
            (GetWorldPosition().x - _anchor.x) + _pixelSize.x / 2f,
            (GetWorldPosition().y + _anchor.y) + (-1 * _pixelSize.y) / 2f);
        // The box is created once and then updated in place, so references returned by GetHitBox
        // stay current.
        if (_hitbox == null)
        {
            _hitbox = new GmBox(center, _pixelSize);
        }
        else
        {
            _hitbox.UpdateGmBox(center, _pixelSize);
        }
    }

    public void SetHitBox(Vector2 center, Vector2 size)
    {
        if (_hitbox == null)
        {
            _hitbox = new GmBox(center, size);
        }
        else
        {
            _hitbox.UpdateGmBox(center, size);
        }
        _customHitBox = true;
    }

    public void UpdateHitBox()
    {
        // A custom box keeps its width and height and is only re-centred on the sprite; otherwise
        // the box is rebuilt from the bounds.
        if (_customHitBox)
        {
            _hitbox.UpdateGmBox(GetWorldPosition(),
                new Vector2(_hitbox.Width, _hitbox.Height));
        }
        else
        {
            SetHitBox();
        }
    }

    /// <summary>
    /// Moves the box without moving the sprite; the box must already exist.
    /// </summary>
    public void SetHitBoxCenter(float pixelX, float pixelY)
    {
        Vector2 center = new Vector2(pixelX, pixelY);
        _hitbox.SetCenterPosition(center);
    }
    public void SetParent(GameObject parent)
    {
        gameObject.transform.parent = parent.transform;
    }
    public GmBox GetHitBox()
    {
        if (_hitbox == null)
        {
            UpdateHitBox();
        }
        return _hitbox;
    }

    public Bounds GetWorldBounds()
    {
        return GetHitBox().GetWorldBounds();
    }
    public void SetZLayer(float z)
	{
        Vector3 posvector = gameObject.transform.localPosition;
        posvector.z = z;
        gameObject.transform.localPosition = posvector;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Keeps the current world z and puts the hit box centre on the given pixel point; the box must
    /// already exist.
    /// </summary>
    public void SetPosition(float pixelX, float pixelY)
    {
        Vector3 worldPos = ScreenUtils.ScreenToWorld(pixelX, pixelY);
        worldPos.z = gameObject.transform.position.z;
        gameObject.transform.position = worldPos;
        _hitbox.SetCenterPosition(new Vector2(pixelX, pixelY));
    }

	public void SetPosition(float pixelX, float pixelY, float worldZ)
	{
		Vector3 worldPos = ScreenUtils.ScreenToWorld(pixelX, pixelY);
		// The passed depth is negated, as GMLine does with the UI layer.
		worldPos.z = -1.0f * worldZ;
		gameObject.transform.position = worldPos;
		_hitbox.SetCenterPosition(new Vector2(pixelX, pixelY));
	}

    public void SetPosition(Vector2 screenpos)
    {
        SetPosition(screenpos.x, screenpos.y);
    }
    public void SetLocalPosition(float x, float y, float z = 0f)
    {
        gameObject.transform.localPosition = new Vector3(x, y, z);
    }

    public void SetWorldPosition(float x, float y, float z = 0f)
    {
        gameObject.transform.position = new Vector3(x, y, z);
    }
    public void SetWorldPosition(Vector3 pos)
    {
        gameObject.transform.position = pos;
    }
    /// <summary>
    /// Converts the local position, so this equals GetAbsolutePosition only when the parent adds no
    /// offset.
    /// </summary>
    public Vector2 GetPosition()
    {
        return ScreenUtils.WorldToScreen(gameObject.transform.localPosition);
    }

    public Vector2 GetAbsolutePosition()
    {
        return ScreenUtils.WorldToScreen(gameObject.transform.position);
    }

    public void LogHitbox()
    {
        Debug.Log("Hitbox: " + _hitbox._bottomLeft + "   " + _hitbox._topRight);
    }

    /// <summary>
    /// Same result as GetAbsolutePosition: the screen-pixel position of the world transform.
    /// </summary>
    public Vector2 GetWorldPosition()
    {
        return ScreenUtils.WorldToScreen(gameObject.transform.position);
    }

    public bool HitTest(float pixelX, float pixelY)
    {
        if (_hitbox == null)
        {
            return false;
        }
        return _hitbox.HitTest(pixelX, pixelY);
    }

    public bool ColliderHitTest(float pixelX, float pixelY)
    {
        if (boxCollider == null)
        {
            return false;
        }
        // The ray starts at the current mouse position, not at pixelX and pixelY, and reaches 1100
        // units.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        if(boxCollider.Raycast(ray, out hit, 1100.0f))
        {
            return true;
        }
        return false;
    }

    public bool MeshColliderHitTest()
    {
        if (meshCollider == null)
        {
            return false;
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        if (meshCollider.Raycast(ray, out hit, 1100.0f))
        {
            return true;
        }
        return false;
    }

    public void SetScale(float scaleValue)
    {
        scale = new Vector3(scaleValue, scaleValue, scaleValue);
        if (_hitbox != null)
        {
            // The box is resized from the unscaled pixel size and re-centred: 1.5 on a 40 x 20
            // sprite gives 60 x 30.
            _hitbox.UpdateGmBox(GetWorldPosition(), scaleValue * _pixelSize);
        }
    }

    public void SetScale(float scaleX, float scaleY, float scaleZ = 1.0f)
    {
        scale = new Vector3(scaleX, scaleY, scaleZ);
    }

    public float GetScale()
    {
        return scale.x;
    }
    public Vector2 GetSize()
    {
        return _pixelSize;
    }
    public void SetAlpha(float alpha)
    {
        // Index 3 of a Color is alpha; values outside 0..1 are clamped.
        alpha = Mathf.Clamp(alpha, 0f, 1.0f);
        Color sprcolor = color;
        sprcolor[3] = alpha;
        color = sprcolor;
    }
    public float GetAlpha()
    {
        return color[3];
    }
    public void SetColor(Color sprcolor)
    {
        // The current alpha is kept, so only the RGB of the argument applies.
        sprcolor[3] = color[3];
        color = sprcolor;
    }

    public void SetVisible(bool visibility)
    {
        gameObject.active = visibility;
    }
    public bool IsVisible()
    {
        return gameObject.active;
    }
    public void PushToFrontOf(GameObject reference)
    {
        // Works in world space: z becomes one less than the reference's z, and x and y stay as
        // they are.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, reference.transform.position.z - 1.0f);
    }

    public void SetRotation(float angleDegrees)
    {
        _rotation = angleDegrees;
        gameObject.transform.localRotation = Quaternion.AngleAxis(_rotation, new Vector3(0, 0, 1));
    }
    public float GetRotation()
    {
        return _rotation;
    }
    public bool IsFlipped()
    {
        return scale.x < 0;
    }

    public bool IsFlippedY()
    {
        return scale.y < 0;
    }

    public void UndoFlip()
    {
        if (IsFlipped())
        {
            FlipX();
        }
        if (IsFlippedY())
        {
            FlipY();
        }
    }

    public void SetUVWidth(float widthRatio)
    {
        // Crops the sprite to widthRatio of its texture width and sets the object's x scale to the
        // same ratio, overwriting any earlier x scale.
        tk2dSpriteDefinition spriteDef = collection.spriteDefinitions[spriteId];
        Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
        if (spriteDef != null)
        {

            // For a flipped definition the width runs along the atlas v axis, so v is cut instead
            // of u.
            if (spriteDef.flipped)
            {
                float newY = spriteDef.uvs[0].y + (spriteDef.uvs[1].y - spriteDef.uvs[0].y) * widthRatio;
                Vector2 newUV2 = new Vector2(spriteDef.uvs[1].x, newY);
                Vector2 newUV4 = new Vector2(spriteDef.uvs[3].x, newY);
                Vector2[] _uvs = { spriteDef.uvs[0], newUV2, spriteDef.uvs[2], newUV4 };
                mesh.uv = _uvs;
            }
            else
            {

                // The cut point is interpolated between the first two UVs: 0.2 and 0.6 with a
                // ratio of 0.5 give 0.4.
                float newX = spriteDef.uvs[0].x + (spriteDef.uvs[1].x - spriteDef.uvs[0].x) * widthRatio;
                Vector2 newUV2 = new Vector2(newX, spriteDef.uvs[3].y);
                Vector2 newUV4 = new Vector2(newX, spriteDef.uvs[1].y);
                Vector2[] _uvs = { spriteDef.uvs[0], newUV4, spriteDef.uvs[2], newUV2 };
                mesh.uv = _uvs;
            }
            Vector3 scaler = gameObject.transform.localScale;
            scaler.x = widthRatio;
            gameObject.transform.localScale = scaler;
        }
        else
        {
            Debug.Log("MESH IS NULL");
        }
        
    }
    public void DestroySprite()
    {
        Destroy(gameObject);
    }
    public static GMSprite CreateSprite(string collection, string image)
    {
        GameObject go = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GMSprite"));
        go.GetComponent<GMSprite>().SetSpriteDetails(collection, image);
        go.name = image;
        return go.GetComponent<GMSprite>();
    }
}
