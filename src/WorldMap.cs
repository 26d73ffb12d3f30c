/*
 * Rotates the world map about Z between 0 and 19.5 degrees. The angle comes from dragging the map
 * with fling inertia, from the Navigator dial, or from jumping to a town. Awake builds the sky,
 * land, navigator, moon, glow and sparkles from prefabs, and LoadAnimations adds looping ambient
 * animations. Every angle change goes through SetAngle, which also moves the navigator, slides the
 * sky, turns the moon and updates map tutorials when they are enabled. Mouse events go to the
 * navigator first and reach map dragging only when the navigator does not claim them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour
{
    private const float _MIN_ANGLE = 0.0f;
    private const float _MAX_ANGLE = 19.5f;
    private const float _MIN_SKY_X = -2.16f;
    private const float _MAX_SKY_X = 0.0f;
    /// <summary>
    /// Per-frame multiplier applied to the fling speed.
    /// </summary>
    private const float _DECCELERATE = 0.997f;
    /// <summary>
    /// Degrees of map rotation per world unit of horizontal drag.
    /// </summary>
    private const float _DEGREE_PER_WORLD = 9.0f;
    private const float _SPEED_MULTIPLIER = 30.0f;

    /// <summary>
    /// Number of recent pointer x samples kept to measure fling speed.
    /// </summary>
    private const int _X_POSITION_LIMIT = 20;

    private const float _MIN_ANGLE_MOON = 0f;
    private const float _MAX_ANGLE_MOON = 12f;
    
    private float _startAngle = 0;
    private bool _mapHeld = false;
    private float _speed = 0.0f;
    private float _mouseDownX = 0.0f;
    private float _direction = 1.0f;
    
    private List<float> _lastMouseXPositions = new List<float>();
    
    private GameObject _sky;
    private GameObject _landmass;
    private GameObject _moon;
    private GameObject _moonParent;
    private GameObject _worldAnimations;
    private GameObject _oceanAnimations;
    private List<SpriterAnimatedSprite> _spriterAnimations;
    private Navigator _navigator;
    /// <summary>
    /// Resting map angle for each town, indexed by town ID minus one.
    /// </summary>
    private List<float> _townAngles = new List<float>();

    private Vector3 _axis = new Vector3(0.0f, 0.0f, 1.0f);

    private void Awake()
    {
        _startAngle = 0f;
        _mapHeld = false;
        _speed = 0.0f;
        _mouseDownX = 0.0f;
        _direction = 1.0f;
        
        if(_spriterAnimations == null)
        {
            _spriterAnimations = new List<SpriterAnimatedSprite>();
        }

        _spriterAnimations.Clear();

        /// Init objects
        for(int i = 1; i <= 4; ++i)
        {
            // Any of cloud1 to cloud4 that exists gets a Clouds component; missing ones are
            // skipped without stopping the loop.
            string cloudName = "cloud" + i.ToString();
            Transform cloudParentTransform = this.gameObject.transform.FindChild(cloudName);
            if(cloudParentTransform != null)
            {
                cloudParentTransform.gameObject.AddComponent<Clouds>();
            }
        }

        _sky = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/sky"));
        // Sky, navigator, moon, glow and sparkles are parented to this object's parent so they do
        // not turn with the map; only the landmass and the animation groups are children that
        // rotate.
        _sky.transform.parent = this.gameObject.transform.parent;

        _landmass = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/land"));
        AddChild(_landmass);

        GameObject navigator = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/navigator"));
        navigator.transform.parent = this.gameObject.transform.parent;
        _navigator = navigator.AddComponent<Navigator>(); 

        { /// Moon
            _moon = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/moon"));

            SpriterAnimatedSprite moonGlow = new SpriterAnimatedSprite("map_vfx", "map_vfx");
            moonGlow._gameObject.transform.parent = _moon.transform;
            moonGlow._gameObject.transform.position = new Vector3(-0.02f, 0.47f, -0.01f);
            moonGlow.PlayRandomFrame("moon_glow", true);
            _spriterAnimations.Add(moonGlow);

            _moonParent = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/MoonParent"));
            _moon.transform.parent = _moonParent.transform;
            _moonParent.transform.parent = this.gameObject.transform.parent;
        }

        GameObject morningGlow = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/map_glow")); 
        morningGlow.transform.parent = this.gameObject.transform.parent;

        GMParticles morningSparkles = new GMParticles("morning_sparkles");
        morningSparkles._gameObject.transform.parent = this.gameObject.transform.parent;
        morningSparkles._gameObject.transform.position = new Vector3(0, 0.85f, -0.0001f);
        morningSparkles.Play(); 
        
        // Set up angles for each town
        _townAngles.Clear();
        // Entries for towns 1 to 10. SetTownAngle never reads the first entry.
        _townAngles.Add(0f);
        _townAngles.Add(0f);
        _townAngles.Add(1.2f);
        _townAngles.Add(3.4f);
        _townAngles.Add(8.8f);
        _townAngles.Add(15.0f);
        _townAngles.Add(15f);
        _townAngles.Add(19f);
        _townAngles.Add(19.5f);
        _townAngles.Add(19.5f);
    }

    public void AddChild(GameObject childObject)
    {
        childObject.transform.parent = this.gameObject.transform;
    }
    
    public void LoadAnimations()
    {
        _worldAnimations = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/mapSpriters"));
        
        // The name of each child of the mapSpriters prefab is the animation it plays. The
        // animation is attached at the child's origin with no rotation of its own.
        int childrenCount = _worldAnimations.transform.childCount;
        for(int i = 0; i < childrenCount; i++)
        {
            GameObject spriter = _worldAnimations.transform.GetChild(i).gameObject;
            
            string animName = spriter.name;
            
            SpriterAnimatedSprite animation = new SpriterAnimatedSprite("world_map", "map_vfx");
            animation.PlayRandomFrame(animName, true);
            animation._gameObject.transform.parent = spriter.transform;
            animation._gameObject.transform.localPosition = Vector3.zero;
            animation._gameObject.transform.localRotation = Quaternion.AngleAxis(0, new Vector3(0.0f, 0.0f, 1.0f));
            _spriterAnimations.Add(animation);
            
            // Fish ripples also bob slowly around their spot.
            if(animName == "fish_ripple")
            {
                BobbleEffect later = animation._gameObject.AddComponent<BobbleEffect>();
                later._speed = 0.008f;
                later._offset = 0.015f;
                later.StartRandomMovement();
            }
        }
        AddChild(_worldAnimations);
        
        _oceanAnimations = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/map_vfx"));
        childrenCount = _oceanAnimations.transform.childCount;
        for(int i = 0; i < childrenCount; i++)
        {
            GameObject spriter = _oceanAnimations.transform.GetChild(i).gameObject;
            
            string animName = spriter.name;
            
            SpriterAnimatedSprite animation = new SpriterAnimatedSprite("map_vfx", "map_vfx");
            animation.PlayRandomFrame(animName, true);
            animation._gameObject.transform.parent = spriter.transform;
            animation._gameObject.transform.localPosition = Vector3.zero;
            animation._gameObject.transform.localRotation = Quaternion.AngleAxis(0, new Vector3(0.0f, 0.0f, 1.0f));
            _spriterAnimations.Add(animation);
        }
        AddChild(_oceanAnimations);
        
        if(_landmass != null)
        {
            // Children trash4 to trash14 of the landmass bob if they exist; absent ones are
            // skipped.
            for(int i = 4; i <= 14; ++i)
            {
                Transform childTransform = _landmass.transform.FindChild("trash" + i);
        
                if(childTransform != null)
                {
                    BobbleEffect effect = childTransform.gameObject.AddComponent<BobbleEffect>();
                    effect._speed = 0.009f;
                    effect._offset = 0.015f;
                    effect.StartRandomMovement();
                }
            }
        }
    }
    
    public void MouseDown(float x, float y)
    {
        // Navigator
        if(_navigator.MouseDown(x, y))
        {
            StopSlowDown();
            return;
        }

        // In navigator
        if(_navigator.InNavigator())
        {
            StopSlowDown();
            float ratio = _navigator.GetAngleRatio();
            float angle = ratio * _MAX_ANGLE;
            SetAngle(angle);
            return;
        }

        Quaternion rot = this.gameObject.transform.localRotation;
        // SetAngle keeps the rotation within 0 to 19.5 degrees, so the Euler z read here stays in
        // that range.
        _startAngle = rot.eulerAngles.z;
        _mouseDownX = x;
        _mapHeld = true;
        _speed = 0.0f;
        // Drops samples from any earlier drag so the fling speed only reflects this one.
        _lastMouseXPositions.Clear();
    }

    public bool MouseMove(float x, float y)
    {
        // Navigator
        _navigator.MouseMove(x, y);
        // While the dial is dragged it drives the map: ratio × 19.5 degrees.
        if(_navigator.IsDragged())
        {
            float ratio = _navigator.GetAngleRatio();
            float angle = ratio * _MAX_ANGLE;
            SetAngle(angle);
            return true;
        }

        // In navigator
        if(_navigator.InNavigator())
        {
            return true;
        }

        // Map
        if(_mapHeld)
        {
            UpdateMouseAngle(x);
            UpdateMouseXPositions(x);
        }

        return _mapHeld;
    }

    public void MouseUp(float x, float y)
    {
        // Navigator
        if(_navigator.MouseUp(x, y))
        {
            return;
        }

        // Map
        if(_mapHeld)
        {
            UpdateMouseAngle(x);
            // Starts the fling from the recent motion.
            SetupSlowDown(x);
        }
        _mapHeld = false;
    }

    private void UpdateMouseXPositions(float x)
    {
        // Keeps at most the last 20 x positions, dropping the oldest first.
        if(_lastMouseXPositions.Count < _X_POSITION_LIMIT)
        {
            _lastMouseXPositions.Add(x);
        }
        else
        {
            _lastMouseXPositions.RemoveAt(0);
            _lastMouseXPositions.Add(x);
        }
    }

    private void SetupSlowDown(float x)
    {
        float meanX = 0f;
        // Speed is the world distance between the mean of recent samples and the release point,
        // times 30. A 0.5-unit gap gives 15 degrees per second. With no samples the press point is
        // used as the mean.
        if(_lastMouseXPositions.Count > 0)
        {
            for(int i = 0; i < _lastMouseXPositions.Count; ++i)
            {
                meanX += _lastMouseXPositions[i];
            }
            meanX /= _lastMouseXPositions.Count;
        }
        else
        {
            meanX = _mouseDownX;
        }

        _speed = Mathf.Abs(ScreenUtils.ScreenDistanceToWorld(meanX - x) * _SPEED_MULTIPLIER);
        
        // Releasing to the right of the press point turns the map back toward 0, matching
        // UpdateMouseAngle, where moving right lowers the angle.
        _direction = 1f;
        if(_mouseDownX < x)
        {
            _direction = -1.0f;
        }
 
        _lastMouseXPositions.Clear();
    }
    
    public void StopSlowDown()
    {
        _speed = 0.0f;
        _direction = 1f;
    }

    private void UpdateMouseAngle(float x)
    {
        // Moving left raises the angle. For example, dragging 0.5 world units left from the press
        // adds 4.5 degrees to the start angle.
        float distance = ScreenUtils.ScreenDistanceToWorld(_mouseDownX - x);
        float angle = _startAngle + distance*_DEGREE_PER_WORLD;
        SetAngle(angle);
    }

    private void SetAngle(float angle)
    {
        angle = Mathf.Clamp(angle, _MIN_ANGLE, _MAX_ANGLE);
        this.gameObject.transform.localRotation = Quaternion.AngleAxis(angle, _axis);

        // The 0–1 ratio keeps the dial, the sky and the moon in step with the map.
        float ratio = angle / _MAX_ANGLE;
        _navigator.SetAngleFromMap(ratio);
        UpdateSkyPosition(ratio);
        UpdateMoonRotation(ratio);

        if(WorldMapManager.GetInstance()._withMapTutorial)
        {
            WorldMapManager.GetInstance().UpdateWorldTutorials();
        }
    }

    public void SetTownAngle(int townID)
    {
        // Town 2 maps to index 1, which is 0°. Town 1 and IDs beyond the table leave the angle
        // unchanged.
        int index = townID - 1;
        if(index > 0 && index < _townAngles.Count)
        {
            SetAngle(_townAngles[index]);
        }
    }

    public float GetAngle()
    {
        // Returns the z component of the rotation quaternion rather than an angle in degrees.
        return this.gameObject.transform.localRotation.z;
    }

    private void UpdateSkyPosition(float ratio)
    {
        Vector3 p = _sky.transform.position;
        // This works out to x = -2.16 × ratio: the sky sits at 0 when the map is at 0° and at
        // -2.16 at 19.5°.
        p.x = _MIN_SKY_X + (1f - ratio)*_MIN_SKY_X*-1;
        _sky.transform.position = p; 
    }

    private void UpdateMoonRotation(float ratio)
    {
        // The moon turns from 0 to 12 degrees, in the opposite direction to the map.
        float value = _MIN_ANGLE_MOON + ratio*_MAX_ANGLE_MOON;
        _moonParent.transform.localRotation = Quaternion.AngleAxis(-1f*value, _axis);
    }

    private void Update()
    {
        // The fling continues while speed exceeds the frame time. Speed is in degrees per second;
        // at 30 and 60 fps the first step is 0.5°, then it shrinks by 0.3% each frame. Reaching
        // either limit stops it.
        if(_speed > Time.deltaTime)
        {
            float distance = _speed * Time.deltaTime;
            Quaternion rot = this.gameObject.transform.localRotation;
            float angle = rot.eulerAngles.z + distance * _direction;
            if(angle <= _MIN_ANGLE)
            {
                angle = _MIN_ANGLE;
                _speed = 0;
            }
            else if(angle >= _MAX_ANGLE)
            {
                angle = _MAX_ANGLE;
                _speed = 0;
            }
            SetAngle(angle);
            _speed *= _DECCELERATE;
        }
        
        UpdateAnimations();
    }
    
    private void UpdateAnimations()
    {
        if(_spriterAnimations == null)
        {
            return;
        }

        for(int i = 0; i < _spriterAnimations.Count; ++i)
        {
            _spriterAnimations[i].Update();
        }
    }
}
