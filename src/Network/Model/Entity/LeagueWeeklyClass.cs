/*
 * Weekly league tiers from bronze to master, each split into three sub-levels, fifteen members in
 * all.
 */
namespace Quaretra.Network.Model.Entity
{
    public enum LeagueWeeklyClass
    {
        CLASS_BRONZE_1,
        CLASS_BRONZE_2,
        CLASS_BRONZE_3,
        CLASS_SILVER_1,
        CLASS_SILVER_2,
        CLASS_SILVER_3,
        /// <summary>
        /// Members take implicit values from zero in order, so this one is 6.
        /// </summary>
        CLASS_GOLD_1,
        CLASS_GOLD_2,
        CLASS_GOLD_3,
        CLASS_PLATINUM_1,
        CLASS_PLATINUM_2,
        CLASS_PLATINUM_3,
        CLASS_MASTER_1,
        CLASS_MASTER_2,
        CLASS_MASTER_3
    }
}
