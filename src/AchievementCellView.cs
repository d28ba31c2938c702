using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One achievement row: name, description, progress, the reward and the receive button.
	/// </summary>
	public class AchievementCellView : View
	{
		public class Param
		{
			public short type;
			public string name;
			public string description;
			public long value;
			public long valueMax;
			public ProductView.Param productParam;
			public bool isReceive;
			public bool isCompleted;
			public string btnReceiveString;
		}
		#region EDITOR
		[SerializeField] Text nameText;
		[SerializeField] Text description;
		[SerializeField] Image gauge;
		[SerializeField] Text value;
		[SerializeField] ProductView product;
		[SerializeField] ExpandButton btnReceive;
		[SerializeField] GameObject completed;
		#endregion

		public ExpandButton BtnReceive { get { return btnReceive; } }

		/// <summary>
		/// Receive is enabled only while the reward can be received; a completed achievement
		/// shows its mark instead.
		/// </summary>
		public void Refresh(Param param)
		{
			nameText.text = param.name;
			description.text = param.description;
			gauge.fillAmount = 0 < param.valueMax ? Mathf.Clamp01((float)param.value / param.valueMax) : 0f;
			value.text = string.Format("{0}/{1}", param.value, param.valueMax);
			product.Refresh(param.productParam);
			btnReceive.Text = param.btnReceiveString;
			btnReceive.interactable = param.isReceive;
			btnReceive.gameObject.SetActive(!param.isCompleted);
			completed.SetActive(param.isCompleted);
		}
	}
}
