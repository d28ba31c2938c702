namespace Quaretra
{
    /// <summary>
    /// 출력Sight
    /// </summary>
    public enum PrintSight
    {
        /// <summary>
        /// None is -1, so Lobby is 0. The values after None are implicit and follow declaration
        /// order.
        /// </summary>
        None = -1,

        Lobby,                                      // 로비
        TutorialLobby,                              // 튜토리얼 중 로비
        Result                                      // 결과
    }
}
