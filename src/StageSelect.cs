using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen script for the stage list of the world chosen in WorldSelect: one button per stage,
/// "Stage01" to "Stage30", each with a "Label" text. Locked stages are disabled; an unlocked stage
/// starts through the loading scene, as a rush world does.
/// </summary>
public class StageSelect : MonoBehaviour
{
    private const int StageButtons = 30;

    private void OnEnable()
    {
        this.Refresh();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.CanBack)
        {
            GameManager.PanelManager.BringIn("WorldSelect", UIPanelManager.MENU_DIRECTION.Backwards);
            GameManager.FX_ButtonBackward.Play();
        }
    }

    /// <summary>
    /// Shows each stage of the chosen world: locked ones say so and cannot be pressed, unlocked
    /// ones show their number, trophy and golden nuts. Buttons past the world's stages are locked.
    /// </summary>
    private void Refresh()
    {
        IDictionary<int, LevelStatistic> levelStatistics = GameManager.LevelManager.LevelStatistics[GameManager.LevelManager.WorldId];
        for (int number = 1; number <= StageButtons; number++)
        {
            Transform button = this.transform.FindChild("Stage" + number.ToString("00"));
            if (button == null)
            {
                continue;
            }

            LevelStatistic levelStatistic;
            bool isUnlocked = levelStatistics.TryGetValue(number, out levelStatistic) && levelStatistic.IsUnlocked;

            button.GetComponent<UIButton>().controlIsEnabled = isUnlocked;
            SpriteText label = button.FindChild("Label").GetComponent<SpriteText>();
            if (isUnlocked)
            {
                string trophy = levelStatistic.Trophy == TrophyType.None ? "no trophy" : levelStatistic.Trophy.ToString();
                label.Text = string.Format("Stage {0}\n{1}\nGolden nuts {2}/3", number, trophy, levelStatistic.GoldenNutsCollected);
            }
            else
            {
                label.Text = string.Format("Stage {0}\nLocked", number);
            }
        }
    }

    /// <summary>
    /// Invoked by a stage button with itself; the stage number is the end of its name.
    /// </summary>
    public void StageClick(UIButton button)
    {
        int number = int.Parse(button.name.Substring("Stage".Length));
        LevelStatistic levelStatistic;
        if (!GameManager.LevelManager.LevelStatistics[GameManager.LevelManager.WorldId].TryGetValue(number, out levelStatistic) ||
            !levelStatistic.IsUnlocked)
        {
            return;
        }

        GameManager.FX_ButtonForward.Play();

        // WorldSelect has already set the world and package; stages are counted from 0 here.
        GameManager.LevelManager.SelectedLevel = number - 1;

        // As in WorldSelectScript: the target scene is saved before loading, so the loading scene
        // can read it after the game manager's objects are destroyed.
        GameManager.DestroyAll();
        PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
        PlayerPrefs.Save();
        Application.LoadLevel("loading");
    }
}
