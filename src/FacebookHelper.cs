/*
 * Posts to Facebook through the plugin's share dialog and rewards a finished share with nuts. A
 * post made without a valid session starts a login and keeps the message. LoginSucceededEvent
 * sends it once the session opens, and only the latest pending message is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using RalviDex;

public class FacebookHelper 
{
    private string _tempMessage;

	public FacebookHelper () 
    {
        FacebookCombo.init();

        // Handlers are added to static plugin events, so each instance created adds another pair.
        FacebookManager.sessionOpenedEvent += LoginSucceededEvent;
        FacebookManager.shareDialogSucceededEvent += DialogCompletedEvent;
    }

    void LoginSucceededEvent ()
    {
        if(this._tempMessage != null)
        {
            this.SendMessage(this._tempMessage);
            _tempMessage = null;
        }
    }

    void DialogCompletedEvent (Dictionary<string, object> result)
    {
        // The nut reward and effect go to the popup as an action rather than being granted here.
        System.Action handler = 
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

        Google.analytics.logEvent("GameOver" , "Facebook" , "POSTED");
    }

    public void PostMessage(string message)
    {
        //Não está logado, faz o login e tenta postar depois
        if(!FacebookCombo.isSessionValid())
        {
            FacebookCombo.login();
            this._tempMessage = message;
            return;
        }

        this.SendMessage(message);
    }

    /// <summary>
    /// Checks the session again and does nothing when it is not valid.
    /// </summary>
    void SendMessage(string message)
    {
        if ( FacebookCombo.isSessionValid() )
        {
            Dictionary<string,object> dic = new Dictionary<string,object>();
            dic.Add( "link" , Constants.Url );
            dic.Add( "caption" , Constants.DisplayName );
            dic.Add( "picture" , Constants.ImageUrl );
            dic.Add( "description" , message );
            FacebookCombo.showFacebookShareDialog( dic );
        }
    }

    public void Like () 
    {
        Application.OpenURL("http://www.facebook.com/ExampleGames");
        Google.analytics.logEvent("GameOver" , "Facebook" , "TryLike");
    }
}
