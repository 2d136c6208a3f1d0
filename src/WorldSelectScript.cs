/*
 * Handles the world selection panel. It forwards arrow clicks to the sibling WorldSelectSlider and
 * opens stage select or a rush level for an unlocked world. For a locked world it offers to buy
 * the unlock with nuts. A short delay after each enable keeps Escape from going back immediately,
 * and page views are logged on every enable except the first.
 */
using RalviDex;
using System.Text;
using UnityEngine;

public class WorldSelectScript : MonoBehaviour
{
    private WorldSelectSlider _slider;

    private float _waitToBack;

    private bool _firstOnEnable = true;

    private void OnEnable()
    {
        // Restarting the delay on each enable stops a held or repeated Escape from bouncing
        // straight out of the panel.
        _waitToBack = Constants.WaitToBack;

        if (_firstOnEnable)
        {
            _firstOnEnable = false;
        }
        else
        {
            Google.analytics.logPageView("WorldSelect");
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Needs a sibling named "ScrollList" carrying a WorldSelectSlider.
        _slider = transform.parent.FindChild("ScrollList").GetComponent<WorldSelectSlider>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_waitToBack > 0)
        {
            _waitToBack -= Time.deltaTime;
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.CanBack)
        {
            GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.RIGHT);
            GameManager.FX_ButtonBackward.Play();
        }
    }

    public void RightClick()
    {
        _slider.GoToRight();
        GameManager.FX_ButtonForward.Play();
    }

    public void LeftClick()
    {
        _slider.GoToLeft();
        GameManager.FX_ButtonBackward.Play();
    }

    private void ShowLockedPopup(WorldStatistic worldStatistic)
    {
        var goldenNuts = GameManager.ItemsManager[ItemType.GoldenNut].Quantity;
        // The shortfall in golden nuts is priced at 39 nuts each. Needing 5 with 3 owned gives 2
        // missing and a price of 78 nuts.
        var neededGoldenNuts = worldStatistic.GoldenNutsToUnlock - goldenNuts;

        var neededNuts = neededGoldenNuts * 39;

        var msg = new StringBuilder();
        msg.AppendLine(string.Format(Strings.Get(StringsKeys.WorldUnlockContent),
                                     neededGoldenNuts, Strings.Get(worldStatistic.Name).Replace("\n", " "), neededNuts));

        var quantity = GameManager.ItemsManager[ItemType.Nut].Quantity;
        // A purchase is offered only when the player can afford it; otherwise only an
        // informational Ok popup is queued.
        if (neededNuts <= quantity)
        {
            msg.AppendLine(string.Format(Strings.Get(StringsKeys.WorldUnlockContent2), neededNuts, quantity));

            GameManager.PopupScript.EnqueueShow(new PopupItem
                (
                    Strings.Get(StringsKeys.WorldUnlockTitle),
                    msg.ToString(),
                    StringsKeys.No,
                    () => GameManager.FX_ButtonForward.Play(),
                    StringsKeys.Yes,
                    () =>
                    {
                        GameManager.FX_Achievement.Play();

                        // The unlock and slider refresh happen only if Use reports that the nuts
                        // were actually spent.
                        if (GameManager.ItemsManager[ItemType.Nut].Use(neededNuts))
                        {
                            worldStatistic.Unlock();
                            _slider.Refresh();
                        }
                    },
                    () => { }
                ));
        }
        else
        {
            GameManager.PopupScript.EnqueueShow(new PopupItem
                (
                    Strings.Get(StringsKeys.WorldUnlockTitle),
                    msg.ToString(),
                    StringsKeys.Ok,
                    () => GameManager.FX_ButtonForward.Play(),
                    () => { }
                ));
        }
    }

    /// <summary>
    /// Indices 0 and 1 open stage select when unlocked and do nothing when locked. No unlock popup
    /// is shown for them.
    /// </summary>
    public void GoToPlatform()
    {
        var worldStatistic = GameManager.LevelManager.WorldStatistics[0];
        if (worldStatistic.IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage = worldStatistic.Package;
            GameManager.PanelManager.BringIn("StageSelect", UIPanelManager.MENU_DIRECTION.LEFT);
        }
    }

    public void GoToWorld01()
    {
        var worldStatistic = GameManager.LevelManager.WorldStatistics[1];
        if (worldStatistic.IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage = worldStatistic.Package;
            GameManager.PanelManager.BringIn("StageSelect", UIPanelManager.MENU_DIRECTION.LEFT);
        }
    }

    public void GoToWorld01Rush()
    {
        var worldStatistic = GameManager.LevelManager.WorldStatistics[2];
        if (worldStatistic.IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage =  worldStatistic.Package;
            // Rush worlds skip stage select: level 0 is chosen, managed objects are destroyed and
            // "gameplay" is stored under the GoTo key before the "loading" scene is loaded.
            GameManager.LevelManager.SelectedLevel = 0;

            GameManager.DestroyAll();
            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
            PlayerPrefs.Save();
            Application.LoadLevel("loading");
        }
        else
        {
            ShowLockedPopup(worldStatistic);
        }
    }

    public void GoToWorld02()
    {
        var worldStatistic = GameManager.LevelManager.WorldStatistics[3];
        if (GameManager.LevelManager.WorldStatistics[3].IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            // This method sets WorldId and SelectedPackage to literal values instead of reading
            // them from the world statistic.
            GameManager.LevelManager.WorldId = 3;
            GameManager.LevelManager.SelectedPackage = 2;
            GameManager.PanelManager.BringIn("StageSelect", UIPanelManager.MENU_DIRECTION.LEFT);
        }
        else
        {
            ShowLockedPopup(worldStatistic);
        }
    }

    public void GoToWorld02Rush()
    {
        var worldStatistic = GameManager.LevelManager.WorldStatistics[4];
        if (worldStatistic.IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage = worldStatistic.Package;
            GameManager.LevelManager.SelectedLevel = 0;

            GameManager.DestroyAll();
            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
            PlayerPrefs.Save();
            Application.LoadLevel("loading");
        }
        else
        {
            ShowLockedPopup(worldStatistic);
        }
    }

    private void RateClick()
    {
        // The rating prompt appears until the player accepts. Only the Yes path stores the done
        // flag, so answering No lets it appear again on a later call.
        bool doneRating = PlayerPrefs.GetInt(PlayerPrefsKeys.DoneRating.ToString(), 0) == 1;
        if (!doneRating && Constants.CanShowRating)
        {
            System.Action ok = () =>
            {
                PlayerPrefs.SetInt(PlayerPrefsKeys.DoneRating.ToString(), 1);
                PlayerPrefs.Save();
                Application.OpenURL(Constants.RateUrl);
            };
            GameManager.PopupScript.EnqueueShow(new PopupItem(
                        Strings.Get(StringsKeys.AskRatingTitle),
                        Strings.Get(StringsKeys.AskRatingContent),
                        StringsKeys.No,
                        () => { },
                        StringsKeys.Yes,
                        ok,
                        () => { }));
        }
    }

    public void BackClick()
    {
        GameManager.FX_ButtonBackward.Play();
        GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.RIGHT);
    }
}
