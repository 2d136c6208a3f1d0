// Stand-in for the sprite part of the Unity 4 sprite & UI toolkit the game was made with: SpriteRoot,
// SpriteBase, AutoSpriteBase, PackedSprite, AutoSprite, UVAnimation and SpriteManager. Nothing is drawn;
// what the scripts rely on is kept: size, colour, draw layer, hidden flag, manager registration and named
// animations that run for their length (one-shots then call the complete delegate).
using UnityEngine;

/// <summary>
/// A named animation: how long one pass lasts (seconds) and whether it loops.
/// </summary>
public class UVAnimation
{
    public string name;
    public float length;
    public bool loop;

    public UVAnimation(string name, float length, bool loop)
    {
        this.name = name;
        this.length = length;
        this.loop = loop;
    }
}

/// <summary>
/// What every sprite and control has: size, colour, draw layer, visibility and its sprite manager.
/// </summary>
public class SpriteRoot : MonoBehaviour
{
    public float width = 1f;
    public float height = 1f;
    public Color color = new Color(1f, 1f, 1f, 1f);
    public int drawLayer;

    private bool _hidden;

    public Color Color
    {
        get { return this.color; }
        set { this.color = value; }
    }

    public bool Managed { get; set; }

    public SpriteManager manager { get; set; }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }

    public void SetDrawLayer(int layer)
    {
        this.drawLayer = layer;
    }

    public void Hide(bool tf)
    {
        this._hidden = tf;
    }

    public bool IsHidden()
    {
        return this._hidden;
    }
}

/// <summary>
/// Runs one animation at a time: Update advances it by Time.deltaTime; a one-shot stops after its length
/// and then calls the complete delegate (GetCurAnim still names it while the delegate runs).
/// </summary>
public class SpriteBase : SpriteRoot
{
    public delegate void AnimCompleteDelegate(SpriteBase sprite);

    private AnimCompleteDelegate _animComplete;
    private float _animTime;
    private bool _animating;

    /// <summary>The animation playing or last played; null at start and after RevertToStatic.</summary>
    protected UVAnimation CurrentAnimation { get; private set; }

    public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
    {
        this._animComplete = del;
    }

    public bool IsAnimating()
    {
        return this._animating;
    }

    /// <summary>Stops where it is; the animation stays the current one.</summary>
    public void StopAnim()
    {
        this._animating = false;
    }

    /// <summary>Stops and goes back to the static frame: no current animation.</summary>
    public void RevertToStatic()
    {
        this._animating = false;
        this.CurrentAnimation = null;
    }

    protected void Play(UVAnimation animation)
    {
        this.CurrentAnimation = animation;
        this._animTime = 0f;
        this._animating = true;
    }

    protected void Update()
    {
        if (!this._animating)
        {
            return;
        }

        UVAnimation animation = this.CurrentAnimation;
        this._animTime += Time.deltaTime;
        if (this._animTime < animation.length)
        {
            return;
        }

        if (animation.loop)
        {
            this._animTime = animation.length > 0f ? this._animTime % animation.length : 0f;
            return;
        }

        this._animating = false;
        if (this._animComplete != null)
        {
            this._animComplete(this);
        }
    }
}

/// <summary>
/// A sprite with a list of named animations. PlayAnim of a name the list lacks plays a blank one-shot of
/// 0.1 s under that name.
/// </summary>
public class AutoSpriteBase : SpriteBase
{
    public const float BlankAnimationLength = 0.1f;

    public UVAnimation[] animations = new UVAnimation[0];

    public void PlayAnim(string name)
    {
        UVAnimation found = null;
        if (this.animations != null)
        {
            foreach (UVAnimation animation in this.animations)
            {
                if (animation != null && animation.name == name)
                {
                    found = animation;
                    break;
                }
            }
        }

        this.Play(found ?? new UVAnimation(name, BlankAnimationLength, false));
    }

    public UVAnimation GetCurAnim()
    {
        return this.CurrentAnimation;
    }
}

/// <summary>A sprite cut from a packed atlas; here only its animations and state matter.</summary>
public class PackedSprite : AutoSpriteBase
{
}

/// <summary>A sprite built from separate frames; same behaviour as PackedSprite here.</summary>
public class AutoSprite : AutoSpriteBase
{
}

/// <summary>
/// Draws many sprites in one batch in the toolkit; here adding a sprite only marks it as managed by it.
/// </summary>
public class SpriteManager : MonoBehaviour
{
    public void AddSprite(SpriteRoot sprite)
    {
        sprite.manager = this;
        sprite.Managed = true;
    }
}
