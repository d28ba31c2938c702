namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// The public face of a user as the server sends it in rankings and at login; a null
	/// nationCode or profileCode means none was chosen.
	/// </summary>
	public class UserEntity : IUser
	{
		public long objectId { get; set; }
		public string nickname { get; set; }
		public short level { get; set; }
		public short? nationCode { get; set; }
		public long? profileCode { get; set; }
		public CardEntity favoriteCard { get; set; }
		public string conditionMessage { get; set; }
	}
}
