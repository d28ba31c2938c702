using System.Collections.Generic;

namespace Quaretra.Network.Model.Entity
{
	/// <summary>
	/// The items of a purchase and the codes of the purchase events it counted for.
	/// </summary>
	public class RecentProvideWithEvents
	{
		public List<RecentProvide> recentProvidedList;
		public short[] effectedEvent;
	}
}
