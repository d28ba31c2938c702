/*
 * Turns game events into mission progress. Each public method passes one mission type and an
 * int-returning callback to ScheduleControl, AdvancementControl and AchievementControl in turn, so
 * a single event feeds all three mission systems. A callback takes a mission's
 * MissionDataWrapper.Data and returns an amount. Some callbacks return the event's number or a
 * fixed 1. Others call a private Condition_ helper, which checks the mission's key/value
 * Conditions against the captured arguments or against GameControl's current selection and
 * ResultsInstance. Those helpers read GameControl when the callback is invoked, so that state has
 * to describe the play being reported at that time.
 */
using UnityEngine;

namespace Quaretra
{
    public class MissionControl
    {
        /// <summary>
        /// Reports a finished play. All four amounts come from GameControl.ResultsInstance or the
        /// GameControl selection, read each time a callback runs rather than when Record is called.
        /// </summary>
        public static void Record()
        {
            ScheduleControl.GetMission(MissionType.MUSIC_CLEAR, (MissionDataWrapper.Data data) => { return Condition_MusicClear(data); });
            ScheduleControl.GetMission(MissionType.BTS_NOTE_TAKE, (MissionDataWrapper.Data data) => { return Condition_SpecialNote(data); });
            ScheduleControl.GetMission(MissionType.JUDGMENT, (MissionDataWrapper.Data data) => { return Condition_Judgement(data); });
            ScheduleControl.GetMission(MissionType.TOTAL_SCORE, (MissionDataWrapper.Data data) => { return GameControl.ResultsInstance.TotalScore; });

            AdvancementControl.GetMission(MissionType.MUSIC_CLEAR, (MissionDataWrapper.Data data) => { return Condition_MusicClear(data); });
            AdvancementControl.GetMission(MissionType.BTS_NOTE_TAKE, (MissionDataWrapper.Data data) => { return Condition_SpecialNote(data); });
            AdvancementControl.GetMission(MissionType.JUDGMENT, (MissionDataWrapper.Data data) => { return Condition_Judgement(data); });
            AdvancementControl.GetMission(MissionType.TOTAL_SCORE, (MissionDataWrapper.Data data) => { return GameControl.ResultsInstance.TotalScore; });

            AchievementControl.GetMission(MissionType.MUSIC_CLEAR, (MissionDataWrapper.Data data) => { return Condition_MusicClear(data); });
            AchievementControl.GetMission(MissionType.BTS_NOTE_TAKE, (MissionDataWrapper.Data data) => { return Condition_SpecialNote(data); });
            AchievementControl.GetMission(MissionType.JUDGMENT, (MissionDataWrapper.Data data) => { return Condition_Judgement(data); });
            AchievementControl.GetMission(MissionType.TOTAL_SCORE, (MissionDataWrapper.Data data) => { return GameControl.ResultsInstance.TotalScore; });
        }
        /// <summary>
        /// Each callback captures grade, so Condition_CardUpgrade can compare a mission's "upgrade"
        /// conditions against this grade.
        /// </summary>
        public static void CardUpgrade(CardGrade grade)
        {
            ScheduleControl.GetMission(MissionType.CARD_UPGRADE, (MissionDataWrapper.Data data) => { return Condition_CardUpgrade(data, grade); });
            AdvancementControl.GetMission(MissionType.CARD_UPGRADE, (MissionDataWrapper.Data data) => { return Condition_CardUpgrade(data, grade); });
            AchievementControl.GetMission(MissionType.CARD_UPGRADE, (MissionDataWrapper.Data data) => { return Condition_CardUpgrade(data, grade); });
        }
        /// <summary>
        /// CARD_LEVELUP reports level as given. CARD_INTENSIFY_COUNT reports how many entries
        /// result holds. CARD_INTENSIFY_CHANCE counts only the entries that reach the mission's
        /// "levelupchance" threshold.
        /// </summary>
        public static void CardLevelup(int level, CardIntensifyType[] result)
        {
            ScheduleControl.GetMission(MissionType.CARD_LEVELUP, (MissionDataWrapper.Data data) => { return level; });
            ScheduleControl.GetMission(MissionType.CARD_INTENSIFY_CHANCE, (MissionDataWrapper.Data data) => { return Condition_IntensifyChance(data, result); });
            ScheduleControl.GetMission(MissionType.CARD_INTENSIFY_COUNT, (MissionDataWrapper.Data data) => { return result.Length; });

            AdvancementControl.GetMission(MissionType.CARD_LEVELUP, (MissionDataWrapper.Data data) => { return level; });
            AdvancementControl.GetMission(MissionType.CARD_INTENSIFY_CHANCE, (MissionDataWrapper.Data data) => { return Condition_IntensifyChance(data, result); });
            AdvancementControl.GetMission(MissionType.CARD_INTENSIFY_COUNT, (MissionDataWrapper.Data data) => { return result.Length; });

            AchievementControl.GetMission(MissionType.CARD_LEVELUP, (MissionDataWrapper.Data data) => { return level; });
            AchievementControl.GetMission(MissionType.CARD_INTENSIFY_CHANCE, (MissionDataWrapper.Data data) => { return Condition_IntensifyChance(data, result); });
            AchievementControl.GetMission(MissionType.CARD_INTENSIFY_COUNT, (MissionDataWrapper.Data data) => { return result.Length; });
        }
        /// <summary>
        /// The value is forwarded unchanged as the amount for every mission, whatever its
        /// conditions.
        /// </summary>
        public static void GetCard(int value)
        {
            ScheduleControl.GetMission(MissionType.CARD_TAKE, (MissionDataWrapper.Data data) => { return value; });
            AdvancementControl.GetMission(MissionType.CARD_TAKE, (MissionDataWrapper.Data data) => { return value; });
            AchievementControl.GetMission(MissionType.CARD_TAKE, (MissionDataWrapper.Data data) => { return value; });
        }
        /// <summary>
        /// Reports a fixed 1 per call and ignores the mission data. ConnectSNS and
        /// AttendanceConsecutive follow the same pattern.
        /// </summary>
        public static void BuyCardPack()
        {
            ScheduleControl.GetMission(MissionType.CARDPACK_BUY, (MissionDataWrapper.Data data) => { return 1; });
            AdvancementControl.GetMission(MissionType.CARDPACK_BUY, (MissionDataWrapper.Data data) => { return 1; });
            AchievementControl.GetMission(MissionType.CARDPACK_BUY, (MissionDataWrapper.Data data) => { return 1; });
        }
        public static void UseRhythmPoint(int value)
        {
            ScheduleControl.GetMission(MissionType.RYTHEMPOINT_SPEND, (MissionDataWrapper.Data data) => { return value; });
            AdvancementControl.GetMission(MissionType.RYTHEMPOINT_SPEND, (MissionDataWrapper.Data data) => { return value; });
            AchievementControl.GetMission(MissionType.RYTHEMPOINT_SPEND, (MissionDataWrapper.Data data) => { return value; });
        }
        public static void UseHeadphone(int value)
        {
            ScheduleControl.GetMission(MissionType.HEADPHONE_SPEND, (MissionDataWrapper.Data data) => { return value; });
            AdvancementControl.GetMission(MissionType.HEADPHONE_SPEND, (MissionDataWrapper.Data data) => { return value; });
            AchievementControl.GetMission(MissionType.HEADPHONE_SPEND, (MissionDataWrapper.Data data) => { return value; });
        }
        public static void ConnectSNS()
        {
            ScheduleControl.GetMission(MissionType.SNS_CONNECT, (MissionDataWrapper.Data data) => { return 1; });
            AdvancementControl.GetMission(MissionType.SNS_CONNECT, (MissionDataWrapper.Data data) => { return 1; });
            AchievementControl.GetMission(MissionType.SNS_CONNECT, (MissionDataWrapper.Data data) => { return 1; });
        }
        public static void UserLevelup(int value)
        {
            ScheduleControl.GetMission(MissionType.USER_LEVEL_UP, (MissionDataWrapper.Data data) => { return value; });
            AdvancementControl.GetMission(MissionType.USER_LEVEL_UP, (MissionDataWrapper.Data data) => { return value; });
            AchievementControl.GetMission(MissionType.USER_LEVEL_UP, (MissionDataWrapper.Data data) => { return value; });
        }
        public static void ScheduleComplete(int value)
        {
            ScheduleControl.GetMission(MissionType.SCHEDULE_COMPLETE, (MissionDataWrapper.Data data) => { return value; });
            AdvancementControl.GetMission(MissionType.SCHEDULE_COMPLETE, (MissionDataWrapper.Data data) => { return value; });
            AchievementControl.GetMission(MissionType.SCHEDULE_COMPLETE, (MissionDataWrapper.Data data) => { return value; });
        }
        public static void AttendanceConsecutive()
        {
            ScheduleControl.GetMission(MissionType.ATTENDANCE_CONSECUTIVE, (MissionDataWrapper.Data data) => { return 1; });
            AdvancementControl.GetMission(MissionType.ATTENDANCE_CONSECUTIVE, (MissionDataWrapper.Data data) => { return 1; });
            AchievementControl.GetMission(MissionType.ATTENDANCE_CONSECUTIVE, (MissionDataWrapper.Data data) => { return 1; });
        }

        /// <summary>
        /// Works as a pass/fail check. It returns 1 when the mission has no conditions or when
        /// every condition matches the current play, and 0 as soon as one fails. With IsCondition
        /// true but an empty Conditions list, nothing can fail, so it returns 1.
        /// </summary>
        static int Condition_MusicClear(MissionDataWrapper.Data data)
        {
            if (data.IsCondition == true)
            {
                int album = GameControl.SelectedAlbumCode;
                short music = GameControl.SelectedMusicCode;
                Difficult difficult = GameControl.SelectedDifficult;
                // StarCount is shifted down by one before the "star" comparison. For example,
                // StarCount 3 gives star 2, so a condition value of 2 passes and 3 fails.
                int star = GameControl.ResultsInstance.StarCount - 1;

                foreach (var code in data.Conditions)
                {
                    bool check = false;
                    // A key outside these four leaves check false, so any unrecognised condition
                    // key makes the mission fail.
                    switch (code.Key)
                    {
                        case "album":   if (code.Value == album)      { check = true; }   break;
                        case "music":   if (code.Value == music)      { check = true; }   break;
                        case "star":    if (code.Value <= star)       { check = true; }   break;
                        case "level":   if (code.Value == (int)difficult)  { check = true; }   break;
                    }

                    if (check == false)
                    {
                        return 0;
                    }
                }
            }

            return 1;
        }
        /// <summary>
        /// Adds up entries of ResultsInstance.SpecialNoteCount, using the list index as the
        /// "artist" code. Without conditions it totals every entry. With conditions it adds an
        /// entry once for each "artist" condition equal to its index, so a duplicated artist
        /// condition counts that entry twice. For example, counts [4, 2, 5] with one condition
        /// artist=2 give 5.
        /// </summary>
        static int Condition_SpecialNote(MissionDataWrapper.Data data)
        {
            int count = 0;

            GameControl.Results results = GameControl.ResultsInstance;
            for (int i = 0; i < results.SpecialNoteCount.Count; i++)
            {
                int item = results.SpecialNoteCount[i];
                // If IsCondition is true but there is no "artist" key, nothing is added and the
                // result is 0.
                if (data.IsCondition == true)
                {
                    foreach (var code in data.Conditions)
                    {
                        if (code.Key == "artist")
                        {
                            if (code.Value == i)
                            {
                                count += item;
                            }
                        }
                    }
                }
                else
                {
                    count += item;
                }
            }

            return count;
        }
        /// <summary>
        /// Sums the result counts named by the mission's "judgment" conditions: 0 is SPerfect, 1 is
        /// Perfect, 2 is Good and 3 is Miss. For example, conditions 1 and 3 with 40 perfects and 2
        /// misses give 42. A repeated value adds its count again.
        /// </summary>
        static int Condition_Judgement(MissionDataWrapper.Data data)
        {
            if (data.IsCondition == true)
            {
                int count = 0;
                GameControl.Results results = GameControl.ResultsInstance;

                foreach (var code in data.Conditions)
                {
                    if (code.Key == "judgment")
                    {
                        // Judgment values other than 0 to 3 are ignored and add nothing.
                        switch (code.Value)
                        {
                            case 0: count += results.SPerfectCount; break;
                            case 1: count += results.PerfectCount; break;
                            case 2: count += results.GoodCount; break;
                            case 3: count += results.MissCount; break;
                        }
                    }
                }

                return count;
            }

            // A mission without conditions gets 0 here, unlike Condition_MusicClear, which returns
            // 1 in the same case.
            return 0;
        }
        /// <summary>
        /// Returns 1 when any "upgrade" condition equals the grade's integer value, or when the
        /// mission has no conditions at all. It returns 0 when conditions exist but none name this
        /// grade.
        /// </summary>
        static int Condition_CardUpgrade(MissionDataWrapper.Data data, CardGrade grade)
        {
            if (data.IsCondition == true)
            {
                bool is_upgrade = false;
                foreach (var code in data.Conditions)
                {
                    if (code.Key == "upgrade" && code.Value == (int)grade)
                    {
                        is_upgrade = true;
                        break;
                    }
                }
                return is_upgrade ? 1 : 0;
            }

            return 1;
        }
        /// <summary>
        /// For each intensify result, counts the "levelupchance" conditions whose value is at or
        /// below the result's integer value. For example, results with values [1, 3] and one
        /// condition of 2 give 1, because only the 3 reaches it. Several matching conditions count
        /// the same result more than once.
        /// </summary>
        static int Condition_IntensifyChance(MissionDataWrapper.Data data, CardIntensifyType[] intensifyResult)
        {
            if (data.IsCondition == true)
            {
                int count = 0;

                for (int i = 0; i < intensifyResult.Length; i++)
                {
                    CardIntensifyType result = intensifyResult[i];
                    foreach (var code in data.Conditions)
                    {
                        if (code.Key == "levelupchance" && code.Value <= (int)result)
                        {
                            count++;
                        }
                    }
                }

                return count;
            }

            // Without conditions this reports 0, and the intensifyResult array is never read.
            return 0;
        }
    }
}
