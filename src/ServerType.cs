namespace Quaretra
{
    public enum ServerType
    {
        /// <summary>
        /// Unknown is -1, so the implicit values run from Dev at 0 to Live at 4.
        /// </summary>
        Unknown = -1,       // 알 수 없는 서버

        Dev,                // 로컬 서버
#pragma warning disable 1591
        Qa,                 // 오픈 QA 서버
        QaBeta,             // 내부 QA 서버

        Review,             // STORE 리뷰용 서버
        Live                // 라이브 서버
#pragma warning restore 1591
    }
}
