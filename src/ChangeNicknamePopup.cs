using Quaretra;
using UnityEngine;

/// <summary>
/// A MonoBehaviour with no behaviour. Its Start and Update methods are empty.
/// </summary>
public class ChangeNicknamePopup : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
