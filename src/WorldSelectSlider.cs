/*
 * Manages the scrolling world list. Refresh registers every unmanaged sprite, button, progress bar
 * and auto-sprite under the "Mover" child with the shared SpriteManager and assigns draw layers.
 * It then shows each world's lock state, golden nut count and completion. GoToRight and GoToLeft
 * set a target scroll position of 1 or 0, and Update eases the list toward it. Clicks are ignored
 * until the target is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldSelectSlider : MonoBehaviour
{
    private SpriteManager _spriteManager;
    private WorldSelectScript _script;
    private float _lastGoTo;
    /// <summary>
    /// Scroll speed in scroll-position units per second, so crossing the whole list from 0 to 1
    /// takes about half a second.
    /// </summary>
    private float _goToStep = 2f;
    /// <summary>
    /// Target scroll position; null when no movement is in progress.
    /// </summary>
    private float? _goTo;
    private UIScrollList _scrollList;
    private bool _canClick = true;
    private bool _firstOnEnable = true;

    // Use this for initialization
    private void Start()
    {
        _spriteManager = transform.parent.FindChild("SpriteManager").GetComponent<
            SpriteManager>();

        _script = transform.parent.FindChild("Script").GetComponent<WorldSelectScript>();

        _scrollList = GetComponent<UIScrollList>();
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start on the first activation, so the references that
        // Refresh needs are not yet set. Later enables refresh the list.
        if (_firstOnEnable)
        {
            _firstOnEnable = false;
            return;
        }

        Refresh();
    }

    public void Refresh()
    {
        var mover = transform.FindChild("Mover");
        var packedSprites = mover.GetComponentsInChildren<PackedSprite>();
        foreach (var packedSprite in packedSprites)
        {
            // Sprites tagged "NoManager" are left out of the shared SpriteManager.
            if (packedSprite.tag == "NoManager")
            {
                continue;
            }

            // The Managed flag makes registration happen only once per sprite, so repeated calls
            // to Refresh add nothing twice.
            if (!packedSprite.Managed)
            {
                packedSprite.Managed = true;
                packedSprite.manager = _spriteManager;
                _spriteManager.AddSprite(packedSprite);
                packedSprite.SetDrawLayer(4);

                // Icons and golden nut sprites end up on layer 5, above the other packed sprites
                // on layer 4.
                if (packedSprite.name == "Icon" || packedSprite.name == "GoldenNuts")
                {
                    packedSprite.SetDrawLayer(5);
                }
                else
                {
                    packedSprite.SetDrawLayer(4);
                }
            }
        }
        var buttons = mover.GetComponentsInChildren<UIButton>();
        foreach (var button in buttons)
        {
            if (!button.Managed)
            {
                button.Managed = true;
                button.manager = _spriteManager;
                _spriteManager.AddSprite(button);
                button.SetDrawLayer(4);

                // Button clicks are routed to WorldSelectScript, where the GoTo* handlers live.
                button.scriptWithMethodToInvoke = _script;
            }
        }

        var progressBars = mover.GetComponentsInChildren<UIProgressBar>();
        foreach (var progressBar in progressBars)
        {
            if (!progressBar.Managed)
            {
                progressBar.Managed = true;
                progressBar.manager = _spriteManager;
                _spriteManager.AddSprite(progressBar);
                progressBar.SetDrawLayer(5);
            }
        }

        var autoSprites = mover.GetComponentsInChildren<AutoSprite>();
        foreach (var autoSprite in autoSprites)
        {
            if (!autoSprite.Managed)
            {
                autoSprite.Managed = true;
                autoSprite.manager = _spriteManager;
                _spriteManager.AddSprite(autoSprite);
                autoSprite.SetDrawLayer(5);
            }
        }

        var worldList = mover.FindChild("WorldsList");

        // Each key is the index into LevelManager.WorldStatistics for that child button. These
        // indices must match the ones used by the GoTo* methods in WorldSelectScript.
        IList<KeyValuePair<int, Transform>> worldbuttons = new List<KeyValuePair<int, Transform>>();
        worldbuttons.Add(new KeyValuePair<int,Transform>(0, worldList.FindChild("Platform")));
        worldbuttons.Add(new KeyValuePair<int,Transform>(1, worldList.FindChild("World01")));
        worldbuttons.Add(new KeyValuePair<int,Transform>(2, worldList.FindChild("World01Rush")));
        worldbuttons.Add(new KeyValuePair<int,Transform>(3, worldList.FindChild("World02")));
        worldbuttons.Add(new KeyValuePair<int,Transform>(4, worldList.FindChild("World02Rush")));

        foreach (var worldbutton in worldbuttons)
        {
            WorldStatistic worldStatistic = GameManager.LevelManager.WorldStatistics[worldbutton.Key];

            SpriteText completeLabel = worldbutton.Value.transform.FindChild("CompleteLabel").
                GetComponent<SpriteText>();

            SpriteText goldenNutsLabel = worldbutton.Value.transform.FindChild("GoldenNutsLabel").
                GetComponent<SpriteText>();

            PackedSprite goldenNuts = worldbutton.Value.transform.FindChild("GoldenNuts").
                GetComponent<PackedSprite>();


            PackedSprite locker = worldbutton.Value.transform.FindChild("Locker").
                GetComponent<PackedSprite>();

            UIProgressBar battery = worldbutton.Value.transform.FindChild("Battery").
                GetComponent< UIProgressBar>();

            // Locked or unlocked parts are switched by alpha rather than by disabling objects: 1
            // shows a part and 0 hides it.
            if (worldStatistic.IsUnlocked)
            {
                goldenNuts.Color = new Color(1f, 1f ,1f ,1f);
                locker.Color = new Color(1f, 1f ,1f ,0f);

                completeLabel.Text = string.Empty;
                // For example, "3/10" means 3 of the world's 10 golden nuts have been collected.
                goldenNutsLabel.Text = worldStatistic.GoldenNutsCollected + "/" + worldStatistic.GoldenNuts;

                battery.Color = new Color(1f, 1f ,1f ,1f);
                // CompletedPercentage is treated as 0..100, so 75 fills the battery to 0.75.
                battery.Value = worldStatistic.CompletedPercentage /100f;
            }
            else
            {
                goldenNuts.Color = new Color(1f, 1f ,1f ,0f);
                locker.Color = new Color(1f, 1f ,1f ,1f);

                completeLabel.Text = string.Empty;
                goldenNutsLabel.Text = string.Empty;

                battery.Color = new Color(1f, 1f ,1f ,0f);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (_goTo != null)
        {
            var goTo = (float)_goTo;
            var moveTo = goTo - _scrollList.ScrollPosition;
            // The tolerance ends the glide and re-enables clicks once the target is effectively
            // reached.
            if (Mathf.Abs(moveTo) < 0.00001f)
            {
                _goTo = null;
                _canClick = true;
            }
            else
            {
                // Each frame moves at most _goToStep * deltaTime and never past the target. From
                // 0.5 toward 1 with dt 0.02, the list moves 0.04, to 0.54.
                moveTo = Mathf.Sign(moveTo) * Mathf.Min(
                    Mathf.Abs(moveTo), _goToStep * Time.deltaTime);

                _scrollList.ScrollPosition += moveTo;
            }
        }
    }

    public void GoToRight()
    {
        if (! _canClick)
        {
            return;
        }

        // The list has only two stops, 0 and 1. A click toward the end the list is already at does
        // nothing and leaves clicks enabled.
        if (_scrollList.ScrollPosition < 1)
        {
            _goTo = 1;
            _canClick = false;
        }
    }

    public void GoToLeft()
    {
        if (! _canClick)
        {
            return;
        }

        if (_scrollList.ScrollPosition > 0)
        {
            _goTo = 0;
            _canClick = false;
        }
    }
}
