using RalviDex.ReusableObject;
using UnityEngine;

/// <summary>
/// A pooled piece with no behaviour of its own, such as one dot of a circular saw's track. Its kind
/// is set by whoever makes it; Activate shows it and Deactivate hands it back to the pool.
/// </summary>
public class BasicReusableObject : MonoBehaviour, IReusableObject<ReusableObjectType>
{
    /// <summary>
    /// The pool kind this piece is handed out as; the pool's creator sets it. A field, so that
    /// clones of a prefab keep it.
    /// </summary>
    public ReusableObjectType _reusableObjectType = ReusableObjectType.CircularSawPath;

    #region ReusableObject

    public ReusableObjectType Type
    {
        get
        {
            return this._reusableObjectType;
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
    /// Parks the piece at z = -200 and returns it to the pool, or destroys it when there is no
    /// pool (outside the gameplay scene).
    /// </summary>
    public void Deactivate()
    {
        this.gameObject.SetActive(false);
        this.transform.position = new Vector3(0, 0, -200);
        this.IsActive = false;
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
