// Stand-in for the Twitter and Facebook sign-in plugins (TwitterCombo, FacebookCombo in namespace
// Prime31; TwitterAndroid, TwitterManager, FacebookManager). Nothing leaves the machine: the
// player is signed out at start, the login call signs in (the login event is raised on the next frame),
// and a post or request of a signed-in player raises the finished or share event on the next frame with
// the data the request implies. The local account follows nobody. Each call writes one line.
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

namespace Prime31
{
    public static class TwitterCombo
    {
        public const string UserName = "player";

        internal static bool LoggedIn;

        /// <summary>
        /// The keys are ignored and nothing is set up, whereas the Prime31 plugin initializes its
        /// Twitter client with them.
        /// </summary>
        public static void init(string consumerKey, string consumerSecret)
        {
            Console.Out.WriteLine("Twitter init");
        }

        public static bool isLoggedIn()
        {
            return LoggedIn;
        }

        public static void showLoginDialog()
        {
            // No login screen is shown here, and sign-in can neither fail nor be cancelled, unlike
            // the plugin, where the player goes through the service's own login.
            Console.Out.WriteLine("Twitter login as " + UserName);
            PluginCallbacks.Later(() =>
            {
                LoggedIn = true;
                TwitterManager.RaiseLoginSucceeded(UserName);
            });
        }

        public static void postStatusUpdate(string status)
        {
            Console.Out.WriteLine("Twitter post \"" + status + "\"" + (LoggedIn ? string.Empty : " (signed out: no answer)"));
            if (LoggedIn)
            {
                Hashtable tweet = new Hashtable();
                tweet["text"] = status;
                PluginCallbacks.Later(() => TwitterManager.RaiseRequestDidFinish(tweet));
            }
        }

        public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
        {
            Request("Twitter", methodType, path, parameters);
        }

        /// <summary>
        /// Answers as the service would: a friendship create follows that name and gives the user
        /// {screen_name}; a friendship lookup gives [{screen_name, connections: ["following"]}] for a
        /// followed name, ["none"] otherwise; any other request gives its parameters back.
        /// </summary>
        private static readonly HashSet<string> Followed = new HashSet<string>();

        /// <summary>
        /// Answers are made up in memory rather than fetched from the Twitter API, so a follow
        /// recorded here lasts only while the program runs.
        /// </summary>
        internal static void Request(string caller, string methodType, string path, Dictionary<string, string> parameters)
        {
            List<string> pairs = new List<string>();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    pairs.Add(pair.Key + "=" + pair.Value);
                }
            }
            string query = string.Join("&", pairs);
            Console.Out.WriteLine(caller + " request " + methodType + " " + path + (query.Length > 0 ? " " + query : string.Empty) +
                (LoggedIn ? string.Empty : " (signed out: no answer)"));
            if (!LoggedIn)
            {
                return;
            }

            string screenName = null;
            if (parameters != null)
            {
                parameters.TryGetValue("screen_name", out screenName);
            }
            int at = path.IndexOf("screen_name=", StringComparison.Ordinal);
            if (screenName == null && at >= 0)
            {
                screenName = path.Substring(at + "screen_name=".Length).Split('&')[0];
            }

            object answer;
            if (path.Contains("friendships/lookup"))
            {
                Hashtable friendship = new Hashtable();
                friendship["screen_name"] = screenName;
                friendship["connections"] = new ArrayList { Followed.Contains(screenName) ? "following" : "none" };
                answer = new ArrayList { friendship };
            }
            else if (path.Contains("friendships/create"))
            {
                Followed.Add(screenName);
                Hashtable user = new Hashtable();
                user["screen_name"] = screenName;
                answer = user;
            }
            else
            {
                Hashtable echo = new Hashtable();
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, string> pair in parameters)
                    {
                        echo[pair.Key] = pair.Value;
                    }
                }
                answer = echo;
            }
            PluginCallbacks.Later(() => TwitterManager.RaiseRequestDidFinish(answer));
        }
    }

    public static class FacebookCombo
    {
        internal static bool SessionOpen;

        /// <summary>
        /// Nothing is set up here, whereas the plugin initializes the Facebook SDK.
        /// </summary>
        public static void init()
        {
            Console.Out.WriteLine("Facebook init");
        }

        public static bool isSessionValid()
        {
            return SessionOpen;
        }

        public static void login()
        {
            Console.Out.WriteLine("Facebook login");
            PluginCallbacks.Later(() =>
            {
                SessionOpen = true;
                FacebookManager.RaiseSessionOpened();
            });
        }

        public static void showFacebookShareDialog(Dictionary<string, object> parameters)
        {
            object description;
            parameters.TryGetValue("description", out description);
            // No share dialog appears, so a player with an open session always succeeds, whereas
            // in the plugin they can cancel the dialog.
            Console.Out.WriteLine("Facebook share \"" + description + "\"" + (SessionOpen ? string.Empty : " (no session: no answer)"));
            if (SessionOpen)
            {
                Dictionary<string, object> shared = new Dictionary<string, object>(parameters);
                PluginCallbacks.Later(() => FacebookManager.RaiseShareDialogSucceeded(shared));
            }
        }
    }
}

public static class TwitterAndroid
{
    public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
    {
        TwitterCombo.Request("TwitterAndroid", methodType, path, parameters);
    }
}

public static class TwitterManager
{
    public static event Action<string> loginSucceededEvent;
    public static event Action<object> requestDidFinishEvent;

    internal static void RaiseLoginSucceeded(string userName)
    {
        if (loginSucceededEvent != null)
        {
            loginSucceededEvent(userName);
        }
    }

    internal static void RaiseRequestDidFinish(object data)
    {
        if (requestDidFinishEvent != null)
        {
            requestDidFinishEvent(data);
        }
    }
}

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;

    internal static void RaiseSessionOpened()
    {
        if (sessionOpenedEvent != null)
        {
            sessionOpenedEvent();
        }
    }

    internal static void RaiseShareDialogSucceeded(Dictionary<string, object> result)
    {
        if (shareDialogSucceededEvent != null)
        {
            shareDialogSucceededEvent(result);
        }
    }
}
