/*
 * Drives a collectible nut that is pulled toward the player once the player enters its trigger
 * sphere, and scores it on arrival. Activate resets it and sets the magnet radius, and
 * OnTriggerEnter locks the target. FixedUpdate then accelerates it toward the target, and Collect
 * scores it and calls Deactivate. Deactivate either returns it to the reusable-object factory or
 * destroys it. Its kind (plain or golden A/B/C) comes from its tag and the last character of its
 * name, and the Serialization property turns position and rotation to and from a Hashtable.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

public class Nut : MonoBehaviour, IHashtableSerializer, IReusableObject<ReusableObjectType>
{
    private PackedSprite _sprite;
    private SphereCollider _sphereCollider;
    private Transform _toFollow;
    private float _speed;
    private Transform _mainCamera;
    private bool _isHidden;

    /// <summary>
    /// A "Nut" tag wins; otherwise the final character of the object name selects the golden
    /// variant, so "SomethingB" gives GoldenNutB, and any other ending throws.
    /// </summary>
    public ReusableObjectType Type
    {
        get
        {
            if (gameObject.tag == "Nut")
            {
                return ReusableObjectType.Nut;
            }

            switch (gameObject.name[gameObject.name.Length - 1])
            {
                case 'A': return ReusableObjectType.GoldenNutA;
                case 'B': return ReusableObjectType.GoldenNutB;
                case 'C': return ReusableObjectType.GoldenNutC;
                default:
                    throw new Exception("not implemented");
            }
        }
    }

    public bool IsActive
    {
        get;
        private set;
    }

    private void Start()
    {
        // In scenes other than "gameplay" the nut activates itself on Start.
        if (Application.loadedLevelName != "gameplay")
        {
            Activate();
        }
    }

    private void FixedUpdate()
    {
        if (IsActive && _toFollow != null)
        {
            var localPos = transform.position;
            var charPos = _toFollow.position;

            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so speed
            // grows by NutAcc per second of simulated time.
            float deltaTime = Time.deltaTime;
            var direction = (charPos - localPos).normalized;
            _speed += Constants.NutAcc * deltaTime;

            float step = _speed * deltaTime;

            // Snapping when the remaining distance is shorter than one step prevents overshooting
            // and oscillating around the target. For example, speed 5 and dt 0.02 give a step of
            // 0.1, so a gap of 0.08 snaps and collects.
            if (Vector3.Distance(localPos, charPos) < step)
            {
                transform.position = charPos;
                Collect();
            }
            else
            {
                transform.position += direction * step;
            }
        }
    }


    /// <summary>
    /// Resets the nut for reuse: clears any follow target, restores the magnet trigger radius and
    /// zeroes the speed so the pull restarts from rest. Components are fetched only once and then
    /// cached.
    /// </summary>
    public void Activate()
    {
        _toFollow = null;
        gameObject.SetActive(true);
        IsActive = true;
        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
        }
        if (_sphereCollider == null)
        {
            _sphereCollider = GetComponent<SphereCollider>();
        }

        if (_mainCamera == null)
        {
            _mainCamera = Camera.main.transform;
        }

        _sphereCollider.radius = Constants.MagnetRadius;

        _speed = 0;

        _sprite.Hide(false);
        _isHidden = false;
        _sprite.SetDrawLayer(_sprite.drawLayer);

        PlayAnim();
    }

    private void PlayAnim()
    {
        // Without a GameManager instance, no level statistics can be read, so every nut just
        // idles.
        if (!GameManager.HaveInstance)
        {
            _sprite.PlayAnim("idle");
            return;
        }

        switch (Type)
        {
            case ReusableObjectType.Nut: _sprite.PlayAnim("idle"); break;
            case ReusableObjectType.GoldenNutA: 
                // A golden nut whose flag is already set in the level statistic plays "inv"
                // instead of "idle".
                _sprite.PlayAnim((GameManager.LevelManager.LevelStatistic.GoldenNutA) ? "inv" : "idle"); 
                break;
            case ReusableObjectType.GoldenNutB: 
                _sprite.PlayAnim((GameManager.LevelManager.LevelStatistic.GoldenNutB) ? "inv" : "idle"); break;
            case ReusableObjectType.GoldenNutC: 
                _sprite.PlayAnim((GameManager.LevelManager.LevelStatistic.GoldenNutC) ? "inv" : "idle"); break;
        }
    }

    public void Deactivate()
    {
        _sprite.RevertToStatic();
        _sprite.Hide(true);
        // The nut is hidden and parked far off-screen before it is handed back or destroyed.
        transform.position = new Vector3(0, 0, -200);

        IsActive = false;
        _isHidden = true;
        if (GameManager.ReusableObjectsFactory != null)
        {
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        // Only the first player contact sets the target. The trigger then shrinks to 0.01.
        if (collider.tag == "Player" && _toFollow == null)
        {
            _toFollow = collider.gameObject.transform;
            _sphereCollider.radius = 0.01f;
        }
    }

    private void Collect()
    {
        if (GameManager.FX_Nuts != null)
        {
            GameManager.FX_Nuts.PlayFX();
        }

        // This branch tests the object name, whereas Type tests the tag. Golden nuts are scored by
        // their last name character.
        if (gameObject.name == "Nut")
        {
            GameManager.Score.CollectNut();
        }
        else
        {
            switch (gameObject.name[gameObject.name.Length - 1])
            {
                case 'A': GameManager.Score.CollectGoldenNutA(); break;
                case 'B': GameManager.Score.CollectGoldenNutB(); break;
                case 'C': GameManager.Score.CollectGoldenNutC(); break;
            }
        }
        Deactivate();
    }

    public Hashtable Serialization
    {
        get
        {
            Hashtable dado = new Hashtable();
            dado["Name"] = name;
            dado["X"] = transform.position.x;
            dado["Y"] = transform.position.y;
            dado["Z"] = transform.position.z;
            dado["RotationX"] = transform.eulerAngles.x;
            dado["RotationY"] = transform.eulerAngles.y;
            dado["RotationZ"] = transform.eulerAngles.z;
            dado["ReusableObjectType"] = (int)Type;

            return dado;
        }
        set
        {
            // Reads back the name, position and rotation; the ReusableObjectType entry written by
            // the getter is not applied here. Convert accepts any boxed numeric type for the
            // coordinates.
            Hashtable dado = value;
            name = Convert.ToString(dado["Name"]);
            transform.position = new Vector3(Convert.ToSingle(dado["X"]), Convert.ToSingle(dado["Y"]), Convert.ToSingle(dado["Z"]));
            transform.eulerAngles = new Vector3(Convert.ToSingle(dado["RotationX"]), Convert.ToSingle(dado["RotationY"]), Convert.ToSingle(dado["RotationZ"]));
        }
    }
}
