namespace Quaretra
{
    /// <summary>
    /// ResponseCode
    /// </summary>
    public static class ResponseCode
    {
        #region Common
        /// <summary>
        /// OK is 1000, not 0, and it is the only non-negative code in this class. Success has to be
        /// tested against OK, because 0 is not a code defined here.
        /// </summary>
        public const int OK                             =  1000;          // 작업성공
        public const int Success                        =  OK;
        public const int EXCEPT                         = -1000;          // 예외발생
        #endregion
        #region Core Server
        /// <summary>
        /// Failure codes are negative and grouped by thousands per section: -1xxx and -2xxx core,
        /// -3xxx account, -4xxx farm, -5xxx CDO, -6xxx client data, -7xxx game and -8xxx sync.
        /// Rewards, attendance, schedule and achievements continue from -11xxx to -14xxx.
        /// </summary>
        public const int COULD_NOT_OPEN_DB_CONNECTION   = -1004;          // DB 연결 오류
        public const int REQUIRED_UPDATE_ASSET_DATA     = -2002;          // 에셋 업데이트 필요
        public const int REQUIRED_UPDATE_CLIENT         = -2003;          // 클라이언트 업데이트 필요
        #endregion
        #region Account Server
        public const int ACCESSTOKEN_EXPIRED            = -3000;          // 만료된 엑세스토큰 입니다.(재로그인 해주세요)
        public const int NOT_EXIST_AUTH_INFO            = -3001;          // 잘못된 인증 정보입니다.
        public const int AUTH_PROVIDER_FAIL             = -3002;          // 클라이언트에서 엑세스토큰을 다시 등록해주세요.
        public const int ALREADY_USED_AUTH_INFO         = -3006;          // 이미 등록된 인증정보 입니다.
        public const int INVALID_EMAIL_EXPRESSION       = -3008;          // 유효하지 않은 이메일 포맷입니다.
        public const int ACCESSTOKEN_UNVALIDATE         = -3009;          // AccessToken 유효성 검사 실패 입니다.
        public const int SERVER_MAINTENANCE_RESTART     = -3012;          // 서버 점검 알림
        #endregion
        #region Farm Server
        public const int NOT_EXIST_SHARD_INFOMATION     = -4000;          // 샤드 정보가 없습니다.
        #endregion
        #region CDO Server
        public const int DUPLICATE_NICKNAME             = -5000;          // 닉네임 중복
        public const int BAD_NICKNAME                   = -5001;          // 닉네임 불가
        public const int NOT_EXIST_USER                 = -5002;          // 유저 정보가 없습니다.
        public const int AUTH_INFO_CREATE_FAIL          = -5006;          // AI 생성 실패(다시 로그인 해주세요.) - CreateAI는 Logout 요청과 D.MA 요청 간의 시간이 짧아서 발생
        public const int ALREADY_HAVE_PROFILE           = -5101;          // 이미 구매한 프로필입니다.
        public const int CAN_NOT_BUY_PROFILE            = -5102;          // 이 프로필은 구매할 수 없는 프로필입니다.
        public const int NOT_CONNECT_PLATFORM           = -5104;          // 계정 연동이 필요합니다.
        public const int BAD_WORD                       = -5113;          // 불손한 단어
        #endregion
        #region ClientDataServer
        public const int NOT_ENOUGH_DIAMOND             = -6001;          // 다이아 부족
        public const int NOT_ENOUGH_HEADPHONE           = -6002;          // 유료 재화(이어폰) 부족
        public const int NOT_ENOUGH_RHYTHM_POINT        = -6004;          // 리듬포인트 부족
        public const int NOT_AVAILABLE_PRODUCT          = -6007;          // 요청한 TransactionID에 해당하는 Product가 없음          
        public const int ALREADY_PROCEEDED_TRANSACTION  = -6009;          // 이미 처리 완료된 트랜잭션
        public const int EXCEED_PURCHASE_PACKAGE_ITEM   = -6011;          // 아이템 구매 횟수를 초과 하였습니다.
        /// <summary>
        /// This is returned when the requested count is larger than the purchase count set on the
        /// RewardItem, for example asking for 3 when 2 are allowed.
        /// </summary>
        public const int NOT_ENOUGH_BUY_COUNT           = -6018;          // 요청한 구매 횟수가 RewardItem에 설정된 구매 횟수보다 큼
        public const int NOT_ENOUGH_RUBY                = -6035;          // 에메랄드가 부족합니다
        #endregion
        #region Major Game Server
        public const int NOT_EXIST_CARD                 = -7000;          // 유저가 보유한 카드가 없습니다.
        public const int ALREADY_EQUIPPED_CARD          = -7001;          // 이미 장착중인 카드입니다.
        public const int NOT_MAX_LEVEL_CARD             = -7007;          // 카드가 만렙이 아닙니다.
        public const int NOT_EQUAL_CARD_GRADE           = -7008;          // 카드의 등급이 같지 않습니다.
        public const int NOT_EQUAL_CARD_ARTIST          = -7009;          // 카드의 앨범이 같지 않습니다.
        public const int EXCEED_MAX_CARD_INVENTORY      = -7010;          // 카드 인벤토리가 최댓값을 초과함
        public const int LOCKED_CARD                    = -7016;          // 실패 - 잠긴 카드입니다
        #endregion
        #region MajorSync Server
        public const int TUTORIAL_NOT_FAST_FORWARD      = -8008;          // 튜토리얼 곡은 배속이 불가능합니다.
        #endregion
        #region Rewards
        public const int NOT_REWARD_TIMING              = -11001;         // 실패 - 보상 일시가 안됨
        public const int REWARD_PREDIROD_OVER           = -11002;         // 실패 - 보상 만료기간 지남
        public const int ALREADY_RECEIVE_REWARD         = -11003;         // 실패 - 이미 보상 수령함
        #endregion
        #region Attendance
        public const int ATTENDANCE_HAD_REWARD          = -12009;         // 실패 - 이미 보상 수령함
        #endregion
        #region Schedule
        public const int NOT_EXISTS_SCHEDULE            = -13001;         // 존재하지 않는 일정입니다. 
        #endregion
        #region Achieve
        public const int ARLEADY_REWARD_ACHIEVEMENT     = -14001;         // 이미 보상을 수령한 업적
        public const int NOT_ENOUGH_ACHIEVEMENT_TARGET_VALUE = -14002;    // 아직 달성할 수 없는 업적
        #endregion

        /// <summary>
        /// The -32002 to -32004 codes cover HTTP errors and timeouts, and -33000 covers IAP. New
        /// server codes should stay clear of these ranges.
        /// </summary>
        public const int HTTP_ERROR                     = -32002;         // HTTP Error
        public const int TIMEOUT                        = -32003;         // TIMEOUT
        public const int TIMEOUT_AND_DISPOSE            = -32004;         // TIMEOUT_AND_DISPOSED

        // IAP
        public const int IAP_EXCEPT                     = -33000;         // IAP 예외사항
    }

    /// <summary>
    /// The other names the callers give the same codes; each carries its ResponseCode value.
    /// </summary>
    public static class Constant
    {
        public const int CODE_SUCCESS = ResponseCode.OK;
        public const int CODE_FAIL = ResponseCode.EXCEPT;
    }

    public static class ERROR
    {
        public const int SUCCESS = ResponseCode.OK;
    }

    public static class NetworkException
    {
        public const int SUCCESS = ResponseCode.OK;
        public const int NETWORK_EXCEPTION = ResponseCode.EXCEPT;
    }

    public enum NetworkCode
    {
        Success = ResponseCode.OK,
        Error = ResponseCode.EXCEPT
    }

    public enum CommonResult
    {
        Success = ResponseCode.OK
    }

    public enum AchievementResult
    {
        FailureNotComplete = ResponseCode.NOT_ENOUGH_ACHIEVEMENT_TARGET_VALUE
    }
}
