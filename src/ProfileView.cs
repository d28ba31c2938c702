/*
 * Hosts the profile screen with a main view and a profile-selection view. ShowMainView and
 * ShowProfileSelectView keep one of them active at a time, and AllHideView turns both off.
 * SetEventTrigger rewires a single EventTrigger to raise Expand on pointer-up or Reverse on drag
 * end. The button handlers raise the EVENT values through DoEvent, most of them passing the
 * clicked GameObject, and the name card's effect follows the layout show and hide callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Ext.Unity3D;

namespace Quaretra
{
    public class ProfileView : SceneView
    {
        [SerializeField]
        HeadlineView headlineView;

        [SerializeField]
        ProfileMainView mainView;
        public ProfileMainView MainView { get { return mainView; } }

        [SerializeField]
        ProfileSelectView selectProfileView;
        public ProfileSelectView SelectProfileView { get { return selectProfileView; } }

        [SerializeField]
        ExpandButton btnBack; // 프로필 나가기 버튼

        [SerializeField]
        EventTrigger eventButton;
        public EventTrigger EventButton { get { return eventButton; } }

        public enum EVENT
        {
            Expand,
            Reverse,
            ProfileChange,
            NicknameChange,
            ConditionChange,
            Back
        }

        public override void OnShowLayout()
        {
            this.mainView.NameCardView.ShowCardEffect();
        }


        public override void OnHideLayout()
        {
            this.mainView.NameCardView.HideCardEffect();
        }

        public void SetHeadline(string args)
        {
            headlineView.SetHeadline(args, 0);
        }

        public void SetSceneTitle(params string[] args)
        {
            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// Only the back-button label is set here, and it comes from ViewControl.GetBackText rather
        /// than a parameter.
        /// </summary>
        public void Initialize()
        {
            this.btnBack.Text = ViewControl.GetBackText();
        }

        public void ShowMainView()
        {
            // The two views are toggled in opposite directions, so only one is active after each
            // call.
            this.mainView.gameObject.SetActive(true);
            this.selectProfileView.gameObject.SetActive(false);
        }

        public void ShowProfileSelectView()
        {
            this.mainView.gameObject.SetActive(false);
            this.selectProfileView.gameObject.SetActive(true);
        }

        public void AllHideView()
        {
            this.mainView.gameObject.SetActive(false);
            this.selectProfileView.gameObject.SetActive(false);
        }

        public void SetEventTrigger(bool isSelect)
        {
            // Clearing first means each call leaves exactly one entry. With isSelect true,
            // pointer-up raises Expand; with false, ending a drag raises Reverse. Calling it again
            // switches the mode.
            EventButton.triggers.Clear();
            EventTrigger.Entry entry = new EventTrigger.Entry();

            if (isSelect)
            {
                entry.eventID = EventTriggerType.PointerUp; // 처음 프로필 팝업 터치 이벤트
                entry.callback.AddListener((data) => { OnPointerSelectDelegate((BaseEventData)data); });
                EventButton.triggers.Add(entry);
            }
            else
            {
                entry.eventID = EventTriggerType.EndDrag; // 프로필 팝업뷰 확장된후 터치 이벤트
                entry.callback.AddListener((data) => { OnPointerDragEndDelegate((BaseEventData)data); });
                EventButton.triggers.Add(entry);
            }
        }

        /// <summary>
        /// 뒤로가기 버튼 클릭시
        /// </summary>
        public void OnBack(GameObject go)
        {
            // Button handlers forward the clicked GameObject along with the event.
            DoEvent<EVENT>(EVENT.Back, go);
        }

        /// <summary>
        /// 확장 버튼 클릭시
        /// </summary>
        public void OnExpand(GameObject go)
        {
            DoEvent<EVENT>(EVENT.Expand, go);
        }

        /// <summary>
        /// 프로필 팝업 뷰 처음 터치
        /// </summary>
        public void OnPointerSelectDelegate(BaseEventData data)
        {
            // The event data is received but not used, so Expand is raised with no GameObject,
            // unlike the button path in OnExpand.
            DoEvent<EVENT>(EVENT.Expand);
        }

        /// <summary>
        /// 프로레 팝업 뷰 확장된 이후의 터치
        /// </summary>
        public void OnPointerDragEndDelegate(BaseEventData data)
        {
            // Same event as the shrink button in OnReverse, but sent without a GameObject.
            DoEvent<EVENT>(EVENT.Reverse);
        }

        /// <summary>
        /// 축소 버튼 클릭시
        /// </summary>
        public void OnReverse(GameObject go)
        {
            DoEvent<EVENT>(EVENT.Reverse, go);
        }

        /// <summary>
        /// 프로필 이미지를 변경하고자 했을 경우
        /// </summary>
        public void OnProfileChange(GameObject go)
        {
            DoEvent<EVENT>(EVENT.ProfileChange, go);
        }

        /// <summary>
        /// 닉네임 변경 출력
        /// </summary>
        public void OnChangeNickname(GameObject go)
        {
            DoEvent<EVENT>(EVENT.NicknameChange, go);
        }

        /// <summary>
        /// 컨디션 변경 출력
        /// </summary>
        public void OnChangeCondition(GameObject go)
        {
            DoEvent<EVENT>(EVENT.ConditionChange, go);
        }
    }
}
