/*
 * Drives the credits panel. Escape (when GameManager.CanBack allows it) or the back button plays
 * the backward sound and slides the title panel in. The two link buttons play the forward sound
 * and open external pages. A page view is logged on every enable except the first.
 */
using Holoville.HOTween;
using UnityEngine;

public class CreditsScript : MonoBehaviour
{
    private bool _firstOnEnable = true;

    #region MonoBehaviour

    private void Start()
    {
    }

    private void OnEnable()
    {
        if (_firstOnEnable)
        {
            _firstOnEnable = false;
            return;
        }

        Google.analytics.logPageView("Credits");
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.CanBack)
        {
            BackClick();
        }
    }

    #endregion //MonoBehaviour

    #region Methods

    public void BackClick()
    {
        GameManager.FX_ButtonBackward.Play();
        GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.IN_TO_LEFT);
    }

    public void FacebookClick()
    {
        GameManager.FX_ButtonForward.Play();
        Application.OpenURL(Constants.FacebookURL);
    }

    public void TwitterClick()
    {
        GameManager.FX_ButtonForward.Play();
        Application.OpenURL(Constants.TwitterURL);
    }

    #endregion //Methods
}
