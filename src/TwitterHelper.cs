/*
 * Logs in to Twitter, follows the game's account and posts status updates through the plugin,
 * rewarding a first follow and each post with nuts. Actions that need a login show the login
 * dialog and wait for LoginSucceedEvent. Every request reply arrives in RequestSucceededEvent,
 * which sorts it by shape and by _verifyIfFollowing. A list holding one hashtable is a friendship
 * lookup, and the reply after Follow triggers that lookup. The rest count as posted messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using RalviDex;
    
public class TwitterHelper {
    private string _tempMessage;
    /// <summary>
    /// Set by Follow so the next reply is read as the follow result and not as a post.
    /// </summary>
    private bool _verifyIfFollowing;
    private System.Action _runWhenLogged;

    public TwitterHelper () 
    {
        // Setta a CONSUMER KEY e CONSUMER SECRET
        TwitterCombo.init( Constants.TwitterConsumerKey , Constants.TwitterConsumerSecret );

        TwitterManager.loginSucceededEvent += LoginSucceedEvent;
        TwitterManager.requestDidFinishEvent += RequestSucceededEvent;
    }

    void LoginSucceedEvent(string data)
    {
        // A deferred action runs before a pending message, and each is cleared after use.
        if(this._runWhenLogged != null)
        {
            this._runWhenLogged();
            this._runWhenLogged = null;
        }

        if(this._tempMessage != null)
        {
            this.SendMessage(this._tempMessage);
            this._tempMessage = null;
        }
    }

    void RequestSucceededEvent(object data)
    {
        if(data is ArrayList)
        {
            ArrayList arrayList = (ArrayList)data;
            // Lookup reply: the reward is granted only when the connections list holds "following"
            // and the IsFollowingOnTwitter preference is not yet 1.
            if(arrayList.Count == 1 && arrayList[0] is Hashtable)
            {
                Hashtable hashtable = (Hashtable)arrayList[0];
                ArrayList connections = (ArrayList)hashtable["connections"];
                if(connections.Contains("following"))
                {
                    bool hasEarned = PlayerPrefs.GetInt(PlayerPrefsKeys.IsFollowingOnTwitter.ToString() , 0) == 1;

                    if(!hasEarned)
                    {
                        // Saved before the popup, so a later lookup finds the preference set and
                        // shows the already-following notice instead.
                        PlayerPrefs.SetInt(PlayerPrefsKeys.IsFollowingOnTwitter.ToString(), 1);
                        PlayerPrefs.Save();

                        System.Action  handler = 
                            () =>
                            {
                                GameManager.ItemsManager[ItemType.Nut].Add(Constants.FollowPrize); GameManager.FX_Achievement.Play();
                            };

                        string message = string.Format ( Strings.Get(StringsKeys.YouReceivedNutsContent) , Constants.FollowPrize );
                        GameManager.PopupScript.EnqueueShow(
                            new PopupItem( Strings.Get(StringsKeys.YouReceivedNutsTitle) , 
                            message ,
                            StringsKeys.Ok ,
                            handler , 
                            ()=>{}));

                        Google.analytics.logEvent("GameOver" , "Twitter" , "Follow");
                        return;
                    }
                    else
                    {
                        GameManager.PopupScript.EnqueueShow(
                            new PopupItem( Strings.Get(StringsKeys.YouAreAlredyFollowingTitle), 
                            Strings.Get(StringsKeys.YouAreAlreadyFollowingContent),
                            StringsKeys.Ok ,
                             ()=>{}, ()=>{}));
                    }
                }
                // A lookup reply is never a posted message, whatever its connections.
                return;
            }
        }

        // Reply to the follow request: the flag is cleared. If the reward was already earned, only
        // a notice is shown; otherwise a lookup is sent, and its reply comes back into this
        // method.
        if(this._verifyIfFollowing)
        {
            bool IsFollowing = PlayerPrefs.GetInt(PlayerPrefsKeys.IsFollowingOnTwitter.ToString() , 0) == 1;

            if(IsFollowing)
            {
                this._verifyIfFollowing = false;
                GameManager.PopupScript.EnqueueShow(
                    new PopupItem( Strings.Get(StringsKeys.YouAreAlredyFollowingTitle), 
                    Strings.Get(StringsKeys.YouAreAlreadyFollowingContent),
                    StringsKeys.Ok ,
                     ()=>{}, ()=>{}));
            }
            else
            {
                this._verifyIfFollowing = false;

                TwitterCombo.performRequest( "get" , "/1/friendships/lookup.json?screen_name=example_games" , null );
            }
        }
        else
        {
            // Any other reply is taken as a posted status and gives the message reward.
            System.Action  handler = 
                () =>
                {
                    GameManager.ItemsManager[ItemType.Nut].Add(Constants.MessageSentPrize); GameManager.FX_Nuts.PlayFX();
                };
            string message = string.Format ( Strings.Get(StringsKeys.MessageSentContent) , Constants.MessageSentPrize );
            GameManager.PopupScript.EnqueueShow ( 
                new PopupItem( Strings.Get(StringsKeys.MessageSentTitle),
                    message,
                    StringsKeys.Ok,
                    handler,
                    ()=>{}));

            Google.analytics.logEvent("GameOver" , "Twitter" , "POSTED");
        }
    }

    void SendMessage(string message)
    {
        TwitterCombo.postStatusUpdate(message);
    }

    public void Follow () 
    {
        Google.analytics.logEvent("GameOver" , "Twitter" , "TryFollow");

        // Without a login, Follow reruns itself once the login succeeds.
        if ( !TwitterCombo.isLoggedIn() ) 
        {
            TwitterCombo.showLoginDialog();
            this._runWhenLogged = ()=>{Follow();};
            return;
        }

        this._verifyIfFollowing = true;

        var parameters = new Dictionary<string,string>();
        parameters["screen_name"] = "example_games";
        TwitterAndroid.performRequest( "post" , "/1/friendships/create.json" , parameters );
    }

    public void PostMessage(string message)
    {
        if ( !TwitterCombo.isLoggedIn() ) 
        {
            TwitterCombo.showLoginDialog();
            // Only the latest message waiting for login is kept.
            this._tempMessage = message;
            return;
        }

        this.SendMessage(message);
    }
}
