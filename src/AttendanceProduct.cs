/*
 * Describes one attendance reward from an optional icon type, icon code and quantity, plus an
 * optional locale name key. IsValid requires all three optional values. The accessors substitute
 * IconType.None or a minimum value when one is missing. Icon paths are resolved from
 * ExtraResourceDataWrapper on first use and cached once found.
 */
using Ext.Unity3D.Cdn;

namespace Quaretra
{
	public class AttendanceProduct
	{
		private IconType? iconType;
		private short? icon;
		private int? quantity;

		private long localeName;

		private WWWFile.DownloadPath iconPath;
		private WWWFile.DownloadPath bigIconPath;

		public AttendanceProduct(IconType? iconType, short? icon, int? quantity)
		{
			this.iconType = iconType;
			this.icon = icon;
			this.quantity = quantity;
			// When no name key is given, -1 is stored, and Name still passes it to LocaleControl.
			this.localeName = -1;
		}

		public AttendanceProduct(IconType? iconType, short? icon, int? quantity, long localeName)
		{
			this.iconType = iconType;
			this.icon = icon;
			this.quantity = quantity;
			this.localeName = localeName;
		}

		public bool IsValid
		{
			get
			{
				// A product missing any of its icon type, icon or quantity is invalid.
				return iconType.HasValue && icon.HasValue && quantity.HasValue;
			}
		}

		public IconType IconType
		{
			get { return iconType != null? iconType.Value : IconType.None; }
		}
			
		public bool IsNormalCardPack
		{
			// A card-pack icon counts as normal when its icon code is below 215.
			get { return this.IconType == IconType.CardPack && icon.Value < 215 ? true : false; }
		}

		public short Icon
		{
			get { return icon != null ? icon.Value : short.MinValue; }
		}

		public WWWFile.DownloadPath IconPath
		{
			get
			{
				// The path is cached only when icon data flagged as an icon is found. Otherwise
				// the lookup repeats on every read.
				if (null == iconPath && icon != null)
				{
					ExtraResourceDataWrapper.Data data = ExtraResourceDataWrapper.GetData(icon.Value);
					if (null != data && data.IsIcon)
					{
						iconPath = data.DownloadPath;
					}
				}
				return iconPath;
			}
		}

		public WWWFile.DownloadPath BigIconPath
		{
			get
			{
				if (null == bigIconPath && icon != null)
				{
					// 큰 아이콘은 Small Icon 번호에서 + 200 한 결과
					ExtraResourceDataWrapper.Data data = ExtraResourceDataWrapper.GetData((short)(icon.Value + 200));
					if (null != data && data.IsIcon)
					{
						bigIconPath = data.DownloadPath;
					}
				}
				return bigIconPath;
			}
		}

		public int? Quantity
		{
			// Although the type is nullable, the result is never null, because a missing quantity
			// becomes int.MinValue.
			get { return quantity != null ? quantity : int.MinValue; }
		}

		public string Name
		{
			get {return LocaleControl.GetString (localeName); }
		}
    }
}
