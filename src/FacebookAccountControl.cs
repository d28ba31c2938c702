/*
 * Wraps the Facebook SDK as one IPlatformAccount. Init creates the single instance and starts the
 * SDK, and the static Requst* methods forward to that instance, so Init must run before any of
 * them. Sign-in asks for three read permissions and reports the outcome once through a stored
 * callback; the user ID comes from the current access token.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;


namespace Quaretra
{
public class FacebookAccountControl : IPlatformAccount
{
    #region Value
    bool IsInit = false;
    #endregion

    public FacebookAccountControl() : base() { }

    public static FacebookAccountControl Instance = null;
    
    public static void Init()
    {
        if (Instance == null)
        {
            Instance = new FacebookAccountControl();
            Instance.Initialize();
        }
    }

    #region IPlatformAccount용 코드.
    public void Initialize()
    {
        if (!FB.IsInitialized)
        {
            // FB.Init calls InitCallback when the SDK is ready. If the SDK was already
            // initialized, the app-activation event is sent at once instead.
            FB.Init(Instance.InitCallback, Instance.OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    void OnHideUnity(bool isGameShown)
    {
    }

    static Action<bool> signInCallback;
    public static void RequstSignIn(bool isSilent, Action<bool> login)
    {
        Instance.SignIn(isSilent, login);
    }
    public void SignIn(bool isSlient, Action<bool> login)
    {
        // Only one callback is held. A second SignIn before the first result arrives replaces it,
        // and the first caller is never answered.
        signInCallback = login;

        // When already logged in, success is reported at once without opening a login dialog.
        if (!FB.IsLoggedIn)
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");

            FB.LogInWithReadPermissions(permissions, HandleResult);
        }
        else
        {
            if (null != signInCallback)
            {
                signInCallback(true);
                signInCallback = null;
            }
        }
    }
    /// <summary>
    /// Reports true only when the result exists, has no error, was not cancelled and carries a
    /// non-empty RawResult; every other case reports false. Each branch clears signInCallback after
    /// calling it, so a callback fires at most once.
    /// </summary>
    protected void HandleResult(IResult result)
    {
        if (null == result)
        {
            if(null != signInCallback)
            {
                signInCallback(false);
                signInCallback = null;
            }
            return;
        }
        if (!string.IsNullOrEmpty(result.Error))
        {
            if (null != signInCallback)
            {
                signInCallback(false);
                signInCallback = null;
            }
        }
        else if (result.Cancelled)
        {
            if (null != signInCallback)
            {
                signInCallback(false);
                signInCallback = null;
            }
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            if (null != signInCallback)
            {
                signInCallback(true);
                signInCallback = null;
            }
        }
        else
        {
            if (null != signInCallback)
            {
                signInCallback(false);
                signInCallback = null;
            }
        }
    }

    public static void RequstSignOut()
    {
        Instance.SignOut();
    }
    public void SignOut()
    {
        FB.LogOut();
    }

    public static string RequstGetUserUniqueID()
    {
        return Instance.GetUserUniqueID();
    }
    public string GetUserUniqueID()
    {
        string _userID = null;

        // Null when not logged in; otherwise the user ID of the current access token.
        if (IsSignIn)
        {
            _userID = AccessToken.CurrentAccessToken.UserId;
        }
        return _userID;
    }

    public static bool RequstIsSignIn()
    {
        return Instance.IsSignIn;
    }
    public bool IsSignIn
    {
        get { return FB.IsLoggedIn; }
    }
    #endregion
}
}
