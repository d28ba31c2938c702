/*
 * Holds the saved account credentials and login flags in PlayerPrefs and drives sign-up, login and
 * token refresh through AccountCommand. Sign-up may first create an authentication, after wiping
 * any stored account, and then creates the account. A successful login stores the auth object id
 * and opens UserControl. It then walks a chain of steps through SetStateLogin; each step sends one
 * request, advances only on response 1000, and jumps to LoginStepFinal with an error code on
 * anything else. LoginStepFinal sends tracking values and hands the result, plus any provide list
 * gathered from incomplete purchases, to the caller. The static CreateNow and LoginProvideList
 * carry state between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Ext;
using UnityEngine;

namespace Quaretra
{
	public static class LoginControl
	{
		/// <summary>
		/// result is 1000 on success. The failures produced here are -1000 (general), -5002
		/// (account mismatch), -3002 (duplicate) and -33000 (incomplete purchase failed). list may
		/// be null.
		/// </summary>
		public delegate void LoginCallback (int result, List<RecentProvide> list);
		
		public static DateTime LastSendTime
		{
			// Stored as a millisecond Unix time string, with "-1" read back when nothing has been
			// saved.
			get { return PlayerPrefs.GetString("last_send_time", "-1").MsStringToDateTime(); }
			set { PlayerPrefs.SetString("last_send_time", value.DateTimeToUnixTimeMsString()); }
		}
		
		public static bool IsAccountExists
		{
			// Only AccountCode is checked, so an empty code counts as having no account even if
			// other credentials remain.
			get { return ( string.IsNullOrEmpty(LoginControl.AccountCode) == false ); }
		}
		
		public static bool IsLoginAvailable
		{
			// AuthObjectId is set by a successful login and reset to 0 by ClearAccount.
			get { return ( LoginControl.AuthObjectId != 0 ); }
		}

		public static AuthProvider Auth
		{
			get { return (AuthProvider)PlayerPrefs.GetInt("adkjsad", 0); }
			set { PlayerPrefs.SetInt("adkjsad", (int)value); }
		}
		
		public static int IgaworksMember
		{
			get { return PlayerPrefs.GetInt("ynhklop", -1); }
			set { PlayerPrefs.SetInt("ynhklop", value); }
		} 
		
		public static string AccountCode
		{
			get { return PlayerPrefs.GetString("vjckkjd", string.Empty); }
			set { PlayerPrefs.SetString("vjckkjd", value); }
		}
		
		public static string LoginAccessToken
		{
			get { return PlayerPrefs.GetString("675tgh", string.Empty); }
			set { PlayerPrefs.SetString("675tgh", value); }
		}
		
		public static string LoginLoaclPassword
		{
			get { return PlayerPrefs.GetString("gaegfadfa", string.Empty); }
			set { PlayerPrefs.SetString("gaegfadfa", value); }
		} 
		
		// 중복 로그인중…
		public static bool bDuplicateLogin
		{
			get { return (PlayerPrefs.GetInt("sfdghljkdupl", 0) == 1); }
			set { PlayerPrefs.SetInt("sfdghljkdupl", value == true ? 1 : 0); }
		} 
		
		public static bool IsGuestMember
		{
			get { return ( LoginControl.Auth == AuthProvider.TEMP ); }
		}
		
		public static bool IsRegularMember
		{
			// This is the exact complement of IsGuestMember: every provider other than TEMP counts
			// as regular.
			get { return ( LoginControl.Auth != AuthProvider.TEMP ); }
		}
		
		public static bool IsLogined
		{
			get { return UserControl.IsOpened; }
		}
		
		public static long AuthObjectId
		{
			// The value is kept as a decimal string and parsed back with long.Parse. The default
			// "0" means no successful login.
			get { return long.Parse( PlayerPrefs.GetString("gsdkln23r8yu9", "0") ); }
			set { PlayerPrefs.SetString("gsdkln23r8yu9", value.ToString()); }
		}
		
		public static bool ForceFinishIncompletePurchase
		{
			get { return (PlayerPrefs.GetInt("dsfgihgt8258ywf", 0) == 1); }
			set { PlayerPrefs.SetInt("dsfgihgt8258ywf", value == true ? 1 : 0); }
		}
		
		public static int IncompletePurchaseFailedCount
		{
			get { return PlayerPrefs.GetInt("fghdj8h90j35y8", 0); }
			set { PlayerPrefs.SetInt("fghdj8h90j35y8", value); }
		}

		public static int NicknameMinLength = 2;
		public static int NicknameMaxLength = 12;
		public static int PasswordMinLength = 6;
		public static int PasswordMaxLength = 20;
		
		/// <summary>
		/// Persists the provider, account code and token together. Sign-up passes the server's
		/// local password as the token.
		/// </summary>
		public static void SetupAccount (AuthProvider auth, string accountCode, string accessToken)
		{
			LoginControl.Auth = auth;
			LoginControl.AccountCode = accountCode;
			LoginControl.LoginAccessToken = accessToken;
			
		}
		
		/// <summary>
		/// The user session is closed first. The stored identity then returns to a TEMP guest with
		/// empty credentials, id 0 and no pending provide list, and the tutorial step is reset.
		/// </summary>
		public static void ClearAccount ()
		{
			UserControl.Close();
			
			TutorialControl.Step = TutorialStep.None;
			LoginControl.Auth = AuthProvider.TEMP;
			LoginControl.AccountCode = string.Empty;
			LoginControl.LoginAccessToken = string.Empty;
			
			LoginControl.AuthObjectId = 0;
			LoginControl.CreateNow = false;
			LoginControl.LoginProvideList = null;
			
			// 방문자 계정으로 돌아갈때 초기화(LoginControl.ClearAccount())
			AccountControl.ChangeSaveAccountChannel( PlatformChannel.NONE );
		}
		
		/// <summary>
		/// Set to true after authentication is created during sign-up and sent with createAccount
		/// and login. A successful login resets it to false.
		/// </summary>
		private static bool CreateNow = false;
		
		/// <summary>
		/// When skipStep is positive or an account is already stored, authentication creation is
		/// skipped and the stored credentials go straight to account creation. Otherwise the stored
		/// account is wiped and a new authentication is requested. A failed request reports
		/// handle.code through callback.
		/// </summary>
		public static void SignUp(int skipStep, string nickname, short languageCode, System.Action<int> callback)
		{
			if( skipStep > 0 || LoginControl.IsAccountExists )
			{
				LoginControl.SignUpStep2(nickname, languageCode, callback);
				return;
			}
			
			// 새로 계정 생성하기 전에 기존 저장된 계정 비우기 {--------------------|
			LoginControl.ClearAccount();
			// 새로 계정 생성하기 전에 기존 저장된 계정 비우기 }--------------------|
			
			AccountCommand.createAuthentication (
				(handle, authInfo) =>
				{
					if( handle.isSucceed == true )
					{
						TrackingControl.SetCustomCohort(2, "Member");
						TrackingControl.SetTargetingData("Member", 0);
						
						// These credentials must be saved before SignUpStep2, because that method
						// reads them back from PlayerPrefs.
						LoginControl.SetupAccount(authInfo.provider, authInfo.userID, authInfo.localPassword);
						LocaleControl.LanguageCode = languageCode;
						LoginControl.CreateNow = true;
						
						// 포스트 이펙트
						AccountControl.IsNewPlatformAccount = true;
						
						LoginControl.SignUpStep2(nickname, languageCode, callback);
					}
					else if( callback != null )
					{
						callback.Invoke(handle.code);
					}
				}
			);
		}

		/// <summary>
		/// Creates the server account from the stored credentials and reports 1000 on success or
		/// handle.code on failure. It does not log in or open UserControl.
		/// </summary>
		private static void SignUpStep2(string nickname, short languageCode, System.Action<int> callback)
		{
			AccountCommand.createAccount (
				(handle) =>
				{
					if( handle.isSucceed == true )
					{
						// Only a non-negative TempChannel is copied into CacheAccountChannel,
						// which LoginStep_ConnectSNS later checks.
						if((int)AccountControl.TempChannel > -1)
						{
							AccountControl.CacheAccountChannel = AccountControl.TempChannel;
						}
						
						LoginControl.IgaworksMember = 0;
						// 포스트 이펙트
						AccountControl.IsNewPlatformAccount = true;
						
						if( callback != null )
						{
							callback.Invoke(1000);
						}
					}
					else if( callback != null )
					{
						callback.Invoke(handle.code);
					}
				},
				LoginControl.Auth,
				LoginControl.AccountCode,
				LoginControl.LoginAccessToken,
				nickname,
				languageCode,
				VersionControl.TargetDevice,
				LoginControl.CreateNow
			);
		}

		/// <summary>
		/// Logs in with the stored credentials as an auto login. Those credentials are not saved
		/// again, and a failure closes the user session.
		/// </summary>
		public static void LoginAuto (LoginControl.LoginCallback callback)
		{
			// AuthInfo가 없음
			if( LoginControl.IsAccountExists == false )
			{
				Debug.LogWarning( "BAD_LOGIC:AUTH_NOT_FOUND" );
				if( callback != null )
				{
					// No request is sent; the caller gets -1000 and a null list.
					callback.Invoke(-1000, null);
				}
				return;
			}
			LoginControl.Login( LoginControl.Auth, LoginControl.AccountCode, LoginControl.LoginAccessToken, true, callback );
		}
		
		/// <summary>
		/// On success the id is stored and the step chain starts at Language. On failure the server
		/// code is mapped to a LoginCallback result, and LoginStepFinal runs, so tracking is sent
		/// even then.
		/// </summary>
		public static void Login (AuthProvider auth, string accountCode, string accessToken, bool isAutoLogin, LoginControl.LoginCallback callback)
		{
			AccountCommand.login (
				(handle, player, authObjectId) =>
				{
					if( handle.isSucceed == true )
					{
						LoginControl.AuthObjectId = authObjectId;
						LoginControl.CreateNow = false;
						
						// The pending channel is promoted to the saved channel, and the temporary
						// one is reset.
						AccountControl.SaveAccountChannel = AccountControl.TempChannel;
						AccountControl.TempChannel = PlatformChannel.NONE;
						
						// A manual login saves its credentials only after the server accepts them,
						// so a failed attempt leaves the stored account unchanged.
						if( isAutoLogin == false )
						{
							LoginControl.SetupAccount(auth, accountCode, accessToken);
						}
						
						UserControl.Open(player);
						
						LoginControl.SetStateLogin(LoginControl.LoginState.Language, callback);
					}
					else
					{
						if( isAutoLogin == true )
						{
							UserControl.Close();
						}
						
						switch( handle.code )
						{
							case -3001: // 계정정보가 다를때 
							{
								// Clearing the stored account empties AccountCode, so later
								// LoginAuto calls return -1000 without contacting the server.
								if( isAutoLogin == true )
								{
									LoginControl.ClearAccount();
								}
								LoginControl.LoginStepFinal(-5002, callback);
							}
							break;
							
							case -3002: // 계정이 중복일때
							{
								LoginControl.LoginStepFinal(-3002, callback);
							}
							break;
							
							default:
							{
								LoginControl.LoginStepFinal(-1000, callback);
							}
							break;
						} // switch(handle.code)
					}
				},
				auth,
				accountCode,
				accessToken,
				VersionControl.TargetDevice,
				LoginControl.CreateNow,
				false
			);
		}
		

		public enum LoginState
		{
			Language,
			GetAdvancement,
			GetAchievements,
			GetSchedule,
			ConnectSNS,
			GetCardList,
			GetStageStatus,
			GetLeagueWeekly,
			GetBuyProfile,
			GetCardBook,
			GetBuyCount,
			GetConditionStoreBuyCount,
			GetPurchaseEvent,
			GetNoticePopup,
			UpdateIncompleteTransaction,
		}
		
		/// <summary>
		/// The order of the steps is set by which state each step passes on, not by the order of
		/// this enum. For example, GetStageStatus skips GetLeagueWeekly while the tutorial is
		/// incomplete.
		/// </summary>
		private static void SetStateLogin (LoginControl.LoginState state, LoginControl.LoginCallback callback)
		{
			switch( state )
			{
				case LoginState.Language: LoginControl.LoginStep_Language(callback); break;
				case LoginState.GetAdvancement: LoginControl.LoginStep_GetAdvancement(callback); break;
				case LoginState.GetAchievements: LoginControl.LoginStep_GetAchievements(callback); break;
				case LoginState.GetSchedule: LoginControl.LoginStep_GetSchedule(callback); break;
				case LoginState.ConnectSNS: LoginControl.LoginStep_ConnectSNS(callback); break;
				case LoginState.GetCardList: LoginControl.LoginStep_GetCardList(callback); break;
				case LoginState.GetStageStatus: LoginControl.LoginStep_GetStageStatus(callback); break;
				case LoginState.GetLeagueWeekly: LoginControl.LoginStep_GetLeagueWeekly(callback); break;
				case LoginState.GetBuyProfile: LoginControl.LoginStep_GetBuyProfile(callback); break;
				case LoginState.GetCardBook: LoginControl.LoginStep_GetCardBook(callback); break;
				case LoginState.GetBuyCount: LoginControl.LoginStep_GetBuyCount(callback); break;
				case LoginState.GetConditionStoreBuyCount: LoginControl.LoginStep_GetConditionStoreBuyCount(callback); break;
				case LoginState.GetPurchaseEvent: LoginControl.LoginStep_GetPurchaseEvent(callback); break;
				case LoginState.GetNoticePopup: LoginControl.LoginStep_GetNoticePopup(callback); break;
				case LoginState.UpdateIncompleteTransaction: LoginControl.LoginStep_UpdateIncompleteTransaction(callback); break;
			}
		}
		
		/// <summary>
		/// Filled only by the incomplete-purchase step. It stays null when no list arrives, is
		/// passed to the login callback, and is then reset.
		/// </summary>
		private static List<RecentProvide> LoginProvideList;
		
		private static void AddProvideList (List<RecentProvide> provideList)
		{
			if( provideList == null ) return;
			if( LoginProvideList == null )
			{
				LoginProvideList = new List<RecentProvide>();
			}
			
			LoginProvideList.AddRange( provideList );
		}
		
		private static void LoginStep_Language (LoginControl.LoginCallback callback)
		{
			// ChangeLanguage is sent only when the server-side language differs from the local
			// choice. Otherwise the chain continues without a request.
			if( UserControl.Language != LocaleControl.LanguageBuiltInType )
			{
				UserControl.ChangeLanguage(LocaleControl.LanguageCode, (responseCode) => {
					if( responseCode == 1000 )
					{
						SetStateLogin(LoginControl.LoginState.GetAdvancement, callback);
					}
					else
					{
						LoginControl.LoginStepFinal(-1000, callback);
					}
				});
			}
			else
			{
				SetStateLogin(LoginControl.LoginState.GetAdvancement, callback);
			}
		}
		
		private static void LoginStep_GetAdvancement (LoginControl.LoginCallback callback)
		{
			// Users who cannot advance skip the request and move straight to achievements.
			if( UserControl.CanAdvancement == true )
			{
				AdvancementControl.GetAdvancement((responseCode) =>
				{
					if( responseCode == 1000 )
					{
						SetStateLogin(LoginState.GetAchievements, callback);
					}
					else
					{
						LoginControl.LoginStepFinal(-1000, callback);
					}
				});
				return;
			}
			SetStateLogin(LoginState.GetAchievements, callback);
		}
		
		private static void LoginStep_GetAchievements (LoginControl.LoginCallback callback)
		{
			AchievementControl.GetAchievements((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetSchedule, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetSchedule (LoginControl.LoginCallback callback)
		{
			ScheduleControl.GetSchedule((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.ConnectSNS, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_ConnectSNS (LoginControl.LoginCallback callback)
		{
			// Login시 연동할 때는 게스트 일때만 연동 시도하도록 하자.
			if( AccountControl.IsConnectPlatform() && (int)AccountControl.SaveAccountChannel > -1
				&& ((int)AccountControl.CacheAccountChannel > -1) && UserControl.Me.sns == PlatformChannel.GUEST )
			{
				AccountControl.ConnectPlatform(AccountControl.SaveAccountChannel, (responseCode) => {
					if( responseCode == 1000 )
					{
						AccountControl.IsNewPlatformAccount = false;
						AccountControl.CacheAccountChannel = PlatformChannel.NONE;
						UserControl.SetPlatformChannel(AccountControl.SaveAccountChannel);
						
						LoginControl.SetStateLogin(LoginState.GetCardList, callback);
					}
					else
					{
						LoginControl.LoginStepFinal(-1000, callback);
					}
				});
			}
			else
			{
				// When no connection is attempted, a non-negative cached channel is still cleared,
				// so it is not picked up on a later login.
				if ((int)AccountControl.CacheAccountChannel > -1)
				{
					AccountControl.CacheAccountChannel = PlatformChannel.NONE;
				}
				LoginControl.SetStateLogin(LoginState.GetCardList, callback);
			}
		}
		
		private static void LoginStep_GetCardList (LoginControl.LoginCallback callback)
		{
			InventoryControl.GetCardList((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					// The next step runs only from InventoryControl.Open's completion callback,
					// after the card list has loaded.
					InventoryControl.Open( () => SetStateLogin(LoginState.GetStageStatus, callback) );
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetStageStatus (LoginControl.LoginCallback callback)
		{
			GameControl.GetStageStatus((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					// League ranking is fetched only once the tutorial is completed.
					if (TutorialControl.IsCompleted == true)
					{
						SetStateLogin(LoginState.GetLeagueWeekly, callback);
					}
					else
					{
						SetStateLogin(LoginState.GetBuyProfile, callback);
					}
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetLeagueWeekly (LoginControl.LoginCallback callback)
		{
			LeagueWeeklyControl.GetRank((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetBuyProfile, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetBuyProfile (LoginControl.LoginCallback callback)
		{
			UserControl.GetBuyProfile((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetCardBook, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetCardBook (LoginControl.LoginCallback callback)
		{
			CardBookControl.GetList(UserControl.ObjectId, (responseCode, cardBook) => {
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetBuyCount, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetBuyCount (LoginControl.LoginCallback callback)
		{
			// StoreControl is opened before its buy counts are requested. The condition-store
			// count and the purchase event follow in the steps after this one.
			StoreControl.Open();
			StoreControl.GetBuyCount((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetConditionStoreBuyCount, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetConditionStoreBuyCount (LoginControl.LoginCallback callback)
		{
			StoreControl.GetConditionStoreBuyCount((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetPurchaseEvent, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetPurchaseEvent (LoginControl.LoginCallback callback)
		{
			StoreControl.GetPurchaseEvent((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.GetNoticePopup, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_GetNoticePopup (LoginControl.LoginCallback callback)
		{
			// News and notice controls are opened before the notice popup data is requested.
			NewsControl.Open();
			NoticeControl.Open();
			NoticeControl.GetNoticePopupData((responseCode) =>
			{
				if( responseCode == 1000 )
				{
					SetStateLogin(LoginState.UpdateIncompleteTransaction, callback);
				}
				else
				{
					LoginControl.LoginStepFinal(-1000, callback);
				}
			});
		}
		
		private static void LoginStep_UpdateIncompleteTransaction (LoginControl.LoginCallback callback)
		{
			// IAP 미사용
			if (StoreControl.IapEnabled == false)
			{
				LoginControl.LoginStepFinal(1000, callback);
				return;
			}
			
			bool isForce = LoginControl.ForceFinishIncompletePurchase;
			
			// The flag is cleared before the request, so a forced finish applies to this one
			// attempt whatever its outcome.
			LoginControl.ForceFinishIncompletePurchase = false;
			
			// Every diamond SKU and condition-store SKU registers its begin and check commands, so
			// pending transactions can be matched to an API.
			foreach( DiamondStoreDataWrapper.Data item in DiamondStoreDataWrapper.Map.Values )
			{
				StoreControl.PutApiInfo(item.Sku, item.Code, StoreCommand.buyDiamondBegin, StoreCommand.buyDiamondCheck);
			}
			foreach( ConditionStoreDataWrapper.Data item in ConditionStoreDataWrapper.Map.Values )
			{
				StoreControl.PutApiInfo(item.Sku, item.Code, StoreCommand.buyPopupStoreBegin, StoreCommand.buyPopupStoreCheck);
			}
			
			StoreControl.UpdateIncompleteTransaction( 
                (result, responseCode, provideList, events, transactionId, skuDetail, purchaseData, dataSignature) =>
                {
					switch( result )
					{
						case StoreControl.IAP_RESULT.AlreadyReceived:
						case StoreControl.IAP_RESULT.InvalidPurchaseExcept:
						case StoreControl.IAP_RESULT.IapUnavailableExcept:
						case StoreControl.IAP_RESULT.ExceededNumberOfPurchases:
						// All five of these results finish the login as success: any provided
						// items are collected and the failure counter returns to 0.
						case StoreControl.IAP_RESULT.Ok:
							LoginControl.AddProvideList( provideList );
							LoginControl.IncompletePurchaseFailedCount = 0;
							LoginStepFinal(1000, callback);
							break;
										
						default:
							// Any other result adds one to the persisted failure counter and ends
							// the login with -33000.
							LoginControl.IncompletePurchaseFailedCount += 1;
							LoginControl.LoginStepFinal(-33000, callback);
							break;
					}
				}
				, isForce
			);
		}
		
		/// <summary>
		/// Runs on success and on failure alike, so the tracking values below are sent on every
		/// login outcome.
		/// </summary>
		private static void LoginStepFinal (int result, LoginControl.LoginCallback callback)
		{
			// Tracking {--------------------|
			TrackingControl.SetCustomCohort(4, LocaleControl.LanguageBuiltInType.ToString());
			TrackingControl.SetTargetingData("Language", LocaleControl.LanguageCode);
			
			TrackingBusinessControl.SendDiamond("06_propertyDiamond", UserControl.Diamond);
			TrackingBusinessControl.SendDiamond("06_1_propertyPaidDiamond", UserControl.PaidDiamond);
			TrackingBusinessControl.SendDiamond("06_2_propertyFreeDiamond", UserControl.FreeDiamond);
			
			TrackingBusinessControl.SendRhythmPoint("03_propertyRhythmPoint", UserControl.RhythmPoint);
			TrackingBusinessControl.SendRhythmPoint("03_1_propertyPaidRhythmPoint", UserControl.PaidRhythmPoint);
			TrackingBusinessControl.SendRhythmPoint("03_2_propertyFreeRhythmPoint", UserControl.FreeRhythmPoint);
			
			TrackingBusinessControl.SendRuby("09_propertyEmerald", UserControl.Ruby);
			TrackingBusinessControl.SendRuby("09_1_propertyPaidEmerald", UserControl.PaidRuby);
			TrackingBusinessControl.SendRuby("09_2_propertyFreeEmerald", UserControl.FreeRuby);
			
			// 헤드폰
			TrackingBusinessControl.SendHeadphone("12_propertyHeadphone", UserControl.Headphone);
			TrackingBusinessControl.SendHeadphone("12_1_propertyPaidHeadphone", UserControl.PaidHeadphone);
			TrackingBusinessControl.SendHeadphone("12_2_propertyFreeHeadphone", UserControl.FreeHeadphone);
			
			// 인벤
			TrackingBusinessControl.SendInventory(UserControl.CardInvenMaxCount - InventoryControl.CardMap.Count);
			TrackingBusinessControl.SendCard("haveCard", item => ( true)); // 총카드장수
			TrackingBusinessControl.SendCard("haveCard_R", item => ( item.Grade == CardGrade.R));
			TrackingBusinessControl.SendCard("haveCard_S", item => ( item.Grade == CardGrade.S));
			TrackingBusinessControl.SendCard("havePrismCard", item => ( item.IsSign)); // 총각인카드
			TrackingBusinessControl.SendCard("havePrismCard_R", item => ( item.IsSign && item.Grade == CardGrade.R));
			TrackingBusinessControl.SendCard("havePrismCard_S", item => ( item.IsSign && item.Grade == CardGrade.S));
			TrackingBusinessControl.SendCard("haveSignatureCard", item => ( item.IsPrism)); // 총친필카드
			TrackingBusinessControl.SendCard("haveSignatureCard_R", item => ( item.IsPrism && item.Grade == CardGrade.R));
			TrackingBusinessControl.SendCard("haveSignatureCard_S", item => ( item.IsPrism && item.Grade == CardGrade.S));
			
			// 리그
			if( LeagueWeeklyControl.IsOpened == true && LeagueWeeklyControl.League != null )
			{
				TrackingBusinessControl.SendLeague(LeagueWeeklyControl.League.LeagueClass);
			}
			// Tracking }--------------------|
			
			if( callback != null ) 
			{
				callback.Invoke(result, LoginProvideList);
			}
			// Cleared after the callback, so the next login starts with an empty provide list.
			LoginProvideList = null;
		}

		/// <summary>
		/// Logs in again with the stored credentials, but only while an account exists and a user
		/// is open; otherwise it returns -1000 at once. Success refreshes AuthObjectId without
		/// rerunning the step chain, and failure closes the user session.
		/// </summary>
		public static void UpdateAccessToken (System.Action<int> callback)
		{
			if( LoginControl.IsAccountExists == true && LoginControl.IsLogined == true )
			{
				AccountCommand.login (
					(handle, player, authObjectId) =>
					{
						if( handle.isSucceed == true )
						{
							LoginControl.AuthObjectId = authObjectId;
							LoginControl.CreateNow = false;
							
							if( callback != null )
							{
								callback.Invoke(1000);
							}
						}
						else
						{
							UserControl.Close();
							
							if( callback != null )
							{
								callback.Invoke(-1000);
							}
						}
					},
					LoginControl.Auth,
					LoginControl.AccountCode,
					LoginControl.LoginAccessToken,
					VersionControl.TargetDevice,
					LoginControl.CreateNow,
					true
				);
				return;
			}
			
			if( callback != null )
			{
				callback.Invoke(-1000);
			}
		}
	}
}
