/*
 * Two contracts for a web view screen: one for the view itself (back and close button callbacks,
 * setup, root visibility, layout from query key-value pairs, loading-failure and message checks)
 * and one for app-specific login data, URI handling and custom actions registered and removed by
 * name arrays.
 */
using UnityEngine;

namespace Webview
{
    public interface IWebviewView
    {
        //인터페이스 멤버를 선언은 명시화 필수, 권한명시가 없으며 기본은 public
        void SetBtnBackAction(System.Action action);
        void SetBtnCloseAction(System.Action action);
        void Init();
        void SetActiveRoot(bool active);
        void SetViewByQuery(System.Collections.Generic.Dictionary<string, string> dict);
        void CheckStateLoadingFail();
        bool CheckStateMessage(string msg);
    }

    public interface IWebviewCustom
    {
        string[] GetLoginData();
        void ProcessUriData(WebviewRoot root, string[] uriArray);
        void SetCustomAction(string[] nameArray, System.Action action);
        void DelCustomAction(string[] nameArray);
    }
}
