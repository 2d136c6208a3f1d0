using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// English texts of the game, one for each StringsKeys member. Texts with {0}, {1}, ... places are
/// filled by their callers with string.Format; each text's comment names what goes in each place.
/// </summary>
public static class Strings
{
    #region Fields

    private static SystemLanguage? _myLanguage;

    private static readonly IDictionary<StringsKeys, string> _texts = new Dictionary<StringsKeys, string>
    {
        { StringsKeys.AskRatingContent, "Enjoying the game? Please take a moment to rate it." },
        { StringsKeys.AskRatingTitle, "Rate the game" },
        { StringsKeys.Buy, "Buy" },
        { StringsKeys.CheckpointDisplayName, "Checkpoint" },
        // Button label; PopupItem also uses this key for the buttons it hides.
        { StringsKeys.Free, "Free" },
        { StringsKeys.GoldenNutDisplayName, "Golden Nut" },
        // Offered with the No, Free and Buy buttons.
        { StringsKeys.InsufficientNutsContent, "You do not have enough nuts. Get some for free or buy more?" },
        // Shown with a single Ok button.
        { StringsKeys.InsufficientNutsContentOk, "You do not have enough nuts." },
        { StringsKeys.InsufficientNutsTitle, "Not enough nuts" },
        { StringsKeys.MagnetDisplayName, "Magnet" },
        // {0}: nuts given for the message.
        { StringsKeys.MessageSentContent, "Message sent! You earned {0} nuts." },
        { StringsKeys.MessageSentTitle, "Message sent" },
        { StringsKeys.No, "No" },
        // {0}: skips offered, {1}: their price in nuts, {2}: nuts owned.
        { StringsKeys.NotEnoughSkipsContent, "You have no skips left. Buy {0} skips for {1} nuts?\nYou have {2} nuts." },
        // {0}: nuts in the pack offered, {1}: the pack's price in money.
        { StringsKeys.NotEnoughSkipsContent2, "You have no skips left and not enough nuts. Buy {0} nuts for ${1}?" },
        { StringsKeys.NotEnoughSkipsTitle, "No skips left" },
        { StringsKeys.NutDisplayName, "Nut" },
        // {0}: price of the next magnet level in nuts, {1}: nuts owned.
        { StringsKeys.OfferMagnetAreaContent, "A bigger magnet pulls nuts from farther away. Upgrade it for {0} nuts?\nYou have {1} nuts." },
        { StringsKeys.OfferMagnetAreaTitle, "Upgrade your magnet" },
        { StringsKeys.Ok, "Ok" },
        // Asked before quitting; Yes quits.
        { StringsKeys.PlayTomorrowContent, "Do you want to quit? Come back tomorrow for more stages!" },
        { StringsKeys.PlayTomorrowTitle, "Leaving already?" },
        { StringsKeys.PurchaseFailedContent, "The purchase could not be completed. Please try again later." },
        { StringsKeys.PurchaseFailedTitle, "Purchase failed" },
        { StringsKeys.ShieldDisplayName, "Shield" },
        { StringsKeys.SkipDisplayName, "Skip" },
        // {0}: world id, {1}: stage number, {2}: best score, {3}: best time, {4}: game name, {5}: game link.
        { StringsKeys.SocialNetworkStageClear, "I cleared stage {0}-{1} with {2} points in {3} playing {4}! {5}" },
        // World names may hold a line break; the HUD turns it into a space.
        { StringsKeys.World01Name, "World 1" },
        { StringsKeys.World01RushName, "World 1\nRush" },
        { StringsKeys.World02Name, "World 2" },
        { StringsKeys.World02RushName, "World 2\nRush" },
        { StringsKeys.WorldPlatform, "Platform\nWorld" },
        // {0}: golden nuts still needed, {1}: world name, {2}: nuts that can stand in for them.
        { StringsKeys.WorldUnlockContent, "Collect {0} more golden nuts to unlock {1}, or unlock it with {2} nuts." },
        // {0}: nuts needed, {1}: nuts owned.
        { StringsKeys.WorldUnlockContent2, "Unlock it now for {0} nuts? You have {1} nuts." },
        { StringsKeys.WorldUnlockTitle, "World locked" },
        { StringsKeys.Yes, "Yes" },
        { StringsKeys.YouAreAlreadyFollowingContent, "You already follow us. Thank you!" },
        { StringsKeys.YouAreAlredyFollowingTitle, "Already following" },
        // {0}: nuts given for following.
        { StringsKeys.YouReceivedNutsContent, "You received {0} nuts." },
        { StringsKeys.YouReceivedNutsTitle, "You received nuts" }
    };

    #endregion

    #region Properties

    /// <summary>
    /// The player's language, read from the system on first use; the texts themselves are English
    /// whatever it is.
    /// </summary>
    public static SystemLanguage? MyLanguage
    {
        get
        {
            if (_myLanguage == null)
            {
                _myLanguage = Application.systemLanguage;
            }
            return _myLanguage;
        }
        set
        {
            _myLanguage = value;
        }
    }

    #endregion

    #region Methods

    public static string Get(StringsKeys key)
    {
        return _texts[key];
    }

    #endregion
}
