using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// One item the server granted. value carries what the item holds beyond its quantity: the
	/// cards for card items, the profile for a profile item.
	/// </summary>
	public class RecentProvide
	{
		public ItemCategory item;
		public int quantity;
		public string tag;
		public JToken value;

		public class Profile
		{
			public int profileCode;
		}

		/// <summary>
		/// Null when the item carries no card list.
		/// </summary>
		public List<CardEntity> ToCard()
		{
			return (value is JArray) ? value.ToObject<List<CardEntity>>() : null;
		}

		public Profile ToProfile()
		{
			return (value is JObject) ? value.ToObject<Profile>() : null;
		}
	}
}
