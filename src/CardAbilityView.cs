/*
 * Shows a card's score and energy, each with an optional bonus label.
 */
using Ext;
using Ext.Unity3D;
using Ext.Unity3D.UI;


using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class CardAbilityView : View
	{
		public class Param
		{			
			public int score;
			public int scorePlus;
			public int energy;
			public int energyPlus;

			public Param() {}
		}
		#region EDITOR
		[SerializeField] Text score;
		[SerializeField] Text scorePlus;
		[SerializeField] Text energy;
		[SerializeField] Text energyPlus;
		#endregion

		/// <summary>
		/// Param must not be null. A bonus label may be left unassigned in the prefab; one that is
		/// set shows only for a positive bonus, so scorePlus 5 gives "+ 5" while 0 hides the label.
		/// </summary>
		public void Refresh(Param param)
		{

			score.text = param.score.ToString();
			energy.text = param.energy.ToString();
			if (scorePlus != null) {
				if (0 < param.scorePlus) {
					scorePlus.gameObject.SetActive (true);
					scorePlus.text = string.Format ("+ {0}", param.scorePlus);
				} else {
					scorePlus.gameObject.SetActive (false);
				}
			}
			if (energyPlus != null) {
				if (0 < param.energyPlus) {
					energyPlus.gameObject.SetActive (true);
					energyPlus.text = string.Format ("+ {0}", param.energyPlus);
				} else {
					energyPlus.gameObject.SetActive (false);
				}
			}
		}
	}
}
