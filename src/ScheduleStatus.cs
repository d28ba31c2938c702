/*
 * Schedule states with explicit values 0 to 3; BEFORE_PAYMENT is the default.
 */
namespace Quaretra
{
    public enum ScheduleStatus
    {
        BEFORE_PAYMENT  = 0,
        PROGRESS        = 1,
        BEFORE_REWARD   = 2,
        COMPLETE        = 3
    }
}
