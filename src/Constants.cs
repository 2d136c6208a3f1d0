/*
 * Holds game-wide settings: build flags, service ids, purchase ids, physics and timing values,
 * medal thresholds, skill values and nut rewards. A few read-only properties are worked out again
 * on each read, from player preferences, the skills manager, the screen width or input.
 */
using UnityEngine;
using RalviDex;

public static class Constants
// As booleanas a baixo são meramente seguranças, não alterar valores
{
    /// <summary>
    /// Compile-time constants, so any branch tested on them is fixed when the code is built.
    /// </summary>
    public const bool IsDebug        = false ;
    public const ProductType Product = ProductType.DroidInvestigator ; // DO NOT ALTER
    public const bool UnlockAll      = false ;
    // FIM

    public static readonly string AndroidPublickKey = "YOUR_ANDROID_PUBLIC_KEY";

    #region Monetiozation
    /// <summary>
    /// Each service getter switches on Product with only a default branch, so every product value
    /// gets the same string.
    /// </summary>
    public static string ChartBoostAppID { 
        get {
            switch(Product) {
            default:
                return "YOUR_CHARTBOOST_APP_ID";
            }
        }
    }
    public static string ChartBoostAppSignature { 
        get {
            switch(Product) {
            default:
                return "YOUR_CHARTBOOST_APP_SIGNATURE";
            }
        }
    }
    public static string TapjoyAppID { 
        get {
            switch(Product) {
            default:
                return "YOUR_TAPJOY_APP_ID";
            }
        }
    }
    public static string TapjoyAppSecret { 
        get {
            switch(Product) {
            default:
                return "YOUR_TAPJOY_APP_SECRET";
            }
        }
    }
    #endregion

    #region IDS IAP
    public const string NutsPackageId01 = "nutspackage01";
    public const string NutsPackageId02 = "nutspackage02";
    public const string NutsPackageId03 = "nutspackage03";
    public const string NutsPackageId04 = "nutspackage04";
    #endregion

    #region ADMOB & Analytics
    public const string AnalyticsTrackingCode       = "YOUR_ANALYTICS_TRACKING_CODE";
    public const string ANDROID_ADMOB_INTERSTITIAL  = "YOUR_ANDROID_ADMOB_INTERSTITIAL_ID";
    public const string IPHONE_ADMOB_INTERSTITIAL   = "YOUR_IPHONE_ADMOB_INTERSTITIAL_ID";
    #endregion

    #region APPLICATION CONSTANTS
    public static readonly string Url                  = "http://www.robotdir.example";
    public static readonly string RateUrl              = "market://details?id=com.examplegames.robotdir";
    public static readonly string CompleteLevel2TapJoyAction = "YOUR_TAPJOY_ACTION_ID";

    /// <summary>
    /// Store ids are the enum name with a prefix, for example ItemType.Nut gives "item.Nut".
    /// </summary>
    public static string VirtualItemId(ItemType itemType) { return "item." + itemType.ToString(); }
    public static string VirtualSkillId(SkillType skillType) { return "skill." + skillType.ToString(); }

    public static readonly string DisplayName          = "Robot DIR";
    public static readonly string ImageUrl             = "http://www.robotdir.example/images/icon_dir_158.png";
    public static readonly string FacebookAppId        = "YOUR_FACEBOOK_APP_ID";
    public static readonly string TwitterConsumerKey   = "YOUR_TWITTER_CONSUMER_KEY";
    public static readonly string TwitterConsumerSecret= "YOUR_TWITTER_CONSUMER_SECRET";
    public static readonly string TwitterURL           = "https://twitter.com/example_games";
    public static readonly string FacebookURL          = "https://www.facebook.com/ExampleGames";

    public static readonly string ProjectName          = "robotdir";
    /// <summary>
    /// Built from ProjectName during static initialisation. Static readonly fields are set in text
    /// order, so ProjectName must stay declared above this field or it would still be null here.
    /// </summary>
    public static readonly string BundleIdentifier     = "com.examplegames." + ProjectName;
    #endregion

    #region RULES CONSTANTS
    // PHYSIC CONSTANTS

    public const int NutToGoldenNutConversion = 39;

    public const float Gravity                  = 26f;
    public const float Jump                     = 17.4f;
    public const float Speed                    = 6f;
    public const float TouchWait                = 0.15f;
    public const float WaitToStart              = 0.7f;
    public const float WaitToBack               = 0.2f;
    public const int ClipSamples                = 15000;

    public const float NutAcc                   = 30f;
    #endregion

    #region MEDALS RULES
    public const int Diamond        = 275;
    public const int Gold           = 200;
    public const int Silver         = 100;
    public const int Bronze         = 0;
    #endregion

    #region SKILLS CONSTANTS
    public static float ShieldTime {
        get {
            return 2.3f;
        }
    }

    public const float ShieldRadius = 3f;

    /// <summary>
    /// Grows with MagnetArea skill points and is read afresh from the skills manager each time: 3
    /// points give 0.6 + 0.3 = 0.9.
    /// </summary>
    public static float MagnetRadius {
        get {
            // Raio mínimo no nível 1 é 0.7m e soma 0.1 a cada nível subsequente
            return 0.6f + 0.1f * GameManager.SkillsManager[SkillType.MagnetArea].Points;
        }
    }

    public const float StaticDistance = 5f;
    #endregion

    #region ADD RULES CONSTANTS
    public static bool CanShowRating {
        get {
            return true;
        }
    }

    /// <summary>
    /// Ads stay on unless the BoughtNuts preference is exactly 1; a missing key reads as 0.
    /// </summary>
    public static bool CanShowAds {
        get { 
            bool HaveBoughtNuts     = PlayerPrefs.GetInt(PlayerPrefsKeys.BoughtNuts.ToString() , 0) == 1;
            return HaveBoughtNuts ? false : true;
        }
    }
    public static bool CanBuyNuts { get { return true; } }
    #endregion

    /// <summary>
    /// Nut rewards for following, liking and a sent message; the social helpers pay FollowPrize and
    /// MessageSentPrize through their popups.
    /// </summary>
    public const int FollowPrize        = 50;
    public const int LikePrize          = 25;
    public const int MessageSentPrize   = 5;
    /// <summary>
    /// Nuts given once a calendar day (GameManager.GiveBonus).
    /// </summary>
    public const int DailyBonus         = 10;
    public static bool HasFreeNuts      { get { return false; } }

    /// <summary>
    /// Judged by pixel width alone: a screen 320 pixels wide counts as low performance, one 321
    /// wide does not.
    /// </summary>
    public static bool IsLowPerformance
    {
        get
        {
            return Screen.width <= 320;
        }
    }

    /// <summary>
    /// True only on the frame the left mouse button or the Jump button goes down; IsUp is the same
    /// test for release.
    /// </summary>
    public static bool IsDown
    {
        get
        {
            return (Input.GetMouseButtonDown(0) || Input.GetButtonDown("Jump"));
        }
    }

    public static bool IsUp
    {
        get
        {
            return (Input.GetMouseButtonUp(0) || Input.GetButtonUp("Jump"));
        }
    }
}
