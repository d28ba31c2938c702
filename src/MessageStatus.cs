namespace Quaretra
{
    /// <summary>
    /// The values are implicit: Unconfirmed 0, Opened 1, Delected 2, Expired 3. Reordering the
    /// members changes the number each name maps to.
    /// </summary>
    public enum MessageStatus
    {
        Unconfirmed,								// 미확인
        Opened,                                     // 이미 확인했지만 수령하지 않음
        Delected,									// 수령 완료

        Expired    									// 기간 만료
    }
}
