/*
 * Runs the level-clear results panel. Start caches the panel's labels and sprites and hides the
 * panel. Each later activation (OnEnable) resets the labels to the saved bests, counts the play,
 * and may queue a popup or handle an interstitial ad. Update then counts agility, nuts and
 * efficiency into a running total, checks that total against GameManager.Score, marks a new best
 * total, switches the golden nut sprites, and counts the clock up to the time spent. The trophy
 * sprite can only move up while the total rises. Buttons or input move on to the next level, a
 * replay or the menu, and each social post can be sent once per showing.
 */
using System;
using UnityEngine;

public class LevelClearScript : MonoBehaviour
{
	/// <summary>
	/// Base counting rate. Update multiplies it by 50 and deltaTime, so at 60 fps (dt about 0.0167)
	/// each frame adds (int)(4*50*0.0167) = 3 points.
	/// </summary>
	private const int Step = 4;

	/// <summary>
	/// Unity calls OnEnable before Start on an active object. This flag makes that first OnEnable
	/// return before it touches fields that Start has not cached yet.
	/// </summary>
	private bool _isFirstUpdate = true;

	/// <summary>
	/// Set back to true in OnEnable and cleared by the first post, so each network gets one post
	/// per showing.
	/// </summary>
	private bool _canDoTwitter;

	private bool _canDoFacebook;

	private SpriteText _nutsLabel;

	private SpriteText _timeLabel;

	private SpriteText _platformsLabel;

	private SpriteText _totalLabel;

	private SpriteText _bestTotalLabel;

	private SpriteText _clockLabel;

	private SpriteText _bestClockLabel;

	private PackedSprite _goldenNutA;

	private PackedSprite _goldenNutB;

	private PackedSprite _goldenNutC;

	private PackedSprite _trophy;

	private PackedSprite _clockEffect;

	private PackedSprite _totalScoreEffect;

	/// <summary>
	/// Highest trophy shown during this showing. SetTrophy ignores any trophy that does not rank
	/// above it.
	/// </summary>
	private TrophyType _myTrophy;

	/// <summary>
	/// Value the current counting state has reached. State 6 holds milliseconds here, not points.
	/// </summary>
	private int _counter;

	/// <summary>
	/// Sum shown in the total label. Each counting state trims its last-frame overshoot, so the
	/// total ends at the exact sum of the three scores.
	/// </summary>
	private int _runningTotal;

	/// <summary>
	/// Index of the step that Update runs; 0 means idle.
	/// </summary>
	private int _state;

	/// <summary>
	/// Static, so it counts plays across instances. It goes up on every OnEnable except the skipped
	/// first one, and ShowAds uses it to pick a slot.
	/// </summary>
	private static int PlayedTimes { get; set; }

	void Start()
	{
		// Registers the panel before the panel deactivates itself at the end of Start, so
		// GameManager can still reach it while it is hidden.
		GameManager.LevelClearScript = this;
		// The lookups rely on fixed child names under LeftPanel and RightPanel of the parent. A
		// renamed child makes FindChild return null and this line throw.
		this._nutsLabel = transform.parent.FindChild("LeftPanel").FindChild("NutsLabel").GetComponent<SpriteText>();
		this._timeLabel = transform.parent.FindChild("LeftPanel").FindChild("TimeLabel").GetComponent<SpriteText>();
		this._platformsLabel = transform.parent.FindChild("LeftPanel").FindChild("PlatformsLabel").GetComponent<SpriteText>();
		this._totalLabel = transform.parent.FindChild("LeftPanel").FindChild("TotalLabel").GetComponent<SpriteText>();
		this._bestTotalLabel = transform.parent.FindChild("LeftPanel").FindChild("BestTotalLabel").GetComponent<SpriteText>();
		this._clockLabel = transform.parent.FindChild("RightPanel").FindChild("ClockLabel").GetComponent<SpriteText>();
		this._bestClockLabel = transform.parent.FindChild("RightPanel").FindChild("BestClockLabel").GetComponent<SpriteText>();
		this._goldenNutA = transform.parent.FindChild("RightPanel").FindChild("GoldenNutA").GetComponent<PackedSprite>();
		this._goldenNutB = transform.parent.FindChild("RightPanel").FindChild("GoldenNutB").GetComponent<PackedSprite>();
		this._goldenNutC = transform.parent.FindChild("RightPanel").FindChild("GoldenNutC").GetComponent<PackedSprite>();
		this._trophy = transform.parent.FindChild("RightPanel").FindChild("Trophy").GetComponent<PackedSprite>();
		this._clockEffect = transform.parent.FindChild("RightPanel").FindChild("ClockEffect").GetComponent<PackedSprite>();
		// The completion callback hides the flash sprite once its effect animation ends, so each
		// record flash plays a single time.
		this._clockEffect.SetAnimCompleteDelegate(this.EffectClockAnimComplete);
		this._totalScoreEffect = transform.parent.FindChild("LeftPanel").FindChild("TotalScoreEffect").GetComponent<PackedSprite>();
		this._totalScoreEffect.SetAnimCompleteDelegate(this.EffectScoreAnimComplete);
		// The panel starts inactive. Show reactivates it, and that triggers OnEnable's reset.
		this.transform.parent.gameObject.SetActive(false);
	}

	private void EffectClockAnimComplete(SpriteBase sprite)
	{
		// Only the "effect" animation hides the sprite; other animations finishing leave it
		// visible.
		if (this._clockEffect.GetCurAnim().name == "effect")
		{
			this._clockEffect.Hide(true);
		}
	}

	private void EffectScoreAnimComplete(SpriteBase sprite)
	{
		if (this._totalScoreEffect.GetCurAnim().name == "effect")
		{
			this._totalScoreEffect.Hide(true);
		}
	}

	public void Show()
	{
		transform.parent.gameObject.SetActive(true);
		// Places the panel root at the world origin each time, wherever it was left.
		transform.parent.position = Vector3.zero;
	}

	public void Hide()
	{
		transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the count-up state machine: 1 agility, 2 nuts, 3 platforms, 4 best total, 5 golden
	/// nuts, 6 clock, 0 idle. Each counting state carries _counter into the next one after zeroing it.
	/// </summary>
	void Update()
	{
		// Scales the step to frame time and keeps it at least 1, so counting still moves at very
		// high frame rates or with zero deltaTime. At 300 fps, 200*0.0033 = 0.67 truncates to 0
		// and becomes 1.
		var count = (int) (Step * 50 * Time.deltaTime);
		if (count == 0)
		{
			count = 1;
		}
		switch (this._state)
		{
			//wait
			case 0:
				break;
			//agility
			case 1:
				// Example: CurrentAgility 10 with a step of 3 gives 3, 6, 9, then 12. The
				// overshoot of 2 is taken off the total, and the label shows 10.
				this._counter += count;
				this._runningTotal += count;
				if (this._counter >= GameManager.Score.CurrentAgility)
				{
					this._runningTotal -= this._counter - GameManager.Score.CurrentAgility;
					this._counter = GameManager.Score.CurrentAgility;
					this._state = 2;
					this._timeLabel.Text = this._counter.ToString();
					// Resetting makes the next state count from 0. A score of 0 still takes one
					// frame: the counter overshoots, gets clamped to 0, and the state moves on.
					this._counter = 0;
				}
				else
				{
					this._timeLabel.Text = this._counter.ToString();
				}
				break;
			//nuts
			case 2:
				this._counter += count;
				this._runningTotal += count;
				if (this._counter >= GameManager.Score.CurrentNuts)
				{
					this._runningTotal -= this._counter - GameManager.Score.CurrentNuts;
					this._counter = GameManager.Score.CurrentNuts;
					this._state = 3;
					this._nutsLabel.Text = this._counter.ToString();
					this._counter = 0;
				}
				else
				{
					this._nutsLabel.Text = this._counter.ToString();
				}
				break;
			//platforms
			case 3:
				// The efficiency score is what fills the platforms label.
				this._counter += count;
				this._runningTotal += count;
				if (this._counter >= GameManager.Score.CurrentEfficiency)
				{
					this._runningTotal -= this._counter - GameManager.Score.CurrentEfficiency;
					this._counter = GameManager.Score.CurrentEfficiency;
					this._state = 4;
					this._platformsLabel.Text = this._counter.ToString();
					this._counter = 0;
				}
				else
				{
					this._platformsLabel.Text = this._counter.ToString();
				}
				break;
			//best total
			case 4:
				// By now _runningTotal is agility + nuts + efficiency. This throws if
				// CurrentTotalscore is not that same sum.
				if (GameManager.Score.CurrentTotalscore != this._runningTotal)
				{
					throw new Exception("alguma coisa errada");
				}
				// Strictly greater, so equalling the saved best is not a record. A record shows
				// the new score in brackets and plays the record sound and flash.
				if (GameManager.Score.CurrentTotalscore > GameManager.Score.SavedTotalscore)
				{
					this._bestTotalLabel.Text = "(" + GameManager.Score.CurrentTotalscore + ")";

					GameManager.FX_Record_Points.PlayFX();

					this._totalScoreEffect.Hide(false);
					this._totalScoreEffect.PlayAnim("effect");
				}
				// States 4 and 5 each finish in a single frame.
				this._state = 5;
				this._counter = 0;
				break;
			//animating golden nuts
			case 5:
				// Replaces the saved golden-nut flags shown in OnEnable with this run's
				// LevelStatistic values.
				this._goldenNutA.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutA ? "on" : "off");
				this._goldenNutB.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutB ? "on" : "off");
				this._goldenNutC.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutC ? "on" : "off");
				this._state = 6;
				break;
			//clock
			case 6:
				// The clock counts milliseconds at 60 times the point step. At 60 fps that is 180
				// ms per frame, about 10.8 s of clock per real second.
				this._counter += count*60;
				// TimeSpent is in seconds, so it is scaled to milliseconds before the comparison.
				if (this._counter >= GameManager.Score.TimeSpent*1000)
				{
					this._counter = Mathf.RoundToInt(GameManager.Score.TimeSpent*1000);
					this._state = 0;
					// TimeSpan text is "hh:mm:ss" or "hh:mm:ss.fffffff". Dropping three characters
					// leaves minutes onward, and the cut to 8 keeps two fraction digits. 83.25 s
					// gives "01:23.25", and a whole 83 s gives "01:23", which gains ".00". Hours
					// are not shown.
					var clockText = TimeSpan.FromMilliseconds(this._counter).ToString().Substring(3);
					clockText = clockText.Length > 8 ? clockText.Substring(0, 8) : clockText;
					clockText = clockText.Length == 5 ? clockText + ".00" : clockText;
					this._clockLabel.Text = clockText;
					// A saved clock of 0 also counts as a record. The best label then shows
					// LevelStatistic.BestClock, not the counted value.
					if (GameManager.Score.CurrentClock < GameManager.Score.SavedClock ||
						GameManager.Score.SavedClock == 0)
					{
						clockText = TimeSpan.FromMilliseconds(GameManager.LevelManager.LevelStatistic.BestClock).ToString().Substring(3);
						clockText = clockText.Length > 8 ? clockText.Substring(0, 8) : clockText;
						this._bestClockLabel.Text = clockText.Length == 5 ? clockText + ".00" : clockText;
						GameManager.FX_Record_Time.PlayFX();
						this._clockEffect.Hide(false);
						this._clockEffect.PlayAnim("effect");
					}
					this._counter = 0;
					// Ends the counting sound that OnEnable started.
					GameManager.FX_Count.StopFX();
				}
				else
				{
					var clockText = TimeSpan.FromMilliseconds(this._counter).ToString().Substring(3);
					clockText = clockText.Length > 8 ? clockText.Substring(0, 8) : clockText;
					clockText = clockText.Length == 5 ? clockText + ".00" : clockText;
					this._clockLabel.Text = clockText;
				}
				break;
		}
		//total
		if (this._state <= 4)
		{
			this._totalLabel.Text = this._runningTotal.ToString();
			this.SetTrophy(this._runningTotal);
		}

		// Skips to the next level at any moment, even in the middle of a count.
		if (Input.GetButtonDown("Pause") || Input.GetButtonDown("Jump"))
		{
			this.NextEvent();
		}
		if (Input.GetButtonDown("Reset"))
		{
			this.ReplayEvent();
		}
	}

	/// <summary>
	/// Shows a Chartboost interstitial only if ads are enabled and one is already cached for the
	/// "None" location.
	/// </summary>
	private void CallChartBoost()
	{
		if(Constants.CanShowAds)
		{
			if (Chartboost.hasCachedInterstitial("None"))
			{
				Chartboost.showInterstitial("None");
			}
		}
	}

	/// <summary>
	/// Requests an interstitial only when none is cached for that location.
	/// </summary>
	private void CacheChartBoost()
	{
		if (Constants.CanShowAds)
		{
			if (!Chartboost.hasCachedInterstitial("None"))
			{
				Chartboost.cacheInterstitial("None");
			}
		}
	}

	private void CallAdmobIntersitial()
	{
		if (Constants.CanShowAds)
		{
			if (AdMob.isInterstitalReady())
			{
				AdMob.displayInterstital();
			}
		}
	}

	private void CacheAdmobIntersitial()
	{
		if (Constants.CanShowAds)
		{
			if (!AdMob.isInterstitalReady())
			{
				AdMob.requestInterstital("YOUR_ADMOB_INTERSTITIAL_ID_A", "YOUR_ADMOB_INTERSTITIAL_ID_B");
			}
		}
	}

	/// <summary>
	/// The magnet-area offer comes first. It needs the offer flag still on, a price, and enough
	/// nuts, and it returns early, so that play gets no ad or rating prompt. Otherwise the play
	/// count picks an ad or rating step.
	/// </summary>
	private void ShowAds()
	{
		var magnetArea = GameManager.SkillsManager[SkillType.MagnetArea];
		var nuts = GameManager.ItemsManager[ItemType.Nut];

		// Defaults to 1, so the offer stays on until the player declines it once.
		var result = PlayerPrefs.GetInt(PlayerPrefsKeys.CanOfferMagnet.ToString(), 1) == 1;
		if (result)
		{
			if (magnetArea.Price.HasValue)
			{
				if (magnetArea.Price.Value <= nuts.Quantity)
				{
					// When tapped, it reads the price again and spends through nuts.Use, whose
					// result picks the success or failure branch. Each branch logs two events; the
					// second carries the skill level owned after a buy (Points) or the level that
					// was tried (Points + 1).
					Action buyAction = () =>
                    {
                        if (magnetArea.Price.HasValue)
                        {
	                        var price = magnetArea.Price.Value;
                            if (nuts.Use(price))
                            {
	                            magnetArea.AddPoint();
                                GameManager.FX_Purchase.Play();
	                            Google.analytics.logEvent("Store_" + SkillType.MagnetArea, "Buy", "Success_LevelClear");
	                            Google.analytics.logEvent("Store_" + SkillType.MagnetArea, "Buy" + magnetArea.Points, "Success_LevelClear");
                            }
                            else
                            {
                                GameManager.FX_PurchaseFail.Play();
	                            Google.analytics.logEvent("Store_" + SkillType.MagnetArea, "Buy", "Fail_LevelClear");
	                            Google.analytics.logEvent("Store_" + SkillType.MagnetArea, "Buy" + (magnetArea.Points + 1), "Fail_LevelClear");
                            }
                        }
                        else
                        {
                            GameManager.FX_PurchaseFail.Play();
                        }
					};
					// Declining stores 0, so the offer is never made again.
					Action declineAction = () =>
					{
						PlayerPrefs.SetInt(PlayerPrefsKeys.CanOfferMagnet.ToString(), 0);
						PlayerPrefs.Save();
                        GameManager.FX_ButtonBackward.Play();
					};

					// The content format gets the price as argument 0 and the current nut count as
					// argument 1.
					var content = string.Format(Strings.Get(StringsKeys.OfferMagnetAreaContent), magnetArea.Price.Value, nuts.Quantity);

					GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.OfferMagnetAreaTitle), content, StringsKeys.No, declineAction, StringsKeys.Yes, buyAction, () => { }));
					
					return;
				}
			}
		}

		// PlayedTimes is already at least 1 here, so plays 1 to 5 map to slots 0 to 4 and play 6
		// starts over. Slot 1 shows an AdMob ad, slot 2 caches one, slot 3 shows a Chartboost ad,
		// and slot 4 caches one and may ask for a rating.
		var slot = (PlayedTimes - 1)%5;
		switch (slot)
		{
			case 0:
				break;
			case 1:
				this.CallAdmobIntersitial();
				break;
			case 2:
				this.CacheAdmobIntersitial();
				break;
			case 3:
				this.CallChartBoost();
				break;
			case 4:
				this.CacheChartBoost();

				if(Constants.CanShowAds)
				{
					// The rating prompt is asked only until it is accepted. Answering No leaves
					// the flag at 0, so a later slot-4 play asks again.
					var doneRating = PlayerPrefs.GetInt(PlayerPrefsKeys.DoneRating.ToString(), 0) == 1;
					if (!doneRating && Constants.CanShowRating)
					{
						Action action = () =>
                        {
                            PlayerPrefs.SetInt(PlayerPrefsKeys.DoneRating.ToString(), 1);
                            PlayerPrefs.Save();
                            Application.OpenURL(Constants.RateUrl);
                        };

						GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.AskRatingTitle), Strings.Get(StringsKeys.AskRatingContent), StringsKeys.No, () => { }, StringsKeys.Yes, action, () => { }));
					}
				}

				break;
		}
	}

	public void OnEnable()
	{
		if (this._isFirstUpdate)
		{
			this._isFirstUpdate = false;
			return;
		}
		this._totalScoreEffect.Hide(true);
		this._clockEffect.Hide(true);
        // Counts the play before ShowAds, so the first showing uses slot 0.
        PlayedTimes++;
        this.ShowAds();
		if (GameManager.HUD.gameObject.activeInHierarchy)
		{
			GameManager.HUD.gameObject.SetActive(false);
		}
		GameManager.FX_Count.PlayFX(0.5f);
		this._runningTotal = 0;
		this._counter = 0;
		// Starts the count-up from a zeroed total and counter.
		this._state = 1;
		this._nutsLabel.Text = "0";
		this._platformsLabel.Text = "0";
		this._timeLabel.Text = "0";
		this._totalLabel.Text = "0";
		this._bestTotalLabel.Text = "(" + GameManager.Score.SavedTotalscore + ")";
		this._goldenNutA.PlayAnim(GameManager.Score.SavedGoldenNutA ? "on" : "off");
		this._goldenNutB.PlayAnim(GameManager.Score.SavedGoldenNutB ? "on" : "off");
		this._goldenNutC.PlayAnim(GameManager.Score.SavedGoldenNutC ? "on" : "off");
		// Zero seconds formats as "00:00:00", is cut to "00:00", and becomes "00:00.00".
		var clockText = TimeSpan.FromSeconds(0).ToString().Substring(3);
		clockText = clockText.Length > 8 ? clockText.Substring(0, 8) : clockText;
		this._clockLabel.Text = clockText.Length == 5 ? clockText + ".00" : clockText;
		clockText = TimeSpan.FromMilliseconds(GameManager.Score.SavedClock).ToString().Substring(3);
		clockText = clockText.Length > 8 ? clockText.Substring(0, 8) : clockText;
		this._bestClockLabel.Text = clockText.Length == 5 ? clockText + ".00" : clockText;
		// Starting from None lets the saved score's trophy show first. The running total can then
		// only raise it.
		this._myTrophy = TrophyType.None;
		this.SetTrophy(GameManager.Score.SavedTotalscore);
		this._canDoTwitter = true;
		this._canDoFacebook = true;
	}

	private void SetTrophy(int score)
	{
		var trophy = GameManager.Trophy(score);
		// Trophies compare by enum value. An equal or lower trophy is skipped, so the animation
		// does not restart every frame. A trophy not in the switch is recorded but plays nothing.
		if (trophy <= this._myTrophy) return;
		this._myTrophy = trophy;
		switch (trophy)
		{
			case TrophyType.Diamond:
				this._trophy.PlayAnim("diamond");
				break;
			case TrophyType.Gold:
				this._trophy.PlayAnim("gold");
				break;
			case TrophyType.Silver:
				this._trophy.PlayAnim("silver");
				break;
			case TrophyType.Bronze:
				this._trophy.PlayAnim("bronze");
				break;
		}
	}

	/// <summary>
	/// Built from LevelStatistic bests, with the level shown 1-based. The time is written as
	/// minutes'seconds'', so 83.25 s becomes 1'23''.
	/// </summary>
	private string SocialNetworkMessage
	{
		get
		{
			var score = GameManager.LevelManager.LevelStatistic.BestTotalScore.ToString();
			var time = TimeSpan.FromMilliseconds(GameManager.LevelManager.LevelStatistic.BestClock);
			var timeString = time.Minutes + "'" + time.Seconds + "''";

			return String.Format(Strings.Get(StringsKeys.SocialNetworkStageClear), GameManager.LevelManager.WorldId, GameManager.LevelManager.SelectedLevel + 1, score, timeString, Constants.DisplayName, Constants.Url);
		}
	}

	/// <summary>
	/// Clears pooled objects and the counting sound before switching, then destroys the panel's
	/// whole root hierarchy.
	/// </summary>
	public void MenuEvent()
	{
		GameManager.ReusableObjectsFactory.DeactivateAll();
		GameManager.FX_Count.StopFX();
		GameManager.GoToMenu();
		Destroy(this.transform.root.gameObject);
	}

	/// <summary>
	/// Unlike ReplayEvent, this also stops the gameplay music.
	/// </summary>
	public void NextEvent()
	{
        GameManager.MusicGamePlay.Stop();
		GameManager.FX_Count.StopFX();
		GameManager.LevelManager.NextLevel();
		Hide();
	}

	public void ReplayEvent()
	{
		GameManager.FX_Count.StopFX();
		GameManager.LevelManager.ResetLevel();
		Hide();
	}

	public void TwitterEvent()
	{
		if (this._canDoTwitter)
		{
			this._canDoTwitter = false;
			GameManager.TwitterHelper.PostMessage(this.SocialNetworkMessage);
		}
	}

	public void FacebookEvent()
	{
		if (this._canDoFacebook)
		{
			this._canDoFacebook = false;
			GameManager.FacebookHelper.PostMessage(this.SocialNetworkMessage);
		}
	}
}
