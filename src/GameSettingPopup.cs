/*
 * Hosts a three-tab settings popup whose Setting, GameOption and Support views are swapped by tab
 * buttons. OnBuild wires every view event to the matching callback in Param, passing this popup
 * and, for some events, the event argument cast to the callback's type. OnRefresh then asks the
 * three factory functions in Param for each view's data. The state field picks which view is
 * active and which tab button is styled as active, and after OnBuild sets it to Setting only the
 * three OnClicked handlers change it.
 */
using Ext.Unity3D;
using Mina;
using Mina.Wrapper;
using System;

using UnityEngine;


namespace Quaretra
{
    public class GameSettingPopup : Popup
    {
		#region Param
		/// <summary>
		/// Callbacks are optional, since each bound handler skips a null one. The three Func
		/// members are invoked in OnRefresh without a null check, so each must be set before a
		/// refresh or invoking it throws NullReferenceException.
		/// </summary>
		public class Param : Popup.Param
		{
			public string settingText;
            public string gameOptionText;
            public string supportText;

            #region SupportView
            /// <summary>
            /// Support-tab callbacks, each reached from one support view touch event bound in
            /// OnBuild.
            /// </summary>
            public Action<GameSettingPopup> onCustomer;
            public Action<GameSettingPopup> onTerms;
            public Action<GameSettingPopup> onPrivacy;
            public Action<GameSettingPopup> onHelp;
            public Action<GameSettingPopup> onCredit;
            public Action<GameSettingPopup> onSwitchAccount;
            #endregion SupportView

            #region GameOptionView
            /// <summary>
            /// Receives the Graphic event's argument cast to int.
            /// </summary>
            public Action<GameSettingPopup, int> onGraphic;
            public Action<GameSettingPopup> onTouchSyncAdjust;
            public Action<GameSettingPopup> onTouchSyncReset;
            public Action<GameSettingPopup> onMusicSyncMinus;
            public Action<GameSettingPopup> onMusicSyncPlus;
            public Action<GameSettingPopup, bool> onBGM;
            public Action<GameSettingPopup, bool> onEffectSound;
            #endregion GameOptionView

            #region SettingView
            /// <summary>
            /// Setting-tab callbacks, each reached from one setting view touch event bound in
            /// OnBuild.
            /// </summary>
            public Action<GameSettingPopup, int> onLanguage;
            public Action<GameSettingPopup> onAccount;
            public Action<GameSettingPopup> onDisconnect;
            /// <summary>
            /// Receives the Back event's argument cast to SettingView.STATE; onOk receives the Ok
            /// event's argument the same way.
            /// </summary>
            public Action<GameSettingPopup, SettingView.STATE> onBack;
            public Action<GameSettingPopup> onConnectFacebook;
            public Action<GameSettingPopup> onConnectGoogle;
            public Action<GameSettingPopup, SettingView.STATE> onOk;
            #endregion SettingView

            /// <summary>
            /// Each builds the data a view is refreshed with, given that view instance.
            /// </summary>
            public Func<SupportView, SupportView.Param> supportViewFunc;
            public Func<GameOptionView, GameOptionView.Param> gameOptionViewFunc;
			public Func<SettingView, SettingView.Param> settingViewFunc;
		}

        /// <summary>
        /// Only Setting, GameOption and Support have branches in RefreshView that change the
        /// display; the other three values leave it as it was.
        /// </summary>
        public enum STATE
        {
            Setting,
            SelectFlatformChannel,
            AlreadyFlatformChannel,
            Confirm,
            GameOption,
            Support
        }
        #endregion

        #region TouchEvent
        public enum TouchEvent
        {
            Setting,
            GameOption,
            Supprot,
        }
        #endregion

        #region Field
        [SerializeField]
        private ExpandButton btnSetting;

        [SerializeField]
        private ExpandButton btnGameOption;

        [SerializeField]
        private ExpandButton btnSupport;
        #endregion

        #region View
        [SerializeField]
        private SettingView settingView;

        [SerializeField]
        private GameOptionView gameOptionView;

        [SerializeField]
        private SupportView supportView;
        #endregion

        #region Mode Color
        /// <summary>
        /// Active colours mark the selected tab button and inactive colours mark the other two.
        /// </summary>
        [SerializeField]
        private Color32 activeBackgroundColor;

        [SerializeField]
        private Color32 inActiveBackgroundColor;

        [SerializeField]
        private Color32 activeTextColor;

        [SerializeField]
        private Color32 inActiveTextColor;
        #endregion

        /// <summary>
        /// Chooses the visible view in RefreshView; OnBuild sets it to Setting.
        /// </summary>
        private STATE state;

        /// <summary>
        /// Exposes the setting view to code that receives this popup through the callbacks.
        /// </summary>
        public SettingView SettingView
        {
            get
            {
                return settingView;
            }
        }

        protected override void OnBuild()
        {
            base.OnBuild();

            // The lambdas below capture this param object, so they keep calling the callbacks of
            // the Param present at build time even if paramBuffer later refers to another one.
            var param = ( Param )paramBuffer;

            // Tab labels come from Param and are set once per build.
            btnSetting.Text = param.settingText;
            btnGameOption.Text = param.gameOptionText;
            btnSupport.Text = param.supportText;

            #region SupportView
            // Support events forward only this popup to the matching callback, ignoring the event
            // argument.
            supportView.BindEvent<SupportView.TouchEvent>(
                SupportView.TouchEvent.Customer,
                ( evt, arg ) =>
                {
                    if ( param.onCustomer != null )
                    {
                        param.onCustomer.Invoke( this );
                    }
                } );

            supportView.BindEvent<SupportView.TouchEvent>(
                SupportView.TouchEvent.Terms,
                ( evt, arg ) =>
                {
                    if ( param.onTerms != null )
                    {
                        param.onTerms.Invoke( this );
                    }
                } );

            supportView.BindEvent<SupportView.TouchEvent>(
                SupportView.TouchEvent.Privacy,
                ( evt, arg ) =>
                {
                    if ( param.onPrivacy != null )
                    {
                        param.onPrivacy.Invoke( this );
                    }
                } );

            supportView.BindEvent<SupportView.TouchEvent>(
                SupportView.TouchEvent.Help,
                ( evt, arg ) =>
                {
                    if ( param.onHelp != null )
                    {
                        param.onHelp.Invoke( this );
                    }
                } );

            supportView.BindEvent<SupportView.TouchEvent>(
                SupportView.TouchEvent.Credit,
                ( evt, arg ) =>
                {
                    if ( param.onCredit != null )
                    {
                        param.onCredit.Invoke( this );
                    }
                } );

            supportView.BindEvent<SupportView.TouchEvent>(
                SupportView.TouchEvent.SwitchAccount,
                ( evt, arg ) =>
                {
                    if ( param.onSwitchAccount != null )
                    {
                        param.onSwitchAccount.Invoke( this );
                    }
                } );
            #endregion SupportView

            #region GameOptionView
            // Graphic forwards its argument cast to int.
            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.Graphic,
                ( evt, arg ) =>
                {
                    if ( param.onGraphic != null )
                    {
                        param.onGraphic.Invoke( this, ( int )arg );
                    }
                } );

            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.TouchSyncAdjust,
                ( evt, arg ) =>
                {
                    if ( param.onTouchSyncAdjust != null )
                    {
                        param.onTouchSyncAdjust.Invoke( this );
                    }
                } );

            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.TouchSyncReset,
                ( evt, arg ) =>
                {
                    if ( param.onTouchSyncReset != null )
                    {
                        param.onTouchSyncReset.Invoke( this );
                    }
                } );

            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.MusicSyncMinus,
                ( evt, arg ) =>
                {
                    if ( param.onMusicSyncMinus != null )
                    {
                        param.onMusicSyncMinus.Invoke( this );
                    }
                } );

            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.MusicSyncPlus,
                ( evt, arg ) =>
                {
                    if ( param.onMusicSyncPlus != null )
                    {
                        param.onMusicSyncPlus.Invoke( this );
                    }
                } );

            // BGM and EffectSound forward their argument cast to bool.
            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.BGM,
                ( evt, arg ) =>
                {
                    if( param.onBGM != null )
                    {
                        param.onBGM.Invoke( this, ( bool )arg );
                    }
                } );

            gameOptionView.BindEvent<GameOptionView.TouchEvent>(
                GameOptionView.TouchEvent.EffectSound,
                ( evt, arg ) =>
                {
                    if ( param.onEffectSound != null )
                    {
                        param.onEffectSound.Invoke( this, ( bool )arg );
                    }
                } );
            #endregion GameOptionView

            #region SettingView
            // Language forwards its argument as an int; Back and Ok below forward theirs as
            // SettingView.STATE.
            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Language,
                ( evt, arg ) =>
                {
                    if ( param.onLanguage != null )
                    {
                        param.onLanguage.Invoke( this, ( int )arg );
                    }
                } );

            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Account,
                ( evt, arg ) =>
                {
                    if ( param.onAccount != null )
                    {
                        param.onAccount.Invoke( this );
                    }
                } );

            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Disconnect,
                ( evt, arg ) =>
                {
                    if ( param.onDisconnect != null )
                    {
                        param.onDisconnect.Invoke( this );
                    }
                } );

            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Back,
                ( evt, arg ) =>
                {
                    if ( param.onBack != null )
                    {
                        param.onBack.Invoke( this, ( SettingView.STATE )arg );
                    }
                } );

            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Facebook,
                ( evt, arg ) =>
                {
                    if ( param.onConnectFacebook != null )
                    {
                        param.onConnectFacebook.Invoke( this );
                    }
                } );

            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Google,
                ( evt, arg ) =>
                {
                    if ( param.onConnectGoogle != null )
                    {
                        param.onConnectGoogle.Invoke( this );
                    }
                } );

            settingView.BindEvent<SettingView.TouchEvent>(
                SettingView.TouchEvent.Ok,
                ( evt, arg ) =>
                {
                    if ( param.onOk != null )
                    {
                        param.onOk.Invoke( this, ( SettingView.STATE )arg );
                    }
                } );
            #endregion SettingView

            // OnBuild itself does not call RefreshView, so the views are shown or hidden only by
            // OnRefresh or a tab click.
            state = STATE.Setting;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();

            var param = ( Param )paramBuffer;
             
            // Every view is refreshed with fresh data, whether or not it is the active one.
            RefreshView();

            supportView.Refresh( param.supportViewFunc.Invoke( supportView ) );
            gameOptionView.Refresh( param.gameOptionViewFunc.Invoke( gameOptionView ) );
            settingView.Refresh( param.settingViewFunc.Invoke( settingView ) );
        }

        /// <summary>
        /// Only changes the setting view's layout; the popup's state and tab styling stay as they
        /// are.
        /// </summary>
        public void RefreshSettingViewLayout( SettingView.STATE state )
        {
            settingView.SetLayout( state );
        }

        /// <summary>
        /// Only records the state, so callers must follow it with RefreshView for the display to
        /// change.
        /// </summary>
        private void SetState( STATE state )
        {
            this.state = state;
        }

        /// <summary>
        /// Each handled state activates exactly one view and styles its button as active and the
        /// other two as inactive.
        /// </summary>
        private void RefreshView()
        {
            switch ( state )
            {
                case STATE.Setting:
                    settingView.gameObject.SetActive( true );
                    gameOptionView.gameObject.SetActive( false );
                    supportView.gameObject.SetActive( false );

                    // ActiveButtonImage switches the button's image, while IconColor and TextColor
                    // apply the configured active colours.
                    btnSetting.ActiveButtonImage();
                    btnSetting.IconColor = activeBackgroundColor;
                    btnSetting.TextColor = activeTextColor;

                    btnGameOption.InActiveButtonImage();
                    btnGameOption.IconColor = inActiveBackgroundColor;
                    btnGameOption.TextColor = inActiveTextColor;

                    btnSupport.InActiveButtonImage();
                    btnSupport.IconColor = inActiveBackgroundColor;
                    btnSupport.TextColor = inActiveTextColor;

                    break;

                // These states make no change, leaving the previous view and button styling in
                // place.
                case STATE.SelectFlatformChannel:
                    break;

                case STATE.AlreadyFlatformChannel:
                    break;

                case STATE.Confirm:
                    break;

                case STATE.GameOption:
                    settingView.gameObject.SetActive( false );
                    gameOptionView.gameObject.SetActive( true );
                    supportView.gameObject.SetActive( false );

                    btnSetting.InActiveButtonImage();
                    btnSetting.IconColor = inActiveBackgroundColor;
                    btnSetting.TextColor = inActiveTextColor;

                    btnGameOption.ActiveButtonImage();
                    btnGameOption.IconColor = activeBackgroundColor;
                    btnGameOption.TextColor = activeTextColor;

                    btnSupport.InActiveButtonImage();
                    btnSupport.IconColor = inActiveBackgroundColor;
                    btnSupport.TextColor = inActiveTextColor;

                    break;

                case STATE.Support:
                    settingView.gameObject.SetActive( false );
                    gameOptionView.gameObject.SetActive( false );
                    supportView.gameObject.SetActive( true );

                    btnSetting.InActiveButtonImage();
                    btnSetting.IconColor = inActiveBackgroundColor;
                    btnSetting.TextColor = inActiveTextColor;

                    btnGameOption.InActiveButtonImage();
                    btnGameOption.IconColor = inActiveBackgroundColor;
                    btnGameOption.TextColor = inActiveTextColor;

                    btnSupport.ActiveButtonImage();
                    btnSupport.IconColor = activeBackgroundColor;
                    btnSupport.TextColor = activeTextColor;

                    break;
            }
        }

        /// <summary>
        /// Unlike the other tabs, returning to Setting also resets the setting view to its Main
        /// layout before redrawing.
        /// </summary>
        public void OnClickedSetting()
        {
            SoundFx.Play( AssetPathControl.SOUND_BUTTON_NORMAL );

            SetState( STATE.Setting );
            RefreshSettingViewLayout( SettingView.STATE.Main );
            RefreshView();
        }

        /// <summary>
        /// Plays the button sound, then switches to the game-option view and redraws.
        /// </summary>
        public void OnClickedGameOption()
        {
            SoundFx.Play( AssetPathControl.SOUND_BUTTON_NORMAL );

            SetState( STATE.GameOption );
            RefreshView();
        }

        public void OnClickedSupport()
        {
            SoundFx.Play( AssetPathControl.SOUND_BUTTON_NORMAL );

            SetState( STATE.Support );
            RefreshView();
        }
    }
}
