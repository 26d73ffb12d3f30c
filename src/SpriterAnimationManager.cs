using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/*
    This class keeps track of all currently loaded Spriter animations.
    You can use the instance to retrieve saved animations.
*/
public class SpriterAnimationManager
{
    /// <summary>
    /// Created lazily on the first GetInstance call. The constructor is public, so other instances
    /// with their own caches can still exist.
    /// </summary>
    private static SpriterAnimationManager SINGLE_INSTANCE = null;
    public Dictionary<string, SpriterAnimation> _spriterDatabase;
    public Dictionary<string, SpriterFrameSpriteNames> _spriterToTk2D;

    public SpriterAnimationManager()
    {
        _spriterDatabase = new Dictionary<string, SpriterAnimation>();
        _spriterToTk2D = new Dictionary<string, SpriterFrameSpriteNames>();
    }
    
    public static SpriterAnimationManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new SpriterAnimationManager();
        }

        return SINGLE_INSTANCE;
    }

    /// <summary>
    /// After this, the next GetSpriterAnimation call reloads the data from file.
    /// </summary>
    public void Reset()
    {
        _spriterDatabase.Clear();
        _spriterToTk2D.Clear();
    }

    public void AddSpriterAnimation(string spriterName, string collection = "")
    {
        // if collection isn't specified, just use the same name as the spriter animation.
        if (collection == string.Empty)
        {
            collection = spriterName;
        }

        // An empty result is the only case that leaves the caches untouched. Any malformed layout
        // below throws instead.
        XmlNodeList xmlNodes = XMLReaderUtils.GetMainNodes("Data/CharacterData/" + spriterName, "spriterdata");

        // No spriter animation found
        if (xmlNodes.Count == 0)
        {
            return;
        }

        SpriterAnimation spriterAnimation = new SpriterAnimation();

        // First pull the hotspot data, it'll be in the first tag
        XmlNode rootNode = xmlNodes.Item(0).ChildNodes[0];

        // Each image name may appear only once here, because Dictionary.Add throws on a duplicate.
        for (int i = 0; i < rootNode.ChildNodes.Count; i++)
        {
            XmlNode spriteNode = rootNode.ChildNodes[i];

            string imageName = spriteNode.ChildNodes[0].InnerText;
            float x = float.Parse(spriteNode.ChildNodes[1].InnerText);
            float y = float.Parse(spriteNode.ChildNodes[2].InnerText);

            spriterAnimation._frameHotspots.Add(imageName, new Vector2(x, y));
        }

        XmlNode framesNode = xmlNodes.Item(0).ChildNodes[1];
        spriterAnimation._name = spriterName;

        //Start at 1 to skip the 1st node, and stop before the last node to skip box data
        for (int i = 1; i < framesNode.ChildNodes.Count - 1; i++)
        {
            XmlNode animationNode = framesNode.ChildNodes[i];
            SpriterAnimationData animationData;
            
            animationData = new SpriterAnimationData();
            animationData._animName = animationNode.ChildNodes[0].InnerText;
            animationData._frames = new List<SpriterFrameAnim>();

            //Start at 1 because the 1st node is the animation name. The rest are the spriteframes with duration times.
            for (int j = 1; j < animationNode.ChildNodes.Count; j++)
            {
                XmlNode frameNode = animationNode.ChildNodes[j];

                SpriterFrameAnim anim;
                anim = new SpriterFrameAnim();
                anim._frameName = frameNode.ChildNodes[0].InnerText;
                // Durations are stored as hundredths, so 25 becomes 0.25.
                anim._duration = float.Parse(frameNode.ChildNodes[1].InnerText) / 100.0f;

                animationData._frames.Add(anim);
            }

            //Add the animation data to the instance
            spriterAnimation._animations.Add(animationData._animName, animationData);
        }
        
        // Now pull the Box data, it'll be last
        XmlNode boxNode = framesNode.ChildNodes[framesNode.ChildNodes.Count - 1];
        // The box children are in the order top, bottom, right, left.
        float bt = float.Parse(boxNode.ChildNodes[0].InnerText);
        float bb = float.Parse(boxNode.ChildNodes[1].InnerText);
        float br = float.Parse(boxNode.ChildNodes[2].InnerText);
        float bl = float.Parse(boxNode.ChildNodes[3].InnerText);

        // For example, t=50, b=-10, r=20, l=-20 gives Rect(-20, -10, 40, 60).
        spriterAnimation._box = new Rect(bl, bb, br - bl, bt - bb);
        
        // Now for some tk2d sprite data
        SpriterFrameSpriteNames nameToSpriteID;
        nameToSpriteID = new SpriterFrameSpriteNames();
        nameToSpriteID._collection = collection;
        nameToSpriteID._nameToSpriteIDs = new Dictionary<string, int>();
        nameToSpriteID._originalSpriteSizes = new Dictionary<string, Vector2>();
        
        // Load the sprite collection
        string data = "SpriteCollections/Characters/" + collection + "_Data/data";
        GameObject collectionDataPrefab = PrefabManager.GetInstance().GetPrefab(data);
        Assertion.AssertNotNull(collectionDataPrefab, "collectionDataPrefab - " + collection);

        tk2dSpriteCollectionData collectionData = collectionDataPrefab.GetComponent<tk2dSpriteCollectionData>();
        // Only the first texture's size is used. UVs are fractions of it, so a span of 0.25 on a
        // 512-pixel texture is 128 pixels.
        float textureWidth = collectionData.textures[0].width;
        float textureHeight = collectionData.textures[0].height;
        float width = 1.0f;
        float height = 1.0f;
        float temp = 1.0f;
        // This ends up as the largest number of sprites in any single frame.
        int maxSpriteCount = 0;

        //Start at 2 because the first two nodes are the hotspots and the animations. The rest are the spriteframes.
        for (int i = 2; i < xmlNodes.Item(0).ChildNodes.Count; i++)
        {
            XmlNode node = xmlNodes.Item(0).ChildNodes[i];
            SpriterFrameData frameData = new SpriterFrameData();
            frameData._frameDataName = node.ChildNodes[0].InnerText;
            int numChildNodesFrame = node.ChildNodes.Count - 1;

            if (numChildNodesFrame > maxSpriteCount)
            {
                maxSpriteCount = numChildNodesFrame;
            }
            
            //Start at 1 because the 1st node is the frame name. The rest are the spriteframes with data.
            for (int j = 1; j < node.ChildNodes.Count; j++)
            {
                XmlNode spriteNode = node.ChildNodes[j];
                SpriterFrameSpriteData spriteData = new SpriterFrameSpriteData();

                // The index is 1-based, because child 0 is the frame name.
                spriteData._index = j;
                spriteData._image = spriteNode.ChildNodes[0].InnerText;
                // 16777215 maps to 1.0 and 0 maps to 0.0.
                spriteData._color = float.Parse(spriteNode.ChildNodes[1].InnerText) / 16777215.0f;   //(2 ^ 24) - 1 = 16777215
                // Alpha is a percentage, so 100 becomes 1.0.
                spriteData._alpha = float.Parse(spriteNode.ChildNodes[2].InnerText) / 100.0f;
                spriteData._angle = float.Parse(spriteNode.ChildNodes[3].InnerText);
                spriteData._xflip = int.Parse(spriteNode.ChildNodes[4].InnerText);
                spriteData._yflip = int.Parse(spriteNode.ChildNodes[5].InnerText);
                spriteData._width = float.Parse(spriteNode.ChildNodes[6].InnerText);
                spriteData._height = float.Parse(spriteNode.ChildNodes[7].InnerText);
                spriteData._x = float.Parse(spriteNode.ChildNodes[8].InnerText);
                spriteData._y = -1.0f * float.Parse(spriteNode.ChildNodes[9].InnerText);

                // The sprite ID and size are worked out only the first time an image is seen in
                // this load, then reused.
                if(!nameToSpriteID._nameToSpriteIDs.ContainsKey(spriteData._image))
                {
                    string[] splitSprName = spriteData._image.Split('\\');

                    if (splitSprName.Length > 0)
                    {
                        //Grab the last name from the sprite and strip the ".png" from it
                        //Mainly to make sure we get the base name
                        string spriName = splitSprName[splitSprName.Length - 1];
                        // This drops the last four characters, so "parts\arm.png" becomes "arm". A
                        // name shorter than four characters throws.
                        spriName = spriName.Substring(0, spriName.Length - 4);

                        // Look up the sprite in the collection by its base name
                        int spriteId = collectionData.GetSpriteIdByName(spriName);
                        // If the name is not in the collection, nothing is stored. The size lookup
                        // below then throws KeyNotFoundException.
                        if (spriteId >= 0)
                        {
                            nameToSpriteID._nameToSpriteIDs.Add(spriteData._image, spriteId);

                            //Handle flipped sprites, width and height get flipped....
                            tk2dSpriteDefinition texInfo = collectionData.spriteDefinitions[spriteId];
                            // For flipped definitions the UV corners are read in the other order,
                            // and the result is swapped so width and height are in unrotated
                            // terms.
                            if (texInfo.flipped)
                            {
                                width = (texInfo.uvs[2].x - texInfo.uvs[0].x) * textureWidth;
                                height = (texInfo.uvs[1].y - texInfo.uvs[0].y) * textureHeight;

                                //Doing a swap of width and height
                                temp = width;
                                width = height;
                                height = temp;
                            }
                            else
                            {
                                width = (texInfo.uvs[1].x - texInfo.uvs[0].x) * textureWidth;
                                height = (texInfo.uvs[2].y - texInfo.uvs[0].y) * textureHeight;
                            }

                            // Sizes are rounded to whole pixels so the scale is not skewed by UV
                            // float error.
                            width = Mathf.Round(width);
                            height = Mathf.Round(height);

                            nameToSpriteID._originalSpriteSizes.Add(spriteData._image, new Vector2(width, height));
                        }
                    }
                }

                float originalWidth = nameToSpriteID._originalSpriteSizes[spriteData._image].x;
                float originalHeight = nameToSpriteID._originalSpriteSizes[spriteData._image].y;

                //Calculate the scale needed for this animation
                spriteData._scaleX = Mathf.Abs(spriteData._width / originalWidth);
                spriteData._scaleY = Mathf.Abs(spriteData._height / originalHeight);

                //Check for flipped sprites
                if (spriteData._width < 0)
                {
                    // Unless it is set here, _xflip keeps the value parsed from the file.
                    spriteData._xflip = -1;

                    //Need to adjust the hotspot because a flip will flip it around...
                    spriteData._x -= 2 * spriterAnimation._frameHotspots[spriteData._image].x * Mathf.Cos(spriteData._angle * Mathf.PI / 180.0f);
                    spriteData._y -= 2 * spriterAnimation._frameHotspots[spriteData._image].x * Mathf.Sin(spriteData._angle * Mathf.PI / 180.0f);
                }
                if (spriteData._height < 0)
                {
                    spriteData._yflip = -1;

                    //Need to adjust the hotspot because a flip will flip it around...
                    spriteData._x -= 2 * spriterAnimation._frameHotspots[spriteData._image].y * Mathf.Sin(spriteData._angle * Mathf.PI / 180.0f);
                    spriteData._y += 2 * spriterAnimation._frameHotspots[spriteData._image].y * Mathf.Cos(spriteData._angle * Mathf.PI / 180.0f);
                }

                // This conversion comes after the flip offsets, because the hotspots are in the
                // same file units as _x and _y.
                spriteData._x = ScreenUtils.ScreenDistanceToWorld(spriteData._x);
                spriteData._y = ScreenUtils.ScreenDistanceToWorld(spriteData._y);

                frameData._frameSprites.Add(spriteData);
            }

            // A repeated frame name throws.
            spriterAnimation._frames.Add(frameData._frameDataName, frameData);
        }
        
        spriterAnimation._spriteCount = maxSpriteCount;

        // An animation with the same name replaces the cached one, while sprite IDs are merged
        // into the collection's existing entry.
        AddSpriterAnimation(spriterAnimation);
        AddFrameSpriteNames(nameToSpriteID);
    }

    public void AddSpriterAnimation(SpriterAnimation sprAnimation)
    {
        if (!_spriterDatabase.ContainsKey(sprAnimation._name))
        {
            _spriterDatabase.Add(sprAnimation._name, sprAnimation);
        }
        else
        {
            _spriterDatabase[sprAnimation._name] = sprAnimation;
        }
    }

    // Saves the image name to its corresponding sprite ID.
    public void AddFrameSpriteNames(SpriterFrameSpriteNames framespr)
    {
        // The first load for a collection stores this object itself. Later loads add only IDs for
        // unseen images, keep the existing IDs, and do not merge _originalSpriteSizes.
        if (!_spriterToTk2D.ContainsKey(framespr._collection))
        {
            _spriterToTk2D.Add(framespr._collection, framespr);
        }
        else
        {
            // Add all the IDs.
            foreach (string s in framespr._nameToSpriteIDs.Keys)
            {
                if (!_spriterToTk2D[framespr._collection]._nameToSpriteIDs.ContainsKey(s))
                {
                    _spriterToTk2D[framespr._collection]._nameToSpriteIDs.Add(s, framespr._nameToSpriteIDs[s]);
                }
            }
        }
    }

    public int GetSpriteID(string collection, string imageName)
    {
        if (_spriterToTk2D.ContainsKey(collection))
        {
            // An image unknown to a loaded collection throws KeyNotFoundException.
            return _spriterToTk2D[collection]._nameToSpriteIDs[imageName];
        }
        else
        {
            Debug.LogError("_spriterToTk2D does not contain " + collection);
            // 0 is returned after logging, and it is also a valid sprite ID.
            return 0;
        }
    }

    public SpriterAnimation GetSpriterAnimation(string spriterName, string collection = "")
    {
        if (collection.Length == 0)
        {
            collection = spriterName;
        }

        // The cache is keyed by spriterName alone, so collection only matters for the first load.
        if (_spriterDatabase.ContainsKey(spriterName))
        {
            return _spriterDatabase[spriterName];
        }
        else
        {
            AddSpriterAnimation(spriterName, collection);

            if (_spriterDatabase.ContainsKey(spriterName))
            {
                return _spriterDatabase[spriterName];
            }
            else
            {
                Debug.LogError("Problem with: " + spriterName);
                return null;
            }
        }
    }
}
