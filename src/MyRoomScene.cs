/*
 * Runs the my-room screen. On open it binds the view's five buttons to handlers, subscribes to the
 * "update.mark" broadcast, fills the view with localized text and hides the scene. It then
 * preloads the favorite card and the room textures. When the preload callback fires, the Done step
 * fills the card and the chat, sends the mark broadcast that this same scene listens for, and
 * shows the scene. On close, the subscription and all five button bindings are removed. The
 * startIndex field is the only state shared with the chat view's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ext.Event;
using Mina.Wrapper;
using Spine;

namespace Quaretra
{
    public class MyRoomScene : Scene
    {
        /// <summary>
        /// Loading lasts until the texture preload callback runs, and Done is set inside that
        /// callback.
        /// </summary>
        public enum StateType
        {
            Loading,
            Done,
        }

        private MyRoomView sceneView;

        /// <summary>
        /// Index of the next chat entry to hand to the chat view. The provider callback in
        /// SetStateDone reads and advances it.
        /// </summary>
        private int startIndex = 0;

        public MyRoomScene()
        {
        }

        protected override void OnOpen()
        {
            Capabilities.Add("topView", null);

            // bgm
            BgmPlayer.PlaySingle(AssetPathControl.BGM_MY_ROOM, true, 0.7f, true, true);

            // This is an explicit cast, so if SceneViewComponent is not a MyRoomView it throws
            // InvalidCastException and none of the bindings below are made.
            this.sceneView = (MyRoomView)this.SceneViewComponent;
            this.sceneView.BindEvent<MyRoomView.EventType>(MyRoomView.EventType.CardBook,
                (evt, arg) =>
                {
                    this.OnCardBook();
                });
            this.sceneView.BindEvent<MyRoomView.EventType>(MyRoomView.EventType.Achievement,
                (evt, arg) =>
                {
                    this.OnAchievement();
                });
            this.sceneView.BindEvent<MyRoomView.EventType>(MyRoomView.EventType.Statistics,
                (evt, arg) =>
                {
                    this.OnStatistics();
                });
            this.sceneView.BindEvent<MyRoomView.EventType>(MyRoomView.EventType.Attendance,
                (evt, arg) =>
                {
                    this.OnAttendance();
                });
            this.sceneView.BindEvent<MyRoomView.EventType>(MyRoomView.EventType.Favorite,
                (evt, arg) =>
                {
                    this.OnFavorite();
                });
            // OnClose removes the same method from the same key. The subscription must exist
            // before SetStateDone sends its notification, or the first mark refresh is missed.
            BroadcastTunnel<string, object[]>.Add("com.quaretra.update.mark", this.OnUpdateNewMark);

            // 초기화
            string no1Text = LocaleControl.GetString(30600001);
            string tagText = LocaleControl.GetString(20404018);
            string rank1Text = LocaleControl.GetString(30600002);
            string rank2Text = LocaleControl.GetString(30600003);
            string rank3Text = LocaleControl.GetString(30600004);
            string received1Text = LocaleControl.GetString(30600005);
            string received2Text = LocaleControl.GetString(30600006);
            // The arguments are positional, so their order must match the Initialize parameters.
            this.sceneView.Initialize(no1Text, tagText, rank1Text, rank2Text, rank3Text, received1Text, received2Text);
            this.sceneView.ChatView.Initialize();

            // hide
            SceneControl.HideScene();

            // 로딩
            this.SetStateLoading();
        }

        protected override void OnClose()
        {
            // Mirrors each registration made in OnOpen.
            BroadcastTunnel<string, object[]>.Remove("com.quaretra.update.mark", this.OnUpdateNewMark);
            this.sceneView.RemoveEvent<MyRoomView.EventType>(MyRoomView.EventType.CardBook);
            this.sceneView.RemoveEvent<MyRoomView.EventType>(MyRoomView.EventType.Achievement);
            this.sceneView.RemoveEvent<MyRoomView.EventType>(MyRoomView.EventType.Statistics);
            this.sceneView.RemoveEvent<MyRoomView.EventType>(MyRoomView.EventType.Attendance);
            this.sceneView.RemoveEvent<MyRoomView.EventType>(MyRoomView.EventType.Favorite);
        }

        protected override void OnBack()
        {
            // SE
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);

            // 배경 정리 후 이동
            ViewControl.SetupBackground(() =>
            {
                this.SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby, false);
            });
        }

        // 로딩
        private void SetStateLoading()
        {
            this.SetState<StateType>(StateType.Loading);

            // 프리로드
            UserControl.FavoriteCard.Preload("MyRoom", true);
            LoadingIndicator.Active();
            // Done runs only inside this callback, so the card and chat are filled after the
            // textures are ready, and only after the indicator and fade are closed.
            PreloadControl.PreloadTexture("MyRoom", () =>
            {
                LoadingIndicator.Complete();
                Fade.Close();

                // 완료
                this.SetStateDone();
            });
        }

        // 처리
        private void SetStateDone()
        {
            this.SetState<StateType>(StateType.Done);

            // 선호 카드 설정
            Card card = UserControl.FavoriteCard;
            this.sceneView.RefreshCard(ViewControl.GetCardLargeParam(card, true), card.ArtistName, card.ThemeName);

            // 말풍선 설정
            List<MyRoomDataWrapper.Data> chattings = MyRoomDataWrapper.GetDataList(UserControl.FavoriteCard.Data.ArtistCode);
            List<MyRoomChatView.Param> list = new List<MyRoomChatView.Param>();
            list.Add(new MyRoomChatView.Param(ChatType.Notice, string.Format(LocaleControl.GetString(20403169), UserControl.Nickname)));
            for (int i = 0; i < chattings.Count; i++)
            {
                MyRoomDataWrapper.Data data = chattings[i];
                if (data == null)
                    continue;
                list.Add(new MyRoomChatView.Param(ChatType.Speech, data.Description));
            }
            // Declared outside the lambda so that each call of the lambda overwrites the same
            // captured variable.
            MyRoomChatView.Param result = null;
            // On each call the provider hands back the next entry. It first stores the height
            // measured by view.SetData and plays the talk sound for Speech lines. Once startIndex
            // reaches the end it returns null. For example, with 3 entries, calls one to three
            // return indices 0 to 2 and the fourth returns null.
            this.sceneView.ChatView.SetData(MyRoomControl.ChatRefreshTime, (view) => {
                if (startIndex < list.Count)
                {
                    result = list[startIndex++];
                    result.height = view.SetData(result.speechType, result.text);
                    if (result.speechType == ChatType.Speech)
                        Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_TALK_MYROOM);
                    return result;
                }

                return null;
            });

            // Reaches OnUpdateNewMark on this scene, which sets the CardBook and Achievement marks
            // now that the view is filled.
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "CardBook", "Achievement" });

            // unhide
            SceneControl.ShowScene();
        }

        private void OnCardBook()
        {
            // SE
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            // The indicator is shown before the scene switch starts.
            LoadingIndicator.Active();

            this.SetStateOpenScene(SceneControl.SCENE_TYPE.CardBook, false);
        }

        private void OnAchievement()
        {
            // SE
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            PresenterFactory.Open(PresenterFactory.Type.Achievement, null);
        }

        private void OnStatistics()
        {
            // SE
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            PresenterFactory.Open(PresenterFactory.Type.Statistics, null);
        }

        private void OnAttendance()
        {
            // SE
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            // forceOpened is set to true for the attendance presenter opened from here.
            AttendancePresenter.Param param = new AttendancePresenter.Param();
            param.forceOpened = true;
            PresenterFactory.Open(PresenterFactory.Type.Attendance, param);
        }

        private void OnFavorite()
        {
            // SE
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            LoadingIndicator.Active();

            this.SetStateOpenScene(SceneControl.SCENE_TYPE.Inventory, false);
        }

        /// <summary>
        /// Handles the mark broadcast. Each argument names a button, and only that button's
        /// new-mark flag is refreshed.
        /// </summary>
        private void OnUpdateNewMark(object[] args = null)
        {
            // The method does nothing if the view is not assigned yet or if the broadcast sent no
            // arguments.
            if (this.sceneView == null || args == null)
                return;

            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are matched by their string form, and names other than the two listed
                // are ignored.
                switch (args[i].ToString())
                {
                    case "CardBook":
                        this.sceneView.SetMark(MyRoomView.EventType.CardBook, CardBookControl.IsNewMark);
                        break;
                    case "Achievement":
                        this.sceneView.SetMark(MyRoomView.EventType.Achievement, AchievementControl.IsNewMark);
                        break;
                }
            }
        }
    }
}
