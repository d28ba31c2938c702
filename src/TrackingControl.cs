/*
 * Puts two analytics SDKs, Tapjoy and IgaworksScript, behind one static API. Open is meant to run
 * first: it reinitialises the IgaworksScript plugin and sets the Tapjoy app data version, a fixed
 * cohort, and the device identifier as user ID. Event and user-property calls go to Tapjoy;
 * session, retention and targeting calls go to IgaworksScript; purchases and user IDs go to both.
 * Tapjoy placements are created on their first content request and cached by name for later show
 * calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TapjoyUnity;

namespace Quaretra {
	public static class TrackingControl {
		
		#region Tracking-Init
		public static void Open(string versionString)
		{
			// Close runs before InitPlugin, so calling Open again reinitialises the plugin rather
			// than initialising it on top of an open one.
			IgaworksScript.Close();
			
			Tapjoy.SetAppDataVersion(versionString);
			
			IgaworksScript.InitPlugin(null, null);
			
			// Cohort slot 1 is always set to "Android", whatever platform the build runs on.
			SetCustomCohort(1, "Android");
			
			// The Unity device identifier serves as the user ID for both SDKs.
			string userId = SystemInfo.deviceUniqueIdentifier;
			SetUserID(userId);
		}

		public static void Close()
		{
			IgaworksScript.Close ();
		}
		#endregion


		#region Tracking-Set Basic Parameter

		public static void SetUserID(string userID)
		{
			Tapjoy.SetUserID(userID);
			IgaworksScript.SetUserID(userID);
		}

		/// <summary>
		/// Tapjoy receives only the Google Play receipt fields and campaignId. IgaworksScript
		/// receives the product ID, name, price, quantity and currency, with empty strings as its
		/// first and last arguments.
		/// </summary>
		public static void TrackPurchase(string productID, string productName, string currency, double price, int quantity,
			string transactionId, string skuDetail, string purchaseData, string dataSignature, string campaignId = null)
		{
			Tapjoy.TrackPurchaseInGooglePlayStore(skuDetail, purchaseData, dataSignature, campaignId);
			IgaworksScript.Purchase(String.Empty, productID, productName, price, quantity, currency, String.Empty);
		}

		public static void SetUserLevel(int userLevel)
		{
			Tapjoy.SetUserLevel(userLevel);
		}
		
		public static void SetCustomCohort(int variableIndex, string value)
		{
			Tapjoy.SetUserCohortVariable(variableIndex, value);
		}

		public static void SetUserFriendCount(int friendCount)
		{
			Tapjoy.SetUserFriendCount(friendCount);
		}
		#endregion


		#region Tracking-Tracking Event

		public static void TrackEvent(string name, long value = 0)
		{
			Tapjoy.TrackEvent(name, value);
		}

		public static void TrackEvent(string category, string name, long value)
		{
			Tapjoy.TrackEvent(category, name, value);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0)
		{
			Tapjoy.TrackEvent(category, name, parameter1, parameter2, value);
		}

		/// <summary>
		/// Takes up to three named values. TrackingBusinessControl fills unused slots with a null
		/// name and 0.
		/// </summary>
		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1 = 0, string value2Name = null, long value2 = 0, string value3Name = null, long value3 = 0)
		{
			Tapjoy.TrackEvent(category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3);
		}


		#region Placement

		// Store placements by ID
		private static Dictionary<string, TJPlacement> TJPlacements_;

		/// <summary>
		/// The dictionary is created on first access and holds one TJPlacement per placement name
		/// from then on.
		/// </summary>
		private static Dictionary<string, TJPlacement> TJPlacements
		{
			get
			{
				if (TJPlacements_ == null)
				{
					TJPlacements_ = new Dictionary<string, TJPlacement>();
				}

				return TJPlacements_;
			}
		}

		// Placement Events
		public static event TJPlacement.OnContentDismissHandler OnContentDismiss
		{
			// Subscriptions go straight to TJPlacement's static events; this class keeps no
			// handler list of its own.
			add { TJPlacement.OnContentDismiss += value; }
			remove { TJPlacement.OnContentDismiss -= value; }
		}
		public static event TJPlacement.OnContentReadyHandler OnContentReady
		{
			add { TJPlacement.OnContentReady += value; }
			remove { TJPlacement.OnContentReady -= value; }
		}
		public static event TJPlacement.OnContentShowHandler OnContentShow
		{
			add { TJPlacement.OnContentShow += value; }
			remove { TJPlacement.OnContentShow -= value; }
		}
		public static event TJPlacement.OnPurchaseRequestHandler OnPurchaseRequest
		{
			add { TJPlacement.OnPurchaseRequest += value; }
			remove { TJPlacement.OnPurchaseRequest -= value; }
		}
		public static event TJPlacement.OnRequestFailureHandler OnRequestFailure
		{
			add { TJPlacement.OnRequestFailure += value; }
			remove { TJPlacement.OnRequestFailure -= value; }
		}
		public static event TJPlacement.OnRequestSuccessHandler OnRequestSuccess
		{
			add { TJPlacement.OnRequestSuccess += value; }
			remove { TJPlacement.OnRequestSuccess -= value; }
		}
		public static event TJPlacement.OnRewardRequestHandler OnRewardRequest
		{
			add { TJPlacement.OnRewardRequest += value; }
			remove { TJPlacement.OnRewardRequest -= value; }
		}

		#endregion

		#region Placement Content

		/// <summary>
		/// Determines whether a placement has been created by a content request
		/// </summary>
		/// <returns><c>true</c> if the placement is known; otherwise, <c>false</c>.</returns>
		public static bool HasPlacementContent(string placement)
		{
			// Returns true once RequestPlacementContent has been called for the name, whether or
			// not any content has arrived.
			return TJPlacements.ContainsKey (placement);
		}
	
		/// <summary>
		/// Requests Tapjoy SDK to go the server to check for Tapjoy Offer Content.
		/// </summary>
		/// <returns>void</returns>
		public static void RequestPlacementContent(string placement)
		{

			// Each name gets one placement, which is reused, so repeated requests call
			// RequestContent on the same object.
			if (!TJPlacements.ContainsKey (placement)) {
				TJPlacement newPlacement = TJPlacement.CreatePlacement (placement);
				TJPlacements.Add (placement, newPlacement);
			}

			TJPlacements[placement].RequestContent();
		}
	
		/// <summary>
		/// Shows the tapjoy offer content. 
		/// </summary>
		/// <returns>void</returns>
		public static void ShowPlacementContent(string placement)
		{
			// Names never requested are ignored, so RequestPlacementContent must run first. No
			// check is made here that the content is ready.
			if (TJPlacements.ContainsKey (placement)) {
				TJPlacements [placement].ShowContent ();
			}
		}

		#endregion

		#endregion


		#region Tracking-Tracking For Device

		/// <summary>
		/// The session, first-time experience, retention and targeting calls below go to
		/// IgaworksScript only.
		/// </summary>
		public static void EndSession()
		{
			IgaworksScript.EndSession ();
		}

		public static void StartSession()
		{
			IgaworksScript.StartSession ();
		}
		#endregion



		#region Tracking-Tracking For Unity 

		public static void FirstTimeExperience(string name)
		{
			IgaworksScript.FirstTimeExperience (name);
		}

		public static void Retention(string name)
		{
			IgaworksScript.Retention (name);
		}
		#endregion



		#region Tracking-Promotion Functionality

		public static void SetTargetingData(string userGroup, int userData)
		{
			IgaworksScript.SetTargetingData (userGroup, userData);
		}
		#endregion
	}
}
