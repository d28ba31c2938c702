/*
 * Controls the music selection screen: headline, song list with difficulty toggles, song info, a
 * touch lock, and effect objects for unlock, start and each difficulty. Initialize labels the
 * difficulty views from locale strings. RefreshDifficult stores the chosen index, highlights its
 * view and shows the matching effect, and toggle changes raise the Difficult event only after that
 * first refresh. Buttons raise EVENT values through DoEvent, and layout show and hide switch the
 * effects, restoring the difficulty effect from the stored index.
 */
using Ext.Unity3D;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class SelectMusicView : SceneView
    {
        public enum EVENT
        {
            Left,  // 곡 목록 왼쪽으로 움직이기
            Right, // 곡 목록 오른쪽으로 움직이기
            Back,  // 로비뷰로 돌아가기 
            Ranking, // 곡 랭킹보기
            Info,  // 곡 이펙트 정보
            Start, // 곡 시작하기
            Unlock, // 잠긴 곡 언락하기
            Difficult, // 곡 난이도 변경
            Inventory
        }

        [SerializeField]
        HeadlineView headlineView; // 상단 뷰

        [SerializeField]
        SelectMusicMainView selectMusicMain; // 곡 목록 뷰
        public SelectMusicMainView SelectMusicMain { get { return selectMusicMain; } }

        [SerializeField]
        SelectMusicInfoView selectMusicInfo; // 선택된 곡 정보
        public SelectMusicInfoView SelectMusicInfo { get { return selectMusicInfo; } }

        /// <summary>
        /// IsTouchLockActive is true while this object is active; ShowTouchLock and HideTouchLock
        /// are the only switches for it in this class.
        /// </summary>
        [SerializeField]
        GameObject touchLock; // 선곡 화면에서 자동 스크롤 중 or 곡 난이도 변경 중 터치 락 
        public bool IsTouchLockActive { get { return touchLock.gameObject.activeSelf; } }

        [SerializeField]
        ExpandButton btnBack; // 선곡 나가기 버튼

        [SerializeField]
        GameObject unlockEffect; // 잠금해제 이펙트

        [SerializeField]
        GameObject startEffect; // 게임시작 이펙트

        [SerializeField]
        GameObject easyEffect;

        [SerializeField]
        GameObject normalEffect;

        [SerializeField]
        GameObject hardEffect;

        /// <summary>
        /// isInit gates OnValueChanged and becomes true on the first RefreshDifficult. difficult
        /// holds the last index given to RefreshDifficult and starts at 0.
        /// </summary>
        bool isInit = false;
        int difficult = 0;

        /// <summary>
        /// Besides the base behaviour, the headline and back button are hidden too; Show reverses
        /// both.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            headlineView.Hide();
            this.btnBack.gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
            headlineView.Show();
            this.btnBack.gameObject.SetActive(true);
        }

        public override void OnShowLayout()
        {
            this.unlockEffect.gameObject.SetActive(true);
            this.startEffect.gameObject.SetActive(true);

            this.selectMusicInfo.CardView.gameObject.SetActive(true);
            this.selectMusicInfo.Stars.gameObject.SetActive(true);

            // Re-derives the difficulty effect from the stored index, since OnHideLayout turns all
            // three off.
            ShowDifficultEffect();
        }

        public override void OnHideLayout()
        {
            this.unlockEffect.gameObject.SetActive(false);
            this.startEffect.gameObject.SetActive(false);

            this.selectMusicInfo.CardView.gameObject.SetActive(false);
            this.selectMusicInfo.Stars.gameObject.SetActive(false);

            this.easyEffect.gameObject.SetActive(false);
            this.normalEffect.gameObject.SetActive(false);
            this.hardEffect.gameObject.SetActive(false);
        }

        public void SetHeadline(string args)
        {
            headlineView.SetHeadline(args, 0);
        }

        public void SetSceneTitle(params string[] args)
        {
            headlineView.SetSubTitle(args);
        }

        public void ShowTouchLock()
        {
            touchLock.gameObject.SetActive(true);
        }

        public void HideTouchLock()
        {
            touchLock.gameObject.SetActive(false);
        }

        public void Initialize()
        {
            // Null entries in DifficultView are skipped. Indexes 0, 1 and 2 get locale strings,
            // and any further index gets an empty label.
            for (int i = 0; i < this.selectMusicMain.DifficultView.Count; i++)
            {
                if (this.selectMusicMain.DifficultView[i] != null)
                {
                    SelectMusicDifficultView.Param param = new SelectMusicDifficultView.Param();
                    switch (i)
                    {
                    case 0:
                        param.difficultText = LocaleControl.GetString(31300003);
                        break;
                    case 1:
                        param.difficultText = LocaleControl.GetString(31300004);
                        break;
                    case 2:
                        param.difficultText = LocaleControl.GetString(31300005);
                        break;
                    default:
                        param.difficultText = string.Empty;
                        break;
                    }
                    this.selectMusicMain.DifficultView[i].Init(param);
                }
            }
        }

        public void RefreshDifficult(int index)
        {
            this.difficult = index;
            // Each non-null view is refreshed with true only for the matching index; for example,
            // index 1 leaves views 0 and 2 false. An index outside the list marks none as
            // selected.
            for (int i = 0; i < this.selectMusicMain.DifficultView.Count; i++)
            {
                if (this.selectMusicMain.DifficultView[i] != null)
                {
                    this.selectMusicMain.DifficultView[i].Refresh(i == index);
                }
            }
            ShowDifficultEffect();

            // Set only after the views are refreshed, so no toggle change before the end of the
            // first call raises an event.
            this.isInit = true;
        }

        public void ShowDifficultEffect()
        {
            // For index 0, 1 or 2, exactly one of the three effects ends up on. Any other value
            // leaves them as they were.
            switch (this.difficult)
            {
            case 0:
                this.easyEffect.gameObject.SetActive(true);
                this.normalEffect.gameObject.SetActive(false);
                this.hardEffect.gameObject.SetActive(false);
                break;
            case 1:
                this.easyEffect.gameObject.SetActive(false);
                this.normalEffect.gameObject.SetActive(true);
                this.hardEffect.gameObject.SetActive(false);
                break;
            case 2:
                this.easyEffect.gameObject.SetActive(false);
                this.normalEffect.gameObject.SetActive(false);
                this.hardEffect.gameObject.SetActive(true);
                break;
            }
        }

        public void OnValueChanged(Toggle go)
        {
            // Only a toggle turning on raises the event; turning off is ignored. The toggle's
            // GameObject is sent with the event.
            if (go.isOn)
            {
                if (this.isInit == true)
                {
                    DoEvent<EVENT>(EVENT.Difficult, go.gameObject);
                }
            }
        }
        
        /// <summary>
        /// 뒤로가기 버튼 클릭시
        /// </summary>
        public void OnBack(GameObject go)
        {
            // Back passes the clicked GameObject; the other button handlers send only the event
            // value.
            DoEvent<EVENT>(EVENT.Back, go);
        }

        /// <summary>
        /// 왼쪽 버튼 클릭시
        /// </summary>
        public void OnLeft()
        {
            DoEvent<EVENT>(EVENT.Left);
        }

        /// <summary>
        /// 오른쪽 버튼 클릭시
        /// </summary>
        public void OnRight()
        {
            DoEvent<EVENT>(EVENT.Right);
        }

        /// <summary>
        /// 스타트 버튼 클릭시
        /// </summary>
        public void OnStart()
        {
            DoEvent<EVENT>(EVENT.Start);
        }

        /// <summary>
        /// 언락 버튼 클릭시
        /// </summary>
        public void OnUnlock()
        {
            DoEvent<EVENT>(EVENT.Unlock);
        }

        /// <summary>
        /// 얼마나 노렸지 버튼 클릭시
        /// </summary>
        public void OnMusicRanking()
        {
            DoEvent<EVENT>(EVENT.Ranking);
        }

        /// <summary>
        ///  인벤토리 버튼 클릭시
        /// </summary>
        public void OnInventory()
        {
            DoEvent<EVENT>(EVENT.Inventory);
        }
    }
}
