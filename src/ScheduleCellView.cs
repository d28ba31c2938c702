/*
 * Draws one schedule or mission row in an EnhancedScroller. SetData fills the icon, name,
 * description, progress gauge, experience and reward product, then shows the single control that
 * fits the status: shortcut, receive, the buy block, or the completion animation. All three
 * buttons report presses through one callback, which receives this cell's GameObject, so the
 * handler must tell from the cell which row and state were pressed.
 */
namespace Quaretra {
	using UnityEngine;
	using UnityEngine.UI;
	using EnhancedUI;
	using EnhancedUI.EnhancedScroller;
	using Ext.Unity3D;
	using Ext.Unity3D.UI;
	using Ext.String;
	using System;

	public class ScheduleCellView :
		EnhancedScrollerCellView {
		public class Param {
			public short type;
			public string name;
			public string description;
			public int value;
			public int valueMax;
			public string expHeader;
			public int exp;
			public ProductView.Param productParam;
			public ScheduleStatus status;
			public string btnShortcutString;
			public string btnReceiveString;
			public string btnBuyString;
			public int price;
			public bool isAnimation;
		}

		[SerializeField]
		private Image icon;
		[SerializeField]
		private SpritesComponent iconSprites;
		[SerializeField]
		private Text name;
		[SerializeField]
		private FlowTitle description;
		[SerializeField]
		private Image gaugeBar;
		[SerializeField]
		private Text number;
		[SerializeField]
		private Text expHeader;
		[SerializeField]
		private Text exp;
		[SerializeField]
		private ProductView rewardProduct;
		[SerializeField]
		private ExpandButton btnShortcut;
		[SerializeField]
		private ExpandButton btnReceive;
		[SerializeField]
		private Image addSchedule;
		[SerializeField]
		private ExpandButton btnBuy;
		[SerializeField]
		private Animation completeAnim;

		private bool isInstantiate;

		public void SetData(Param param, Action<GameObject> callback) {
			// The type value picks the icon sprite directly by index.
			this.icon.sprite = this.iconSprites.GetSprite(param.type);
			name.text = param.name;
			description.SetText(param.description);

			var value = param.value.ToCommaSeparatedStringI();
			var max = param.valueMax.ToCommaSeparatedStringI();
			// The fill is value over valueMax as floats, so 30 of 120 fills a quarter of the bar,
			// and the label reads 30/120 with comma grouping.
			this.gaugeBar.fillAmount = ((float)param.value) / ((float)param.valueMax);
			this.number.text = string.Format("{0}/{1}", value, max);

			this.expHeader.text = param.expHeader;
			this.exp.text = param.exp.ToCommaSeparatedStringI();
			this.rewardProduct.Refresh(param.productParam);

			// Every status control is hidden first, so a recycled cell shows only the control for
			// its current status.
			this.btnShortcut.gameObject.SetActive(false);
			this.btnReceive.gameObject.SetActive(false);
			this.addSchedule.gameObject.SetActive(false);
			this.completeAnim.gameObject.SetActive(false);

			// A status not listed below leaves all four controls hidden.
			switch(param.status) {
			case ScheduleStatus.PROGRESS:
				this.btnShortcut.gameObject.SetActive(true);
				this.btnShortcut.Text = param.btnShortcutString;
				break;
			case ScheduleStatus.BEFORE_REWARD:
				this.btnReceive.gameObject.SetActive(true);
				this.btnReceive.Text = param.btnReceiveString;
				break;
			// Only the buy container is shown here; the buy button's label and price are filled
			// in, but the button itself is not toggled.
			case ScheduleStatus.BEFORE_PAYMENT:
				this.addSchedule.gameObject.SetActive(true);
				this.btnBuy.Text = param.btnBuyString;
				this.btnBuy.Price = param.price.ToCommaSeparatedStringI();
				break;
			case ScheduleStatus.COMPLETE:
				this.completeAnim.gameObject.SetActive(true);
				// The completion object is visible for every complete row, but its animation is
				// forced to play only when isAnimation is set.
				if (param.isAnimation) {
					this.completeAnim.ForcePlay();
				}
				break;
			}
			// The display fields above are refreshed on every call, even when the listener setup
			// below is skipped.
			if (this.isInstantiate) {
				return;
			}

			this.isInstantiate = false;
			// Each button's listeners are cleared before one is added, so a press invokes only the
			// callback from the latest call that reached this point.
			this.btnShortcut.onClick.RemoveAllListeners();
			this.btnShortcut.onClick.AddListener(() => {
				if(callback != null)
					callback(this.gameObject);
			});
			this.btnReceive.onClick.RemoveAllListeners();
			this.btnReceive.onClick.AddListener(() => {
				if(callback != null)
					callback(this.gameObject);
			});
			this.btnBuy.onClick.RemoveAllListeners();
			this.btnBuy.onClick.AddListener(() => {
				if(callback != null)
					callback(this.gameObject);
			});
		}
	}
}
