/*
 * Bundles a score with a card and its artist data. OrderIndex reads the artist's Index, so
 * ArtistData must be set before it is used.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;

namespace Quaretra {
	
	public class CardScore {
		
		public int Score { get; set; }
		public ArtistDataWrapper.Data ArtistData { get; set; }
		public Card CardItem { get; set; }
		
		public int OrderIndex {
			get { return ArtistData.Index; }
		}
		
		public CardScore( int score, ArtistDataWrapper.Data ad, Card ci ) {
			
			Score = score;
			ArtistData = ad;
			CardItem = ci;
		}
	}
}
