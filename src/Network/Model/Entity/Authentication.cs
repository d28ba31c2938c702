/*
 * Holds a user's object ID, auth provider, user ID and local password string.
 */
namespace Quaretra.Network.Model.Entity
{
	public class Authentication
	{
		public long userObjectID;
		public AuthProvider provider;
		public string userID;
		public string localPassword;
	}
}
