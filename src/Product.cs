/*
 * Abstract base that takes an IProduct and derives from it the item category, the quantity, a
 * localized item name and, for profile items only, the profile the item grants.
 */
using System;

namespace Quaretra
{
	public abstract class Product
	{
		IProduct product;
		
		/*-----------------------------------------------------------*/
		protected Product( IProduct product )
		{
			this.product = product;
			// ItemType must be set before GetProfileData runs, because that method reads it to
			// decide whether to look anything up.
			this.ItemType = AssetControl.GetItemCategory(product.item);
			// Set ProfileData
			this.ProfileData = GetProfileData(product.item);

			Quantity = product.quantity;
		}


		/*-----------------------------------------------------------*/
		public ItemCategory ItemType { get; private set; }

		public ProfileDataWrapper.Data ProfileData { get; private set; }

		/// <summary>
		/// Resolved through LocaleControl on each read, not cached.
		/// </summary>
		public String ItemName{get{ return LocaleControl.GetString(product.itemName); }}

		public Int32 Quantity {get; private set; }


		// Set ProfileData
		private ProfileDataWrapper.Data GetProfileData( Int64 code ){


			// ProfileType means, Player selected Profile Image
			if( ItemType == ItemCategory.Profile )
			{

				// see ProfileType
				Network.Model.Asset.ProvidableItemData data = Network.Storage.Storage<Int64, Network.Model.Asset.ProvidableItemData>.Find(code);
				// Returns null for any item that is not a profile, or when no ProvidableItemData
				// exists for the code. Otherwise it returns the profile looked up by selectedCode,
				// which ProfileDataWrapper.GetData also returns as null when closed or when the
				// code is unknown.
				if( data != null ){

					// Get ProfileData by the code selected in ProvidableItemData
					return ProfileDataWrapper.GetData( data.selectedCode );
				}

			}

			return null;
		}

	}
}
