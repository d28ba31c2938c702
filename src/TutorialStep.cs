namespace Quaretra
{
    public enum TutorialStep
    {
        /// <summary>
        /// None is -1, below ProfileSetting at 0. The trailing comma after Reward is legal C#.
        /// </summary>
        None = -1,
        ProfileSetting = 0,
        AutoSync = 1,
        Reward = 2,
    }
}
