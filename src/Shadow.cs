/*
 * Pooled fading shadow. Once activated, it shrinks by 0.1% and loses 1% of its alpha on every
 * physics step. When its width drops below 0.3, it restores its original size, moves off-screen
 * and returns itself to the factory. Activate records the size that Deactivate restores.
 */
using RalviDex.ReusableObject;
using UnityEngine;

public class Shadow : MonoBehaviour,
    IReusableObject<ReusableObjectType>
{
    private PackedSprite _packedSprite;
    private float _myWidth;
    private float _myHeight;

    private void Start()
    {
    }

    public void SetColor(Color color)
    {
        // Alpha is always set to 0.15 whatever color is passed in. This needs Activate to have run
        // first, since Activate fetches the sprite.
        _packedSprite.Color = new Color(color.r, color.g, color.b, 0.15f);
    }

    private void FixedUpdate()
    {
        if (IsActive)
        {
            _packedSprite.Color = new Color(_packedSprite.Color.r, _packedSprite.Color.g, _packedSprite.Color.b,
                _packedSprite.Color.a*0.99f);
            // For example, a width of 1 needs about ln(0.3)/ln(0.999) ≈ 1203 steps to fall below
            // 0.3.
            _packedSprite.SetSize(_packedSprite.width*0.999f, _packedSprite.height*0.999f);
            if (_packedSprite.width < 0.3f)
            {
                Deactivate();
            }
        }
    }

    public void Activate()
    {
        IsActive = true;
        if (_packedSprite == null)
        {
            _packedSprite = GetComponent<PackedSprite>();
        }
        _myWidth = _packedSprite.width;
        _myHeight = _packedSprite.height;
    }

    public void Deactivate()
    {
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        _packedSprite.SetSize(_myWidth, _myHeight);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
    }

    #region IReusableObject

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.Shadow; }
    }

    public bool IsActive { get; private set; }

    #endregion //IReusableObject
}
