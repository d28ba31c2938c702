/*
 * Message kinds with explicit values 0 to 2; CARD is the default value 0.
 */
namespace Quaretra
{
    public enum MessageType 
    {
        CARD    = 0,                                // 카드
        NOTICE  = 1,                                // 공지
        EVENT   = 2                                 // 이벤트
    }
}
