/*
 * Holds integer ids, grouped by screen or feature, that name entries of localized content, so code
 * can refer to an entry by a named constant instead of a bare number. Every member is a public
 * const int of one static class, so there is no state and nothing to call or initialize. Each use
 * is replaced by its value when the calling code is compiled, so changing a value needs those
 * callers rebuilt. Ids are not kept in numeric order: several sections interleave inside a shared
 * numeric band, so the whole class must be searched before a new value is picked.
 */
namespace Quaretra
{
    /// <summary>
    /// Locale
    /// </summary>
    public static class LocaleCodes
    {
        /// <summary>
        /// The ten codes 101 to 110 form one unbroken run at the top, far below the eight-digit ids
        /// used by most of the class; 111 is not used anywhere in this class.
        /// </summary>
        public const int FIRST_DOWNLOAD_PLEASE_WAIT         = 101;
        public const int FIRST_DOWNLOAD_MSG                 = 102;
        public const int LOADING_MSG                        = 103;
        public const int UPDATING_MSG                       = 104;
        /// <summary>
        /// Despite the name, this is an int id like its neighbours; the address or text it keys is
        /// held wherever these ids are looked up, not here.
        /// </summary>
        public const int TERMS_URL                          = 105;
        /// <summary>
        /// The disagree and agree entries come in pairs, with disagree first: 106 and 107 for
        /// terms, 109 and 110 for the policy.
        /// </summary>
        public const int TERMS_SPRITE_DISAGREE              = 106;
        public const int TERMS_SPRITE_AGREE                 = 107;
        public const int POLICY_URL                         = 108;
        public const int POLICY_SPRITE_DISAGREE             = 109;
        public const int POLICY_SPRITE_AGREE                = 110;
        /// <summary>
        /// Button labels start at 20404001. 20404003 to 20404016 are not assigned in this class,
        /// and 20404017 is declared much further down as MESSAGE_CONTENTS_POP_BTN_GET_REWARD.
        /// </summary>
        public const int BTN_OK                             = 20404001;
        public const int BTN_CANCEL                         = 20404002;
        public const int BTN_BACK                           = 20404018;
        public const int BTN_LIST                           = 20404019;
        public const int BTN_CATEGORY_ALL                   = 20404020;
        public const int BTN_CATEGORY_ALBUM                 = 20404021;
        public const int BTN_SORT_LEVEL                     = 20404022;
        public const int BTN_SORT_GRADE                     = 20404023;
        public const int BTN_STORE                          = 20404024;
        public const int BTN_SELL                           = 20404025;
        public const int BTN_AUTO_EQUIP                     = 20404026;
        public const int BTN_LEVELUP                        = 20404027;
        public const int BTN_UPGRADE                        = 20404028;
        public const int BTN_EQUIP                          = 20404029;
        public const int BTN_UNEQUIP                        = 20404030;
        /// <summary>
        /// These five buttons use 30600002 to 30600006, inside a band shared with two other
        /// sections: 30600001 is MYROOM_HEADER and 30600007 onward are the CardBook texts.
        /// </summary>
        public const int BTN_CARD_BOOK                      = 30600002;
        public const int BTN_ACHIEVEMENT                    = 30600003;
        public const int BTN_STATISTICS                     = 30600004;
        public const int BTN_ATTENDANCE                     = 30600005;
        public const int BTN_FAVORITE                       = 30600006;
        // note judgment
        public const int NOTE_JUDGMENT_MISS                 = 30210000;
        /// <summary>
        /// MISS holds the round base value 30210000 and the three hit judgments follow at +1 to +3,
        /// so a judgment id minus 30210000 gives 0 to 3 in declaration order.
        /// </summary>
        public const int NOTE_JUDGMENT_SUPERPERFECT         = 30210001;
        public const int NOTE_JUDGMENT_PERFECT              = 30210002;
        public const int NOTE_JUDGMENT_GOOD                 = 30210003;
        // GameSettingPanel
        public const int GAME_SETTING_TITLE                 = 31600001;
        /// <summary>
        /// GameSettingPanel and GameOptionPanel share the 316000xx band: setting texts use 01 to 19
        /// and 31 to 38, option texts 20 to 30, so the two sections interleave by value.
        /// </summary>
        public const int GAME_SETTING_SETTING_TEXT          = 31600002;
        public const int GAME_SETTING_GAME_OPTION_TEXT      = 31600003;
        public const int GAME_SETTING_SUPPORT_TEXT          = 31600004;
        public const int GAME_SETTING_ACCOUNT_TEXT          = 31600005;
        public const int GAME_SETTING_LANGUAGE_TEXT         = 31600006;
        public const int GAME_SETTING_CONNECT_ACCOUNT_TEXT  = 31600007;
        public const int GAME_SETTING_KOREAN_TEXT           = 31600008;
        public const int GAME_SETTING_ENGLISH_TEXT          = 31600009;
        /// <summary>
        /// 31600010, 31600012, 31600015, 31600023 and 31600032 are not assigned in this class, so
        /// values in this band are not consecutive.
        /// </summary>
        public const int GAME_SETTING_ACCOUNT_SAFE_TEXT     = 31600011;
        public const int GAME_SETTING_ACCOUNT_GOOGLE_TEXT   = 31600013;
        public const int GAME_SETTING_ACCOUNT_FACEBOOK_TEXT = 31600014;
        public const int GAME_SETTING_ACCOUNT_ALREADY_TEXT  = 31600016;
        public const int GAME_SETTING_ACCOUNT_ALREADY_CONNECT_TEXT = 31600017;
        public const int GAME_SETTING_ACCOUNT_DISCONNECT_TEXT = 31600018;
        public const int GAME_SETTING_ACCOUNT_DISCONNECT_INFO_TEXT = 31600019;
        /// <summary>
        /// The GAME_SURPPOT_ entries take 31600031 and 31600033 to 31600036, after the option
        /// block; the on and off texts close the band at 31600037 and 31600038.
        /// </summary>
        public const int GAME_SURPPOT_CENTER_TEXT           = 31600031;
        public const int GAME_SURPPOT_TERMS_TEXT            = 31600033;
        public const int GAME_SURPPOT_POLICY_TEXT           = 31600034;
        public const int GAME_SURPPOT_HELP_TEXT             = 31600035;
        public const int GAME_SURPPOT_CREDIT_TEXT           = 31600036;
        public const int GAME_SETTING_ON_TEXT               = 31600037;
        public const int GAME_SETTING_OFF_TEXT              = 31600038;
        // GameOptionPanel
        public const int GAME_OPTION_GRAPHIC_QUALITY_TEXT   = 31600020;
        public const int GAME_OPTION_TOUCH_SYNC_TEXT        = 31600021;
        public const int GAME_OPTION_MUSIC_SYNC_TEXT        = 31600022;
        /// <summary>
        /// HIGH and LOW are adjacent at 31600024 and 31600025, one past the unused 31600023 that
        /// follows MUSIC_SYNC.
        /// </summary>
        public const int GAME_OPTION_HIGH_TEXT              = 31600024;
        public const int GAME_OPTION_LOW_TEXT               = 31600025;
        public const int GAME_OPTION_CONTROL_TEXT           = 31600026;
        public const int GAME_OPTION_RESET_TEXT             = 31600027;
        public const int GAME_OPTION_SECOND_TEXT            = 31600028;
        public const int GAME_OPTION_BGM_TEXT               = 31600029;
        public const int GAME_OPTION_SOUND_EFFECT_TEXT      = 31600030;
        // Profile
        public const int PROFILE_TITLE_TEXT                 = 30800001;
        public const int PROFILE_CHANGE_TEXT                = 30800002;
        public const int PROFILE_PROFILE_CHANGE_TEXT        = 30800003;
        public const int PROFILE_NATION_CHANGE_TEXT         = 30800004;
        public const int PROFILE_NICKNAME_CHANGE_TEXT       = 30800005;
        public const int PROFILE_CONDITION_CHANGE_TEXT      = 30800006;
        public const int PROFILE_BUY_TEXT                   = 30800007;
        public const int PROFILE_BUY_NEED_LEVEL_TEXT        = 30800008;
        public const int PROFILE_CONSUME_DIAMOND_TEXT       = 30800009;
        public const int PROFILE_PROFILE_TEXT               = 30800010;
        public const int PROFILE_NATION_TEXT                = 30800011;
        public const int PROFILE_ALL_TEXT                   = 30800012;
        public const int PROFILE_SELECT_TEXT                = 30800013;
        public const int NAME_CARD_PLAY_TEXT                = 30800014;
        public const int NAME_CARD_GRADE_TEXT               = 30800015;
        /// <summary>
        /// The two completion texts end the run, so 30800018 is the first value in this band not
        /// used in this class.
        /// </summary>
        public const int PROFILE_NICKNAME_CHANGE_COMPLETE_TEXT = 30800016;
        public const int PROFILE_CONDITION_CHANGE_COMPLETE_TEXT = 30800017;
        // ranking
        public const int MUSIC_RANKING_TITLE_TEXT           = 31300001;                 // 음악 랭킹
        public const int HALL_OF_FAME_TITLE_TEXT            = 31300002;                 // 명예의 전당
        public const int TOP_OF_SCORE_TITLE_TEXT            = 31300008;                 // 최상의 점수
        /// <summary>
        /// These three take 20403113 to 20403115, and the run continues through 20403128 in the
        /// store, sync and toast entries below, with only 20403122 left unused.
        /// </summary>
        public const int TERMS_POLICY_AGREE_TEXT            = 20403113;                 // 이용약관
        public const int PROFILE_PRODUCT_NAME_TEXT          = 20403114;
        public const int HELP_POPUP_TITLE_TEXT              = 20403115;                 // 도움말

        public const int RECOMMEND_STORE_NOT_SALE_TEXT      = 20403116;                 // 판매하지 않습니다.
        /// <summary>
        /// Each store section has a title in 20102033 to 20102039 and a tab label in 20404036 to
        /// 20404041. A tab's last two digits are its title's plus two: RECOMMEND is 34 in 20102034
        /// and 36 in 20404036, HEADPHONE 39 and 41. STORE_TITLE_TEXT has no matching tab.
        /// </summary>
        public const int STORE_TITLE_TEXT                   = 20102033;                 // 스토어
        public const int STORE_RECOMMEND_TITLE_TEXT         = 20102034;                 // 추천
        public const int STORE_DIAMOND_TITLE_TEXT           = 20102035;                 // 다이아
        public const int STORE_EMERALD_TITLE_TEXT           = 20102036;                 // 에메랄드
        public const int STORE_RHYTHMPOINT_TITLE_TEXT       = 20102037;                 // 리듬포인트
        public const int STORE_CARDPACK_TITLE_TEXT          = 20102038;                 // 카드팩
        public const int STORE_HEADPHONE_TITLE_TEXT         = 20102039;                 // 이어폰
        public const int STORE_TAB_RECOMMEND_TITLE_TEXT     = 20404036;                 // [작게] 추천
        public const int STORE_TAB_DIAMOND_TITLE_TEXT       = 20404037;                 // 다이아
        public const int STORE_TAB_EMERALD_TITLE_TEXT       = 20404038;                 // 에메랄드
        public const int STORE_TAB_RHYTHMPOINT_TITLE_TEXT   = 20404039;                 // 리듬포인트
        public const int STORE_TAB_CARDPACK_TITLE_TEXT      = 20404040;                 // 카드팩
        public const int STORE_TAB_HEADPHONE_TITLE_TEXT     = 20404041;                 // 이어폰
        public const int STORE_REMAIN_TEXT                  = 20403117;                 // 구매가능 횟수
        public const int POPUP_NOTICE_TITLE_TEXT            = 20102030;                 // 공지사항
        public const int DIFFICULT_CHANGE_CONFIRM_TEXT      = 20403118;                 // 다른 난이도의 점수로 대체될 수 있습니다.
        public const int ARTIST_SCORE_TITLE_TEXT            = 20404042;                 // 아티스트
        public const int HIT_SCORE_TITLE_TEXT               = 20404043;                 // 히트
        /// <summary>
        /// The name reads as an address, but the value is an ordinary text id in the 204031xx run
        /// like the entries around it.
        /// </summary>
        public const int CUSTOMER_CENTER_EMAIL_ADDRESS      = 20403119;                 // 문의해 주셔서 감사합니다.
        public const int TOUCH_SYNC_RESET_TEXT              = 20403120;                 // 을(를) 초기화 하시겠습니까?
        public const int TOUCH_SYNC_BASIC_TEXT              = 20403121;                 // 터치를 직접 해보세요.
        public const int NAME_CARD_NONE_TEXT                = 20403123;                 // 순정
        public const int TOUCH_SYNC_TUTORIAL_TITLE_TEXT     = 20102040;                 // 튜토리얼
        public const int TOUCH_SYNC_TITLE_TEXT              = 20102041;                 // 싱크게임
        public const int WEB_NOTICE_URL                     = 20403152;                 // 웹링크 url
        /// <summary>
        /// With WEB_NOTICE_URL at 20403152 these form the run 20403152 to 20403155; the three time
        /// formats are ordered by the largest unit in their sample, days in TEXT1, hours in TEXT2,
        /// minutes in TEXT3.
        /// </summary>
        public const int RECOMMEND_STORE_REAMAING_TIME_TEXT1 = 20403153;                // 01일 14시 23분 22초
        public const int RECOMMEND_STORE_REAMAING_TIME_TEXT2 = 20403154;                // 14시 23분 22초
        public const int RECOMMEND_STORE_REAMAING_TIME_TEXT3 = 20403155;                // 23분 22초

        // ProfilePanelController
        public const int PROFILE_CHANGE_PROFILE_NATION_BTN_TEXT = 20404049;             // 국가, 프로필
        public const int PROFILE_CHANGE_NICKNAME_BTN_TEXT       = 20404050;             // 닉네임
        public const int PROFILE_CHANGE_CONDITION_BTN_TEXT      = 20404051;             // 조건

        public const int LOBBY_BTN_LEAGUE_WEEKLY                = 20404053;             // 리그

        /// <summary>
        /// This button has its own id, separate from HALL_OF_FAME_TITLE_TEXT's 31300002, although
        /// both carry the same sample text.
        /// </summary>
        public const int SELECT_MUSIC_RANKING_BUTTON_TEXT       = 20404054;             // 명예의 전당

        // ResultScene
        public const int RESULT_TITLE_TEXT                      = 20102008;             // 결과

        // SelectMusic
        public const int THEME_RAVE_TEXT                        = 30100022;             // 레이블
        public const int THEME_SCORE_TEXT                       = 30100023;             // 점수

        /// <summary>
        /// The literal 0300 is decimal 300, as C# has no octal literals; it lies alone between the
        /// 101-110 run and the eight-digit ids.
        /// </summary>
        public const int TUTORIAL_HELP_IMAGE_LOBBY              = 0300;                 // 메인화면 도움말

        /// <summary>
        /// The two lines take consecutive ids 20403015 and 20403016; the verify texts at 20403001
        /// and 20403008 and EXAMPLE_TEXT_NICKNAME at 20403011 share this low 204030xx band.
        /// </summary>
        public const int NEW_GAME_NICKNAME_CONFIRM_POP_MSG1     = 20403015;             // 첫줄 : 마음에 드시나요?
        public const int NEW_GAME_NICKNAME_CONFIRM_POP_MSG2     = 20403016;             // 두번 째줄 : 닉네임은 게임 내 설정에서 변경 가능합니다.

        // SelectMusic
        public const int SELECT_MUSIC_TEXT_EASY                 = 31300003;
        public const int SELECT_MUSIC_TEXT_NORMAL               = 31300004;
        public const int SELECT_MUSIC_TEXT_HARD                 = 31300005;

        public const int SELECT_MUSIC_TEXT_ABLE                 = 30100015;
        /// <summary>
        /// The star codes step by 100, not 1: BRONZE is 30100016, SILVER 30100116 and GOLD
        /// 30100216, so each step up adds exactly 100.
        /// </summary>
        public const int SELECT_MUSIC_TEXT_STAR_BRONZE          = 30100016;
        public const int SELECT_MUSIC_TEXT_STAR_SILVER          = 30100116;
        public const int SELECT_MUSIC_TEXT_STAR_GOLD            = 30100216;

        // SelectMusicScene
        public const int SELECT_MUSIC_SCENE_TITLE               = 30100001;
        /// <summary>
        /// 30100004 to 30100006 and 30100009 to 30100013 are not used in this class, so the
        /// 301000xx ids have gaps on both sides of the unlock pair.
        /// </summary>
        public const int SELECT_MUSIC_SCENE_SUBTITLE_1          = 30100014;

        // 닉네임 정상 및 오류
        public const int VERIFY_TEXT_NICKNAME_LENGTH_NOT_VALID  = 20403008;
        public const int VERIFY_TEXT_NICKNAME_NOT_VALID         = 20403001;

        // Rank
        public const int THEME_RAVE_1                           = 30100018;
        public const int THEME_RAVE_2                           = 30100019;
        public const int THEME_RAVE_3                           = 30100020;
        public const int RANK_NO_ENTRY_TEXT                     = 30100017;
        
        /// <summary>
        /// This reward button belongs to the 204040xx button band; its value 20404017 is the one
        /// just before BTN_BACK's 20404018.
        /// </summary>
        public const int MESSAGE_CONTENTS_POP_BTN_GET_REWARD    = 20404017;

        // RecordPopup
        public const int RECORD_POPUP_WORLD_TEXT                = 20102009;             // 세계기록
        public const int RECORD_POPUP_MY_TEXT                   = 20102010;             // 내 개인기록
        public const int SELECT_MUSIC_WR_TEXT                   = 20102058;
        public const int SELECT_MUSIC_MR_TEXT                   = 20102059;             // 내 개인기록

        // MusicUnlockPopup
        public const int SELECT_MUSIC_PLAY_ABLE_TEXT            = 30100002;
        public const int SELECT_MUSIC_STAR_COUNT_TEXT           = 30100003;
        public const int EXAMPLE_TEXT_NICKNAME                  = 20403011;

        public const int UNLOCK_BUY_PASSTICKET_TEXT             = 30100007;
        public const int UNLOCK_NEXT_MUSIC_TEXT                 = 30100008;

        public const int UNLOCKTICKET_TEXT                      = 30100021;

        #region Message
        /// <summary>
        /// Mailbox texts run 31100001 to 31100013 with only 31100005 unused; the expired popup
        /// message at 31100006 sits among the list texts.
        /// </summary>
        public const int MESSAGE_POP_TITLE                      = 31100001;             // 우편함
        public const int MESSAGE_LIST_POP_TEXT_EMPTY            = 31100002;             // 보관되어 있는 우편물이 없습니다!
        public const int MESSAGE_LIST_POP_TEXT_NOTIFY           = 31100003;             // 유효기간이 지난 우편물은 삭제됩니다.
        public const int MESSAGE_LIST_POP_BTN_GET_REWARD_ALL    = 31100004;             // 전부 받기
        public const int MESSAGE_EXPIRED_POP_MSG                = 31100006;             // 유효기간이 만료된 우편물입니다.홈 화면으로 이동합니다.
        /// <summary>
        /// The four remaining-time texts go from days to seconds in rising id order, 31100007 to
        /// 31100010, and the expired text follows at 31100011 for the case with no time left.
        /// </summary>
        public const int MESSAGE_LIST_POP_TEXT_REMAINING_D      = 31100007;             // 유효기간: %d일 남음
        public const int MESSAGE_LIST_POP_TEXT_REMAINING_H      = 31100008;             // 유효기간: %d시간 남음
        public const int MESSAGE_LIST_POP_TEXT_REMAINING_M      = 31100009;             // 유효기간: %d분 남음
        public const int MESSAGE_LIST_POP_TEXT_REMAINING_S      = 31100010;             // 유효기간: %d초 남음
        public const int MESSAGE_LIST_POP_TEXT_EXPIRED          = 31100011;             // 유효기간: 만료
        public const int MESSAGE_LIST_POP_TEXT_RECEIVE          = 31100012;             // 받기
        public const int MESSAGE_LIST_POP_TEXT_DELETE           = 31100013;             // 삭제
        #endregion

        /// <summary>
        /// Lobby buttons take 30000002 to 30000006 but are declared out of order, STORE at 30000004
        /// before INVENTORY at 30000003. 30000001 and 30000007 are unused; LEVEL_HEADER and the
        /// top-view buttons continue at 30000008 to 30000011.
        /// </summary>
        public const int LOBBY_BTN_MY_ROOM                      = 30000002;             // 내 방
        public const int LOBBY_BTN_STORE                        = 30000004;             // 스토어
        public const int LOBBY_BTN_INVENTORY                    = 30000003;             // 인벤토리
        public const int LOBBY_BTN_SCHEDULE                     = 30000005;             // 출첵
        public const int LOBBY_BTN_POST_BOX                     = 30000006;             // 우편함

        // Inventory
        public const int INVENTORY_HEADER                       = 30300001;
        public const int INVENTORY_HEADER_CARD_INFO             = 30300005;
        public const int INVENTORY_HEADER_CARD_SELL             = 30300002;
        public const int INVENTORY_HEADER_CARD_LEVELUP          = 30300003;
        public const int INVENTORY_HEADER_CARD_UPGRADE          = 30300004;

        public const int LEVEL_HEADER                           = 30000008;             // 레벨
        /// <summary>
        /// LEVEL_MAX takes 30300018 from the inventory band, not the 300000xx band of LEVEL_HEADER
        /// just above.
        /// </summary>
        public const int LEVEL_MAX                              = 30300018;             // 최대치에 도달하였습니다.
        public const int INVENTORY_SELL_HEADER                  = 20102017;             // 판매하기
        /// <summary>
        /// The sell, level-up and upgrade notices with the upgrade guide take the consecutive ids
        /// 20403062 to 20403065, the guide at 64 sitting between the level-up and upgrade notices.
        /// </summary>
        public const int INVENTORY_SELL_NOTICE                  = 20403062;             // 선택한 카드가 판매 목록에 추가됩니다.
        public const int INVENTORY_LEVELUP_NOTICE               = 20403063;             // 선택한 카드가 강화 목록에 추가됩니다.
        public const int INVENTORY_UPGRADE_GUIDE                = 20403064;             // 배경을 슬라이드 하여 카드 타입을 변경해 주세요.
        public const int INVENTORY_UPGRADE_NOTICE               = 20403065;             // 선택한 카드가 승급 목록에 추가됩니다.
        /// <summary>
        /// These use 30300007 and 30300008; 30300006 and 30300009 to 30300017 are not used in this
        /// class.
        /// </summary>
        public const int INVENTORY_GRADE_EMPTY                  = 30300007;             // 해당 등급의 카드가 없습니다.
        public const int INVENTORY_NO_THEME                     = 30300008;             // 해당 테마의 카드가 없습니다.

        /// <summary>
        /// Same sample text as LOBBY_BTN_LEAGUE_WEEKLY, but a different id: 20102053 against
        /// 20404053.
        /// </summary>
        public const int LEAGUE_WEEKLY_TITLE_TEXT               = 20102053;             // 리그

        public const int MYROOM_HEADER                          = 30600001;             // 내 방

        public const int TOP_VIEW_BTN_NOTICE                    = 30000009;             // 메뉴의 공지사항 버튼
        public const int TOP_VIEW_BTN_SETTING                   = 30000010;             // 메뉴의 설정 버튼
        public const int TOP_VIEW_BTN_HELP                      = 30000011;             // 메뉴의 도움말 버튼

        // LeagueWeekly
        public const int LEAGUE_WEEKLY_MY_INFO_TITLE            = 32020000;             // 나의 정보
        public const int LEAGUE_WEEKLY_TOTAL_SCORE              = 32020001;             // 총 점수

        // Inventory card 
        public const int INVENTORY_CARD_EMPTY_NOTICE            = 20403180;             // 보유하고 있는 카드가 없습니다.
        public const int INVENTORY_CARD_LEVELUP_BONUS           = 20403181;

        // 게임 메인 상단 공지 & 이벤트 버튼 팝업 타이틀
        public const int NOTICE_POPUP_TITLE                     = 30900001;             // 공지사항 & 이벤트

        // 공지사항 & 이벤트 팝업 하단 안보기 버튼
        public const int TODAY_NOT_SHOW                         = 30900002;             // 오늘 하루 보지 않기

        // StorePopup - Price 심볼 세팅
        public const int STORE_POP_TEXT_DEFAULT_CURRENCY_SYMBOL = 62503013;

        // Store - Iaptype의 Name
        public const int STORE_GIFT_RP                          = 10700119;             // 리듬 포인트
        public const int STORE_GIFT_HEADPHONE                   = 10700125;             // 이어폰
        public const int PREMIUM_GIFT_CARD_PACK                 = 10700134;             // 점수팩(프리미엄)

        // Message
        public const int MESSAGE_FRIENDS_SHOP_GIFT_MESSAGE      = 70203001;             // FriendShop에서 선물하기 전송 메시지
        public const int MESSAGE_FRIENDS_SHOP_GIFT_SUBJECT      = 70204001;             // FriendShop에서 선물하기 전송 제목
        public const int MESSAGE_EXPIRED_POP_ICON               = 70301001;             // 우편 만료
        public const int MESSAGE_EXPIRED_POP_BTN1               = 70304001;             // 우편 만료 버튼
        public const int MESSAGE_LIST_POP_TEXT_FROM             = 70403005;             // 보낸이 텍스트
        public const int MESSAGE_LIST_POP_TEXT_SUPERSTAR        = 70403006;             // 슈퍼스타 텍스트
        public const int MESSAGE_LIST_POP_TEXT_SENDER           = 70605001;             // 보낸이 텍스트

        // Loading
        public const int LOADING_TIP_TEXT1                      = 31700001;             // 텍스트 1

        // Toast Message
        public const int TOAST_LOCK                             = 20403124;             // %카드%이(가) 잠금 설정 되었습니다.
        public const int TOAST_UNLOCK                           = 20403125;             // %카드%이(가) 잠금 해제 되었습니다.
        public const int TOAST_EQUIP                            = 20403126;             // %카드%이(가) 장착 완료 되었습니다.
        public const int TOAST_UNEQUIP                          = 20403127;             // %카드%이(가) 장착 해제 되었습니다.
        public const int TOAST_FAVORITE                         = 20403128;             // %카드%이(가) 즐겨찾기에 추가 되었습니다.

        // CardBook
        public const int BTN_CARD_BOOK_RECEIVE                  = 20404046;             // 받기
        public const int BTN_CARD_BOOK_LIST                     = 20404047;             // 목록
        public const int CARD_BOOK_NORMAL_SET                   = 30600007;             // 일반
        public const int CARD_BOOK_PRISM_SET                    = 30600008;             // 프리즘
        public const int CARD_BOOK_SIGNATURE_SET                = 30600009;             // 시그니처
        public const int CARD_BOOK_TARGET_HEART                 = 30600010;             // 목표
        public const int CARD_BOOK_TITLE_CHART                  = 30600011;             // 도표
        public const int CARD_BOOK_TITLE_LIST                   = 30600012;             // 목록
        public const int CARD_BOOK_TITLE_DETAIL                 = 30600013;             // 상세보기

        /// <summary>
        /// The four category headers take 30300019 to 30300022, continuing the inventory band
        /// directly after LEVEL_MAX.
        /// </summary>
        public const int INVENTORY_HEADER_ALBUM                 = 30300019;             // 앨범 카테고리
        public const int INVENTORY_HEADER_THEME                 = 30300020;             // 테마 카테고리
        public const int INVENTORY_HEADER_SCORE                 = 30300021;             // 점수 카테고리
        public const int INVENTORY_HEADER_RAVE                  = 30300022;             // 레이블 카테고리

        public const int TOAST_NON_UPGRADEABLE                  = 20403165;             // 현재 카드는 승급 할 수 없는 카드입니다.
        public const int TOAST_EQUIPPED_CARD_NOT_EXIST          = 20403166;             // 장착된 카드가 존재하지 않습니다.
    
        /// <summary>
        /// The enter text takes 20403169 from the text band, not the 306000xx band used by
        /// MYROOM_HEADER.
        /// </summary>
        public const int MYROOM_ENTER_TEXT                      = 20403169;             // 입장하기
        public const int TOAST_CLASS_LOCK                       = 20403176;             // %카드%이(가) 잠긴 곡은 슈퍼스타로 플레이 할 수 없습니다.

        // 리그 보상호 정보 팝업
        public const int LEAGUE_REWARDINFO_TITLE                = 20102052;             // 표시될 팝업 제목(보상 정보)
        public const int LEAGUE_REWARDINFO_TAB0                 = 32010000;             // 나의 보상 버튼
        public const int LEAGUE_REWARDINFO_CLASS0               = 32000000;             // 슈퍼스타 리그의 국가 순위 보상
    }    
}
