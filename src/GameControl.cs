/*
 * Keeps the client-side game state for music play: settings and selections saved in PlayerPrefs,
 * tuning values, and rules that read the locally stored per-music Record entries. Those records
 * drive unlock, clear and star checks for the music list. The stage flow calls the server through
 * GameCommand callbacks: StageStart, then StageComplete with the Results object opened or loaded
 * beforehand, then GetStageStatus, which recomputes the cached star total. Every callback here
 * reports 1000 for success; on failure it passes the handler's code or -1000.
 */
namespace Quaretra
{
    using System.Collections.Generic;
    using UnityEngine;
    using Quaretra.Network.Model.Entity;
    using Quaretra.Network.Storage;
    using static Quaretra.Network.Client; // for NetworkHandler..
    using Quaretra.Network.Command;

    public static class GameControl
    {
        //! codes
        public static short AutoSyncMusic = 0;
        /// <summary>
        /// Seven fixed card codes three apart, from 0 to 18, kept with AutoSyncMusic for the
        /// AutoSync play mode.
        /// </summary>
        public static short[] AutoSyncCards = new short[7] { 0, 3, 6, 9, 12, 15, 18 };

        //! constants
        public const float  CALI_MIN = -0.2f;
        public const float  CALI_MAX = 0.2f;

        /// <summary>
        /// These three thresholds have no initializer, so they stay 0 until something assigns them;
        /// CalcMusicStarCountByMissRate compares a miss percentage against them.
        /// </summary>
        public static float StarRateOne;
        public static float StarRateTwo;
        public static float StarRateThree;
        /// <summary>
        /// Special note tuning: a cap, a count per difficulty and a rate for each of the seven
        /// kinds; none is read inside this class.
        /// </summary>
        public static int SpecialNoteMax = 7;
        public static int SpecialNoteCountEasy = 15;
        public static int SpecialNoteCountNormal = 20;
        public static int SpecialNoteCountHard = 25;

        public static int SpecialNoteRate1 = 100;
        public static int SpecialNoteRate2 = 100;
        public static int SpecialNoteRate3 = 100;
        public static int SpecialNoteRate4 = 100;
        public static int SpecialNoteRate5 = 100;
        public static int SpecialNoteRate6 = 100;
        public static int SpecialNoteRate7 = 100;

        /// <summary>
        /// Per-judgement score weights; a super perfect is worth twice a perfect and a miss adds
        /// nothing.
        /// </summary>
        public static float JudgementScoreMiss = 0;
        public static float JudgementScoreGood = 0.5f;
        public static float JudgementScorePerfect = 1f;
        public static float JudgementScoreSuperPerfect = 2f;
        public static int CardBalanceValue = 3;
        public static int NoteBalanceValue = 10000;
        public static double DifficultyBonusEasy = 0.80f;
        public static double DifficultyBonusNormal = 0.90f;
        public static double DifficultyBonusHard = 1.00f;
        public static double FeverLevel_1_Score = 0.10f;
        public static double FeverLevel_2_Score = 0.20f;
        public static double FeverLevel_3_Score = 0.30f;
        public static double FeverLevel_4_Score = 0.40f;
        /// <summary>
        /// Fever tuning: score multipliers for levels 1 to 4 and enter values for levels 1 to 5,
        /// where levels 4 and 5 share 16.
        /// </summary>
        public static int FeverLevelEnterCount = 10;
        public static float FeverLevel_1_Enter = 10;
        public static float FeverLevel_2_Enter = 12;
        public static float FeverLevel_3_Enter = 14;
        public static float FeverLevel_4_Enter = 16;
        public static float FeverLevel_5_Enter = 16;
        /// <summary>
        /// Life gauge tuning per difficulty: harder levels lose more on a penalty and recover less,
        /// e.g. 30 lost and 0.3334 regained on hard against 10 and 1 on easy.
        /// </summary>
        public static float LifeGaugeMax = 100;
        public static float LifeGaugeEasyPenalty = 10;
        public static float LifeGaugeEasyRecover = 1;
        public static float LifeGaugeEasyCardPenalty = 0.05f;
        public static float LifeGaugeEasyCardRecover = 0.05f;
        public static float LifeGaugeNormalPenalty = 20;
        public static float LifeGaugeNormalRecover = 0.5f;
        public static float LifeGaugeNormalCardPenalty = 0.05f;
        public static float LifeGaugeNormalCardRecover = 0.05f;
        public static float LifeGaugeHardPenalty = 30;
        public static float LifeGaugeHardRecover = 0.3334f;
        public static float LifeGaugeHardCardPenalty = 0.05f;
        public static float LifeGaugeHardCardRecover = 0.05f;

        public static float JudgementLifeGood = 0;
        public static float JudgementLifePerfect = 1f;
        public static float JudgementLifeSuperPerfect = 1f;

        /// <summary>
        /// RP bonus tuning, with one extra amount for each difficulty.
        /// </summary>
        public static int RPBonusRevision = 9000;
        public static int RPBonus = 275;
        public static int RPBonusEasy = 30;
        public static int RPBonusNormal = 75;
        public static int RPBonusHard = 150;

        //APP 중복 실행 여부 판단 플래그
        public static bool bDuplLogin = false;

        /// <summary>
        /// Each get reads PlayerPrefs directly, so the value persists across sessions and defaults
        /// to 0 when it has never been set.
        /// </summary>
        public static int NoteSync
        {
            get { return PlayerPrefs.GetInt("setting_sync", 0); }
            set { PlayerPrefs.SetInt("setting_sync", value); }
        }

        /// <summary>
        /// Saved as a float in PlayerPrefs with default 0.0; the setter stores the value it is
        /// given unchanged.
        /// </summary>
        public static float Calibration
        {
            get { return PlayerPrefs.GetFloat("setting_cali", 0.0f); }
            set { PlayerPrefs.SetFloat("setting_cali", value); }
        }

        /// <summary>
        /// Stored as the int 1 or 0, because PlayerPrefs has no bool type; any stored value other
        /// than 1 reads as false.
        /// </summary>
        public static bool IsLowQuality
        {
            get { return PlayerPrefs.GetInt("setting_lowq", 0) == 1; }
            set { PlayerPrefs.SetInt("setting_lowq", value ? 1 : 0); }
        }

        /// <summary>
        /// Defaults to -1 when nothing has been saved, so callers can tell that no quality has been
        /// chosen yet.
        /// </summary>
        public static int Quality
        {
            get { return PlayerPrefs.GetInt("setting_quality", -1); }
            set { PlayerPrefs.SetInt("setting_quality", value); }
        }

        /// <summary>
        /// Open always calls Close first, so opening twice in a row still resets the chapter-reward
        /// set before the flag is set again.
        /// </summary>
        public static bool IsOpened { get; private set; }
        public static void Open()
        {
            Close();

            IsOpened = true;
        }
        /// <summary>
        /// Close only acts while open, and it drops the chapter-reward set so
        /// IsAlreadyOwnChapterReward then returns false for every chapter.
        /// </summary>
        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;

                OwnChapterRewards = null;
            }
        }

        /// <summary>
        /// Rebuilds the private star total from scratch by summing GetRecordStarCount over every
        /// stored record; if the record storage is not open, the total stays 0.
        /// </summary>
        private static void CalcStarCountAll()
        {
            StarCountAll_ = 0;

            if (Storage<short, Record>.IsOpened)
            {
                foreach (Record record in Storage<short, Record>.Values)
                {
                    StarCountAll_ += GetRecordStarCount(record);
                }
            }
        }
        /// <summary>
        /// A null set means no data has been loaded, so every chapter counts as not owned rather
        /// than throwing.
        /// </summary>
        public static bool IsAlreadyOwnChapterReward(short chapterCode)
        {
            if (OwnChapterRewards == null)
                return false;

            return OwnChapterRewards.Contains(chapterCode);
        }

        /// <summary>
        /// Persisted under its own PlayerPrefs key; -1 means no album has been chosen.
        /// </summary>
        public static int SelectedAlbumCode
        {
            get { return PlayerPrefs.GetInt("qwkiopvngerqsckyu", -1); }
            set { PlayerPrefs.SetInt("qwkiopvngerqsckyu", value); }
        }

        /// <summary>
        /// The enum is stored as its int value and cast back on read; if nothing is saved, the
        /// default is EASY.
        /// </summary>
        public static Difficult SelectedDifficult
        {
            get { return (Difficult)PlayerPrefs.GetInt("cfg_dif", (int) Difficult.EASY); }
            set { PlayerPrefs.SetInt("cfg_dif", (int) value); }
        }

        /// <summary>
        /// PlayerPrefs holds an int, so the value is widened on save and narrowed back to short on
        /// read; with no saved value the default is -1.
        /// </summary>
        public static short SelectedMusicCode
        {
            get { return ((short)PlayerPrefs.GetInt("fdgsnjrgsergvern", -1)); }
            set { PlayerPrefs.SetInt("fdgsnjrgsergvern", (int)value); }
        }

        private static short SelectedMusicCode_ = 0;

        /// <summary>
        /// Looked up again on every access from the persisted SelectedMusicCode, so it always
        /// follows the latest saved selection.
        /// </summary>
        public static MusicDataWrapper.Data SelectedMusic
        {
            get { return MusicDataWrapper.GetData(SelectedMusicCode); }
        }

        /// <summary>
        /// The three force-select values live only in memory and are not persisted; -1 marks them
        /// as unset.
        /// </summary>
        private static short forceSelectMusicCode_ = -1;
        public static short ForceSelectedMusicCode
        {
            get { return forceSelectMusicCode_; }
            set { forceSelectMusicCode_ = value; }
        }

        private static short forceSelectAlbumCode_ = -1;
        public static short ForceSelectedAlbumCode
        {
            get { return forceSelectAlbumCode_; }
            set { forceSelectAlbumCode_ = value; }
        }

        private static short forceSelectDifficult_ = -1;
        public static short ForceSelectDifficult
        {
            get { return forceSelectDifficult_; }
            set { forceSelectDifficult_ = value; }
        }

        /// <summary>
        /// Cached sum of star values over all records, refreshed by CalcStarCountAll after a
        /// successful GetStageStatus.
        /// </summary>
        private static int StarCountAll_ = 0;

        /// <summary>
        /// Set of chapter codes whose reward is owned; null until assigned, and reset to null by
        /// Close.
        /// </summary>
        private static HashSet<short> OwnChapterRewards = null;

        /// <summary>
        /// Both parameters are in/out: the caller seeds them, and each record's easy, normal and
        /// hard highscore replaces the pair only when strictly greater. For example, seeded with 0,
        /// a record A with hard 800 and then B with normal 800 leaves A's code, because a tie does
        /// not replace. If storage is closed, the inputs come back unchanged.
        /// </summary>
        public static void BestScoreMusic(ref int score, ref int code)
        {
            if (Storage<short, Record>.IsOpened) {
                foreach (Record _record in Storage<short, Record>.Values) {
                    if (_record.easyHighscore > score && _record.easyHighscore > 0) {
                        score = _record.easyHighscore;
                        code = _record.musicID;
                    }

                    if (_record.normalHighscore > score && _record.normalHighscore > 0)
                    {
                        score = _record.normalHighscore;
                        code = _record.musicID;
                    }

                    if (_record.hardHighscore > score && _record.hardHighscore > 0)
                    {
                        score = _record.hardHighscore;
                        code = _record.musicID;
                    }
                }
            }
        }

        /// <summary>
        /// Same in/out pattern as BestScoreMusic, but over the play count: the first record
        /// reaching the highest count wins, and ties keep the earlier record.
        /// </summary>
        public static void MostPlayMusic(ref int count, ref int code)
        {
            if (Storage<short, Record>.IsOpened)
            {
                foreach (Record _record in Storage<short, Record>.Values)
                {
                    if (_record.count > count && _record.count > 0)
                    {
                        count = _record.count;
                        code = _record.musicID;
                    }
                }
            }
        }
        /// <summary>
        /// Other methods in this class treat a null result as "no record for this music code",
        /// meaning it has never been played or bought.
        /// </summary>
        public static Record GetRecord(short musicCode)
        {
            return Storage<short, Record>.Find(musicCode);
        }

        /// <summary>
        /// Walks backward through the display order from the entry just before md to find the music
        /// that blocks it at this difficulty. Bought entries are skipped, and so are entries with
        /// at least one star at this difficulty. The first entry with no record or zero stars is
        /// returned, and index 0 is returned whenever the walk reaches it. Returns null when md is
        /// itself at index 0.
        /// </summary>
        public static MusicDataWrapper.Data GetMustClearMusic(MusicDataWrapper.Data md, Difficult difficult)
        {
            MusicDataWrapper.Data data = null;

            if(md.Index > 0)
            {
                int i;
                for(i = md.Index - 1; i >= 0; i--)
                {
                    // The display order comes from SelectMusicControl, so positions here follow
                    // the list as shown, not the numeric music codes.
                    MusicDataWrapper.Data empty = SelectMusicControl.GetDisplayData((short) i);
                    // Reaching the first entry ends the walk with that entry, whether or not it
                    // has a record or stars.
                    if(i == 0)
                    {
                        data = MusicDataWrapper.GetData(empty.Code);
                        break;
                    }

                    // Example: md at index 3, index 2 bought (skipped), index 1 with no record, so
                    // index 1's music is returned.
                    Record record = Storage<short, Record>.Find(empty.Code);
                    if (record != null)
                    {
                        if (record.isBuy)
                        {
                            continue;
                        }
                        else
                        {
                            // An unbought entry with stars at this difficulty counts as cleared,
                            // so the walk moves on; only zero stars stops it here.
                            int starCount = GetMusicStarCount(empty.Code, difficult);
                            if (starCount == 0)
                            {
                                data = MusicDataWrapper.GetData(empty.Code);
                                break;
                            }
                        }
                    }
                    else
                    {
                        data = MusicDataWrapper.GetData(empty.Code);
                        break;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Decides whether md is locked at a difficulty. The first entry in display order is never
        /// locked, and neither is an entry that is bought or already has a grade at that
        /// difficulty. Otherwise, when there is no record, md's own IsLocked flag decides whether
        /// to ask CheckPreviousMusic, which looks at the earlier entries; an unbought record
        /// without a grade always asks it. A difficulty value outside the three cases leaves the
        /// result false.
        /// </summary>
        public static bool isLock(MusicDataWrapper.Data md, Difficult difficult)
        {
            bool result = false;

            if(md.Index > 0)
            {
                // A missing record means the music was never played or bought, so the catalogue
                // flag IsLocked is what decides.
                Record record = Storage<short, Record>.Find(md.Code);
                if(record == null)
                {
                    if(md.IsLocked)
                    {
                        result = CheckPreviousMusic(md, difficult);
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    if (record.isBuy)
                    {
                        result = false;
                    }
                    else
                    {
                        // A grade already recorded at this difficulty proves it was played to a
                        // grade, so it can never be locked again.
                        switch (difficult)
                        {
                            case Difficult.EASY:
                                if (record.easyScoreGrade.HasValue)
                                {
                                    result = false;
                                }
                                else
                                {
                                    result = CheckPreviousMusic(md, difficult);
                                }
                                break;
                            case Difficult.NORMAL:
                                if (record.normalScoreGrade.HasValue)
                                {
                                    result = false;
                                }
                                else
                                {
                                    result = CheckPreviousMusic(md, difficult);
                                }
                                break;
                            case Difficult.HARD:
                                if (record.hardScoreGrade.HasValue)
                                {
                                    result = false;
                                }
                                else
                                {
                                    result = CheckPreviousMusic(md, difficult);
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                result =  false;
            }
            return result;
        }

        /// <summary>
        /// Returns false (not locked) only when the nearest earlier unbought entry in display order
        /// has a grade at this difficulty whose value is at least 0. Bought entries are skipped. An
        /// earlier entry with no record, or with no grade, gives true, and so does walking past
        /// every entry without deciding.
        /// </summary>
        private static bool CheckPreviousMusic(MusicDataWrapper.Data md, Difficult difficult)
        {
            // The record found here is replaced inside the loop before it is read, so only the
            // earlier entries' records are checked.
            Record record = Storage<short, Record>.Find(md.Code);

            // isLock never calls this for index 0, but a direct call for the first entry reports
            // it as locked.
            if(md.Index == 0)
            {
                return true;
            }

            int i;
            for(i = md.Index - 1; i >= 0; i--)
            {
                MusicDataWrapper.Data empty = SelectMusicControl.GetDisplayData((short) i);
                record = Storage<short, Record>.Find(empty.Code);
                // The search stops at the first earlier entry without a record and reports locked,
                // however far back it is.
                if(record == null)
                {
                    if(i <= 0)
                    {
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // A bought entry gives no information about the chain, so the walk looks one
                    // entry further back.
                    if (record.isBuy)
                    {
                        continue;
                    }
                    else
                    {
                        switch (difficult)
                        {
                            case Difficult.EASY:
                                // Example: index 2 has an easy grade and index 3 is being checked,
                                // so the result is false and index 3 is unlocked on easy.
                                if (record.easyScoreGrade.HasValue)
                                {
                                    if (record.easyScoreGrade.Value >= 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                            case Difficult.NORMAL:
                                if (record.normalScoreGrade.HasValue)
                                {
                                    if (record.normalScoreGrade.Value >= 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                            case Difficult.HARD:
                                if (record.hardScoreGrade.HasValue)
                                {
                                    if (record.hardScoreGrade.Value >= 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the stored grade's underlying enum value plus one, or 0 when there is no record
        /// or no grade at that difficulty. Any difficulty other than EASY or NORMAL reads the hard
        /// grade.
        /// </summary>
        public static int GetAlbum(Record record, Difficult difficult)
        {
            if(record == null)
            {
                return 0;
            }
            if(difficult == Difficult.EASY)
            {
                if (record.easyScoreGrade.HasValue)
                {
                    return (short)(record.easyScoreGrade.Value + 1);
                }
                else
                {
                    return 0;
                }
            }
            else if(difficult == Difficult.NORMAL)
            {
                if (record.normalScoreGrade.HasValue)
                {
                    return (short)(record.normalScoreGrade.Value + 1);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (record.hardScoreGrade.HasValue)
                {
                    return (short)(record.hardScoreGrade.Value + 1);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Converts the stored grade through ParseStar, so only the three star grades give 1 to 3;
        /// a missing record, a missing grade or an unhandled difficulty gives 0.
        /// </summary>
        public static int GetRecordStar(short musicCode, Difficult difficult)
        {
            Record record = Storage<short, Record>.Find(musicCode);
            if (record == null)
            {
                return 0;
            }

            if (record != null)
            {
                switch (difficult)
                {
                    case Difficult.EASY:
                        return ParseStar(record.easyScoreGrade);
                    case Difficult.NORMAL:
                        return ParseStar(record.normalScoreGrade);
                    case Difficult.HARD:
                        return ParseStar(record.hardScoreGrade);
                }
            }
            return 0;
        }

        /// <summary>
        /// Records one finished play on the client and returns whether it set a new top score. Only
        /// the first difficulty that has a grade, checked in the order easy, normal, hard, receives
        /// the score. Grades are then merged for each difficulty on its own.
        /// </summary>
        public static bool SetRecord_ForClient(short musicCode, int score, long timeMs, ScoreGrade? easyGrade, ScoreGrade? normalGrade, ScoreGrade? hardGrade)
        {
            Record record = GetRecord(musicCode);

            bool isTopScore = false;
            // First play of this music: the score goes to the first graded difficulty, all three
            // grades are stored as passed, and the count starts at 1. This always counts as a top
            // score, even when no grade is passed and no highscore field is set.
            if (record == null)
            {
                record = new Record();
                record.musicID = musicCode;
                if (easyGrade.HasValue)
                { 
                    record.easyHighscore = score;
                }
                else if (normalGrade.HasValue)
                {
                    record.normalHighscore = score;
                }
                else if (hardGrade.HasValue)
                {
                    record.hardHighscore = score;
                }
                record.updatedAt = timeMs;

                record.easyScoreGrade = easyGrade;
                record.normalScoreGrade = normalGrade;
                record.hardScoreGrade = hardGrade;
                record.count = 1;

                // The new record is added to Storage here; an existing record is changed in place
                // through the reference returned by GetRecord.
                Storage<short, Record>.Add(musicCode, record);

                isTopScore = true;
            }
            else
            {
                // The play count rises on every call, whether or not the score improves.
                record.count += 1;

                // A highscore changes only when the new score is strictly greater, so an equal
                // score neither updates the record nor sets isTopScore.
                if (easyGrade.HasValue)
                {
                    if (record.easyHighscore < score)
                    {
                        record.easyHighscore = score;
                        // updatedAt must keep growing. If the given time is not later, for example
                        // 5000 stored and 4000 passed, it becomes 5001 instead of going backward.
                        if (record.updatedAt < timeMs){
                            record.updatedAt = timeMs;
                        }
                        else {
                            record.updatedAt += 1;
                        }

                        isTopScore = true;
                    }
                }
                else if (normalGrade.HasValue)
                {
                    if (record.normalHighscore < score)
                    {
                        record.normalHighscore = score;
                        if (record.updatedAt < timeMs) {
                            record.updatedAt = timeMs;
                        }
                        else {
                            record.updatedAt += 1;
                        }

                        isTopScore = true;
                    }
                }
                else if (hardGrade.HasValue)
                {
                    if (record.hardHighscore < score)
                    {
                        record.hardHighscore = score;
                        if (record.updatedAt < timeMs) {
                            record.updatedAt = timeMs;
                        }
                        else {
                            record.updatedAt += 1;
                        }

                        isTopScore = true;
                    }
                }

                // Grades merge separately from scores: each passed grade replaces the stored one
                // when none exists or when it compares higher in enum order. A better grade can
                // therefore be saved without a new highscore.
                if (easyGrade.HasValue)
                {
                    if (record.easyScoreGrade.HasValue == false || record.easyScoreGrade.Value < easyGrade.Value)
                    {
                        record.easyScoreGrade = easyGrade;
                    }
                }
                if (normalGrade.HasValue)
                {
                    if (record.normalScoreGrade.HasValue == false || record.normalScoreGrade.Value < normalGrade.Value)
                    {
                        record.normalScoreGrade = normalGrade;
                    }
                }
                if (hardGrade.HasValue)
                {
                    if (record.hardScoreGrade.HasValue == false || record.hardScoreGrade.Value < hardGrade.Value)
                    {
                        record.hardScoreGrade = hardGrade;
                    }
                }
            }

            return isTopScore;
        }

        /// <summary>
        /// Marks a music as bought locally, creating an empty record when none exists: zero scores,
        /// no grades, a count of 0 and the bought flag set.
        /// </summary>
        public static void SetForceUnlock_Client(short musicCode)
        {
            Record record = GetRecord(musicCode);
            // The timestamp falls back to 0 when TimeControl is not open.
            long timeMs = 0;
            if (TimeControl.IsOpened)
                timeMs = TimeControl.RealTimeMs;

            if (record == null)
            {
                record = new Record();

                record.musicID = musicCode;

                record.easyHighscore = 0;
                record.normalHighscore = 0;
                record.hardHighscore = 0;

                record.easyScoreGrade = null;
                record.normalScoreGrade = null;
                record.hardScoreGrade = null;
                record.count = 0;
                
                record.isBuy = true;
                record.updatedAt = timeMs;

                Storage<short, Record>.Add(musicCode, record);
            }
            else
            {
                // Same rule as SetRecord_ForClient: updatedAt takes the new time only when it is
                // later, and otherwise is increased by 1, so it always grows.
                if(record.updatedAt < timeMs){
                    record.updatedAt = timeMs;
                } else {
                    record.updatedAt += 1;
                }

                record.isBuy = true;
            }
        }

        /// <summary>
        /// Maps only ONE_STAR, TWO_STAR and THREE_STAR to 1, 2 and 3; null or any other grade value
        /// gives 0.
        /// </summary>
        public static int ParseStar(ScoreGrade? grade)
        {
            if (grade != null)
            {
                switch (grade.Value)
                {
                    case ScoreGrade.ONE_STAR:
                        return 1;

                    case ScoreGrade.TWO_STAR:
                        return 2;

                    case ScoreGrade.THREE_STAR:
                        return 3;
                }
            }

            return 0;
        }

        /// <summary>
        /// The three per-difficulty helpers give 0 when there is no record or no grade, and
        /// otherwise give ParseStar of the stored grade.
        /// </summary>
        public static int GetMusicStarCount_Easy(short musicCode)
        {
            Record record = GetRecord(musicCode);
            if (record != null && record.easyScoreGrade.HasValue)
                return ParseStar(record.easyScoreGrade.Value);
            return 0;
        }
        public static int GetMusicStarCount_Normal(short musicCode)
        {
            Record record = GetRecord(musicCode);
            if (record != null && record.normalScoreGrade.HasValue)
                return ParseStar(record.normalScoreGrade.Value);
            return 0;
        }
        public static int GetMusicStarCount_Hard(short musicCode)
        {
            Record record = GetRecord(musicCode);
            if (record != null && record.hardScoreGrade.HasValue)
                return ParseStar(record.hardScoreGrade.Value);
            return 0;
        }
        /// <summary>
        /// Dispatches to the matching per-difficulty helper; a difficulty outside the three cases
        /// gives 0.
        /// </summary>
        public static int GetMusicStarCount(short musicCode, Difficult difficult)
        {
            switch (difficult)
            {
                case Difficult.EASY:
                    return GetMusicStarCount_Easy(musicCode);
                case Difficult.NORMAL:
                    return GetMusicStarCount_Normal(musicCode);
                case Difficult.HARD:
                    return GetMusicStarCount_Hard(musicCode);
            }
            return 0;
        }

        /// <summary>
        /// The inverse of ParseStar for the three known difficulties: 1, 2 and 3 map to the three
        /// star grades, and any other count, such as 0 or 4, gives null. The difficulty does not
        /// change the mapping; an unknown difficulty also gives null.
        /// </summary>
        public static ScoreGrade? ToScoreGrade(int starCount, Difficult difficult)
        {
            switch (difficult)
            {
                case Difficult.EASY:
                case Difficult.NORMAL:
                case Difficult.HARD:
                    if (starCount == 1)
                        return ScoreGrade.ONE_STAR;

                    if (starCount == 2)
                        return ScoreGrade.TWO_STAR;

                    if (starCount == 3)
                        return ScoreGrade.THREE_STAR;
                    break;
            }

            return null;
        }

        public delegate short GetStarCallback(Record record);
        /// <summary>
        /// Adds up the callback's value for each listed music code that has a record; codes without
        /// a record add nothing, and a code listed twice is counted twice.
        /// </summary>
        public static short ExtractStarCount(List<short> musicCodes, GetStarCallback callback)
        {
            short count = 0;
            for (int inx = 0; inx < musicCodes.Count; inx += 1)
            {
                short musicCode = musicCodes[inx];

                Record record = GetRecord(musicCode);
                // The callback is only given non-null records, so it does not need its own null
                // check.
                if (record != null)
                {
                    count += callback(record);
                }
            }

            return count;
        }

        /// <summary>
        /// Same sum as the code-list overload, taking each code from the music data's Code.
        /// </summary>
        public static short ExtractStarCount(List<MusicDataWrapper.Data> musics, GetStarCallback callback)
        {
            short count = 0;
            for (int inx = 0; inx < musics.Count; inx += 1)
            {
                short musicCode = musics[inx].Code;

                Record record = GetRecord(musicCode);
                if (record != null)
                {
                    count += callback(record);
                }
            }

            return count;
        }

        /// <summary>
        /// Adds the grade's underlying enum value plus one for each difficulty that has a grade. If
        /// easy and hard are graded and normal is not, for example, two terms are summed. This is
        /// the per-record value behind the cached star total.
        /// </summary>
        public static short GetRecordStarCount(Record record)
        {
            short count = 0;

            if (record != null)
            {
                if (record.easyScoreGrade.HasValue)
                    count += (short)(record.easyScoreGrade.Value + 1);

                if (record.normalScoreGrade.HasValue)
                    count += (short)(record.normalScoreGrade.Value + 1);

                if (record.hardScoreGrade.HasValue)
                    count += (short)(record.hardScoreGrade.Value + 1);
            }

            return count;
        }

        /// <summary>
        /// 특정 난이도에서 획득한 곡당 별스코어를 반환.
        /// </summary>
        public static short GetRecordStarCountByDifficult(Record record,Difficult difficult)
        {
            // Any difficulty other than EASY or NORMAL reads the hard grade; with no record or no
            // grade at that difficulty the result is 0.
            short count = 0;
            if (record == null)
            {
                return 0;
            }

            if (difficult == Difficult.EASY)
            {
                if (record.easyScoreGrade.HasValue)
                    return (short)(record.easyScoreGrade.Value + 1);
            }
            else if(difficult == Difficult.NORMAL)
            {
                if (record.normalScoreGrade.HasValue)
                    return (short)(record.normalScoreGrade.Value + 1);
            }
            else
            {
                if (record.hardScoreGrade.HasValue)
                    return (short)(record.hardScoreGrade.Value + 1);
            }

            return count;
        }

        /// <summary>
        /// Result data for one stage, created by OpenResults or restored by LoadResults.
        /// StageComplete sends its totals and counts to the server, and SaveResults stores it as
        /// JSON in PlayerPrefs.
        /// </summary>
        public class Results
        {
            public bool IsStageClear;
            public bool IsForceClear;
            public bool IsNewRecord;

            public bool IsMissionCompleted;
            public bool IsChallengeMode;

            
            public int MissCount;
            public int GoodCount;
            public int PerfectCount;
            public int SPerfectCount;
            public int NoneCount;
            public int LongExceptCount;
            public int NoteCount;
            
            public int IngameScore;
            public int MusicStatScore;
            public int TotalScore;
            public int MaxCombo;

            public Card LeaderCard;
            
            public int StarCount;

            public int GameMoney;
            public int GameMoneyLevelBonus;

            /// <summary>
            /// The lists start empty with room for 32 items so they rarely grow during a stage.
            /// </summary>
            public List<CardScore> CardScoresWithOrderIndex = new List<CardScore>(32);
            public List<CardScore> CardScoresWithScore = new List<CardScore>(32);
            public List<CardScore> CardScoresWithExistsCard = new List<CardScore>(32);

            public List<int> SpecialNoteCount = new List<int>(32);
        }

        public enum PLAYMODE_TYPE
        {
            Game = 0,
            AutoSync = 1,
        }

        /// <summary>
        /// Plain in-memory property; its default is Game, the enum's zero value.
        /// </summary>
        public static PLAYMODE_TYPE PlayMode { get; set; }

        public static Card CalcLeaderCard(int totalScore, Card leaderCardNew)
        {
            return null;
        }

        /// <summary>
        /// At most one results object exists at a time; reading this before OpenResults or a
        /// successful LoadResults gives null.
        /// </summary>
        public static Results ResultsInstance { get; private set; }

        /// <summary>
        /// Drops any earlier results object, then creates, stores and returns a fresh one.
        /// </summary>
        public static Results OpenResults()
        {
            CloseResults();

            return ResultsInstance = new Results();
        }
        public static void CloseResults()
        {
            if (null != ResultsInstance)
            {
                ResultsInstance = null;
            }
        }
        /// <summary>
        /// Serializes the current results to compact JSON under a fixed PlayerPrefs key; does
        /// nothing when there are no results.
        /// </summary>
        public static void SaveResults()
        {
            if (ResultsInstance != null)
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(ResultsInstance, Newtonsoft.Json.Formatting.None);

                PlayerPrefs.SetString("cvddsgdf", json);
            }
        }
        /// <summary>
        /// Clears the current results first, so when nothing is saved or the saved string is empty,
        /// ResultsInstance ends up null instead of keeping stale data.
        /// </summary>
        public static void LoadResults()
        {
            CloseResults();

            string json = PlayerPrefs.GetString("cvddsgdf", null);
            if(string.IsNullOrEmpty(json) == false)
            {
                ResultsInstance = Newtonsoft.Json.JsonConvert.DeserializeObject<GameControl.Results>(json);
            }
        }

        /// <summary>
        /// True only when a record exists and is marked as bought; null music data or no record
        /// gives false.
        /// </summary>
        public static bool IsUnlock(MusicDataWrapper.Data musicData)
        {
            if (musicData != null)
            {
                Record record = GetRecord(musicData.Code);
                if (record != null)
                {
                    return record.isBuy;
                }
            }
            return false;
        }

        /// <summary>
        /// With clearLowDiffcult set, a grade at the asked difficulty or any harder one counts.
        /// EASY is satisfied by any grade, and HARD only by a hard grade. Without it, only the
        /// exact difficulty counts. No record gives false.
        /// </summary>
        public static bool ContainsGradeByDifficult(short musicCode, Difficult difficult, bool clearLowDiffcult)
        {
            Record record = GetRecord(musicCode);
            if (record != null)
            {
                if(clearLowDiffcult)
                {
                    switch (difficult)
                    {
                        case Difficult.EASY:
                            return record.easyScoreGrade.HasValue || record.normalScoreGrade.HasValue || record.hardScoreGrade.HasValue;
                        case Difficult.NORMAL:
                            return record.normalScoreGrade.HasValue || record.hardScoreGrade.HasValue;
                        case Difficult.HARD:
                            return record.hardScoreGrade.HasValue;
                    }
                }
                else
                {
                    switch (difficult)
                    {
                        case Difficult.EASY:
                            return record.easyScoreGrade.HasValue;
                        case Difficult.NORMAL:
                            return record.normalScoreGrade.HasValue;
                        case Difficult.HARD:
                            return record.hardScoreGrade.HasValue;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same check as ContainsGradeByDifficult with clearLowDiffcult set to true.
        /// </summary>
        public static bool ContainsGrade(short musicCode, Difficult difficult)
        {
            Record record = GetRecord(musicCode);
            if (record != null)
            {
                switch (difficult)
                {
                    case Difficult.EASY:
                        return record.easyScoreGrade.HasValue || record.normalScoreGrade.HasValue || record.hardScoreGrade.HasValue;
                    case Difficult.NORMAL:
                        return record.normalScoreGrade.HasValue || record.hardScoreGrade.HasValue;
                    case Difficult.HARD:
                        return record.hardScoreGrade.HasValue;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts as cleared when md is not locked in the catalogue or has a grade at this
        /// difficulty or harder. Otherwise, the linked music passes the same two checks; if neither
        /// passes, the result is false.
        /// </summary>
        public static bool IsCleared(MusicDataWrapper.Data md, Difficult difficult)
        {
            if (md.IsLocked == false)
            {
                return true;
            }
            if (ContainsGrade(md.Code, difficult))
            {
                return true;
            }

            // The linked entry is checked only one level deep; its own Link is not followed.
            MusicDataWrapper.Data linkMd = md.Link;
            if (linkMd != null)
            {
                if (linkMd.IsLocked == false)
                {
                    return true;
                }
                if (ContainsGrade(linkMd.Code, difficult))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Simply the negation of IsCleared, so the same catalogue, grade and link rules apply.
        /// </summary>
        public static bool IsLocked(MusicDataWrapper.Data md, Difficult difficult)
        {
            return IsCleared(md, difficult) == false;
        }

        //! 별 개수 구하는 함수
        public static int CalcMusicStarCountByMissRate(float missPercent)
        {
            // The thresholds are tested from three stars down and give sensible tiers only when
            // StarRateThree ≤ StarRateTwo ≤ StarRateOne. With 5, 10 and 20, a miss rate of 7 gives
            // 2 stars and 25 gives 0.
            if (missPercent <= GameControl.StarRateThree)
                return 3;
            else if (missPercent <= GameControl.StarRateTwo)
                return 2;
            else if (missPercent <= GameControl.StarRateOne)
                return 1;

            return 0;
        }

        public static int GetGoalsValue(MusicDataWrapper.Data md, Difficult difficult)
        {
            return -1;
        }

        //! 스테이지 실패횟수 기록
        public static void StageFailed(short musicCode, Difficult difficult)
        {
            // A grade at this exact difficulty resets the stored failure counter to 0; otherwise
            // the counter goes up by one.
            int failedCount;

            if (ContainsGradeByDifficult(musicCode, difficult, false))
            {
                failedCount = 0;
            }
            else
            {
                failedCount = GetStageFailedCount(musicCode, difficult) + 1;
            }

            // The key combines the music code with the difficulty's enum name, so each music and
            // difficulty pair has its own counter.
            PlayerPrefs.SetInt(string.Format("fij4tu8grej{0}.{1}", musicCode, difficult), failedCount);
        }
        //! 스테이지 실패횟수 읽기
        public static int GetStageFailedCount(short musicCode, Difficult difficult)
        {
            // PlayerPrefs.GetInt gives 0 for a key that has never been written, so an untracked
            // stage reads as zero failures.
            return PlayerPrefs.GetInt(string.Format("fij4tu8grej{0}.{1}", musicCode, difficult));
        }


        //! 게임스테이지 시작
        public static void StageStart(System.Action<int> callback, bool useHeaphone)
        {
            // Asks the server to start the selected music at the selected difficulty, both read
            // from PlayerPrefs at call time. Headphones are consumed locally only after the server
            // succeeds.
            GameCommand.stageStart((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    // The headphone cost depends on the difficulty. An unhandled difficulty leaves
                    // the quantity at 0 and the tracking code empty.
                    if (useHeaphone)
                    {
                        MusicDataWrapper.Data music = SelectedMusic;
                        int quantity = 0;
                        string code = string.Empty;
                        string difficulty = string.Empty;
                        switch (SelectedDifficult)
                        {
                            case Difficult.EASY:
                                {
                                    quantity = music.EasyHeadphone;
                                    code = string.Format("EASY_{0}", music.AnalyticsData);
                                    difficulty = "Easy";
                                }
                                break;
                            case Difficult.NORMAL:
                                {
                                    quantity = music.NormalHeadphone;
                                    code = string.Format("NORMAL_{0}", music.AnalyticsData);
                                    difficulty = "Normal";
                                }
                                break;
                            case Difficult.HARD:
                                {
                                    quantity = music.HardHeadphone;
                                    code = string.Format("HARD_{0}", music.AnalyticsData);
                                    difficulty = "Hard";
                                }
                                break;
                        }

                        UserControl.UseHeadphone(true, quantity);
                        TrackingControl.TrackEvent("01_economy", "11_useHeadphone", difficulty, music.Album.AnalyticsData,
                            "Quantity", quantity, code, quantity);
                    }

                    // 1000 is the success code passed to callbacks in this class; on failure the
                    // server handler's own code is passed instead.
                    if (callback != null)
                        callback(1000);
                }
                else
                {
                    if (callback != null)
                        callback(handle.code);
                }
            }, SelectedMusicCode, (short)SelectedDifficult);
        }

        //! 게임스테이지 완료( 결과 보고 )
        public static void StageComplete(System.Action<int> callback)
        {
            // ResultsInstance must be set before this call, because its fields are read at once to
            // build the request; a null instance throws before anything is sent.
            GameControl.Results results = GameControl.ResultsInstance;
            // Score counts are narrowed to short for the request, and the special-note list is
            // sent as it is.
            GameCommand.stageComplete((NetworkHandler handle, List<RecentProvide> idxNums) =>
            {
                if (handle.isSucceed)
                {
                    // Received items are registered in the card book first; mission recording,
                    // reward listing and tracking run only when that registration returns 1000.
                    CardBookControl.Regist(idxNums, (int responseCode) =>
                    {
                        if (responseCode == 1000)
                        {
                            // 게임이 끝났으므로, 미션시트를 기록하자.
                            MissionControl.Record();
                            // The provide list is cleared before the new rewards are added, so it
                            // holds only this stage's rewards.
                            ProvideControl.Clear();
                            ProvideControl.AddRewards(idxNums, "all");

                            TrackingBusinessControl.SendProvideList(idxNums, "Normal", "Play", "Play");
                        }

                        // The callback gets the card book's response code, so a registration
                        // failure reaches the caller even though the stage request succeeded.
                        if (callback != null)
                            callback(responseCode);
                    });
                }
                else
                {
                    if (callback != null)
                        callback(handle.code);
                }
            }, results.TotalScore, (short)results.MissCount, (short)results.GoodCount, (short)results.PerfectCount, (short)results.SPerfectCount, (short)results.MaxCombo, results.SpecialNoteCount);
        }

        public static void GetStageStatus(System.Action<int> callback)
        {
            GameCommand.getStageStatus((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    // The star total is recomputed right after the server reply, before the
                    // callback, so a caller reading star data in the callback sees fresh values.
                    CalcStarCountAll();
                    if (callback != null)
                    {
                        callback(1000);
                    }
                }
                else
                {
                    // Every failure code falls to the default case and is reported as -1000; the
                    // server's code is not passed on.
                    switch (handle.code)
                    {
                        default:
                            {
                                if (callback != null)
                                {
                                    callback(-1000);
                                }
                            }
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// On success the callback gets 1000 and the ranking; on failure it gets -1000 and null.
        /// </summary>
        public static void GetRankTopNMe(short musicID, Difficult difficult, System.Action<int, MusicRanking> callback)
        {
            GameCommand.getRankTopNMe((NetworkHandler handle, MusicRanking top) =>
            {
                if (handle.isSucceed)
                {
                    if (callback != null)
                        callback(1000, top);
                }
                else
                {
                    if (callback != null)
                        callback(-1000, null);
                }
            }, musicID, difficult);
        }

        public static void UnlockStage(short musicID, System.Action<int> callback)
        {
            GameCommand.unlockStage((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    // After the server confirms the unlock, a pass ticket is spent when one is
                    // held. Otherwise the diamond cost from SelectMusicControl is deducted and
                    // tracked.
                    if (UserControl.PassTicket > 0)
                    {
                        UserControl.UseUnlockTicket();
                    }
                    else
                    {
                        int value = SelectMusicControl.PassTicketCost;
                        UserControl.DecreaseDiamond(value);
                        TrackingControl.TrackEvent("01_economy", "05_useDiamond", "Normal", "PassTicket", "Quantity", value, "PassTicket", value);
                    }

                    if (callback != null)
                        callback(1000);
                }
                else
                {
                    // A failed request deducts nothing and passes the server's code to the
                    // callback.
                    if (callback != null)
                        callback(handle.code);
                }
            }, musicID);
        }
    }
}
