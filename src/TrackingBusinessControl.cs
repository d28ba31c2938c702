/*
 * Turns gameplay numbers into analytics events sent through TrackingControl.TrackEvent. Most
 * methods map an amount to a fixed range label and send that label as the first value name with
 * value 1, so reports are counted per range rather than summed as raw amounts. An amount below a
 * method's lowest range sends nothing. SendProvideList instead reports each granted item's actual
 * quantity, split into paid and free events. SendCard first counts matching cards from
 * InventoryControl.CardMap, and SendLeague sends the weekly league class as a text label.
 */
using Quaretra.Network.Model.Entity;
using System;
using System.Collections.Generic;


namespace Quaretra {

public class TrackingBusinessControl{
	
	#region internal
	/// <summary>
	/// A null list and null entries are skipped. Each handled entry sends three value pairs, all
	/// holding its quantity: "Quantity", then "Paid_Quantity" or "Free_Quantity", then the caller's
	/// name with a Paid_ or Free_ prefix. For valueName "Shop" and 30 paid diamonds, the third pair
	/// is Paid_Shop = 30. Categories without a case send nothing.
	/// </summary>
	public static void SendProvideList(List<RecentProvide> list, string parameter1, string parameter2, string valueName) {
		if (null == list) {
			return;
		}
		
		string valuePaidName = string.Format("Paid_{0}", valueName);
		string valueFreeName = string.Format("Free_{0}", valueName);
		
		for (int i = 0; i < list.Count; ++ i) {
			
			RecentProvide e = list[i];
			if (null == e) {
				continue;
			}
			
			int quantity = e.quantity;
			// The paid and free variants of an item share one event name and differ only in their
			// value names.
			switch (e.item) {
				
				case ItemCategory.PaidDiamond :
					TrackingControl.TrackEvent("01_economy", "04_earnDiamond",  parameter1, parameter2, "Quantity",(long)quantity, "Paid_Quantity",(long)quantity, valuePaidName,(long)quantity);
					break;
				
				case ItemCategory.FreeDiamond :
					TrackingControl.TrackEvent("01_economy", "04_earnDiamond",  parameter1, parameter2, "Quantity",(long)quantity, "Free_Quantity",(long)quantity, valueFreeName,(long)quantity);
					break;
					
				case ItemCategory.PaidRhythmPoint :
					TrackingControl.TrackEvent("01_economy", "01_earnRhythmPoint",  parameter1, parameter2, "Quantity",(long)quantity, "Paid_Quantity",(long)quantity, valuePaidName,(long)quantity);
					break;
				
				case ItemCategory.FreeRhythmPoint :
					TrackingControl.TrackEvent("01_economy", "01_earnRhythmPoint",  parameter1, parameter2, "Quantity",(long)quantity, "Free_Quantity",(long)quantity, valueFreeName,(long)quantity);
					break;

				case ItemCategory.PaidHeadphone :
					TrackingControl.TrackEvent("01_economy", "07_earnHeadphone",  parameter1, parameter2, "Quantity",(long)quantity, "Paid_Quantity",(long)quantity, valuePaidName,(long)quantity);
					break;
				
				case ItemCategory.FreeHeadphone :
					TrackingControl.TrackEvent("01_economy", "07_earnHeadphone",  parameter1, parameter2, "Quantity",(long)quantity, "Free_Quantity",(long)quantity, valueFreeName,(long)quantity);
					break;

				case ItemCategory.PaidRuby :
					TrackingControl.TrackEvent("01_economy", "07_earnEmerald",  parameter1, parameter2, "Quantity",(long)quantity, "Paid_Quantity",(long)quantity, valuePaidName,(long)quantity);
					break;
					
				case ItemCategory.FreeRuby :
					TrackingControl.TrackEvent("01_economy", "07_earnEmerald",  parameter1, parameter2, "Quantity",(long)quantity, "Free_Quantity",(long)quantity, valueFreeName,(long)quantity);
					break;
			}
		}//end:_for(i)
	}
	#endregion
	
	
	#region internal - diamond
	/// <summary>
	/// Each range includes its upper end: 100 gives "0~100", while 101 and 250 both give "101~300".
	/// A negative value matches no range, leaves sendValue empty and sends nothing. The caller's
	/// name becomes the event name.
	/// </summary>
	public static void SendDiamond(string name, int value){
		
		string sendValue = string.Empty;
		
		if(0 <= value && value <= 100)
			sendValue = "0~100";
		
		else if(100 < value && value <= 300)
			sendValue = "101~300";
		
		else if(300 < value && value <= 500)
			sendValue = "301~500";
		
		else if(500 < value && value <= 1000)
			sendValue = "501~1000";
		
		else if(1000 < value && value <= 2500)
			sendValue = "1001~2500";
		
		else if(2500 < value && value <= 5000)
			sendValue = "2501~5000";
		
		else if(5000 < value && value <= 10000)
			sendValue = "5001~10000";
		
		else if(10000 < value && value <= 25000)
			sendValue = "10001~25000";
		
		else if(25000 < value && value <= 50000)
			sendValue = "25001~50000";
		
		else if(50000 < value)
			sendValue = "50001~";
		
		// The empty check is what drops out-of-range values. The two unused value slots are sent
		// as null names with 0.
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("01_economy", name,  null, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
		
	#region internal - RhythmPoint
	/// <summary>
	/// Uses the same scheme as SendDiamond with wider ranges: 5000 falls in "0~5000", 60000 in
	/// "50001~75000", and anything over 5000000 in "5000001~".
	/// </summary>
	public static void SendRhythmPoint(string name, int value){
		
		string sendValue = string.Empty;
		
		if(0 <= value && value <= 5000)
			sendValue = "0~5000";
		
		else if(5000 < value && value <= 10000)
			sendValue = "5001~10000";
		
		else if(10000 < value && value <= 25000)
			sendValue = "10001~25000";
		
		else if(25000 < value && value <= 50000)
			sendValue = "25001~50000";
		
		else if(50000 < value && value <= 75000)
			sendValue = "50001~75000";
		
		else if(75000 < value && value <= 100000)
			sendValue = "75001~100000";
		
		else if(100000 < value && value <= 250000)
			sendValue = "100001~250000";
		
		else if(250000 < value && value <= 500000)
			sendValue = "250001~500000";
		
		else if(500000 < value && value <= 1000000)
			sendValue = "500001~1000000";
		
		else if(1000000 < value && value <= 2500000)
			sendValue = "1000001~2500000";
		
		else if(2500000 < value && value <= 5000000)
			sendValue = "2500001~5000000";
		
		else if(5000000 < value)
			sendValue = "5000001~";
		
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("01_economy", name,  null, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
	
	#region internal - Ruby
	/// <summary>
	/// Uses the same scheme with ruby ranges: 1000 gives "0~1000", 1001 gives "1001~3000", and
	/// negatives send nothing.
	/// </summary>
	public static void SendRuby(string name, int value){
		
		string sendValue = string.Empty;
		
		if(0 <= value && value <= 1000)
			sendValue = "0~1000";
		
		else if(1000 < value && value <= 3000)
			sendValue = "1001~3000";
		
		else if(3000 < value && value <= 5000)
			sendValue = "3001~5000";
		
		else if(5000 < value && value <= 10000)
			sendValue = "5001~10000";
		
		else if(10000 < value && value <= 25000)
			sendValue = "10001~25000";
		
		else if(25000 < value && value <= 50000)
			sendValue = "25001~50000";
		
		else if(50000 < value && value <= 100000)
			sendValue = "50001~100000";
		
		else if(100000 < value && value <= 250000)
			sendValue = "100001~250000";
		
		else if(250000 < value && value <= 500000)
			sendValue = "250001~500000";
		
		else if(500000 < value)
			sendValue = "500001~";
		
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("01_economy", name,  null, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
		
	#region internal - Headphone
	/// <summary>
	/// Uses the same scheme with small ranges: 30 gives "11~30", 31 gives "31~50", and anything
	/// over 1000 gives "1001~".
	/// </summary>
	public static void SendHeadphone(string name, int value){
		
		string sendValue = string.Empty;
		
		if(0 <= value && value <= 10)
			sendValue = "0~10";
		
		else if(10 < value && value <= 30)
			sendValue = "11~30";
		
		else if(30 < value && value <= 50)
			sendValue = "31~50";
		
		else if(50 < value && value <= 100)
			sendValue = "51~100";
		
		else if(100 < value && value <= 250)
			sendValue = "101~250";
		
		else if(250 < value && value <= 500)
			sendValue = "251~500";
		
		else if(500 < value && value <= 1000)
			sendValue = "501~1000";
		
		else if(1000 < value)
			sendValue = "1001~";
		
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("01_economy", name,  null, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
		
	#region internal - Buy Inventory
	/// <summary>
	/// The lowest range starts at 200, so any value under 200 sends nothing. 240 gives "200~240"
	/// and 241 gives "241~300". The event name is fixed, and parameter1 is passed through as the
	/// first parameter.
	/// </summary>
	public static void SendBuyInvenExpand(string parameter1, int value){
		
		string sendValue = string.Empty;
		
		if(200 <= value && value <= 240)
			sendValue = "200~240";
		
		else if(240 < value && value <= 300)
			sendValue = "241~300";
		
		else if(300 < value && value <= 400)
			sendValue = "301~400";
		
		else if(400 < value && value <= 500)
			sendValue = "401~500";
		
		else if(500 < value && value <= 750)
			sendValue = "501~750";
		
		else if(750 < value && value <= 1000)
			sendValue = "751~1000";
		
		else if(1000 < value && value <= 1500)
			sendValue = "1001~1500";
		
		else if(1500 < value && value <= 2000)
			sendValue = "1501~2000";
		
		else if(2000 < value && value <= 2500)
			sendValue = "2001~2500";
		
		else if(2500 < value)
			sendValue = "2501~";
		
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("01_economy", "13_expansionInventory",  parameter1, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
		
	#region internal - Current Inventory
	/// <summary>
	/// Reports the inventory size under the information category with a fixed event name. 150 gives
	/// "101~200", and negatives send nothing.
	/// </summary>
	public static void SendInventory(int value){
		
		string sendValue = string.Empty;
		
		if(0 <= value && value <= 50)
			sendValue = "0~50";
		
		else if(50 < value && value <= 100)
			sendValue = "51~100";
		
		else if(100 < value && value <= 200)
			sendValue = "101~200";
		
		else if(200 < value && value <= 400)
			sendValue = "201~400";
		
		else if(400 < value && value <= 600)
			sendValue = "401~600";
		
		else if(600 < value && value <= 800)
			sendValue = "601~800";
		
		else if(800 < value && value <= 1000)
			sendValue = "801~1000";
		
		else if(1000 < value && value <= 1250)
			sendValue = "1001~1250";
		
		else if(1250 < value && value <= 1500)
			sendValue = "1251~1500";
		
		else if(1500 < value)
			sendValue = "1501~";
		
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("02_information", "01_propertyInventory",  null, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
		
	#region internal - Card
	/// <summary>
	/// Counts the non-null cards in InventoryControl.CardMap that the predicate accepts, then sends
	/// that count's range under the caller's name. A null predicate counts nothing and so reports
	/// "0~40". Because the count cannot be negative, every call sends an event. Example: 85
	/// matching cards give "81~120".
	/// </summary>
	public static void SendCard(string name, Func<Card, bool> callback) {
		
		int count = 0;
		string sendValue = string.Empty;
		
		// The predicate must not add or remove cards in CardMap, because changing a dictionary
		// while its enumerator is in use makes the next MoveNext throw.
		Dictionary<long, Card>.Enumerator en = InventoryControl.CardMap.GetEnumerator();
		while(en.MoveNext()) {
			
			Card e = en.Current.Value;
			if(null == e) {
				continue;
			}
			
			if(null != callback && callback(e)) {
				count ++;
			}
		}//end:_while()
			
		// Ranges are 40 cards wide up to 200 and 100 wide above: 200 gives "161~200" and 201 gives
		// "201~300".
		if(0 <= count && count <= 40)
			sendValue = "0~40";
		
		else if(40 < count && count <= 80)
			sendValue = "41~80";
		
		else if(80 < count && count <= 120)
			sendValue = "81~120";

		else if(120 < count && count <= 160)
			sendValue = "121~160";

		else if(160 < count && count <= 200)
			sendValue = "161~200";
			
		else if(200 < count && count <= 300)
			sendValue = "201~300";
		
		else if(300 < count && count <= 400)
			sendValue = "301~400";
		
		else if(400 < count && count <= 500)
			sendValue = "401~500";
		
		else if(500 < count && count <= 600)
			sendValue = "501~600";
		
		else if(600 < count && count <= 700)
			sendValue = "601~700";
		
		else if(700 < count)
			sendValue = "701~";
		
		if(!string.IsNullOrEmpty(sendValue))
			TrackingControl.TrackEvent("02_information", name, null, null, sendValue,1L, null,0L, null,0L);
	}
	#endregion
	
	
	#region internal - League
	/// <summary>
	/// Maps each weekly class to a label such as "gold 02", sent as the value name under the
	/// parameter "Result". A class with no case leaves result empty, and unlike the range methods
	/// the event is still sent, with an empty value name.
	/// </summary>
	public static void SendLeague(Quaretra.Network.Model.Entity.LeagueWeeklyClass league) {
		
		string result = string.Empty;
		
		switch(league) {
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_BRONZE_1:
				result = "bronze 01";
				break;
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_BRONZE_2:
				result = "bronze 02";
				break;
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_BRONZE_3:
				result = "bronze 03";
				break;
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_SILVER_1:
				result = "silver 01";
				break;
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_SILVER_2:
				result = "silver 02";
				break;
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_SILVER_3:
				result = "silver 03";
				break;
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_GOLD_1:
				result = "gold 01";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_GOLD_2:
				result = "gold 02";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_GOLD_3:
				result = "gold 03";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_PLATINUM_1:
				result = "platinum 01";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_PLATINUM_2:
				result = "platinum 02";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_PLATINUM_3:
				result = "platinum 03";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_MASTER_1:
				result = "master 01";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_MASTER_2:
				result = "master 02";
				break;
			
			case Quaretra.Network.Model.Entity.LeagueWeeklyClass.CLASS_MASTER_3:
				result = "master 03";
				break;
		}
		
		TrackingControl.TrackEvent("01_economy", "14_1_weeklyLeague",  "Result", null, result, 1L, null,0L, null,0L);
	}
	#endregion
	
	
	#region deprecated
	/// <summary>
	/// Both overloads have empty bodies, so calling them records nothing.
	/// </summary>
	public static void SendCard(string name, Card cardItem) {}
	public static void SendCardSell(Card cardItem) {}
	#endregion
}

}
