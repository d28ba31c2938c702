/*
 * Pairs a card's data with a grade and its registered and new flags. The first constructor makes a
 * registration also count as new, while a slot read from JSON is registered but not new.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using Newtonsoft.Json.Linq;

namespace Quaretra {
	public class CardBookSlot {
		
		public CardBookSlot( CardDataWrapper.Data data, CardGrade grade, bool isRegist ) {
			
			Data = data;
			Grade = grade;
			IsRegistered = isRegist;
			IsNew = isRegist;
		}
		
		/// <summary>
		/// Reads cardID and grade. The grade number is cast straight to CardGrade, and the card
		/// data comes from a CardDataWrapper lookup.
		/// </summary>
		public CardBookSlot(JToken token) {
			short cardID	= token["cardID"].Value<short>();
			short grade		= token["grade"].Value<short>();
			Data = CardDataWrapper.GetData( cardID );
			Grade = (CardGrade)grade;
			IsRegistered = true;
			IsNew = false;
		}
		
		public CardDataWrapper.Data Data { get; private set; }
		public CardGrade Grade { get; private set; }
		
		public bool IsRegistered { get; private set; }
		public bool IsNew { get; set; }
	}
}
