/*
 * Runs the store panel, where nuts bought through in-app purchase pay for shield, checkpoint and
 * skip bundles and for magnet-area upgrades. Start registers RefreshValues as
 * GameManager.NutsPurchased and the instance as GameManager.StoreScript. The first OnEnable caches
 * the scroll lists and buttons, and the first Update caches the labels, adds the magnet entry and
 * places the corner buttons. Each later OnEnable selects a tab, calls RefreshValues and sets
 * _doDisable, so the next Update shows one list and hides the rest. RefreshValues writes to the
 * labels cached in that first Update, so it needs that Update to have run.
 */
using UnityEngine;

public class StoreScript : MonoBehaviour {
	private bool _secondEnable;
	private bool _firstUpdate = true;
	private bool _firstEnable = true;
	/// <summary>
	/// These label references stay null until the first Update fills them, and RefreshValues writes
	/// to all six.
	/// </summary>
	private SpriteText _topLabel;
	private SpriteText _nutsQuantityLabel;
	private SpriteText _shieldsQuantityLabel;
	private SpriteText _checkpointsQuantityLabel;
	private SpriteText _skipsQuantityLabel;
	private SpriteText _magnetLevelLabel;

	/// <summary>
	/// Five tab lists, found by fixed names on the first OnEnable; every tab switch below leaves
	/// exactly one of them active.
	/// </summary>
	private UIScrollList _nutsScrollList;
	private UIScrollList _magnetScrollList;
	private UIScrollList _shieldScrollList;
	private UIScrollList _checkpointScrollList;
	private UIScrollList _skipScrollList;
	private UIButton _backButton;
	private UIButton _topFreeNutsButton;

	/// <summary>
	/// Public so it can be set on the component; it is added to the magnet list once, on the first
	/// Update.
	/// </summary>
	public UIListItemContainer _storeMagnet;

	// Use this for initialization
	void Start() {
		// Purchases reported to GameManager through NutsPurchased redraw the store via
		// RefreshValues.
		GameManager.NutsPurchased = RefreshValues;
		GameManager.StoreScript = this;
	}

	private void OnEnable() {
		if (_secondEnable) {
			_secondEnable = false;
		}

		// The first enable only caches references found by name under the parent and does not
		// refresh, because the labels RefreshValues writes are still null until the first Update.
		if (_firstEnable) {
			_firstEnable = false;
			_secondEnable = true;

			_nutsScrollList = transform.parent.FindChild("ScrollLists").FindChild("NutsScrollList").GetComponent<UIScrollList>();
			_magnetScrollList = transform.parent.FindChild("ScrollLists").FindChild("MagnetScrollList").GetComponent<UIScrollList>();
			_shieldScrollList = transform.parent.FindChild("ScrollLists").FindChild("ShieldScrollList").GetComponent<UIScrollList>();
			_checkpointScrollList = transform.parent.FindChild("ScrollLists").FindChild("CheckpointScrollList").GetComponent<UIScrollList>();
			_skipScrollList = transform.parent.FindChild("ScrollLists").FindChild("SkipScrollList").GetComponent<UIScrollList>();

			_backButton = transform.parent.FindChild("BackButton").GetComponent<UIButton>();
			_topFreeNutsButton = transform.parent.FindChild("TopFreeNutsButton").GetComponent<UIButton>();
		} else {
			// On later enables the starting tab follows Constants.CanBuyNuts: either the nuts tab,
			// or the magnet tab with the top free-nuts button disabled.
			if (Constants.CanBuyNuts) {
				GameObject.Find("NutButton").GetComponent<UIRadioBtn>().Value = true;
			} else {
				GameObject.Find("MagnetButton").GetComponent<UIRadioBtn>().Value = true;
				_topFreeNutsButton.controlIsEnabled = false;
			}

			RefreshValues();
			// The list visibility change is deferred to the next Update through this flag.
			_doDisable = true;

			Google.analytics.logPageView("Store_Nut");
		}
	}

	/// <summary>
	/// Copies item quantities, bundle prices and the magnet level from GameManager's item and skill
	/// managers into the labels and bundle panels, then nudges each list; it runs on later enables,
	/// on NutsPurchased and after each successful purchase here.
	/// </summary>
	public void RefreshValues() {
		_topLabel.Text = GameManager.ItemsManager[ItemType.Nut].Quantity.ToString();
		_nutsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Nut].Quantity.ToString();
		_shieldsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Shield].Quantity.ToString();
		_checkpointsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Checkpoint].Quantity.ToString();
		_skipsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Skip].Quantity.ToString();
		_magnetLevelLabel.Text = GameManager.SkillsManager[SkillType.MagnetArea].Points.ToString() + " / " + GameManager.SkillsManager[SkillType.MagnetArea].MaxPoints.ToString();

		// GameObject.Find returns only active objects, so the bar and its price label are updated
		// only while MagnetProgressBar is active. Example: 3 points of 5 gives a bar value of 0.6;
		// a null Price shows "max".
		var magnetPanel = GameObject.Find("MagnetProgressBar");
		if (magnetPanel != null) {
			magnetPanel.GetComponent<UIProgressBar>().Value = GameManager.SkillsManager[SkillType.MagnetArea].Points / (float)GameManager.SkillsManager[SkillType.MagnetArea].MaxPoints;
			if (GameManager.SkillsManager[SkillType.MagnetArea].Price != null) {
				magnetPanel.transform.parent.FindChild("PriceLabel").GetComponent<SpriteText>().Text = GameManager.SkillsManager[SkillType.MagnetArea].Price.Value.ToString();
			} else {
				magnetPanel.transform.parent.FindChild("PriceLabel").GetComponent<SpriteText>().Text = "max";
			}
		}



		var nuts = GameManager.ItemsManager[ItemType.Nut];
		// Bundle items are located as "(Clone)"-suffixed children under each list's Mover child.
		var nut = _nutsScrollList.transform.FindChild("Mover").FindChild("StoreNuts(Clone)");

		// Without free nuts, the free panel is hidden by scaling it to zero rather than by
		// deactivating it.
		if (!Constants.HasFreeNuts) {
			var freePanel = nut.FindChild("FreePanel");
			if (freePanel != null) {
				freePanel.transform.localScale = Vector3.zero;
			}
		}

		// Panel names come from the index: i = 0 gives Bundle01Panel and i = 3 gives
		// Bundle04Panel. Nut bundles get only a quantity label, while the other items also get the
		// Prices entry at the same index, so Quantities and Prices must line up.
		for (int i = 0; i < nuts.Quantities.Count; i++) {
			nut.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = nuts.Quantities[i] + "x";
		}


		var shields = GameManager.ItemsManager[ItemType.Shield];
		var shield = _shieldScrollList.transform.FindChild("Mover").FindChild("StoreShield(Clone)");
		for (int i = 0; i < shields.Quantities.Count; i++) {
			shield.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = shields.Quantities[i] + "x";
			shield.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = shields.Prices[i].ToString();
		}

		var checkpoints = GameManager.ItemsManager[ItemType.Checkpoint];
		var checkpoint = _checkpointScrollList.transform.FindChild("Mover").FindChild("StoreCheckpoint(Clone)");
		for (int i = 0; i < checkpoints.Quantities.Count; i++) {
			checkpoint.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = checkpoints.Quantities[i] + "x";
			checkpoint.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = checkpoints.Prices[i].ToString();
		}

		var skips = GameManager.ItemsManager[ItemType.Skip];
		var skip = _skipScrollList.transform.FindChild("Mover").FindChild("StoreSkip(Clone)");
		for (int i = 0; i < skips.Quantities.Count; i++) {
			skip.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = skips.Quantities[i] + "x";
			skip.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = skips.Prices[i].ToString();
		}

		// Each pair moves a list by 0.01 and back, so the final position is unchanged while the
		// list still processes two position changes.
		_nutsScrollList.ScrollPosition += 0.01f;
		_nutsScrollList.ScrollPosition -= 0.01f;
		_magnetScrollList.ScrollPosition += 0.01f;
		_magnetScrollList.ScrollPosition -= 0.01f;
		_shieldScrollList.ScrollPosition += 0.01f;
		_shieldScrollList.ScrollPosition -= 0.01f;
		_checkpointScrollList.ScrollPosition += 0.01f;
		_checkpointScrollList.ScrollPosition -= 0.01f;
		_skipScrollList.ScrollPosition += 0.01f;
		_skipScrollList.ScrollPosition -= 0.01f;
	}

	/// <summary>
	/// Set on each enable after the first and cleared by the next Update.
	/// </summary>
	private bool _doDisable;

	// Update is called once per frame
	void Update() {
		// back
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Back();
		}

		if (_doDisable) {
			// Exactly one list stays visible: the nuts list when nuts can be bought, otherwise the
			// magnet list.
			_nutsScrollList.gameObject.SetActive(Constants.CanBuyNuts);
			_magnetScrollList.gameObject.SetActive(!Constants.CanBuyNuts);
			_shieldScrollList.gameObject.SetActive(false);
			_checkpointScrollList.gameObject.SetActive(false);
			_skipScrollList.gameObject.SetActive(false);

			_doDisable = false;

			// Without nut purchases, the nuts tab button is moved to layer 13 and deactivated, and
			// its quantity label is hidden and moved to the same layer. The null check covers
			// later runs, when Find no longer sees the deactivated button.
			if (!Constants.CanBuyNuts) {
				if (GameObject.Find("NutButton") != null) {
					GameObject.Find("NutButton").gameObject.layer = 13;
					GameObject.Find("NutButton").gameObject.SetActive(false);
				}
				_nutsQuantityLabel.Hide(true);
				_nutsQuantityLabel.gameObject.layer = 13;

			}
		}

		// Runs once, on the first Update after the first enable.
		if (_firstUpdate) {
			_firstUpdate = false;

			_magnetScrollList.AddItem(_storeMagnet);

			_topLabel = transform.parent.FindChild("TopFreeNutsButton").FindChild("NutsLabel").GetComponent<SpriteText>();
			_nutsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("NutButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_shieldsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("ShieldButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_checkpointsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("CheckpointButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_skipsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("SkipButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_magnetLevelLabel = transform.parent.FindChild("BottomBar").FindChild("MagnetButton").FindChild("QuantityLabel").GetComponent<SpriteText>();

			// Pins the back button 0.9 units inside the left screen edge and the free-nuts button
			// 0.9 units inside the right edge, keeping each y and setting z to 0. Example:
			// ScreenWidth 20 and width 4 give x = -10 + 2 + 0.9 = -7.1, so the left edge sits at
			// -9.1.
			_backButton.transform.position = new Vector3(
				-GameManager.ScreenWidth / 2f + _backButton.width / 2f + 0.9f,
				_backButton.transform.position.y, 0f);
			_topFreeNutsButton.transform.position = new Vector3(
				GameManager.ScreenWidth / 2f - _topFreeNutsButton.width / 2f - 0.9f,
				_topFreeNutsButton.transform.position.y, 0f);
		}
	}

	/// <summary>
	/// Each tab handler logs a page view only when switching to a list that was not already active,
	/// then leaves only that list active.
	/// </summary>
	public void NutClick() {
		if (!_nutsScrollList.gameObject.activeInHierarchy) {
			Google.analytics.logPageView("Store_" + ItemType.Nut.ToString());
		}
		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActive(true);
		_magnetScrollList.gameObject.SetActive(false);
		_shieldScrollList.gameObject.SetActive(false);
		_checkpointScrollList.gameObject.SetActive(false);
		_skipScrollList.gameObject.SetActive(false);
	}

	public void MagnetClick() {
		if (!_magnetScrollList.gameObject.activeInHierarchy) {
			Google.analytics.logPageView("Store_" + SkillType.MagnetArea.ToString());
		}
		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActive(false);
		_magnetScrollList.gameObject.SetActive(true);
		_shieldScrollList.gameObject.SetActive(false);
		_checkpointScrollList.gameObject.SetActive(false);
		_skipScrollList.gameObject.SetActive(false);
	}

	public void ShieldClick() {
		if (!_shieldScrollList.gameObject.activeInHierarchy) {
			Google.analytics.logPageView("Store_" + ItemType.Shield.ToString());
		}
		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActive(false);
		_magnetScrollList.gameObject.SetActive(false);
		_shieldScrollList.gameObject.SetActive(true);
		_checkpointScrollList.gameObject.SetActive(false);
		_skipScrollList.gameObject.SetActive(false);
	}

	public void CheckpointClick() {
		if (!_checkpointScrollList.gameObject.activeInHierarchy) {
			Google.analytics.logPageView("Store_" + ItemType.Checkpoint.ToString());
		}
		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActive(false);
		_magnetScrollList.gameObject.SetActive(false);
		_shieldScrollList.gameObject.SetActive(false);
		_checkpointScrollList.gameObject.SetActive(true);
		_skipScrollList.gameObject.SetActive(false);
	}

	public void SkipClick() {
		if (!_skipScrollList.gameObject.activeInHierarchy) {
			Google.analytics.logPageView("Store_" + ItemType.Skip.ToString());
		}
		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActive(false);
		_magnetScrollList.gameObject.SetActive(false);
		_shieldScrollList.gameObject.SetActive(false);
		_checkpointScrollList.gameObject.SetActive(false);
		_skipScrollList.gameObject.SetActive(true);
	}

	public void BackClick() {
		GameManager.FX_ButtonBackward.Play();
		Back();
	}

	/// <summary>
	/// Deactivates the whole store panel (the parent) and brings in the Title panel moving
	/// backwards.
	/// </summary>
	private void Back() {
		transform.parent.gameObject.SetActive(false);
		GameManager.FX_ButtonBackward.Play();
		GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.Backwards);
	}

	/// <summary>
	/// Each nut button passes its own product id to BuyNuts.
	/// </summary>
	void BuyNut1Click() {
		BuyNuts("nutspackage01");
	}

	void BuyNut2Click() {
		BuyNuts("nutspackage02");
	}

	void BuyNut3Click() {
		BuyNuts("nutspackage03");
	}

	void BuyNut4Click() {
		BuyNuts("nutspackage04");
	}

	/// <summary>
	/// Static, so it can be called without a store instance. It does nothing when nuts cannot be
	/// bought; otherwise it starts a consumable purchase and hands the result to GameManager's
	/// success or failure handler with the same id.
	/// </summary>
	public static void BuyNuts(string id) {
		if (!Constants.CanBuyNuts) {
			return;
		}

		GameManager.FX_ButtonForward.Play();
		if (GameManager.CanDoIAP) {
			IAP.purchaseConsumableProduct(id,
				delegate(bool succedded, string error) {
					if (succedded) {
						GameManager.NutsPurchaseSucceeded(id);
					} else {
						Debug.Log(error);
						GameManager.NutsPurchaseFailed(id);
					}
				});


			// The Try event is logged as soon as the request is issued, before the callback
			// reports any result.
			GameManager.LogEvent("Store_" + ItemType.Nut.ToString(), "Nuts", "Try", id, 1);
		} else {
			// Without IAP, the player gets a purchase-failed popup with a single Ok.
			GameManager.PopupScript.EnqueueShow(new PopupItem(
				Strings.Get(StringsKeys.PurchaseFailedTitle),
				Strings.Get(StringsKeys.PurchaseFailedContent),
				StringsKeys.Ok,
				() => {
				},
				() => {
				}
			));
		}
	}

	/// <summary>
	/// CanOfferMagnet is stored as 1 before the price check, so it is recorded even when the
	/// purchase fails or the magnet is already at its top level.
	/// </summary>
	public void UpgradeMagnetClick() {
		PlayerPrefs.SetInt(PlayerPrefsKeys.CanOfferMagnet.ToString(), 1);
		PlayerPrefs.Save();


		// A null Price marks the top level, so only the fail sound plays.
		if (GameManager.SkillsManager[SkillType.MagnetArea].Price != null) {
			var price = GameManager.SkillsManager[SkillType.MagnetArea].Price.Value;
			if (GameManager.ItemsManager[ItemType.Nut].Use(price)) {
				GameManager.SkillsManager[SkillType.MagnetArea].AddPoint();
				GameManager.FX_Purchase.Play();
				RefreshValues();

				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy", "Success");
				// Points is read after AddPoint, so going from level 2 to 3 logs Buy3; the failure
				// branch adds 1 so that it names the same target level.
				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy" + GameManager.SkillsManager[SkillType.MagnetArea].Points, "Success");
			} else {
				GameManager.FX_PurchaseFail.Play();
				// With free nuts and nut purchases, the popup offers No, Free and Buy; otherwise
				// it offers a single Ok. Unlike BuyItem, free nuts without nut purchases also lead
				// to the Ok popup here.
				if (Constants.HasFreeNuts && Constants.CanBuyNuts) {
					GameManager.PopupScript.EnqueueShow(new PopupItem(
						Strings.Get(StringsKeys.InsufficientNutsTitle),
						Strings.Get(StringsKeys.InsufficientNutsContent),
						StringsKeys.No,
						() => {

						},
						StringsKeys.Free,
						FreeNutsClick,
						StringsKeys.Buy,
						() => {
						},
						() => {
						}
					));
				} else {
					GameManager.PopupScript.EnqueueShow(new PopupItem(
						Strings.Get(StringsKeys.InsufficientNutsTitle),
						Strings.Get(StringsKeys.InsufficientNutsContentOk),
						StringsKeys.Ok,
						() => {

						},
						() => {
						}
					));
				}


				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy", "Fail");
				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy" + (GameManager.SkillsManager[SkillType.MagnetArea].Points + 1), "Fail");
			}
		} else {
			GameManager.FX_PurchaseFail.Play();
		}
	}

	/// <summary>
	/// Index i selects parallel entries of the item's Quantities and Prices, and the price is
	/// truncated to int. The bundle quantity is added and the store refreshed only when the nut
	/// entry's Use(price) returns true.
	/// </summary>
	void BuyItem(ItemType itemType, int i) {
		var qt = GameManager.ItemsManager[itemType].Quantities[i];
		var price = (int)(GameManager.ItemsManager[itemType].Prices[i]);
		if (GameManager.ItemsManager[ItemType.Nut].Use(price)) {
			GameManager.ItemsManager[itemType].Add(qt);
			GameManager.FX_Purchase.Play();
			RefreshValues();

			Google.analytics.logEvent("Store_" + itemType.ToString(), "Buy", "Success");
		} else {
			GameManager.FX_PurchaseFail.Play();
			// The popup choices depend on two flags: both set give No, Free and Buy; free nuts
			// alone give No and Free; neither gives a single Ok.
			if (Constants.CanBuyNuts && Constants.HasFreeNuts) {
				GameManager.PopupScript.EnqueueShow(new PopupItem(
					Strings.Get(StringsKeys.InsufficientNutsTitle),
					Strings.Get(StringsKeys.InsufficientNutsContent),
					StringsKeys.No,
					() => {

					},
					StringsKeys.Free,
					FreeNutsClick,
					StringsKeys.Buy,
					() => {
					},
					() => {
					}
				));
			} else if (Constants.HasFreeNuts) {
				GameManager.PopupScript.EnqueueShow(new PopupItem(
					Strings.Get(StringsKeys.InsufficientNutsTitle),
					Strings.Get(StringsKeys.InsufficientNutsContent),
					StringsKeys.No,
					() => {

					},
					StringsKeys.Free,
					FreeNutsClick,
					() => {
					}
				));
			} else {
				GameManager.PopupScript.EnqueueShow(new PopupItem(
					Strings.Get(StringsKeys.InsufficientNutsTitle),
					Strings.Get(StringsKeys.InsufficientNutsContentOk),
					StringsKeys.Ok,
					() => {

					},
					() => {
					}
				));
			}

			Google.analytics.logEvent("Store_" + itemType.ToString(), "Buy", "Fail");
		}
	}

	/// <summary>
	/// Button handlers map to zero-based bundle indexes, so the first button of each item is index
	/// 0.
	/// </summary>
	public void BuyShield1Click() {
		BuyItem(ItemType.Shield, 0);
	}

	public void BuyShield2Click() {
		BuyItem(ItemType.Shield, 1);
	}

	public void BuyShield3Click() {
		BuyItem(ItemType.Shield, 2);
	}

	public void BuyCheckpoint1Click() {
		BuyItem(ItemType.Checkpoint, 0);
	}

	public void BuyCheckpoint2Click() {
		BuyItem(ItemType.Checkpoint, 1);
	}

	public void BuyCheckpoint3Click() {
		BuyItem(ItemType.Checkpoint, 2);
	}

	public void BuySkip1Click() {
		BuyItem(ItemType.Skip, 0);
	}

	public void BuySkip2Click() {
		BuyItem(ItemType.Skip, 1);
	}

	public void BuySkip3Click() {
		BuyItem(ItemType.Skip, 2);
	}

	public void BuySkip4Click() {
		BuyItem(ItemType.Skip, 3);
	}

	public void FreeNutsClick() {

	}

	/// <summary>
	/// Logs the banner click before running the shared free-nuts handler.
	/// </summary>
	public void FreeNutsBannerClick() {
		Google.analytics.logEvent("Store_" + ItemType.Nut.ToString(), "FreeNutsBanner", "Click");
		FreeNutsClick();
	}
}
