/*
 * System event codes spaced by ten from 1001; the default 0 names none.
 */
namespace Quaretra
{
    /// <summary>
    /// 시스템 이벤트
    /// </summary>
    public enum SystemEvent
    {
        Layout          = 1001,
        Back            = 1011,
        AppSuspend      = 1021,
        AppResume       = 1031,
    };
}
