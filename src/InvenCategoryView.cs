/*
 * Drives a category drop-down. The select button toggles a panel that holds the "all" and "album"
 * choices, and each tap is passed to DoEvent as a TouchEvent with no payload. SelectAll and
 * SelectAlbum close the panel and copy the chosen button's label onto the select button, so
 * Initialize must set those labels first.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
public class InvenCategoryView : View
{
	public enum TouchEvent
	{
		Expand,
		All,
		Album,
		Select
	}

	[SerializeField]
	private GameObject expand;

	[SerializeField]
	private ExpandButton btnAll;
	[SerializeField]
	private ExpandButton btnAlbum;
	[SerializeField]
	private ExpandButton btnSelect;


	//================================
	// 구현
	//================================

	public void Initialize(string albumText, string allText)
	{
		btnAlbum.Text = albumText;
		btnAll.Text = allText;
	}

	//--------------------------------
	public void SelectAll()
	{
		// Closing the panel here means that picking a category also dismisses the drop-down.
		expand.SetActive(false);
		btnSelect.Text = btnAll.Text;
	}

	//--------------------------------
	public void SelectAlbum()
	{
		expand.SetActive(false);
		btnSelect.Text = btnAlbum.Text;
	}

	//================================
	// 터치 이벤트
	//================================

	public void OnExpand()
	{
		expand.SetActive(false);
		DoEvent(TouchEvent.Expand, null);
	}

	//--------------------------------
	public void OnAll()
	{
		DoEvent(TouchEvent.All, null);
	}

	//--------------------------------
	public void OnAlbum()
	{
		DoEvent(TouchEvent.Album, null);
	}

	//--------------------------------
	public void OnSelect()
	{
		// Toggles the panel, so a second tap on the select button closes it again.
		expand.SetActive(!expand.activeSelf);
		DoEvent(TouchEvent.Select, null);
	}
}

} // namespace Quaretra
