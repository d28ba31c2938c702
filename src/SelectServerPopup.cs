/*
 * Lets the user pick a server and, optionally, a redirect address. UI callbacks store the chosen
 * index and the redirect checkbox state. Update enables OK from them every frame, and any click
 * copies both into the Result before the base click handling runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class SelectServerPopup : Popup
    {
        #region SubClass
        public class Result : Popup.Result
        {
            public ServerType serverType;
            public string redirectServer;
        }
        #endregion

        #region Fields
        [SerializeField]
        private InputField redirectServer;

        private bool isCheck;

        /// <summary>
        /// -1 means no server has been picked; it is reset to -1 on every build.
        /// </summary>
        private int serverIndex = -1;
        #endregion

        public SelectServerPopup()
            : base()
        {

        }

        void Update()
        {
            bool isEnabled = true;

            // OK needs a server, and if the redirect box is also checked it needs non-empty
            // redirect text. For example, index 2 with the box checked and an empty field leaves
            // OK disabled.
            if(serverIndex == -1)
            {
                isEnabled = false;
            }
            else if (isCheck)
            {
                isEnabled = !string.IsNullOrEmpty(redirectServer.text);
            }

            this.btnOk.interactable = isEnabled;
        }

        protected override void OnBuild()
        {
            base.OnBuild();

            this.serverIndex = -1;
            this.redirectServer.text = string.Empty;
            this.isCheck = false;

            this.BtnOkString = "SELECT";
        }

        protected override Popup.Result AllocResultType()
        {
            return new Result();
        }

        protected override bool OnClickOverride(GameObject go)
        {
            Result retData = (Result)retBuffer;
            // The stored index is cast directly to ServerType, so the UI indexes must follow the
            // enum order.
            retData.serverType = (ServerType)serverIndex;
            retData.redirectServer = this.redirectServer.text;

            return base.OnClickOverride(go);
        }

        public void OnSelectServer(int index)
        {
            if(this.serverIndex != index)
            {
                this.serverIndex = index;
            }
        }

        public void OnSelectCheck(Toggle toggle)
        {
            if(toggle == null)
            {
                return;
            }

            if(this.isCheck != toggle.isOn)
            {
                this.isCheck = toggle.isOn;
            }
        }
    }
}
