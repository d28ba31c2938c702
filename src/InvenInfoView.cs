/*
 * Shows the detail panel for the selected inventory card. It holds album, status and ability
 * sub-views plus favorite, lock, level-up or upgrade, and equip or unequip buttons. Refresh pushes
 * one Param into the sub-views and decides which buttons are visible. Each button tap is passed to
 * DoEvent as an EventType with no payload. ShowLayout and HideLayout forward only to the status
 * view.
 */
using UnityEngine;
using UnityEngine.UI;

using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;

namespace Quaretra
{
public class InvenInfoView : View
{
	//==================================
	// Model <-> View
	//==================================
	public struct Param
	{
		public bool isEmpty;

		public bool isFavorite;
		public bool isLock;
		public bool isEquip;
		public bool isMaxLevel;

		public string albumName;
		public WWWFile.DownloadPath albumPath;

		public InvenStatusView.Param statusParam;
		public CardAbilityView.Param abilityParam;

		public string notice;
		public string upgradeText;
		public string levelupText;
		public string unequipText;
		public string equipText;
	}

	public enum EventType
	{
		Detail,
		Favorite,
		Lock,
		Levelup,
		Upgrade,
		Equip,
		Unequip
	}

	/// <summary>
	/// Index 0 is used for the locked icon and index 1 for the unlocked one.
	/// </summary>
	[SerializeField]
	private SpritesComponent lockSprites;

	[SerializeField]
	private InvenAlbumView albumView;
	[SerializeField]
	private InvenStatusView statusView;
	[SerializeField]
	private CardAbilityView abilityView;
	[SerializeField]
	private Text notice;

	[SerializeField]
	private ExpandButton btnFavorite;
	[SerializeField]
	private ExpandButton btnLock;
	[SerializeField]
	private ExpandButton btnLevelup;
	[SerializeField]
	private ExpandButton btnUpgrade;
	[SerializeField]
	private ExpandButton btnEquip;
	[SerializeField]
	private ExpandButton btnUnequip;


	//==================================
	// 구현
	//==================================

	public void ShowLayout()
	{
		statusView.ShowLayout();
	}

	//-------------------------------
	public void HideLayout()
	{
		statusView.HideLayout();
	}

	//-------------------------------
	// Game -> InventoryController
	public void Initialize(int albumCount)
	{
		// The albumCount argument is not used, and Initialize only activates the view.
		Active();
	}

	//-------------------------------
	public void Refresh(InvenInfoView.Param param)
	{
		// The album and status views are refreshed the same way for empty and filled slots.
		albumView.Refresh(param.albumPath, param.albumName);
		statusView.Refresh(param.statusParam);

		// An empty slot hides the ability view and all six buttons and shows only the notice text,
		// which is written only in this branch.
		if(param.isEmpty)
		{
			notice.gameObject.SetActive(true);
			abilityView.Inactive();
			btnFavorite.gameObject.SetActive(false);
			btnLock.gameObject.SetActive(false);
			btnLevelup.gameObject.SetActive(false);
			btnUpgrade.gameObject.SetActive(false);
			btnEquip.gameObject.SetActive(false);
			btnUnequip.gameObject.SetActive(false);

			notice.text = param.notice;
		}
		else
		{
			notice.gameObject.SetActive(false);
			abilityView.Active();
			abilityView.Refresh(param.abilityParam);
			btnFavorite.gameObject.SetActive(true);
			btnLock.gameObject.SetActive(true);

			//---------------------------
			// 버튼
			if(param.isFavorite)
			{
				// Favorite and lock both use Cyan when switched on and Sky when switched off.
				btnFavorite.SetButtonType(ExpandButton.ButtonType.Cyan);
			}
			else
			{
				btnFavorite.SetButtonType(ExpandButton.ButtonType.Sky);
			}

			if(param.isLock)
			{
				btnLock.IconSprite = lockSprites.GetSprite(0);
				btnLock.SetButtonType(ExpandButton.ButtonType.Cyan);
			}
			else
			{
				btnLock.IconSprite = lockSprites.GetSprite(1);
				btnLock.SetButtonType(ExpandButton.ButtonType.Sky);
			}

			// Level-up and upgrade exclude each other. At max level only upgrade is shown, and
			// otherwise only level-up is shown.
			if(param.isMaxLevel)
			{
				btnLevelup.gameObject.SetActive(false);
				btnUpgrade.gameObject.SetActive(true);

				btnUpgrade.Text = param.upgradeText;
			}
			else
			{
				btnLevelup.gameObject.SetActive(true);

				btnLevelup.Text = param.levelupText;
				btnUpgrade.gameObject.SetActive(false);
			}

			// In the same way, exactly one of equip and unequip is visible, depending on whether
			// the card is equipped.
			if(param.isEquip)
			{
				btnUnequip.gameObject.SetActive(true);
				btnEquip.gameObject.SetActive(false);

				btnUnequip.Text = param.unequipText;
			}
			else
			{
				btnEquip.gameObject.SetActive(true);
				btnUnequip.gameObject.SetActive(false);

				btnEquip.Text = param.equipText;
			}
		}
	}

	//=================================
	// 터치 이벤트
	//=================================
	public void OnDetail()
	{
		DoEvent(EventType.Detail, null);
	}

	//---------------------------------
	public void OnFavorite()
	{
		DoEvent(EventType.Favorite, null);
	}

	//---------------------------------
	public void OnLock()
	{
		DoEvent(EventType.Lock, null);
	}

	//---------------------------------
	public void OnLevelup()
	{
		DoEvent(EventType.Levelup, null);
	}

	//---------------------------------
	public void OnUpgrade()
	{
		DoEvent(EventType.Upgrade, null);
	}

	//---------------------------------
	public void OnEquip()
	{
		DoEvent(EventType.Equip, null);
	}

	//---------------------------------
	public void OnUnequip()
	{
		DoEvent(EventType.Unequip, null);
	}
}

} // namespace Quaretra
