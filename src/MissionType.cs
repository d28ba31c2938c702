namespace Quaretra
{
    /// <summary>
    /// Only MUSIC_CLEAR has an explicit value. The rest count on from 0, so TOTAL_SCORE is 15, and
    /// inserting a member renumbers everything after it.
    /// </summary>
    public enum MissionType
    {
        MUSIC_CLEAR = 0,            // 음악 클리어
        BTS_NOTE_TAKE,              // BTS 노트 획득
        JUDGMENT,                   // 판정

        CARD_UPGRADE,               // 카드 승급
        CARD_LEVELUP,               // 카드 강화
        CARD_INTENSIFY_CHANCE,      // 카드 강화 확률
        CARD_INTENSIFY_COUNT,       // 카드 강화 횟수
        CARD_TAKE,                  // 카드 획득

        CARDPACK_BUY,               // 점수팩 구매
        RYTHEMPOINT_SPEND,          // 리듬포인트 사용
        HEADPHONE_SPEND,            // 이어폰 사용

        SNS_CONNECT,                // SNS 연동
        USER_LEVEL_UP,              // 레벨업

        SCHEDULE_COMPLETE,          // 출첵 완료

        ATTENDANCE_CONSECUTIVE,     // 연속 출석

        TOTAL_SCORE                 // 성적
    }
}
