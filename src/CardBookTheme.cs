/*
 * Groups a theme's artists, creating each one on demand in CreateSlot from the card's ArtistData
 * and routing each call by the card's ArtistCode. The other methods loop over the artist list,
 * skip nulls and forward, summing counts or stopping at the first artist that reports a new card.
 * Sort orders the artists by Data.Index only, while each artist's slot lists keep their fixed
 * grade order.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using System.Collections.Generic;

namespace Quaretra {
	
	public class CardBookTheme {
		
		public CardBookTheme( ThemeDataWrapper.Data data ) {
			
			Data = data;
			ArtistList = new List<CardBookArtist>();
		}
		
		public ThemeDataWrapper.Data Data { get; private set; }
		public List<CardBookArtist> ArtistList { get; private set; }
		
		public void CreateSlot( CardDataWrapper.Data data, CardBookChart chart ) {
			
			CardBookArtist artist = GetArtist ( data.ArtistCode );
			if ( artist == null ) {
				artist = new CardBookArtist( data.ArtistData );
				ArtistList.Add( artist );
			}
			artist.CreateSlot( data, chart );
		}
		
		/// <summary>
		/// Returns the first artist whose Data.Code equals code, or null when none matches.
		/// </summary>
		public CardBookArtist GetArtist( short code ) {
			if ( ArtistList != null ) {
				for ( int i = 0; i < ArtistList.Count; i++ ) {
					CardBookArtist artist = ArtistList[i];
					if ( artist == null ) continue;
					if ( artist.Data.Code == code ) return artist;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns 0 when the slot's artist was never created through CreateSlot, otherwise the
		/// artist's heart value.
		/// </summary>
		public int AddSlot( CardBookChart chart, CardBookSlot slot ) {
			CardBookArtist artist = GetArtist ( slot.Data.ArtistCode );
			if ( artist == null ) return 0;
			return artist.AddSlot( chart, slot );
		}
		
		public void Sort() {
			if ( ArtistList == null || 0 >= ArtistList.Count ) return;
			
			ArtistList.Sort( delegate( CardBookArtist l, CardBookArtist r ) {
				return l.Data.Index < r.Data.Index ? -1 : l.Data.Index > r.Data.Index ? 1 : 0;
			});
		}
		
		public void SaveSync ( List<string> array ) {
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				artist.SaveSync ( array );
			}
		}
		
		/// <summary>
		/// Passes the callback to every artist, so one call here can invoke it once per artist.
		/// </summary>
		public void LoadSync ( List<string> array, Action<bool> callback ) {
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				artist.LoadSync ( array, callback );
			}
		}
		
		public void HideNew() {
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				artist.HideNew();
			}
		}
		
		/// <summary>
		/// Stops at the first artist that has a new slot.
		/// </summary>
		public bool IsNew() {
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				if ( artist.IsNew() ) return true;
			}
			return false;
		}
		
		public void Preload( string key ) {
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				artist.Preload( key );
			}
		}
		
		public int GetCount() {
			int v = 0;
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				v += artist.GetCount();
			}
			return v;
		}
		
		public int GetMaxCount() {
			int v = 0;
			for ( int i = 0; i < ArtistList.Count; i++ ) {
				CardBookArtist artist = ArtistList[i];
				if ( artist == null ) continue;
				v += artist.GetMaxCount();
			}
			return v;
		}
	}
}
