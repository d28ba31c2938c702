/*
 * Star grades whose value is the star count minus one.
 */
namespace Quaretra
{
    public enum ScoreGrade
    {
        ONE_STAR    = 0,
        TWO_STAR    = 1,
        THREE_STAR  = 2
    }
}
