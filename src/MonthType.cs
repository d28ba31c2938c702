/*
 * Months numbered 1 to 12 like calendar months; the default value 0 names none.
 */
namespace Quaretra
{
    public enum MonthType
    {
        JANUARY = 1,
        FEBRUARY,
        MARCH,
        APRIL,
        MAY,
        JUNE,
        JULY,
        AUGUST,
        SEPTEMBER,
        OCTOBER,
        NOVEMBER,
        DECEMBER
    }
}
