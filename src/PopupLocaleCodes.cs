/*
 * Integer ids for popups, grouped by feature, with each section given its own numeric band: small
 * numbers for startup and nickname popups, hundreds for tutorial, music, result and auth,
 * thousands upward for shortage, unlock, card, reward and later features. Every member is a public
 * const int of one static class, so each value is copied into callers when they compile and there
 * is no state or call order. Sections are not declared in value order, so a new id must be checked
 * against the whole class, not just its neighbours.
 */
namespace Quaretra
{
    /// <summary>
    /// 팝업 Locale
    /// </summary>
    public static class PopupLocaleCodes
    {
        /// <summary>
        /// The startup popups use 0, 8 and 10 to 23; 1 to 7 and 9 are not assigned in this class.
        /// Since 0 is the default for an int, an unset int field compares equal to
        /// DATA_WARNING_POPUP.
        /// </summary>
        public const int DATA_WARNING_POPUP                = 0;
        public const int LANGUAGE_POPUP                    = 8;
        public const int PLATFORM_CHANNEL_POPUP            = 10;
        /// <summary>
        /// The six nickname popups take 11 to 16 without gaps, between PLATFORM_CHANNEL_POPUP at 10
        /// and the update popups at 17.
        /// </summary>
        public const int INPUT_NICKNAME_POPUP              = 11; 		// 닉네임을 입력해 주세요.
        public const int INPUT_NICKNAME_CONFIRM_POPUP      = 12; 		// 이 닉네임을 사용하시겠습니까?
        public const int NICKNAME_DUPLICATE_POPUP          = 13; 		// 이 닉네임은 이미 사용중입니다.
        public const int NICKNAME_BAD_POPUP                = 14; 		// 금지어입니다.
        public const int NICKNAME_CREATE_FAIL_POPUP        = 15; 		// 닉네임 생성 실패
        public const int NICKNAME_EXCEPTION_POPUP          = 16; 		// 닉네임 예외처리
        /// <summary>
        /// Update, download, network and exit popups continue directly at 17 to 23, so 24 is the
        /// next value in this band not used in this class.
        /// </summary>
        public const int CLIENT_UPDATED_POPUP              = 17;
        public const int ASSET_UPDATED_POPUP               = 18;
        public const int DOWNLOAD_FAILED_POPUP             = 19;
        public const int HTTP_ERROR_POPUP                  = 20;
        public const int NETWORK_FAILED_POPUP              = 21;
        public const int NETWORK_NOT_CONNECTED_POPUP       = 22;
        public const int EXIT_POPUP                        = 23;
        // Tutorial
        public const int TUTORIAL_SELECT_PROFILE_POPUP     = 100;
        public const int TUTORIAL_SELECT_NATION_POPUP      = 101;
        public const int TUTORIAL_NAMECARD_POPUP           = 102;
        // Music
        public const int MUSIC_INSTALL_WARNING_POPUP       = 200;
        public const int MUSIC_INSTALL_POPUP               = 201;
        public const int MUSIC_INSTALL_FAIL_POPUP          = 202;             // 음악 다운로드 실패
        // Result
        public const int RESULT_BEST_CARD_POPUP            = 300;
        public const int RESULT_RECORD_POPUP               = 301;
        // Auth
        public const int AUTH_PROVIDER_FAIL_POPUP          = 500;
        // Shortage
        public const int SHORTAGE_HEADPHONE_POPUP          = 1000;
        public const int SHORTAGE_DIAMOND_POPUP            = 1001;
        public const int SHORTAGE_RUBY_POPUP               = 1002;
        public const int SHORTAGE_RHYTHM_POINT_POPUP       = 1003;
        // Unlock
        public const int UNLOCK_POPUP                      = 2000;
        public const int UNLOCK_CONSUME_DIAMOND_POPUP      = 2001;
        // Card
        public const int CARD_DETAIL_POPUP                 = 5000;
        public const int CARD_EQUIP_POPUP                  = 5001;
        public const int CARD_SELL_POPUP                   = 5002;
        public const int CARD_THEME_GUIDE_POPUP            = 5003;
        // Inventory
        public const int INVENTORY_EXPAND_POPUP            = 5004;
        public const int INVENTORY_EXPAND_MAX_POPUP        = 5005;
        public const int INVENTORY_FULL_POPUP              = 5006;     
        // Error
        public const int NOT_EXIST_CARD_POPUP              = 5007;
        public const int ALREADY_EQUIPPED_CARD_POPUP       = 5008;
        public const int NOT_MAX_LEVEL_CARD_POPUP          = 5009;
        public const int NOT_EQUAL_CARD_POPUP              = 5010;
        public const int LOCKED_CARD_POPUP                 = 5011;
        public const int ARLEADY_REWARD_ACHIEVEMENT_POPUP  = 5012;
        // Reward
        public const int REWARD_POPUP                      = 4500; 
        public const int NICKNAME_CHANGER_POPUP            = 4501;
        public const int USER_LEVELUP_POPUP                = 4502;
        public const int USER_ADVANCEMENT_POPUP            = 4503;
        // 일정
        public const int SCHEDULE_POPUP                    = 5500;   
        // 카드
        public const int CARD_UPGRADE_POPUP                = 5600;
        public const int CARD_LEVELUP_POPUP                = 5601;
        public const int ACHIEVEMENT_POPUP                 = 5602;
        public const int STATISTICS_POPUP                  = 5603;        
        // New Apply  
        public const int TUTORIAL_SKIP_POPUP               = 6023; 
        public const int TERMS_POLICY_POPUP                = 6024; 
        public const int STORE_BUY_CONFIRM_POPUP           = 6025; 
        // 출첵
        public const int ATTENDANCE_POPUP                  = 6026; 
        public const int ATTENDANCE_CHANGE_MONTH_POPUP     = 6027; 
        public const int ATTENDANCE_CHANGE_DAY_POPUP       = 6028; 
        public const int ATTENDANCE_REWARD_POPUP           = 6029; 
        public const int ATTENDANCE_REWARD_CONFIRM_POPUP   = 6030; 
        public const int ATTENDANCE_REWARD_ALREADY_RECEIVE_POPUP = 6031; 
        public const int ATTENDANCE_ERROR_POPUP            = 6032;
        // 프로필
        public const int PROFILE_INFO_ERROR_POPUP          = 6033;
        public const int PROFILE_BUY_CONFIRM_POPUP         = 6034;
        public const int PROFILE_BUY_ALREADY_POPUP         = 6035;
        public const int PROFILE_BUY_UNAVALIABLE_POPUP     = 6036;
        public const int PROFILE_EQUIP_POPUP               = 6037;
        public const int PROFILE_CONDITION_CHANGE_POPUP    = 6038;
        public const int PROFILE_CONDITION_CHANGE_ERROR_POPUP = 6039;
        public const int PROFILE_NICKNAME_CHANGE_POPUP     = 6040;
        public const int PROFILE_NICKNAME_CHANGE_CONFIRM_POPUP = 6041;
        public const int MUSIC_UNLOCK_ALREADY_ERROR_POPUP  = 6042;
        public const int MUSIC_UNLOCK_NOT_EXIST_ERROR_POPUP = 6043;
        public const int PASS_TICKET_USE_POPUP             = 6044;
        public const int PROFILE_NOT_BUY_POPUP             = 6045;
        public const int CONDITION_STORE_POPUP             = 6046;
        public const int STORE_PRODUCT_DETAIL_POPUP        = 6047;
        public const int NAME_EVENT_RESTART_POPUP          = 6048;
        public const int INVENTORY_EXPAND_GAME_START_POPUP = 6049;
        public const int INVENTORY_EXPAND_BUY_CARD_PACK_POPUP = 6050;
        public const int CARD_GET_POPUP                    = 6051;
        /// <summary>
        /// A separate id from PURCHASE_SUCCESS_POPUP at 6000 in the IAP block, although both are
        /// described as purchase completion.
        /// </summary>
        public const int PURCHASE_COMPLETE_POPUP           = 6052; //구매 완료
        public const int ADD_SCHEDULE_POPUP                = 6053;
        public const int USER_ADVANCEMENT_IMMEDIATELY_POPUP = 6054;
        public const int TERMS_AND_POLICY_ERROR_POPUP      = 6055;
        public const int FAILED_IAP_RECOVERY_INCOMPLETE_PURCHASE_EXCEPT_POPUP   = 6056;
        public const int FAILED_AND_CANCEL_CONNECT_PLATFORM_POPUP               = 6057;
        public const int NOT_EXISTS_SCHEDULE_POPUP         = 6058;

        /// <summary>
        /// Mail, league, maintenance and account popups take 6059 to 6068. The league popups are
        /// not contiguous: SERVER_MAINTENANCE_POPUP at 6064 sits between REVERSAL at 6063 and
        /// REWARD_NOT_PERIOD at 6065.
        /// </summary>
        public const int MESSAGE_EXPIRED_POPUP             = 6059;                      // 우편 만료 팝업
        public const int LEAGUE_WEEKLY_RANKING_POPUP       = 6060;                      // 리그랭킹 팝업
        public const int LEAGUE_WEEKLY_RESULT_POPUP        = 6061;                      // 리그결과 팝업
        public const int LEAGUE_WEEKLY_REWARD_POPUP        = 6062;                      // 리그보상 팝업
        public const int LEAGUE_WEEKLY_REVERSAL_POPUP      = 6063;                      // 리그역전 팝업
        public const int SERVER_MAINTENANCE_POPUP          = 6064;                      // 서버 점검 알림 팝업
        public const int LEAGUE_WEEKLY_REWARD_NOT_PERIOD_POPUP          = 6065;         // 리그 보상 목표기간을 넘어선 경우 팝업
        public const int LEAGUE_WEEKLY_REWARD_ALREADY_RECEIVE_POPUP     = 6066;         // 리그 보상 이미 수령하였습니다 팝업
        public const int CHEAT_SWITCH_ACCOUNT_POPUP        = 6067;                      // 다른 계정으로 전환 팝업
        public const int USER_NOT_FOUND_POPUP              = 6068;                      // 유저 정보 없음 팝업
        #region IAP
        // IAP 결과
        public const int PURCHASE_SUCCESS_POPUP                         = 6000;        // 구매 완료 
        public const int PURCHASE_UPDATE_PRODUCT_POPUP                  = 6001;        // 업데이트 될 Product 존재
        public const int PURCHASE_FAILED_POPUP                          = 6002;        // XXXX상품 구매에 실패하였습니다
        public const int IAP_PURCHASE_CANCEL_POPUP                      = 6003;        // 상품 구매가 취소되었습니다.
        public const int IAP_ALREADY_RECEIVED_POPUP                     = 6004;        // 이미 보상이 수령된 건입니다.
        public const int IAP_EXCEED_NUMBER_OF_PURCHASES_POPUP           = 6005;        // 구매 제한 횟수를 초과 하였습니다.
        public const int IAP_NETWORK_EXCEPT_POPUP                       = 6006;        // 네트워크에 문제가 발생 하였습니다.
        public const int IAP_INVALID_PURCHASE_POPUP                     = 6007;        // 구매에 문제가 발생 하였습니다.
        public const int IAP_UNAVAILIABLE_MARKET_POPUP                  = 6008;        // 현재 상품을 구매 할 수 없습니다.
        public const int IAP_MARKET_EXCEPT_POPUP                        = 6009;        // 상품을 구매 할 수 없습니다. 다른 방법으로 시도해 주세요.
        public const int IAP_APPLE_BAD_JSON_POPUP                       = 6010;        // AppleBadJson
        public const int IAP_APPLE_BAD_DATA_POPUP                       = 6011;        // AppleBadData
        public const int IAP_APPLE_INVALID_RECEIPT_POPUP                = 6012;        // AppleInvalidReceipt
        public const int IAP_APPLE_INVALID_SHARED_SECRET_KEY_POPUP      = 6013;        // AppleInvalidSharedSecretKey
        public const int IAP_APPLE_INVALID_RECEIVE_SERVER_POPUP         = 6014;        // AppleInvalidReceiveServer
        public const int IAP_APPLE_SUBSCRIPTION_POPUP                   = 6015;        // AppleSubscription
        public const int IAP_GOOGLE_V3_ALREADY_OWNED_POPUP              = 6016;        // GoogleV3AlreadyOwned
        public const int IAP_NOT_IMPLEMENTED_POPUP                      = 6017;        // IAP_NotImplemented
        public const int IAP_API_NOT_IMPLEMENTED_POPUP                  = 6018;        // IAP_API_NotImplemented
        #endregion
        
        // Network
        public const int HTTP_TIMEOUT_POPUP                             = 6019;        // 연결 실패: HTTP 타임 아웃
        public const int NETWORK_ERROR_POPUP                            = 6020;        // 네트워크가 불안합니다 잠시후 다시 시도해 주세요.
        public const int DUPLICATE_LOGIN_POPUP                          = 6021;        // 중복 로그인 상태입니다.
        public const int NOT_ENOUGH_BUY_COUNT_POPUP                     = 6022;        // 구매 횟수가 부족합니다. 
    }
}
