// Stand-in for the HockeyApp crash-reporting plug-in (HockeyAppAndroid, HockeyAppIOS): each is a component that
// registers itself as Ptr while it lives and keeps the game's handlers; no report is ever sent.
using System;
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
	public static HockeyAppAndroid Ptr { get; private set; }

	public Func<string> DeveloperCommendHandler;
	public Func<string, string, LogType, bool> VerifyLogHandler;
	public Func<Exception, bool> VerifyExceptHandler;

	void Awake() { Ptr = this; }
	void OnDestroy() { if (Ptr == this) Ptr = null; }
}

public class HockeyAppIOS : MonoBehaviour
{
	public static HockeyAppIOS Ptr { get; private set; }

	public Func<string> DeveloperCommendHandler;
	public Func<string, string, LogType, bool> VerifyLogHandler;
	public Func<Exception, bool> VerifyExceptHandler;

	void Awake() { Ptr = this; }
	void OnDestroy() { if (Ptr == this) Ptr = null; }
}
