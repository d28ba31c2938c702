namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// A postbox message. provideItem and quantity are null when nothing is attached; a null
	/// sender means the game's managers sent it.
	/// </summary>
	public class Message
	{
		public long objectID;
		public ItemCategory? provideItem;
		public int? quantity;
		public string sender;
		public MessageType type;
		public string subject;
		public string description;
		public MessageStatus status;
		public long expiredAt;
	}
}
