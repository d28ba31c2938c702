/*
 * Declares the shared enums and read-only interfaces that other code uses for languages, cards,
 * items, events, users, rankings and configuration keys, with no logic of its own. Members given
 * an explicit number keep that integer value wherever they sit. Unnumbered members count up from
 * zero or from the previous member. Implementers of the interfaces decide where each value comes
 * from.
 */
using System;
using System.Collections.Generic;
using Quaretra.Network.Model.Entity;

namespace Quaretra
{
	#region View client -> server
	#region Common Define
	/// <summary>
	/// Because None is -1, koKR is 0 and enUS is 1, so default(Language) or a zeroed field reads as
	/// koKR, not None; compare against None explicitly when a missing value matters.
	/// </summary>
	public enum Language { None = -1, koKR, enUS }
	public enum ChatType { Notice, Speech }
	public enum AuthProvider { TEMP, LOCAL, LEGACY }
	public enum CardType { Normal, Sign, Prism }
	/// <summary>
	/// Unnumbered, so C is 0 and N is 5; casting an int such as 6 still compiles and yields an
	/// unnamed value.
	/// </summary>
	public enum CardGrade { C, B, A, S, R, N }
	public enum CardIntensifyType { GOOD, PERFECT, SUPER_PERFECT }
	public enum Device { UNITY3D, IOS, ANDROID }
	public enum Difficult { EASY, NORMAL, HARD }
	public enum GameStatus { Start, Failed, Complete }
	public enum ActionType { Entry, GameOver, GameClear, CardLevel, StarLevel }
	/// <summary>
	/// Each member is numbered explicitly from 0 to 9, so reordering or inserting members does not
	/// shift existing values; a new category needs its own unused number.
	/// </summary>
	public enum EventCategory
	{
		PurchaseRP			= 0,
		PurchaseDiamond		= 1,
		DailyPurchaseRP		= 2,
		DailyPurchaseDiamond	= 3,
		ConsumeRP			= 4,
		ConsumeDiamond		= 5,
		DailyConsumeRP		= 6,
		DailyConsumeDiamond	= 7,
		Play				= 8,
		Attendance			= 9
	}
	/// <summary>
	/// None is -1 and Normal is 0, so a zeroed field reads as Normal rather than None.
	/// </summary>
	public enum IconType
	{
		None = -1
		,Normal = 0
		,Card = 1
		,CardPack = 2
		,Package = 3
		,Birthday = 4
		,Anniversary = 5
		,Profile = 6
	}
	/// <summary>
	/// Values run contiguously from 0 to 31 after None at -1, so default(ItemCategory) is
	/// CardInventoryExpand; paid and free variants sit on adjacent numbers, such as PaidRuby 9 and
	/// FreeRuby 10, but nothing here links them.
	/// </summary>
	public enum ItemCategory
	{
		None = -1
		,CardInventoryExpand = 0
		,PaidDiamond = 1
		,FreeDiamond = 2
		,PaidRhythmPoint = 3
		,FreeRhythmPoint = 4
		,PaidHeadphone = 5
		,FreeHeadphone = 6
		,PaidFenmevanCoin = 7
		,FreeFenmevanCoin = 8
		,PaidRuby = 9
		,FreeRuby = 10
		,NicknameChanger = 11
		,ThemeChanger = 12
		,PassTicket = 13
		,CardPackNormal = 14
		,CardPackPremium = 15
		,CardPackSpecial = 16
		,CardPackC = 17
		,CardPackB = 18
		,CardPackA = 19
		,CardPackS = 20
		,CardPackR = 21
		,CardPackMaterial = 22
		,SelectCard = 23
		,SelectCardSelected = 24
		,RandomBox = 25
		,CardPackDesign = 26
		,Exp = 27
		,Profile = 28
		,CardPackRuby = 29
		,CardPackSign = 30
		,CardPackPrism = 31
	}

	public interface IAnimationEventListener
	{
		void OnEventAnimation(string param);
	}

	/// <summary>
	/// SignIn reports its outcome through the Action&lt;bool&gt; callback rather than a return
	/// value, while IsSignIn exposes the current state separately.
	/// </summary>
	public interface IPlatformAccount
	{
		void Initialize();
		void SignIn(bool isSlient, Action<bool> login);
		void SignOut();
		string GetUserUniqueID();
		bool IsSignIn { get; }
	}

	/// <summary>
	/// Both item and itemName are typed long, so itemName holds a number, not text.
	/// </summary>
	public interface IProduct
	{
		long item { get; }
		long itemName { get; }
		int quantity { get; }
	}

	/// <summary>
	/// Holds exactly five fixed music/score pairs rather than a collection, so code reading them
	/// must name each numbered pair, and a sixth slot would change every implementer.
	/// </summary>
	public interface IRecord
	{
		short music1Id { get; }
		int score1 { get; }
		short music2Id { get; }
		int score2 { get; }
		short music3Id { get; }
		int score3 { get; }
		short music4Id { get; }
		int score4 { get; }
		short music5Id { get; }
		int score5 { get; }
	}

	/// <summary>
	/// Exposes the raw IRecord next to a RecordInfo list, a top record and a total score, so
	/// callers can use either the raw fields or these views.
	/// </summary>
	public interface IRankingRecord
	{
		IRecord Raw { get; }
		List<RecordInfo> List { get; }
		RecordInfo TopRecord { get; }
		int TotalScore { get; }
	}

	public interface IUpdatedAt
	{
		long updatedAt { get; }
	}

	/// <summary>
	/// Offers the raw IUpdatedAt alongside a long millisecond value and a DateTime.
	/// </summary>
	public interface IRankingTime
	{
		IUpdatedAt Raw { get; }
		long UpdatedTimeMs { get; }
		DateTime UpdatedTime { get; }
	}

	public interface ISorted
	{
		short index { get; }
	}

	/// <summary>
	/// nationCode and profileCode are nullable, so null stays distinct from a code of 0 and callers
	/// must check for a value before use.
	/// </summary>
	public interface IUser
	{
		long objectId { get; }
		string nickname { get; }
		short level { get; }
		short? nationCode { get; }
		long? profileCode { get; }
		CardEntity favoriteCard { get; }
		string conditionMessage { get; }
	}

	#endregion
	#endregion
	//==================================================================================
	#region Server -> view client
	#region Common Define
	public enum GameConfig
	{
		/// <summary>
		/// Values are sparse keys grouped in numeric bands, such as 15001–15004 and 15201–15204,
		/// not indices; never use a member as an array offset, and numbers in the gaps have no
		/// name.
		/// </summary>
		HEADPHONE_RECHARGE_PERIOD       =   3,
		NICKNAME_CHANGE_DIAMOND_COST    =   7,
		MAX_SELL_COUNT                  =  30,
		CARD_LEVELUP_BONUS_EXP_EQUAL_CARD      =  41,
		CARD_LEVELUP_BONUS_PERFECT            =  43,
		CARD_LEVELUP_BONUS_SUPER_PERFECT      =  44,
		SPECIAL_NOTE_COUNT_EASY         =  45,
		SPECIAL_NOTE_COUNT_NORMAL       =  46,
		SPECIAL_NOTE_COUNT_HARD         =  47,
		SPECIAL_NOTE_RATE_1             =  48,
		SPECIAL_NOTE_RATE_2             =  49,
		SPECIAL_NOTE_RATE_3             =  50,
		SPECIAL_NOTE_RATE_4             =  51,
		SPECIAL_NOTE_RATE_5             =  52,
		SPECIAL_NOTE_RATE_6             =  53,
		SPECIAL_NOTE_RATE_7             =  54,
		SCHEDULE_INIT_TIME              =  56,
		SCHEDULE_DIAMOND_OPEN_COST      =  57,
		UNLOCKTICKET_COST               =  58,
		CHAT_REFRESH_TIME               =  59,
		TOAST_TIME                      =  60,
		TOAST_TOUCHABLE                 =  61,
		MARKET_IOS                      = 101,
		MARKET_ANDROID                  = 102,
		HEADPHONE_DISPLAY_MAX_COUNT     = 201,
		RHYTHM_POINT_DISPLAY_MAX_COUNT  = 202,
		DIAMOND_COUNT_DISPLAY_MAX_COUNT = 203,
		RUBY_DISPLAY_MAX_COUNT          = 204,
		MUSICTICKET_DISPLAY_MAX_COUNT   = 205,
		MAX_THEME_LEVEL                 = 10103,
		NICKNAME_MINIMUM_LENGTH         = 10201,
		NICKNAME_MAXIMUM_LENGTH         = 10202,
		CONDITION_MAXIMUM_LENGTH        = 10203,
		PASSWORD_MINIMUM_LENGTH         = 10301,
		PASSWORD_MAXIMUM_LENGTH         = 10302,
		MAX_CARD_SCORE_VALUE            = 10801,
		MAX_CARD_ENERGY_VALUE           = 10802,
		TIMER_TIME_SYNC                 = 11201,
		TIMER_RESTART                   = 11202,
		NEWS_REFRESH_TIME               = 11501,
		LEAGUE_WEEKLY_CLASS_LOCK4       = 13002,
		LEAGUE_WEEKLY_CLASS_LOCK5       = 13003,
		JUDGEMENT_SCORE_MISS            = 15001,
		JUDGEMENT_SCORE_GOOD            = 15002,
		JUDGEMENT_SCORE_PERFECT         = 15003,
		JUDGEMENT_SCORE_SPERFECT        = 15004,
		CARD_BALANCE_VALUE              = 15101,
		NOTE_BALANCE_VALUE              = 15102,
		DIFFICULT_BONUS_EASY            = 15103,
		DIFFICULT_BONUS_NORMAL          = 15104,
		DIFFICULT_BONUS_HARD            = 15105,
		FEVER_LEVEL_SCORE_1             = 15201,
		FEVER_LEVEL_SCORE_2             = 15202,
		FEVER_LEVEL_SCORE_3             = 15203,
		FEVER_LEVEL_SCORE_4             = 15204,
		FEVER_LEVEL_ENTER_COUNT         = 15301,
		FEVER_LEVEL_ENTER_1             = 15302,
		FEVER_LEVEL_ENTER_2             = 15303,
		FEVER_LEVEL_ENTER_3             = 15304,
		FEVER_LEVEL_ENTER_4             = 15305,
		FEVER_LEVEL_ENTER_5             = 15306,
		LIFE_GAUGE                      = 15501,
		LIFE_EASY_PENALTY               = 15601,
		LIFE_EASY_RECOVER               = 15602,
		LIFE_EASY_CARD_PENALTY          = 15603,
		LIFE_EASY_CARD_RECOVER          = 15604,
		LIFE_NORMAL_PENALTY             = 15611,
		LIFE_NORMAL_RECOVER             = 15612,
		LIFE_NORMAL_CARD_PENALTY        = 15613,
		LIFE_NORMAL_CARD_RECOVER        = 15614,
		LIFE_HARD_PENALTY               = 15621,
		LIFE_HARD_RECOVER               = 15622,
		LIFE_HARD_CARD_PENALTY          = 15623,
		LIFE_HARD_CARD_RECOVER          = 15624,
		LIFE_JUDGEMENT_GOOD             = 15701,
		LIFE_JUDGEMENT_PERFECT          = 15702,
		LIFE_JUDGEMENT_SPERFECT         = 15703,
		/// <summary>
		/// The 24 album keys run 15901–15924 in blocks of four per letter N, C, B, A, S, R, so S2
		/// is 15901 + 4*4 + 2 = 15919; this block order differs from CardGrade's order, so a
		/// CardGrade value cannot serve as the block number.
		/// </summary>
		ALBUM_GRADE_THEME_BONUS_N0      = 15901,
		ALBUM_GRADE_THEME_BONUS_N1      = 15902,
		ALBUM_GRADE_THEME_BONUS_N2      = 15903,
		ALBUM_GRADE_THEME_BONUS_N3      = 15904,
		ALBUM_GRADE_THEME_BONUS_C0      = 15905,
		ALBUM_GRADE_THEME_BONUS_C1      = 15906,
		ALBUM_GRADE_THEME_BONUS_C2      = 15907,
		ALBUM_GRADE_THEME_BONUS_C3      = 15908,
		ALBUM_GRADE_THEME_BONUS_B0      = 15909,
		ALBUM_GRADE_THEME_BONUS_B1      = 15910,
		ALBUM_GRADE_THEME_BONUS_B2      = 15911,
		ALBUM_GRADE_THEME_BONUS_B3      = 15912,
		ALBUM_GRADE_THEME_BONUS_A0      = 15913,
		ALBUM_GRADE_THEME_BONUS_A1      = 15914,
		ALBUM_GRADE_THEME_BONUS_A2      = 15915,
		ALBUM_GRADE_THEME_BONUS_A3      = 15916,
		ALBUM_GRADE_THEME_BONUS_S0      = 15917,
		ALBUM_GRADE_THEME_BONUS_S1      = 15918,
		ALBUM_GRADE_THEME_BONUS_S2      = 15919,
		ALBUM_GRADE_THEME_BONUS_S3      = 15920,
		ALBUM_GRADE_THEME_BONUS_R0      = 15921,
		ALBUM_GRADE_THEME_BONUS_R1      = 15922,
		ALBUM_GRADE_THEME_BONUS_R2      = 15923,
		ALBUM_GRADE_THEME_BONUS_R3      = 15924,
		MESSAGE_REFRESH_TIME            = 21001,
		LOADING_TIP_COUNT               = 27001,
		LOADING_TIP_TERM                = 27002,
		UPDATE_NOTICE_REFRESH_TIME      = 30001
	}
	public enum ExtraResourceCodes
	{
		/// <summary>
		/// ICON_START 201 and ICON_END 1000 bound a range of icon codes; the remaining members all
		/// lie above 1000.
		/// </summary>
		ICON_START		= 201,
		ICON_END		= 1000,
		AUTO_SYNC		= 1004,
		CUSTOMER_WEB_PAGE		= 1101,
		FORGOT_PASSWORD_WEB_PAGE	= 1102
	}
	#endregion
	#endregion
}
