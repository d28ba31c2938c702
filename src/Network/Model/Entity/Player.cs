namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// The logged-in user. Each currency is kept as a paid and a free count; times are in ms.
	/// </summary>
	public class Player : UserEntity
	{
		public PlatformChannel sns;
		public long createdAt;
		public Device device;
		public Language language;
		public TutorialStep tutorialStep;
		public int cardInvenExpandCount;
		public int maxCardInvenCount;
		public int ruby;
		public int freeRuby;
		public int diamond;
		public int freeDiamond;
		public int rhythmPoint;
		public int freeRhythmPoint;
		public int headphone;
		public int freeHeadphone;
		public int unlockTicket;
		public int nicknameChanger;
		public long lastHeadphoneCharge;
		public long lastLogin;
		public int exp;
		public bool canPromotion;
	}
}
