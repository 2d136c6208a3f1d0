using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A fresh run of the start program on a fresh save file; the daily bonus is taken for today
    /// unless a test asks for it.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly string _prefs = Path.Combine(Path.GetTempPath(), "robotdir-" + Guid.NewGuid().ToString("N") + ".json");
        protected readonly StringWriter Output = new StringWriter();
        protected readonly Session Game;

        protected GameTest(bool withBonus = false)
        {
            PlayerPrefs.FilePath = this._prefs;
            if (!withBonus)
            {
                PlayerPrefs.SetString(PlayerPrefsKeys.LastBonusDay.ToString(), DateTime.Today.ToString("yyyy-MM-dd"));
            }
            // Managers that live across scenes read the new save afresh.
            GameManager.LevelManager = null;
            GameManager.ItemsManager = null;
            GameManager.SkillsManager = null;
            this.Game = new Session(this.Output);
        }

        protected void Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                this.Game.Execute(line);
            }
        }

        /// <summary>The lines of `show`.</summary>
        protected string Show()
        {
            var before = this.Output.ToString().Length;
            this.Do("show");
            return this.Output.ToString().Substring(before);
        }

        /// <summary>The popup line of `show`, or null when no popup is up.</summary>
        protected string Popup()
        {
            return this.Show().Split('\n').FirstOrDefault(l => l.StartsWith("popup "));
        }

        protected bool Clicked(string path)
        {
            var before = this.Output.ToString().Length;
            this.Do("click " + path);
            return this.Output.ToString().Substring(before).Contains(": pressed");
        }

        protected static string ShownPanel()
        {
            var panels = GameManager.PanelManager.transform;
            for (var i = 0; i < panels.childCount; i++)
            {
                if (panels.GetChild(i).gameObject.activeSelf)
                {
                    return panels.GetChild(i).name;
                }
            }
            return null;
        }

        protected static int Quantity(ItemType item)
        {
            return GameManager.ItemsManager[item].Quantity;
        }

        public void Dispose()
        {
            File.Delete(this._prefs);
        }
    }
}
