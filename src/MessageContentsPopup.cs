/*
 * Builds a message detail popup whose scroll content height is a running sum. The sum starts at
 * startPosition and adds an optional downloaded image, the message texts and the paddings. OnBuild
 * places the image and pushes the message block below it. It then shows either the receipt button
 * or the confirm button. Receipt and image clicks go back through the Params callbacks together
 * with this popup, and ReceiptComplete then disables the receipt button.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;
using Ext.Unity3D;
using Ext.Unity3D.UI;

namespace Quaretra {
	public class MessageContentsPopup : MessagePopup {

		[SerializeField]
		private ExpandButton btnReceipt;
		[SerializeField]
		private ExpandButton btnConfirm;

		[SerializeField]
		private float startPosition;
		[SerializeField]
		private float imagePadding;
		[SerializeField]
		private float messagePadding;
		[SerializeField]
		private float bottomPadding;

		private bool isActiveScroll;

		[SerializeField]
		protected GameObject imageBase;
		[SerializeField]
		protected RawImage image;
		[SerializeField]
		private ScrollRect scroll;
		[SerializeField]
		private RectTransform scrollTransform;

		public enum GiftType{
			RHYTHM_POINT,
			HEADPHONE,
			CARD_PACK_PREMIUM,
		}

		public class Params : MessagePopup.Param{
			public WWWFile.DownloadPath imageDownloadPath;
			public Uri imageURI;
			public DateTime expiredTime;
			public long objectID;
			public bool isReceipt;
			public string receiptText;
			public string confirmText;
			public bool isGift;
			public GiftType giftType;
			public int quantity;
			public Action<long,MessageContentsPopup> OnClickedReceiptHandler;
			public Action<Uri,MessageContentsPopup> OnClickedImageHandler;
			public Params() {}
		}

		public bool ImageVisible {
			get {
				// Casting to UnityEngine.Object makes the null test use Unity's destroyed-object
				// check, so an unassigned or destroyed imageBase reads as hidden.
				return null != (UnityEngine.Object)imageBase ? imageBase.activeSelf : false;
			}
			set {
				if (null != (UnityEngine.Object)imageBase ) {
					imageBase.SetActive (value);
				}
			}
		}

		public Texture ImageTexture {
			get {
				return null != (UnityEngine.Object)image ? (Texture)image.texture : null;
			}
			set {
				if( null != (UnityEngine.Object)image ){
					image.texture = value;
				}
			}
		}

		protected override void OnBuild ()
		{
			base.OnBuild ();

			var p = (Params)paramBuffer;
			var contentsHeight = startPosition;
			// 시작은, 이미지 유무 
			ImageVisible = false;
			// An image is placed only when the path has both a URL and a file path. Otherwise 7 is
			// taken off the starting height instead.
			if(p.imageDownloadPath != null &&
				!string.IsNullOrEmpty(WWWFile_DownloadPathExternalInterface.Url(p.imageDownloadPath)) &&
				!string.IsNullOrEmpty(WWWFile_DownloadPathExternalInterface.FilePath(p.imageDownloadPath)))
			{
				UpdateImage(p.imageDownloadPath, ref contentsHeight);
			}else{
				contentsHeight -= 7;
			}

			// 메세지 높이
			for (var i = 0; i < messages.Length; i++) {
				contentsHeight+=messages[i].preferredHeight;
			}
			// messagePadding is added only when the single p.message is non-empty, not for entries
			// in p.messages.
			if(!string.IsNullOrEmpty(p.message)){
				contentsHeight+=messagePadding;
			}

			// 버튼 overwrite
			if(!string.IsNullOrEmpty(p.receiptText)){
				btnReceipt.Text = p.receiptText;
			}
			btnConfirm.Text = p.confirmText;

			btnReceipt.gameObject.SetActive (p.isReceipt);
			btnConfirm.gameObject.SetActive (!p.isReceipt);
			//버튼 높이
			contentsHeight += bottomPadding;

			// 최종 사이즈
			scroll.content.SetSizeDeltaHeight (contentsHeight);

			// 팝업 사이즈
			if ( contentsHeight > 440f )
			{
				// Content taller than the 440-high view narrows it to 782 and shifts it 9 left.
				// For example, a height of 500 takes this branch and 440 does not.
				scrollTransform.SetAnchoredPositionX (-9f);
				scrollTransform.SetSize (new Vector2 (782f, 440f));
			}
			else
			{
				scrollTransform.SetAnchoredPositionX (0f);
				scrollTransform.SetSize (new Vector2 (800f, 440f));
			}
		}

		/// <summary>
		/// Updates the image.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="contentsHeight">Contents height.</param>
		private void UpdateImage(WWWFile.DownloadPath path,ref float contentsHeight){
			// The callback only makes the image visible. The layout below uses the RawImage's
			// current rect height at once, without waiting for the texture.
			WWWManaged.SetCdnTexture (image, path, null, (succed) => {
				ImageVisible = true;
			}, true, true, null);
			// For example, an image 300 high with imagePadding 20 moves messageBase down by 320
			// and adds 320 to contentsHeight.
			var padding = image.rectTransform.GetHeight () + imagePadding;
			var newPos = messageBase.anchoredPosition;
			newPos.y -= padding;
			messageBase.anchoredPosition = newPos;
			contentsHeight += padding;
		}
  
		#region Event

		public void OnConfirm()
		{
			PlaySound (Popup.SoundType.Select);
			Close ();
		}

		public void OnClickedReceipt(){
			var p = (Params)paramBuffer;
			if (p.OnClickedReceiptHandler != null) {
				p.OnClickedReceiptHandler.Invoke (p.objectID, this);
			}

		}

		public void OnClickedImage () {
			var p = (Params)paramBuffer;
			// Without an imageURI the click does nothing, even when a handler is set.
			if (null == p.imageURI) {
				return;
			}
			if (p.OnClickedImageHandler != null) {
				p.OnClickedImageHandler.Invoke (p.imageURI, this);
			}
		}

		public void ReceiptComplete()
		{
			btnReceipt.interactable = false;
		}
		#endregion
	}
}
