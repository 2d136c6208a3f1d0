// Stand-in for the scroll list of the Unity 4 sprite & UI toolkit: UIScrollList and UIListItemContainer.
// Items sit side by side under the list's child "Mover"; ScrollPosition moves "Mover" (and so every
// item) to the left as it grows. One unit of ScrollPosition is one page: the width of viewableArea
// (10 when viewableArea is unset). There is no dragging; scripts set ScrollPosition.
using UnityEngine;

/// <summary>
/// A horizontal list. The first item is centred on the list's origin; each next one follows
/// itemSpacing after the right edge of the one before (an item's width is its sprite's width, else a page).
/// </summary>
public class UIScrollList : MonoBehaviour
{
    public const float DefaultPageWidth = 10f;

    public Vector2 viewableArea;
    public float itemSpacing;

    private float _scrollPosition;
    private int _itemCount;
    private float _itemsRight;

    public float ScrollPosition
    {
        get { return this._scrollPosition; }
        set
        {
            this._scrollPosition = value;
            Transform mover = this.Mover;
            Vector3 position = mover.localPosition;
            mover.localPosition = new Vector3(-value * this.PageWidth, position.y, position.z);
        }
    }

    /// <summary>The child that holds the items, made if the list has none.</summary>
    public Transform Mover
    {
        get
        {
            Transform mover = this.transform.FindChild("Mover");
            if (mover == null)
            {
                mover = new GameObject("Mover").transform;
                mover.parent = this.transform;
                mover.localPosition = new Vector3(-this._scrollPosition * this.PageWidth, 0f, 0f);
            }
            return mover;
        }
    }

    private float PageWidth
    {
        get { return this.viewableArea.x > 0f ? this.viewableArea.x : DefaultPageWidth; }
    }

    private void Awake()
    {
        Transform mover = this.Mover;
    }

    /// <summary>
    /// Adds an object to the end of the list. A prefab (an object not in the scene) is instantiated and its
    /// clone added; an object already in the scene is moved under "Mover" itself. Either way it is active.
    /// </summary>
    public void AddItem(GameObject item)
    {
        if (!EngineHost.Objects.Contains(item))
        {
            item = (GameObject)Object.Instantiate(item);
        }

        SpriteRoot sprite = item.GetComponent<SpriteRoot>();
        float width = sprite != null && sprite.width > 0f ? sprite.width : this.PageWidth;
        float x = this._itemCount == 0 ? 0f : this._itemsRight + this.itemSpacing + width / 2f;
        this._itemCount++;
        this._itemsRight = x + width / 2f;

        item.transform.parent = this.Mover;
        item.transform.localPosition = new Vector3(x, 0f, 0f);
        if (!item.activeSelf)
        {
            item.SetActive(true);
        }
    }

    public void AddItem(UIListItemContainer item)
    {
        this.AddItem(item.gameObject);
    }
}

/// <summary>A list item made of several sprites and controls (its children).</summary>
public class UIListItemContainer : MonoBehaviour
{
}
