/*
 * Wraps Google Sign-In as an IPlatformAccount behind a single instance created by Init. The static
 * Requst* methods forward to that instance, so Init must come first. SignIn chooses an interactive
 * or a silent sign-in; both set the shared configuration, store the caller's callback and send the
 * plugin's task to OnAuthenticationFinished. That method stores the signed-in user on success.
 * IsSignIn and GetUserUniqueID read this stored user, and SignOut replaces it with an empty one.
 */
using UnityEngine;

using Google;
using System.Collections.Generic;
using System;

namespace Quaretra
{
public class GoogleAccountControl : IPlatformAccount
{
    #region Value
    protected string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";
    GoogleSignInConfiguration configuration;

    Action<bool> loginResult;

    GoogleSignInUser user;

    #endregion

    public GoogleAccountControl() : base() { }

    public static GoogleAccountControl Instance = null;

    public static void Init()
    {
        if (Instance == null)
        {
            Instance = new GoogleAccountControl();
            Instance.Initialize();
        }
    }

    #region IPlatformAccount용 코드.
    public void Initialize()
    {
        // Every sign-in path reuses this configuration object and sets its own flags on it before
        // each call.
        configuration = new GoogleSignInConfiguration
        {
            WebClientId = webClientId,
            RequestIdToken = true
        };
        
        // An empty user has no UserId, so IsSignIn stays false until a sign-in succeeds.
        user = new GoogleSignInUser();
        
        loginResult = null;
    }

    public static void RequstSignIn(bool isSilent, Action<bool> login)
    {
        Instance.SignIn(isSilent, login);
    }
    public void SignIn(bool isSilent, Action<bool> login)
    {
        if (isSilent)
        {
            OnSignInSilently(login);
        }
        else
        {
            OnSignIn(login);
        }
    }

    public static void RequstSignOut()
    {
        Instance.SignOut();
    }
    public void SignOut()
    {
        GoogleSignIn.DefaultInstance.SignOut();
        // Replacing the user clears the ID that IsSignIn checks, so IsSignIn turns false at once.
        user = new GoogleSignInUser();
    }

    public static string RequstGetUserUniqueID()
    {
        return Instance.GetUserUniqueID();
    }
    public string GetUserUniqueID()
    {
        string _userID = null;

        if (IsSignIn && user != null)
        {
             _userID = user.UserId;
        }

        return _userID;
    }

    public static bool RequstIsSignIn()
    {
        return Instance.IsSignIn;
    }
    public bool IsSignIn
    {
        get 
        {
            if (user != null)
            {
                // Checks the user object saved at the last successful sign-in. SignOut resets it
                // to an empty user.
                return !string.IsNullOrEmpty(user.UserId) ? true : false;
            }
            else
            {
                return false;
            }
        }
    }
    #endregion

    #region 로그인

    public void OnSignIn(Action<bool> login)
    {
        // UseGameSignIn and RequestIdToken are set on every call because OnGamesSignIn changes
        // them on the same configuration.
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = false;
        GoogleSignIn.Configuration.RequestIdToken = true;

        loginResult = login;

        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished);
    }
    
    /// <summary>
    /// Unlike SignOut, this leaves the stored user in place, so IsSignIn keeps its earlier value.
    /// </summary>
    public void OnSignOut()
    {
        GoogleSignIn.DefaultInstance.SignOut();
    }
    public void OnDisconnect()
    {

        GoogleSignIn.DefaultInstance.Disconnect();
    }
    /// <summary>
    /// A faulted or cancelled task reports false and keeps the previous user. Only a completed task
    /// replaces user with its result and reports true. The callback stays stored after it runs, so
    /// it also receives the next result from any sign-in path unless a later call replaces it.
    /// </summary>
    internal void OnAuthenticationFinished(System.Threading.Tasks.Task<GoogleSignInUser> task)
    {
        if (task.IsFaulted)
        {
            using (IEnumerator<Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;

                    if (Instance.loginResult != null)
                    {
                        Instance.loginResult(false);
                    }
                }
                else
                {
                    if (Instance.loginResult != null)
                    {
                        Instance.loginResult(false);
                    }
                }
            }
        }
        else if (task.IsCanceled)
        {
            if (Instance.loginResult != null)
            {
                Instance.loginResult(false);
            }
        }
        else
        {
            user = task.Result;

            if (Instance.loginResult != null)
            {
                Instance.loginResult(true);
            }
        }
    }
    #endregion


    #region 자동 로그인
    public void OnSignInSilently(Action<bool> login)
    {
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = false;
        GoogleSignIn.Configuration.RequestIdToken = true;

        loginResult = login;

        // The silent path has the same flags and result handling as OnSignIn; it differs only in
        // calling SignInSilently.
        GoogleSignIn.DefaultInstance.SignInSilently().ContinueWith(OnAuthenticationFinished);
    }
    #endregion

    #region Games 로그인
    /// <summary>
    /// This path stores no callback of its own, so its result goes to whatever loginResult the last
    /// SignIn left, or to no one.
    /// </summary>
    public void OnGamesSignIn()
    {
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = true;
        GoogleSignIn.Configuration.RequestIdToken = false;

        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished);
    }
    #endregion
}
}
