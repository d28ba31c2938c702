/*
 * Nine statistic kinds with implicit values 0 to 8, BestScore being 0.
 */
namespace Quaretra
{
    public enum StatisticsType
    {
        BestScore,
        MostPlayedMusic,
        HighestComboCount,
        HighestCardLevel,
        AccruePlayCount,
        AccureCardIntensify,
        AccrueFullCombo,
        AccrueSuperPerfect,
        AccrueOneMiss
    }
}
