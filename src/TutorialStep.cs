namespace Quaretra
{
    public enum TutorialStep
    {
        /// <summary>
        /// None is -1, below ProfileSetting at 0.
        /// </summary>
        None = -1,
        ProfileSetting = 0,
        AutoSync = 1,
        Reward = 2,
        /// <summary>
        /// Names for the points the flow compares against, on the steps above: the profile is set
        /// at ProfileSetting, the skip offer and auto sync end at AutoSync, and Reward completes.
        /// </summary>
        ProleProfile = ProfileSetting,
        LeaderSkill = AutoSync,
        StartAutoSync = AutoSync,
        Complete = Reward,
    }
}
