namespace Quaretra
{
    /// \ingroup Platform
    /// <summary>
    /// Platform 계정 종류
    /// </summary>
    public enum PlatformChannel
    {
        /// <summary>
        /// The negative values mean no platform account. Only GOOGLE and FACEBOOK are zero or
        /// above.
        /// </summary>
        NONE                    = -2,       // 계정 정보 없음
        GUEST                   = -1,       // 게스트
        GOOGLE                  = 0,        // 구글
        FACEBOOK                = 1         // 페이스북
    }
}
