/*
 * Keeps an artist's card book slots as one list per card type. Each list holds placeholder slots
 * in grade order R, S, A, B and, for Normal cards only, C. CreateSlot builds a list the first time
 * a type is seen and adds its length to the chart's ValueMax. AddSlot later swaps a registered
 * slot into the placeholder for its grade and bumps the chart's Value. The new flags, save keys
 * and counts are all read from those lists.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra {
	public class CardBookArtist {
		
		public CardBookArtist( ArtistDataWrapper.Data data ) {
			
			Data = data;
			SlotList = new Dictionary<CardType, List<CardBookSlot>>();
		}
		
		public ArtistDataWrapper.Data Data { get; private set; }
		public Dictionary<CardType, List<CardBookSlot>> SlotList { get; private set; }

		/// <summary>
		/// Only the first card of a given type builds a list, and later cards of the same type for
		/// this artist add nothing, so the placeholders carry the first card's data. Example: a
		/// Normal card adds 5 to ValueMax, and any other type adds 4.
		/// </summary>
		public void CreateSlot( CardDataWrapper.Data data, CardBookChart chart ) {
			List<CardBookSlot> slotData = GetSlotList ( data.Type );
			if ( slotData == null ) {	// SlotData가 없으면
				if( data.Type == CardType.Normal )
				{
					slotData = new List<CardBookSlot>();
					slotData.Add( new CardBookSlot( data, CardGrade.R, false ) );
					slotData.Add( new CardBookSlot( data, CardGrade.S, false ) );
					slotData.Add( new CardBookSlot( data, CardGrade.A, false ) );
					slotData.Add( new CardBookSlot( data, CardGrade.B, false ) );
					slotData.Add( new CardBookSlot( data, CardGrade.C, false ) );
				}
				else
				{
					slotData = new List<CardBookSlot>();
					slotData.Add( new CardBookSlot( data, CardGrade.R, false ) );
					slotData.Add( new CardBookSlot( data, CardGrade.S, false ) );
					slotData.Add( new CardBookSlot( data, CardGrade.A, false  ) );
					slotData.Add( new CardBookSlot( data, CardGrade.B, false ) );
				}
				
				SlotList.Add( data.Type, slotData );
				chart.ValueMax += slotData.Count; // 아티스트 카드 총 개수
			}
		}
		
		/// <summary>
		/// Returns null rather than an empty list when the type has no slots yet.
		/// </summary>
		public List<CardBookSlot> GetSlotList( CardType type ) {
			List<CardBookSlot> array = null;
			if ( SlotList.TryGetValue( type, out array ) ) {
				return array;
			}
			return null;
		}
		
		/// <summary>
		/// Returns the grade table's heart value for the slot's type and grade. It returns 0 when
		/// the type has no list, when the placeholder at the grade index is null, or when that
		/// place is already registered. Only a successful swap increments chart.Value.
		/// </summary>
		public int AddSlot( CardBookChart chart, CardBookSlot slot ) {
			List<CardBookSlot> array = GetSlotList( slot.Data.Type );
			if ( array == null ) return 0;
			
			int heart = 0;
			switch ( slot.Data.Type ) {
			case CardType.Normal:	heart += CardGradeDataWrapper.GetData( slot.Grade ).NormalHeart;	break;
			case CardType.Sign:		heart += CardGradeDataWrapper.GetData( slot.Grade ).PrismHeart;	break;
			case CardType.Prism:	heart += CardGradeDataWrapper.GetData( slot.Grade ).SignatureHeart;	break;
			}
			
			// Maps each grade to its position in the list built by CreateSlot: R is 0, S is 1, A
			// is 2, B is 3 and C is 4.
			int index = -1;
			switch ( slot.Grade ) {
			case CardGrade.R:	index = 0;	break;
			case CardGrade.S:	index = 1;	break;
			case CardGrade.A:	index = 2;	break;
			case CardGrade.B:	index = 3;	break;
			case CardGrade.C:	index = 4;	break;
			}
			
			CardBookSlot bookSlot = array[index];
			if ( bookSlot == null ) return 0;
			if ( bookSlot.IsRegistered ) return 0;
			
			// The incoming slot replaces the placeholder, so from here on its IsRegistered value
			// decides whether it is counted and saved.
			array[index] = slot;
			chart.Value++; // 보유 카드 개수
			
			return heart;
		}
		
		/// <summary>
		/// Writes one key per registered slot, made of the card code and grade joined by an
		/// underscore. For example, code 12 with grade S gives "12_S". LoadSync compares against
		/// this same format.
		/// </summary>
		public void SaveSync ( List<string> array ) {
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				for ( int i = 0; i < values.Count; i++ ) {
					CardBookSlot slot = values[i];
					if ( slot == null ) continue;
					if ( !slot.IsRegistered ) continue;
					array.Add( string.Format( "{0}_{1}", slot.Data.Code, slot.Grade ) );
				}
			}
		}
		
		/// <summary>
		/// Marks as new each registered slot whose key is missing from array, or every registered
		/// slot when array is null. Flags that are already set are not cleared. The callback then
		/// gets true when at least one slot was marked in this call.
		/// </summary>
		public void LoadSync ( List<string> array, Action<bool> callback ) {
			bool isNew = false;
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				for ( int i = 0; i < values.Count; i++ ) {
					CardBookSlot slot = values[i];
					if ( slot == null ) continue;
					
					if ( slot.IsRegistered ) {
						string key = string.Format( "{0}_{1}", slot.Data.Code, slot.Grade );
						if ( array != null ) {
							if ( !array.Contains( key ) ) {
								slot.IsNew = true;
								isNew = true;
							}
						} else {
							slot.IsNew = true;
							isNew = true;
						}
					}
				}
			}
			if ( callback != null ) callback( isNew );
		}
		
		public bool IsNew() {
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				for ( int i = 0; i < values.Count; i++ ) {
					CardBookSlot slot = values[i];
					if ( slot == null ) continue;
					if ( slot.IsNew ) return true;
				}
			}
			return false;
		}
		
		public void HideNew() {
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				for ( int i = 0; i < values.Count; i++ ) {
					CardBookSlot slot = values[i];
					if ( slot == null ) continue;
					slot.IsNew = false;
				}
			}
		}
		
		/// <summary>
		/// Every slot, placeholder or registered, calls PreloadSmall on its card data with its own
		/// grade under key.
		/// </summary>
		public void Preload ( string key ) {
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				for ( int i = 0; i < values.Count; i++ ) {
					CardBookSlot slot = values[i];
					if ( slot == null ) continue;
					slot.Data.PreloadSmall( key, slot.Grade );
				}
			}
		}
		
		// 해당 아티스트에 대해 보유하고 있는 카드 개수
		public int GetCount() {
			int c = 0;
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				for ( int i = 0; i < values.Count; i++ ) {
					CardBookSlot slot = values[i];
					if ( slot == null ) continue;
					if ( slot.IsRegistered ) c++;
				}
			}
			return c;
		}
		
		// 해당 아티스트에 수록된 카드 최대 개수
		public int GetMaxCount() {
			int c = 0;
			foreach ( KeyValuePair<CardType, List<CardBookSlot>> pair in SlotList ) {
				List<CardBookSlot> values = pair.Value;
				c += values.Count;
			}
			return c;
		}
	}
}
