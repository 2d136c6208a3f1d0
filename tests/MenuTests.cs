/*
 * Drives the menu scene through GameTest's click, key, panel and wait commands, then checks which
 * panel is shown, the popup's text, saved PlayerPrefs values and the managers' state. The nut
 * checks only add up if a test starts with no nuts: each test adds an exact amount and expects a
 * known remainder.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu, played through the "menu" scene of the start program.
    /// </summary>
    public class MenuTests : GameTest
    {
        [Fact]
        public void SoundToggleSavesMuteAndSetsTheVolume()
        {
            // Clicked reports whether the click landed. The first click mutes, so IsMute must be
            // saved as 1 and the listener volume must drop to 0.
            Assert.True(this.Clicked("Title/SoundButton"));
            // The default passed to GetInt is the opposite of the expected value, so a missing key
            // fails the assertion instead of passing by chance.
            Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0));
            Assert.Equal(0f, AudioListener.volume);

            // A second click toggles back: IsMute is saved as 0 and the volume returns to 1. The
            // default of 1 again makes a missing key fail.
            Assert.True(this.Clicked("Title/SoundButton"));
            Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 1));
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void PlayStaysShutByTheLicenceCheck()
        {
            // The licence flag is set here, so pressing Play must leave the Title panel in place
            // after half a second.
            Assert.True(GameManager.IsPirated);
            this.Do("click Title/PlayButton", "wait 0.5");
            Assert.Equal("Title", ShownPanel());
        }

        [Fact]
        public void CreditsOpenAndEscapeGoesBack()
        {
            this.Do("click Title/CreditsButton", "wait 0.5");
            Assert.Equal("Credits", ShownPanel());
            this.Do("key Escape", "wait 0.5");
            Assert.Equal("Title", ShownPanel());
        }

        [Fact]
        public void EscapeOnTitleAsksAndYesQuits()
        {
            // The first wait lets the title settle before Escape. The popup text lists its buttons
            // from left to right, so Yes is the right button.
            this.Do("wait 0.5", "key Escape", "wait 1");
            Assert.Contains("LeftButton=No | RightButton=Yes", this.Popup());
            this.Do("click Popup/RightButton", "wait 2");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void WorldSelectSlidesAndEntersAnUnlockedWorld()
        {
            // Each press of RightButton moves the world scroll list one page, so one press leaves
            // it at position 1.
            this.Do("panel WorldSelect", "wait 0.5", "click WorldSelect/RightButton", "wait 1");
            Assert.Contains("WorldSelect/ScrollList position=1", this.Show());

            this.Do("click WorldSelect/World01", "wait 0.5");
            Assert.Equal("StageSelect", ShownPanel());
            // Entering World01 must select world 1 and package 1 before the stage select opens.
            Assert.Equal(1, GameManager.LevelManager.WorldId);
            Assert.Equal(1, GameManager.LevelManager.SelectedPackage);
        }

        [Fact]
        public void ALockedWorldShowsItsPriceAndIsUnlockedWithNuts()
        {
            // World 1 Rush needs 60 golden nuts, 39 nuts each.
            this.Do("panel WorldSelect", "wait 0.5", "click WorldSelect/World01Rush", "wait 1");
            // With no nuts, the popup offers only an Ok button: a notice rather than a purchase
            // prompt.
            Assert.Contains("CenterButton=Ok", this.Popup());
            this.Do("click Popup/CenterButton", "wait 1");

            // Here 60 × 39 = 2340 nuts, exactly the price, so after the purchase the count must be
            // 0.
            GameManager.ItemsManager[ItemType.Nut].Add(60 * 39);
            this.Do("click WorldSelect/World01Rush", "wait 1");
            Assert.Contains("RightButton=Yes", this.Popup());
            this.Do("click Popup/RightButton", "wait 1");

            Assert.Equal(0, Quantity(ItemType.Nut));
            // World01Rush is entry 2 in WorldStatistics, after the Platform and World01 entries.
            Assert.True(GameManager.LevelManager.WorldStatistics[2].IsUnlocked);
        }

        [Fact]
        public void StoreBuysAShieldPackWithNutsAndRefusesWhenShort()
        {
            // With 60 nuts, one bundle must leave 10, so the bundle costs 50. The shield count 1 +
            // 3 means one shield at the start plus three from the bundle.
            GameManager.ItemsManager[ItemType.Nut].Add(60);
            this.Do("click Title/StoreButton", "wait 0.5", "click Store/ShieldButton", "wait 0.5");
            Assert.Equal("Store", ShownPanel());

            Assert.True(this.Clicked("ShieldScrollList/Bundle01Panel/BuyButton"));
            Assert.Equal(10, Quantity(ItemType.Nut));
            Assert.Equal(1 + 3, Quantity(ItemType.Shield));

            // A second buy with only 10 nuts must show the shortage popup and leave both counts
            // unchanged.
            this.Do("click ShieldScrollList/Bundle01Panel/BuyButton", "wait 1");
            Assert.Contains("Not enough nuts", this.Popup());
            Assert.Equal(10, Quantity(ItemType.Nut));
            Assert.Equal(4, Quantity(ItemType.Shield));
        }

        [Fact]
        public void StoreUpgradesTheMagnet()
        {
            var magnet = GameManager.SkillsManager[SkillType.MagnetArea];
            // The price is read before buying, so exactly that many nuts are added. One upgrade
            // must then take the skill to 1 point and leave no nuts.
            var price = magnet.Price.Value;
            GameManager.ItemsManager[ItemType.Nut].Add(price);
            this.Do("click Title/StoreButton", "wait 0.5", "click Store/MagnetButton", "wait 0.5", "click StoreMagnet/UpgradeButton");

            Assert.Equal(1, GameManager.SkillsManager[SkillType.MagnetArea].Points);
            Assert.Equal(0, Quantity(ItemType.Nut));
        }

        [Fact]
        public void ANutPackPurchaseFailsUnpaid()
        {
            // No payment completes here, so the localized purchase-failed title must appear, no
            // nuts must arrive and BoughtNuts must not be set to 1.
            this.Do("click Title/StoreButton", "wait 0.5", "click Store/NutButton", "wait 0.5",
                "click NutsScrollList/Bundle01Panel/BuyButton", "wait 1");
            Assert.Contains(Strings.Get(StringsKeys.PurchaseFailedTitle), this.Popup());
            Assert.Equal(0, Quantity(ItemType.Nut));
            Assert.NotEqual(1, PlayerPrefs.GetInt(PlayerPrefsKeys.BoughtNuts.ToString(), 0));
        }
    }
}
