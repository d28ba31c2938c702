/*
 * Holds the signed-in player record as static state and exposes its fields as properties that fall
 * back to fixed defaults while no player is open. Open closes any earlier session, stores the
 * player, derives the favourite card, profile, nation and level data, opens the provide, ranking
 * and attendance controls, and broadcasts the account keys so listeners refresh. Currency setters
 * write through to the record and broadcast, and spends take free amounts before paid ones.
 * Server-backed changes call an AccountCommand and change local state only on success, passing
 * 1000 or the handle's code to the callback.
 */
namespace Quaretra
{
    using Ext;
    using Ext.Debugging;
    using Ext.Event;
    using Ext.Unity3D.Cdn;
    using System.Collections.Generic;
    using static Quaretra.Network.Client;
    using Quaretra.Network.Model.Entity;
    using Quaretra.Network.Command;
    using Quaretra.Network.Storage;

    //--- 로그인후 접속중인 유저 정보 관련 컨트럴 
    public class UserControl
    {
        //--- 구입한 프로필 목록
        private static List<int> purchasedProfileCodes;

        //--- 정보
        public static Player Me { get; private set; }
        /// <summary>
        /// Every property below keys off this check. A stored record means a session is open; with
        /// none, getters return their fallback and setters do nothing.
        /// </summary>
        public static bool IsOpened {
            get { return Me != null; }
        }

        //--- 아이디
        public static long ObjectId {
            get { 
                if(IsOpened) {
                     return Me.objectId;
                }
                // -1 is the no-session value for both the id and the creation time.
                return -1; 
            }
        }

        //--- 닉네임
        public static string Nickname {
            get {
                if ( IsOpened ) {
                    return Me.nickname;
                }
                return string.Empty;
            }
            set {
                if ( IsOpened ) {
                    Me.nickname = value;
                    // Listeners subscribe by key, and every Notify here passes a null payload, so
                    // they must read the new value back from these properties.
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nickname", null);
                }
            }
        }

        //--- 상태메시지
        public static string ConditionMessage {
            get {
                if ( IsOpened ) {
                    return Me.conditionMessage;
                }
                return string.Empty;
            }
            set {
                if ( IsOpened ) {
                    Me.conditionMessage = value;
                }
            }
        }

        //--- 생성시간
        public static long CreatedAt {
            get { 
                if(IsOpened) {
                    return Me.createdAt;
                }
                return -1; 
            }
        }

        //--- 프로필 이미지 코드
        public static long ProfileCode {
            get {
                if ( IsOpened ) {
                    // A record without a profile code reads as -1, the same value as no session,
                    // which ChangeNation checks before it sends.
                    return Me.profileCode == null ? -1 : (long)Me.profileCode;
                }
                return -1; 
            }
        }
        //--- 프로필 이미지 정보 
        public static ProfileDataWrapper.Data ProfileData { get; private set; }
        //--- 프로필 이미지 경로
        public static WWWFile.DownloadPath ProfileImagePath {
            get {
                // Null whenever there is no session or SetProfile left ProfileData null.
                if ( IsOpened && ProfileData != null ) {
                    return ProfileData.IconImagePath; 
                }
                return null;
            }
        }

        //--- 지원플랫폼
        public static Device Device {
            get {
                if ( IsOpened ) {
                    return Me.device;
                }
                // Without a session the platform and language fall back to the build's target
                // device and language from VersionControl.
                return VersionControl.TargetDevice;
            }
        }

        //--- 언어 
        public static Language Language {
            get {
                if ( IsOpened ) {
                    return Me.language;
                }
                return VersionControl.BuildLanguage;
            }
            set {
                // The locale is switched before the session check, so setting this with no player
                // open still changes LocaleControl while the record stays untouched.
                LocaleControl.LanguageCode = (short)value;
                if ( IsOpened ) {
                    Me.language = value;
                }
            }
        }

        //--- 튜토리얼 진행 단계
        public static TutorialStep TutorialStep {
            get { 
                if(IsOpened) {
                   return Me.tutorialStep;
                }
                // With no session the tutorial reads as None, so TutorialControl sees a step
                // before StartAutoSync.
                return TutorialStep.None; 
            }
            set {
                if ( IsOpened ) {
                    Me.tutorialStep = value;
                }
            }
        }

        //--- 선호카드 
        public static Card FavoriteCard {
            get;
            private set;
        }

        //--- 확장된 카드 인벤토리 갯수
        public static int CardInvenExpandCount {
            get {
                if ( IsOpened ) {
                    return Me.cardInvenExpandCount;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    // Expanding the inventory is stored without a broadcast, unlike the maximum
                    // below.
                    Me.cardInvenExpandCount = value;
                }
            }
        }
        //--- 최대 카드 인벤토리 갯수
        public static int CardInvenMaxCount {
            get {
                if ( IsOpened ) {
                    return Me.maxCardInvenCount;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.maxCardInvenCount = value;
                    // A new maximum is announced under the card count key.
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);
                }
            }
        }

        //--- 유료 루비
        public static int PaidRuby {
            get {
                if ( IsOpened ) {
                    return Me.ruby;
                }
                return 0;
            }
            set {
                if( IsOpened ) {
                    Me.ruby = value;
                    // Paid and free setters share one key, so a DecreaseRuby that writes both
                    // parts sends it twice.
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.ruby", null);
                }
            }
        }
        //--- 무료 루비
        public static int FreeRuby {
            get {
                if ( IsOpened ) {
                    return Me.freeRuby;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.freeRuby = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.ruby", null);
                }
            }
        }
        //--- 루비
        public static int Ruby {
            get {
                if ( IsOpened ) {
                    // Totals add the paid and free parts; the Decrease methods split a spend back
                    // across them.
                    return Me.ruby + Me.freeRuby;
                }
                return 0;
            }
        }

        //--- 유료 다이아몬드
        public static int PaidDiamond {
            get {
                if ( IsOpened ) {
                    return Me.diamond;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.diamond = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.diamond", null);
                }
            }
        }
        //--- 무료 다이아몬드
        public static int FreeDiamond {
            get {
                if ( IsOpened ) {
                    return Me.freeDiamond;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.freeDiamond = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.diamond", null);
                }
            }
        }
        //--- 다이아몬드
        public static int Diamond {
            get {
                if ( IsOpened ) {
                    return Me.diamond + Me.freeDiamond;
                }
                return 0;
            }
        }

        //--- 유료 리듬포인트
        public static int PaidRhythmPoint {
            get {
                if ( IsOpened ) {
                    return Me.rhythmPoint;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.rhythmPoint = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.rhythmpoint", null);
                }
            }
        }
        //--- 무료 리듬포인트
        public static int FreeRhythmPoint {
            get {
                if ( IsOpened ) {
                    return Me.freeRhythmPoint;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.freeRhythmPoint = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.rhythmpoint", null);
                }
            }
        }
        //--- 리듬포인트
        public static int RhythmPoint {
            get {
                if ( IsOpened ) {
                    return Me.rhythmPoint + Me.freeRhythmPoint;
                }
                return 0;
            }
        }

        //--- 유료 헤드폰
        public static int PaidHeadphone {
            get {
                if ( IsOpened ) {
                    return Me.headphone;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.headphone = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
                    // Headphone changes are also broadcast on a second, store key.
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.store.user.headphone", null);
                }
            }
        }
        //--- 무료 헤드폰
        public static int FreeHeadphone {
            get {
                if ( IsOpened ) {
                    return Me.freeHeadphone;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.freeHeadphone = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.store.user.headphone", null);
                }
            }
        }
        //--- 헤드폰
        public static int Headphone {
            get {
                if ( IsOpened ) {
                    return Me.headphone + Me.freeHeadphone;
                }
                return 0;
            }
        }

        //--- 언락 티켓
        public static int PassTicket {
            get {
                if ( IsOpened ) {
                    return Me.unlockTicket;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    // Unlock tickets and nickname changers are stored without any broadcast.
                    Me.unlockTicket = value;
                }
            }
        }

        //--- 닉네임 체인지 
        public static int NicknameChanger {
            get {
                if ( IsOpened ) {
                    return Me.nicknameChanger;
                }
                return 0;
            }
            set {
                if ( IsOpened ) {
                    Me.nicknameChanger = value;
                }
            }
        }

        //--- 헤드폰 충전시간 
        public static long HeadphoneChargeTermMs = 300000; // 5분
        public static long LastHeadphoneChargeMs {
            get { 
                if(IsOpened) {
                    // Reference time for the next refill, compared against
                    // TimeControl.CurrentTimeMs. UpdateHeadphone moves it forward by whole terms,
                    // and UseHeadphone resets it when spending from full.
                    return Me.lastHeadphoneCharge; 
                }
                return 0;
            }
            set {
                if (IsOpened) {
                    Me.lastHeadphoneCharge = value; 
                }
            }
        }
        //--- 로그인시간(MS)
        public static long LastLoginMs {
            get {
                if ( IsOpened ) {
                    return Me.lastLogin;
                }
                return 0;
            }
        }
        //--- 로그인시간 
        public static System.DateTime LastLoginTime {
            get {
                if ( IsOpened ) {
                    return TimeExtension.MsToDateTime(Me.lastLogin);
                }
                return SystemExtension.DateNone;
            }
        }

        //--- 국가 
        public static short NationCode {
            get {
                if ( IsOpened ) {
                    // A missing nation reads as short.MinValue (-32768). ChangeProfile checks for
                    // this value and sends and stores 0 in its place.
                    return Me.nationCode == null ? (short)-32768 : (short)Me.nationCode;
                }
                return -32768;
            }
        }
        //--- 국가 정보
        public static NationDataWrapper.Data NationData { get; private set; }
        //--- 국가 이미지 경로
        public static WWWFile.DownloadPath NationImagePath {
            get {
                if ( IsOpened && NationData != null ) {
                    return NationData.IconImagePath;
                }
                return null;
            }
        }

        //--- 레벨
        public static short Level {
            get {
                if ( IsOpened ) {
                    return Me.level;
                }
                // Level falls back to 1, not 0, without a session.
                return 1;
            }
        }
        //--- 레벨 데이터
        public static UserLevelDataWrapper.Data LevelData { get; private set; }

        //--- 경험치 ( 레벨 누적 경험치 ) 
        public static int AccrueExp {
            get {
                if ( IsOpened ) {
                    return Me.exp;
                }
                return 0;
            }
        }
        //--- 경험치 (레벨에서 얻은 경험치)
        public static int Exp {
            get {
                if ( IsOpened ) {
                    // Total experience minus LevelData.AccrueExp; for example 1250 − 1000 gives
                    // 250. This and the other LevelData getters need SetExp to have stored level
                    // data, which Open does with isForced.
                    return AccrueExp - LevelData.AccrueExp;
                }
                return 0;
            }
        }
        //--- 레벨 별 계급
        public static short StarType {
            get {
                if ( IsOpened ) {
                    return LevelData.StarType;
                }
                return 0;
            }
        }
        //--- 계급 레벨업 가능 여부
        public static bool CanAdvancement { 
            get {
                if (IsOpened) {
                    return Me.canPromotion;
                }
                return false;
            }
            set {
                if (IsOpened) {
                    Me.canPromotion = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.advancement", null);
                }
            }
        }
        //--- 최대 레벨 여부 
        public static bool IsMaxLevel {
            // The maximum level is recognised by LevelData.Exp being zero, the same field ExpMax
            // returns.
            get { return ( IsOpened && LevelData.Exp == 0 ) ? true : false; } 
        }
        //--- 계급  (타이틀)
        public static string Title {
            get {
                if ( IsOpened ) {
                    return LevelData.Title; 
                }
                return string.Empty;
            }
        }
        //--- 최대 경험치 
        public static int ExpMax {
            get {
                if ( IsOpened ) {
                    return LevelData.Exp;
                }
                return 0;
            }
        }
        //--- 최대 헤드폰 
        public static short MaxHeadphone {
            get {
                if ( IsOpened ) {
                    return LevelData.HeadphoneMax;
                }
                return 0;
            }
        }
        //--- 헤드폰 남은 충전 시간(MS)
        public static long HeadphoneRemainingTimeMs { get; private set; }
        //--- 헤드폰 남은 충전 시간
        public static System.DateTime HeadphoneRemainingTime {
            get {
                if ( IsOpened ) {
                    // Only UpdateHeadphone sets the millisecond value. It holds the next refill
                    // time minus the time of that call, so it is zero or negative when a refill
                    // was due, and it stays stale between calls.
                    return TimeExtension.MsToDateTime(HeadphoneRemainingTimeMs);
                }
                return SystemExtension.DateNone;
            }
        }

        //--- 유저 정보 Open
        public static void Open(Player player, System.Action callback = null){
            // Closing first means a re-login drops the previous session's controls and
            // Account-tagged disposables before the new record is stored.
            Close();
            Me = player;
            // Me must be assigned before these calls because each Set method does nothing without
            // a session. Each call re-saves the value it reads from the record and fills the
            // derived data.
            SetFavoriteCard(Me.favoriteCard);
            SetProfile(ProfileCode);
            SetNation(NationCode);
            // isForced makes SetExp store level data even though Level already reads the record's
            // own level, which would otherwise block the update.
            SetExp(AccrueExp, CanAdvancement, true);
            ProvideControl.Open();
            MusicRankingControl.Open();
            AttendanceControl.Open();

            // Once everything is derived, each account key is announced so bound screens redraw.
            // Favourite and profile were already announced by their Set calls, and nation and
            // level are announced again here.
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nickname", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.ruby", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.diamond", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.rhythmpoint", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.remainingtime", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.platform", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nation", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.level", null);
        }

        //--- 유저 정보 Close
        public static void Close() {
            if( IsOpened ) {
                // Me is cleared before the other controls close, so anything they read from here
                // during Close already sees no session.
                Me = null;
                ProvideControl.Close();
                MusicRankingControl.Close();
                AttendanceControl.Close();
                InventoryControl.Close();
                // Disposables registered under the Account tag are released together with the
                // session.
                DisposeMap.DisposeAllByTag("Account");
            }        
        }

        //--- 선호카드 봐꼈을때 
        public static void SetFavoriteCard(CardEntity card){
            if ( IsOpened ) {
                // The entity is wrapped in a Card for FavoriteCard, and the raw entity is kept on
                // the record.
                FavoriteCard = new Card(card);
                Me.favoriteCard = card;
                BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.favorite", null);
            }
        }
        //--- 프로필이 봐꼈을때 
        public static void SetProfile(long code){
            if ( IsOpened ) {
                // The code is written to the record whatever the lookup returns, so
                // ProfileImagePath reports null if the table has no data for it.
                ProfileData = ProfileDataWrapper.GetData(code);
                Me.profileCode = code;
                BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.profile", null);
            }
        }
        //--- 국가가 봐꼈을때 
        public static void SetNation(short code){
            if ( IsOpened ) {
                // Same pattern as SetProfile: the table lookup drives NationImagePath, and the
                // code is always stored.
                NationData = NationDataWrapper.GetData(code);
                Me.nationCode = code;
                BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nation", null);
            }
        }
        //--- 경험치 / 레벨 봐꼈을때  
        public static void SetExp(int accrueExp, bool canAdvancement, bool isForced = false){
            if ( IsOpened ) { 
                // Level data is picked from total experience and the promotion flag. The level
                // only moves up unless forced: with Level 5 and data for level 4, LevelData and
                // Level stay unchanged while exp is still stored. If the lookup returns null,
                // neither exp nor level is touched.
                UserLevelDataWrapper.Data data = UserLevelDataWrapper.GetDataWithAccrueExp(accrueExp, canAdvancement);
                if (data != null ) {
                    if ( Level < data.Level || isForced) {
                        LevelData = data;
                        Me.level = data.Level;
                        BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
                        BroadcastTunnel<string, object[]>.Notify("com.quaretra.store.user.headphone", null);
                    }
                    Me.exp = accrueExp;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.level", null);
                }
            }
        }
        //--- 플랫폼 봐꼈을때 
        public static void SetPlatformChannel(PlatformChannel channel){
            // Writes the record without the IsOpened check the other setters use, so it needs an
            // open session.
            Me.sns = channel;
        }

        //--- 구입한 프로필 체크 
        public static bool IsPurchasedProfile(int code) {
            // A linear scan that returns false with no session or before the list has been loaded
            // or added to.
            if (IsOpened && purchasedProfileCodes != null ) {
                for ( int index = 0; index < purchasedProfileCodes.Count; ++index ) {
                    int checkCode = purchasedProfileCodes[index];
                    if ( checkCode == code ) {
                        return true;
                    }
                }
            }
            return false;
        }
        //--- 구입한 프로필 추가
        public static void AddPurchasedProfile(int code) {
            // -1, the no-profile value, is ignored, and codes already present are not added twice.
            if (IsOpened && code != -1 ) {
                if ( purchasedProfileCodes == null ) {
                    purchasedProfileCodes = new List<int>();
                }
                if ( !IsPurchasedProfile ( code ) ) {
                    purchasedProfileCodes.Add(code);
                }
            }
        }

        //--- 루비 차감 
        public static bool DecreaseRuby(int amount) {
            // The spend is computed on copies before anything is written. If the balance is short,
            // the leftover is logged and both parts are still written, now drained to zero. The
            // return value tells the caller whether the full amount was covered.
            int befFree = FreeRuby;
            int befPaid = PaidRuby;
            int postAmount = amount;
            int postFree = befFree;
            int postPaid = befPaid;
            CalcDecrease ( ref postAmount, ref postFree, ref postPaid );
            if( 0 < postAmount ) {
                DebugX.LogWarning("USER_CONTROL:INVALID_DECREASE:TYPE:{0}, AMOUNT:{1}, AFTER:{2}, QUANTITY:{3}, FREE:{4}, PAID:{5}", "RUBY", amount, postAmount, befFree + befPaid, befFree, befPaid );
            }
            FreeRuby = postFree;
            PaidRuby = postPaid;
            return postAmount == 0;
        }
        //--- 다이아몬드 차감 
        public static bool DecreaseDiamond(int amount) {
            // Same split as DecreaseRuby, with free diamonds used first.
            int befFree = FreeDiamond;
            int befPaid = PaidDiamond;
            int postAmount = amount;
            int postFree = befFree;
            int postPaid = befPaid;
            CalcDecrease ( ref postAmount, ref postFree, ref postPaid );
            if ( 0 < postAmount ) {
                DebugX.LogWarning("USER_CONTROL:INVALID_DECREASE:TYPE:{0}, AMOUNT:{1}, AFTER:{2}, QUANTITY:{3}, FREE:{4}, PAID:{5}", "DIAMOND", amount, postAmount, befFree + befPaid, befFree, befPaid );
            }
            FreeDiamond = postFree;
            PaidDiamond = postPaid;
            return postAmount == 0;
        }
        //--- 리듬포인트 차감 
        public static bool DecreaseRhythmPoint(int amount) {
            // Same split as DecreaseRuby, with free rhythm points used first.
            int befFree = FreeRhythmPoint;
            int befPaid = PaidRhythmPoint;
            int postAmount = amount;
            int postFree = befFree;
            int postPaid = befPaid;
            CalcDecrease ( ref postAmount, ref postFree, ref postPaid );
            if ( 0 < postAmount ) {
                DebugX.LogWarning("USER_CONTROL:INVALID_DECREASE:TYPE:{0}, AMOUNT:{1}, AFTER:{2}, QUANTITY:{3}, FREE:{4}, PAID:{5}", "RHYTHM_POINT", amount, postAmount, befFree + befPaid, befFree, befPaid );
            }
            FreeRhythmPoint = postFree;
            PaidRhythmPoint = postPaid;
            return postAmount == 0;
        }
        //--- 헤드폰 차감 
        public static bool DecreaseHeadphone(int amount) {
            // Same split as DecreaseRuby, with free headphones used first, so refilled headphones
            // go before paid ones.
            int befFree = FreeHeadphone;
            int befPaid = PaidHeadphone;
            int postAmount = amount;
            int postFree = befFree;
            int postPaid = befPaid;
            CalcDecrease ( ref postAmount, ref postFree, ref postPaid );
            if ( 0 < postAmount ) {
                DebugX.LogWarning("USER_CONTROL:INVALID_DECREASE:TYPE:{0}, AMOUNT:{1}, AFTER:{2}, QUANTITY:{3}, FREE:{4}, PAID:{5}", "HEADPHONE", amount, postAmount, befFree + befPaid, befFree, befPaid );
            }
            FreeHeadphone = postFree;
            PaidHeadphone = postPaid;
            return postAmount == 0;
        }

        //--- 헤드폰 충전상태 업데이트 
        public static void UpdateHeadphone() {
            if ( !IsOpened ) {
                return;
            }
            // Refilling is skipped in the in-game, loading, splash and title scenes. Time spent
            // there is caught up on the next call elsewhere, because elapsed time is measured from
            // LastHeadphoneChargeMs.
            switch( SceneControl.SceneId ) {
                case SceneControl.SCENE_TYPE.Ingame:
                case SceneControl.SCENE_TYPE.IngameLoading:
                case SceneControl.SCENE_TYPE.Splash:
                case SceneControl.SCENE_TYPE.Title: 
                    return;
            }
            // At or above the maximum nothing refills and the remaining time is not recomputed.
            if ( Headphone < MaxHeadphone ) {
                long curMs = TimeControl.CurrentTimeMs;
                long nextMs =LastHeadphoneChargeMs + HeadphoneChargeTermMs;
                HeadphoneRemainingTimeMs = nextMs - curMs;
                BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.remainingtime", null);
                if( nextMs <= curMs ) {
                    // term equals HeadphoneChargeTermMs, and min counts the whole terms elapsed.
                    // Example: term 300000, last charge at 0, now 700000 gives min 2, and the
                    // reference moves to 600000, keeping the 100000 already accrued toward the
                    // next one.
                    long term = nextMs - LastHeadphoneChargeMs;
                    long elapsedMs = curMs - LastHeadphoneChargeMs;
                    int min = (int)(elapsedMs / term); 
                    int postHeadphone = Headphone + min; 
                    // If the refill would reach the cap, free headphones are set so the total
                    // equals the maximum and the clock restarts now. Example: max 5, paid 1, total
                    // 4, min 2 gives free 4 and total 5.
                    if( postHeadphone < MaxHeadphone ) {
                        FreeHeadphone += min;
                        LastHeadphoneChargeMs = curMs - ( elapsedMs % term );
                    } else {
                        FreeHeadphone = MaxHeadphone - PaidHeadphone;
                        LastHeadphoneChargeMs =curMs;
                    }
                }
            }
        }

        //--- 헤드폰 사용
        public static void UseHeadphone(bool isSingle, int headphoneCount) {
            // Only an empty balance throws. A headphoneCount larger than the balance goes to
            // DecreaseHeadphone, which drains both parts and logs.
            if( Headphone <= 0 ) {
                throw new System.Exception(string.Format("BAD LOGIC: UserControl.UseMyTicket = {0}", Headphone));
            } 
            // Spending from full starts the refill clock now, since UpdateHeadphone does not
            // advance it while at the maximum.
            if ( Headphone == MaxHeadphone ) {
                LastHeadphoneChargeMs = TimeControl.CurrentTimeMs;
            }
            DecreaseHeadphone( headphoneCount );
            MissionControl.UseHeadphone(headphoneCount);
        }

        //--- 언락 티켓 사용
        public static void UseUnlockTicket() {
            // Throws instead of letting the count go negative.
            if( PassTicket <= 0 ) {
                throw new System.Exception(string.Format("BAD LOGIC: UserControl.UnlockTicket = {0}", PassTicket));
            } 
            PassTicket -= 1;
        }

        //--- 닉네임 변경 비용 
        public static int NicknameChangeDiamondCost = 50;

        //--- 상태메시지 최대 글자수 
        public static int ConditionMessageMaxLength = 20;

        /// <summary>
        /// Takes from free first, then from paid, and leaves whatever could not be covered in
        /// amount. Example: amount 30 with free 10 and paid 50 gives free 0, paid 30, amount 0.
        /// Amount 80 with the same balances gives free 0, paid 0, amount 20. A part that is zero or
        /// negative is skipped untouched.
        /// </summary>
        private static void CalcDecrease( ref int amount, ref int free, ref int paid) { 
            if(0 < free ) {
                if ( free >= amount ) {
                    free -= amount;
                    amount = 0;
                    return;
                } else {
                    amount -= free;
                    free = 0;
                }
            }
            if( 0 < paid ) {
                if( paid >= amount ) {
                    paid -= amount;
                    amount = 0;
                    return;
                } else {
                    amount -= paid;
                    paid = 0;
                }
            }
        }

        //--- 프로필 이미지 변경
        public static void ChangeProfile(ProfileDataWrapper.Data data, System.Action<int> callback) {
            if ( IsOpened ) {
                // The command carries both profile and nation, so an unset nation is sent as 0
                // and, on success, also stored locally as 0.
                AccountCommand.changeProfileImage(handle => {
                    if ( handle.isSucceed ) {
                        SetProfile(data.Code);
                        if( NationCode == -32768 ) {
                            SetNation(0);
                        }
                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }

                }, data.Code, NationCode == -32768 ? 0 : NationCode);
            }else {
                // Without a session nothing is sent, and ApiExceptControl is notified instead of
                // the callback.
                ApiExceptControl.Except(0, null);
            }
        }
        //--- 국가 변경
        public static void ChangeNation(NationDataWrapper.Data data, System.Action<int> callback) {
            if ( IsOpened ) {
                // Nation changes use the same changeProfileImage command, sending the current
                // profile (0 when unset) with the new nation code.
                AccountCommand.changeProfileImage(handle => {
                    if ( handle.isSucceed ) {
                        SetNation(data.Code);
                        if ( ProfileCode == -1 ) {
                            SetProfile(0);
                        }
                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }

                }, ProfileCode == -1 ? 0 : ProfileCode, data.Code);
            } else {
                ApiExceptControl.Except(0, null);
            }

        }
        //--- 프로필 이미지 구입
        public static void BuyProfile(ProfileDataWrapper.Data data, System.Action<int> callback) {
            if ( IsOpened ) {
                AccountCommand.buyProfileImage(handle => {
                    if ( handle.isSucceed ) {  
                        AddPurchasedProfile( (int)data.Code);
                        // Only diamond-priced profiles are charged locally and tracked; other
                        // payment types only record the purchase.
                        switch ( data.PaymentType ) {
                            case ItemCategory.PaidDiamond:
                            case ItemCategory.FreeDiamond:
                                DecreaseDiamond(data.Price);
                                TrackingControl.TrackEvent("01_economy"
                                    , "05_useDiamond"
                                    , "Normal"
                                    , "Profile"
                                    , "Quantity", data.Price
                                    , "Profile", data.Price
                                    , null, 0
                                );
                                break;
                        }
                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }
                }, data.Code );
            } else {
                ApiExceptControl.Except(0, null);
            }
        }
        //--- 구입한 프로필 목록 요청 
        public static void GetBuyProfile(System.Action<int> callback) {
            if ( IsOpened ) {
                AccountCommand.getBuyProfileImage(( handle, list ) => {
                    if ( handle.isSucceed ) {
                        // The server's list replaces the local one entirely, including any codes
                        // added through AddPurchasedProfile.
                        purchasedProfileCodes = list;
                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }
                });
            } else {
                ApiExceptControl.Except(0, null);
            }    
        }
        //--- 언어 변경
        public static void ChangeLanguage(short language, System.Action<int> callback) {
            if ( IsOpened ) {
                AccountCommand.changeLanguage(handle => {
                    if ( handle.isSucceed ) {
                        // Assigning through the Language setter also switches LocaleControl, which
                        // the two tracking calls then read.
                        Language = (Language)language;                                                
                        TrackingControl.SetCustomCohort ( 4, LocaleControl.LanguageBuiltInType.ToString() );
                        TrackingControl.SetTargetingData ( "Language", LocaleControl.LanguageCode );

                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }
                }, language );
            } else {
                ApiExceptControl.Except(0, null);
            }
        }  
        //--- 닉네임 유효성 체크 
        public static void ValidNickname(string nickname, System.Action<int> callback) {
            if ( IsOpened ) {
                // The server's code is passed through whether or not the name is valid; without a
                // session the callback gets -1000 and no request is made.
                AccountCommand.isValidNickname(handle => {
                    if ( callback != null ) {
                        callback(handle.code);
                    }
                }, nickname );
            } else {
                if ( callback != null ) {
                    callback( -1000 );
                }
            }
        }
        //--- 닉네임 변경
        public static void ChangeNickname(string nickname, System.Action<int> callback) {
            if ( IsOpened ) {
                AccountCommand.changeNickname(handle => {
                    if ( handle.isSucceed ) {
                        Nickname = nickname;
                        // A held nickname changer is used first; otherwise
                        // NicknameChangeDiamondCost is spent through DecreaseDiamond and tracked.
                        if( 0 < NicknameChanger ) {
                            NicknameChanger--;
                        } else {
                            int cost = NicknameChangeDiamondCost;
                            DecreaseDiamond( cost );
                            TrackingControl.TrackEvent("01_economy"
                                , "05_useDiamond"
                                , "Normal"
                                , "NicknameChanger"
                                , "Quantity", cost
                                , "NicknameChanger", cost
                                , null, 0
                            );
                        }

                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }
                }, nickname );
            } else {
                if ( callback != null ) {
                    callback( -1000 );
                }
            }
        }
        //--- 상태메시지 변경 
        public static void ChangeConditionMessage(string message, System.Action<int> callback) {
            if ( IsOpened ) {
                AccountCommand.changeConditionMessage( handle => {
                    if ( handle.isSucceed ) {
                        // The message is stored only after success, and ConditionMessageMaxLength
                        // is not applied in this method.
                        ConditionMessage = message;
                        if ( callback != null ) {
                            callback(1000);
                        }
                    } else {
                        if ( callback != null ) {
                            callback(handle.code);
                        }
                    }
                }, message);
            } else {
                if ( callback != null ) {
                    callback( -1000 );
                }
            }

        }
    }
}
