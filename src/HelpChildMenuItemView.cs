/*
 * Menu entry with a toggle and a title set from Param.
 */
namespace Quaretra {
using UnityEngine;
using UnityEngine.UI;

public class HelpChildMenuItemView : View {

	public class Param : System.IDisposable {
		public string title = null;

		public void Dispose()
		{
			title = null;
		}
	}

	public Toggle ItemToggle { get {return itemToggle;} }

	[SerializeField] Toggle itemToggle = null;
	[SerializeField] Text title = null;

	void Awake()
	{

	}

	public void Refresh(Param p)
	{
		// p must not be null.
		title.text = p.title;
	}
}
}
