/*
 * Builds a collapsible help menu entry whose child entries are created from parallel code and
 * title lists. SetItem instantiates one child per entry, joins each to the group's ToggleGroup,
 * turns one on and reports a child's code through the callback when it is switched on. Refresh
 * selects the first child again, and RefreshArrow turns the arrow to show open or closed.
 */
namespace Quaretra {
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HelpParentMenuItemView : View {

	public class Param : IDisposable {
		public List<short> codes = null;
		public List<string> childTitle = null;

		public short selectCode = 0;
		public string title = null;
		public int count = 0;

		public void Dispose()
		{
			codes = null;
			title = null;
			count = 0;
		}
	}

	public LayoutElement ChildItemGroup { get { return childItemGroup; } }

	[SerializeField] HelpChildMenuItemView helpChildItem = null;
	[SerializeField] LayoutElement childItemGroup = null;
	[SerializeField] Text title = null;
	[SerializeField] GameObject arrow = null;
	[SerializeField] Vector3 pressedRotation = new Vector3();

	public void Refresh()
	{
		for(int i = 0; i < childItemGroup.transform.childCount; i++)
		{
			if(i == 0)
				childItemGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = true;
			else
				childItemGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
	}

	public void RefreshArrow(bool isOn)
	{
		if(isOn)
			arrow.transform.localEulerAngles = pressedRotation;
		else
			arrow.transform.localEulerAngles = Vector3.zero;
	}

	public void SetItem(Param p, Action<int> callback = null)
	{
		title.text = p.title;

		List<HelpChildMenuItemView> childItem = new List<HelpChildMenuItemView>();

		// codes and childTitle must hold at least count entries, matched by index.
		for(int i = 0; i < p.count; i++)
		{
			GameObject childGo = GameObject.Instantiate(helpChildItem.gameObject);
			// The code is kept in the GameObject name and parsed back to an int when the toggle
			// fires.
			childGo.name = p.codes[i].ToString();
			childGo.transform.SetParent(childItemGroup.transform);
			childGo.transform.localPosition = Vector3.zero;
			childGo.transform.localScale = Vector3.one;

			HelpChildMenuItemView item = childGo.GetComponent<HelpChildMenuItemView>();
			childItem.Add(item);

			HelpChildMenuItemView.Param helpParam = new HelpChildMenuItemView.Param();
			helpParam.title = p.childTitle[i];

			item.Refresh(helpParam);

			item.ItemToggle.group = childItemGroup.GetComponent<ToggleGroup>();

			// The child whose code equals selectCode starts on; if no code matches, the first
			// child does.
			if(p.codes.Contains(p.selectCode))
			{
				if(p.codes[i] == p.selectCode)
					item.ItemToggle.isOn = true;
			}
			else
			{
				if(i == 0)
					item.ItemToggle.isOn = true;
			}

			item.ItemToggle.onValueChanged.RemoveAllListeners();
			item.ItemToggle.onValueChanged.AddListener((isOn) =>
			{
				// Only the toggle switching on reports, so turning another child on does not also
				// report the one turned off.
				if(isOn)
				{
					if(null != callback)
						callback(int.Parse(childGo.name));
				}
			});
		}

		// Each child takes 43 units of height: 4 children give 172.
		childItemGroup.preferredHeight = 43 * p.count;
	}
}
}
