/*
 * Stores a random int through SecureValue whenever a GUI button is pressed, and shows the value
 * read back on every OnGUI pass.
 */
using System;
using UnityEngine;
using SvWrap;

public class Tester : MonoBehaviour
{
    SecureValue<int> mSvInt = new SecureValue<int> (typeof(int));

    int SvInt
    {
        get
        {
            return mSvInt.get ();
        }
        set
        {
            mSvInt.set (value);
        }
    }

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    void OnGUI ()
    {
        if (GUI.Button (new Rect (0 * Screen.width, 0.1f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), "Random"))
        {
            // Unity's int Range excludes its maximum, so int.MaxValue itself is never stored.
            SvInt = UnityEngine.Random.Range (int.MinValue, int.MaxValue);
        }

        GUI.Label (new Rect (0 * Screen.width, 0f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), SvInt.ToString ());
    }
}
