using System.Collections;
using UnityEngine;

public class MenuScript : MonoBehaviour
{
	public GameObject _musicMenu;
	public GameObject _googleAnalytics;
	private static bool _doneInit;
	private static bool _firstTimeUnpause = true;
	private bool _firstUpdate = true;

	void Start()
	{
	}

	/// <summary>
	/// _doneInit is static, so SDK setup and the cloned persistent objects happen only once per
	/// process, even when the menu scene loads again.
	/// </summary>
	void  Awake() {
		if (_doneInit) return;
		_doneInit = true;
		Init();
	}

	private void Init()
	{
		// -1 is Unity's SleepTimeout.NeverSleep.
		Screen.sleepTimeout = -1;
		GameObject googleAnalytics = (GameObject)Instantiate(this._googleAnalytics);
		// The suffix is dropped so the clones keep the prefab names.
		googleAnalytics.name = googleAnalytics.name.Replace("(Clone)", string.Empty);

		GameObject musicMenu = (GameObject)Instantiate(this._musicMenu);
		musicMenu.name = musicMenu.name.Replace("(Clone)", string.Empty);
		
        this.ConfigureChartBoost();
        this.ConfigureIAP();
		this.ConfigureAdmob();
	}

	private void ConfigureAdmob()
	{
		AdMob.requestInterstital("YOUR_ADMOB_INTERSTITIAL_ID_A", "YOUR_ADMOB_INTERSTITIAL_ID_B");
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (this._firstUpdate)
		{
			this._firstUpdate = false;
			GameManager.GiveBonus();
		}
	}

	private void ConfigureChartBoost()
	{
		Chartboost.init(Constants.ChartBoostAppID, Constants.ChartBoostAppSignature, Constants.ChartBoostAppID, Constants.ChartBoostAppSignature, false);
		if (Constants.CanShowAds)
		{
			Chartboost.cacheInterstitial("None");
		}
	}
	
	private void ConfigureTapjoy()
	{
	}

	/// <summary>
	/// Consumes only purchases tagged "consume" and credits their nuts, after a 3-second delay.
	/// </summary>
	private IEnumerator ContinueIAP()
	{
		yield return new WaitForSeconds(3.0f);
		foreach (GooglePurchase purchaseItem in IAP.androidPurchasedItems)
		{
			if (purchaseItem.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				if (purchaseItem.developerPayload == "consume")
				{
					GoogleIAB.consumeProduct(purchaseItem.productId);
					GameManager.NutsPurchaseSucceeded(purchaseItem.productId);
				}
			}
		}
	}

	private void ConfigureIAP()
	{
		//Initialize the In-App Product System with your store public key. Make sure you get the key from the developer console for your respective store and copy-paste it here.
		IAP.init(Constants.AndroidPublickKey);

		//Get product data for an array of product identifiers. 
		//This returns a List<IAPProduct> containing all product metadata.
		var productIds = new[]
		{
			"nutspackage01", "nutspackage02", "nutspackage03", "nutspackage04"
		};

		// The follow-up coroutine starts only once product data has arrived.
		IAP.requestProductData(productIds, productIds, (products) =>
		{
			foreach (var product in products)
			{
				GameManager.IAPProducts[product.productId] = product;
			}
			StartCoroutine(this.ContinueIAP());
		});

		GameManager.CanDoIAP = true;
	}

	/// <summary>
	/// Grants the bonus on every resume except the first one of the process, which is skipped by
	/// the static flag.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
		}
		else
		{
			if (_firstTimeUnpause)
			{
				_firstTimeUnpause = false;
				return;
			}
			GameManager.GiveBonus();
		}
	}
}
