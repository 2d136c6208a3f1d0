using RalviDex.ReusableObject;
using UnityEngine;

/// <summary>
/// Horn shot by BossX2: flies in a straight line from the HornPoint toward the shoot target, and
/// on past it, at the shoot state's speed. It kills the robot on touch unless the shield is on,
/// and goes away when it hits something solid or leaves the level.
/// </summary>
public class BossX2Horn : MonoBehaviour, IReusableObject<ReusableObjectType>
{
    private Vector3 _direction;
    private float _speed;
    private Vector3 _start;
    private float _targetDistance;

    #region Updates

    private void FixedUpdate()
    {
        if (!this.IsActive)
        {
            return;
        }

        // Freezes with the boss while the game is locked.
        if (GameManager.HaveInstance && GameManager.IsLocked)
        {
            return;
        }

        this.transform.position += this._direction * this._speed * Time.deltaTime;

        if (this.IsOutOfBounds())
        {
            this.Deactivate();
        }
    }

    /// <summary>
    /// In gameplay the horn is gone once it is above or below the level, or more than a screen
    /// width away from the camera. Without a game manager (the level editor scene) no bounds are
    /// set, so it is gone once it has flown twice as far as its target.
    /// </summary>
    private bool IsOutOfBounds()
    {
        Vector3 position = this.transform.position;
        if (GameManager.HaveInstance)
        {
            return position.y > GameManager.LevelTop ||
                position.y < GameManager.LevelBottom ||
                Mathf.Abs(position.x - Camera.main.transform.position.x) > GameManager.ScreenWidth;
        }

        return Vector3.Distance(this._start, position) > 2 * this._targetDistance;
    }

    #endregion

    /// <summary>
    /// Launches the horn from where it stands. The angle is the boss's facing, which turns the
    /// sprite; the flight itself aims at the target. A target on the horn's own spot makes it fly
    /// along the facing (the horn art points the opposite way of the angle, as the boss's does).
    /// </summary>
    public void Reset(float speed, float angle, Vector3 target)
    {
        this._speed = speed;
        this._start = this.transform.position;
        this._direction = target - this._start;
        this._targetDistance = this._direction.magnitude;
        if (this._targetDistance > 0)
        {
            this._direction = this._direction.normalized;
        }
        else
        {
            this._direction = new Vector3(-Mathf.Cos(angle * Mathf.PI / 180f), -Mathf.Sin(angle * Mathf.PI / 180f), 0);
            this._targetDistance = 1;
        }

        this.transform.eulerAngles = new Vector3(0, 0, angle);

        // Outside the pool the horn is a fresh clone that nobody has activated yet.
        this.Activate();
    }

    #region Collisions

    private void OnTriggerEnter(Collider other)
    {
        if (!this.IsActive)
        {
            return;
        }

        if (other.tag == "Player")
        {
            if (GameManager.IsShieldOn)
            {
                if (GameManager.FX_ShieldDamage != null)
                {
                    GameManager.FX_ShieldDamage.PlayFX();
                }
                this.transform.SendMessage("KilledByShield", other.transform.position);
            }
            else
            {
                other.GetComponent<Player>().Die();
                this.Deactivate();
            }
            return;
        }

        // The boss, its triggers and targets, nuts and other trigger areas let the horn through;
        // anything solid stops it.
        if (!other.isTrigger && other.GetComponent<BossX2>() == null)
        {
            this.Deactivate();
        }
    }

    /// <summary>
    /// Receiver for the KilledByShield message: the shield breaks the horn.
    /// </summary>
    public void KilledByShield(Vector3 dirPosition)
    {
        if (this.IsActive)
        {
            this.Deactivate();
        }
    }

    #endregion

    #region ReusableObject

    public ReusableObjectType Type
    {
        get
        {
            return ReusableObjectType.BossX2Horn;
        }
    }

    public bool IsActive
    {
        get;
        private set;
    }

    public void Activate()
    {
        this.gameObject.SetActive(true);
        this.IsActive = true;
    }

    /// <summary>
    /// Parks the horn at z = -200 and returns it to the pool, or destroys it when BossX2 made it
    /// from its prefab (no pool).
    /// </summary>
    public void Deactivate()
    {
        this.IsActive = false;
        this.gameObject.SetActive(false);
        this.transform.position = new Vector3(0, 0, -200);
        if (GameManager.ReusableObjectsFactory != null)
        {
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    #endregion
}
