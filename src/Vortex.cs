/*
 * Pooled level exit that shows one of three hedgehogs, chosen from the selected level number mod 3
 * (random when GameManager has no instance). While active, it now and then plays a happy sound
 * when the player is within 20 units, or a sad one when the player is farther away and a jail
 * exists. The hedgehog's animation follows whichever sound is playing and otherwise drifts between
 * two idle animations. Touching it calls ReachHedgehog on the player, and the unlock animation's
 * completion or NoJailVictory keeps the hedgehog happy until Deactivate. Its name, position,
 * rotation and pool type can be saved to a Hashtable, and name, position and rotation restored
 * from one.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;
using Random = UnityEngine.Random;

public class Vortex : MonoBehaviour,
    IHashtableSerializer,
    IReusableObject<ReusableObjectType>
{
    private PackedSprite _sprite;
    /// <summary>
    /// One sprite per hedgehog variant; only the one at index _id is visible.
    /// </summary>
    private PackedSprite[] _hedgehog;
    /// <summary>
    /// Name of the animation last started, which lets PlayHedgehogAnim skip restarting the same
    /// one; cleared by Activate.
    /// </summary>
    private string _hedgehogAnim;
    private bool _hedgehogWin;
    public int _id;
    private Transform _dir;

    /// <summary>
    /// Resolved lazily by name and cached; null while no object named "Player" exists.
    /// </summary>
    private Transform DIR
    {
        get
        {
            if (_dir == null && GameObject.Find("Player") != null)
            {
                _dir = GameObject.Find("Player").transform;
            }

            return _dir;
        }
    }

    private void Start()
    {
        // In any scene other than gameplay, the vortex activates itself on start.
        if (Application.loadedLevelName != "gameplay")
        {
            Activate();
        }
    }

    private void Update()
    {
        // Nothing changes while paused: no sounds and no animation switches.
        if (Time.timeScale == 0)
        {
            return;
        }

        if (IsActive)
        {
            // A chance of about 1 in 2500 per frame, and only while no hedgehog or level-clear
            // sound is already playing.
            if (!GameManager.IsLevelClear && !Constants.IsLowPerformance && DIR != null &&
                Random.value < 0.0004f && GameManager.FX_Hedgehog_Happy != null &&
                !GameManager.FX_Hedgehog_Happy.IsPlaying && !GameManager.FX_Hedgehog_Sad.IsPlaying &&
                !GameManager.FX_LevelCleared.IsPlaying)
            {
                float distance = Vector3.Distance(transform.position, DIR.position);
                if (distance < 20.0f)
                {
                    if (GameManager.FX_Hedgehog_Happy != null)
                    {
                        GameManager.FX_Hedgehog_Happy.PlayFX();
                    }
                }
                else if (GameManager.LevelManager.HaveJail)
                {
                    if (GameManager.FX_Hedgehog_Sad != null)
                    {
                        GameManager.FX_Hedgehog_Sad.PlayFX();
                    }
                }
            }
        }

        // Priority order: won or happy sound first, then sad sound, then leaving happy or sad for
        // a random idle, then a rare swap between idles.
        if (_hedgehogWin || (GameManager.FX_Hedgehog_Happy != null && GameManager.FX_Hedgehog_Happy.IsPlaying))
        {
            PlayHedgehogAnim("happy");
        }
        else if (GameManager.FX_Hedgehog_Sad != null && GameManager.FX_Hedgehog_Sad.IsPlaying)
        {
            PlayHedgehogAnim("sad");
        }
        else if (_hedgehogAnim == "happy" || _hedgehogAnim == "sad")
        {
            if (Random.value < 0.5f)
            {
                PlayHedgehogAnim("idle0");
            }
            else
            {
                PlayHedgehogAnim("idle1");
            }
        }
        else if (_hedgehogAnim == "idle0")
        {
            // About 1 in 2000 frames, so the idle animations change slowly.
            if (Random.value < 0.0005f)
            {
                PlayHedgehogAnim("idle1");
            }
        }
        else if (_hedgehogAnim == "idle1" && Random.value < 0.0005f)
        {
            PlayHedgehogAnim("idle0");
        }
    }

    public void PlayHedgehogAnim(string anim)
    {
        if (_hedgehogAnim != anim)
        {
            _hedgehogAnim = anim;
            _hedgehog[_id].PlayAnim(anim);
        }
    }

    public void Unlock()
    {
        _sprite.PlayAnim("unlock");
    }

    /// <summary>
    /// The hedgehog is chosen before the first-time setup so it is picked again on every reuse. For
    /// example, selected level 7 gives 7 % 3 = 1, which shows the child Hedgehog2.
    /// </summary>
    public void Activate()
    {
        #region OnAwake

        _id = GameManager.HaveInstance
            ? GameManager.LevelManager.SelectedLevel%3
            : Random.Range(0, 3);

        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
            _sprite.SetAnimCompleteDelegate(AnimComplete);
            _hedgehog = new PackedSprite[3];
            for (int i = 0; i < 3; i++)
            {
                _hedgehog[i] = transform.FindChild("Hedgehog" + (i + 1)).GetComponent<PackedSprite>();
            }
        }

        #endregion //OnAwake

        // Clearing the last name forces the idle0 call below to start its animation, even if idle0
        // was playing before deactivation.
        _hedgehogAnim = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            _hedgehog[i].Hide(i != _id);
        }
        
        IsActive = true;

        gameObject.SetActive(true);

        // Without a jail the vortex sprite stays static; with one it plays its idle animation.
        if (!GameManager.LevelManager.HaveJail)
        {
            _sprite.RevertToStatic();
        }
        else
        {
            _sprite.PlayAnim("idle");
        }

        PlayHedgehogAnim("idle0");
    }

    public void NoJailVictory()
    {
        _hedgehogWin = true;
    }

    /// <summary>
    /// Only the end of the unlock animation sets the win flag; other completed animations are
    /// ignored.
    /// </summary>
    private void AnimComplete(SpriteBase sprite)
    {
        if (_sprite.GetCurAnim().name == "unlock")
        {
            _hedgehogWin = true;
        }
    }

    public void Deactivate()
    {
        _hedgehogWin = false;
        _sprite.StopAnim();
        // Stops the visible hedgehog before the pooled object is moved off-screen and disabled.
        _hedgehog[_id].RevertToStatic();
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.SetActive(false);
    }

    #region IReusableObject

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.Vortex; }
    }

    public bool IsActive { get; private set; }

    #endregion //IReusableObject

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.gameObject.GetComponent<Player>().ReachHedgehog();
        }
    }

    #region IHashtableSerializer

    /// <summary>
    /// The getter writes position and Euler rotation as separate float entries, plus the pool type
    /// as an int. The setter reads back name, position and rotation but not the type.
    /// </summary>
    public Hashtable Serialization
    {
        get
        {
            Hashtable hashtable = new Hashtable();
            hashtable["Name"] = name;
            hashtable["X"] = transform.position.x;
            hashtable["Y"] = transform.position.y;
            hashtable["Z"] = transform.position.z;
            hashtable["RotationX"] = transform.eulerAngles.x;
            hashtable["RotationY"] = transform.eulerAngles.y;
            hashtable["RotationZ"] = transform.eulerAngles.z;
            hashtable["ReusableObjectType"] = (int) Type;
            return hashtable;
        }

        set
        {
            Hashtable hashtable = value;
            name = Convert.ToString(hashtable["Name"]);
            transform.position = new Vector3(Convert.ToSingle(hashtable["X"]), Convert.ToSingle(hashtable["Y"]),
                Convert.ToSingle(hashtable["Z"]));
            transform.eulerAngles = new Vector3(Convert.ToSingle(hashtable["RotationX"]),
                Convert.ToSingle(hashtable["RotationY"]), Convert.ToSingle(hashtable["RotationZ"]));
        }
    }

    #endregion //IHashtableSerializer
}
