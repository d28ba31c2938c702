/*
 * Runs the card reward sequence. OnBuild shuffles the card list, finds the highest previous grade
 * and then either opens the normal or premium pack view for pack categories or goes straight to
 * the first batch. OnNext is the shared step that moves the sequence forward. While a pack view is
 * looping it passes the touch to that view. Otherwise it lays out up to ten cards through
 * ShowCardAppearLayout, or calls Ok once every card has been assigned. Each batch reuses the
 * buffers array. OnTask reveals the cards one by one and waits until all of them report completion
 * before CompleteLayout sets the buttons, while special-grade turns pause the layout through
 * OnSpecialTask.
 */
using Quaretra;
using Ext;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 카드 얻기 팝업
    /// </summary>
    public class CardGetPopup : Popup
    {
        /// <summary>
        /// OnBuild shuffles unitParams in place, so after the popup is built the list object holds
        /// a different order. An itemSpriteIndex of -1 means there is no pack to open.
        /// </summary>
        public class Param : Popup.Param
        {
            // labels
            public string skipText;
            public string touchPackText;
            public string touchCardText;
            public string btnNextText;
            public string btnEquipText;
            public string btnInfoText;

            // params
            public ItemCategory itemType;
            public int itemSpriteIndex;
            public List<AppearCardUnitView.Param> unitParams;
            public bool isAutoEquip;
        }

        /// <summary>
        /// Each Layout is one arrangement for one batch size. Entry i of rectTransforms hosts
        /// buffers[i]. touchY is the vertical position of the touch hint, and interval is the delay
        /// in scaled seconds between card reveals.
        /// </summary>
        [Serializable]
        public class Layout
        {
            public GameObject gameObject;
            public float touchY;
            public float interval;
            public List<RectTransform> rectTransforms;
        }

        /// <summary>
        /// PackType chooses the background sprite. It also decides which pack view OnNext passes
        /// touches to. Sheet has no pack view.
        /// </summary>
        public enum PackType
        {
            Sheet,
            Normal,
            Premium,
        }

        public enum EventType
        {
            Equip,
        }

        [SerializeField]
        private Image background;

        [SerializeField]
        private SpritesComponent backgroundSprites;

        [SerializeField]
        private OpenCardPackView packNormal;

        [SerializeField]
        private OpenCardPackView packPremium;

        [SerializeField]
        private RectTransform bufferBase;

        /// <summary>
        /// These card views are reused for every batch. Slot i of every layout uses buffers[i], so
        /// this array needs at least as many entries as the largest layout has rectTransforms.
        /// </summary>
        [SerializeField]
        private AppearCardUnitView[] buffers;

        /// <summary>
        /// Number of random shuffle passes that are applied to unitParams.
        /// </summary>
        [SerializeField]
        private int shuffleCount = 5;

        /// <summary>
        /// Layouts are indexed by batch size minus one, and a batch holds 1 to 10 cards, so a full
        /// batch of ten reads layouts[9].
        /// </summary>
        [SerializeField]
        private List<Layout> layouts;

        [SerializeField]
        private Text touch;

        [SerializeField]
        private ExpandButton btnSkip;

        [SerializeField]
        private ExpandButton btnInfo;

        [SerializeField]
        private ExpandButton btnEquip;

        [SerializeField]
        private CardLargeView specialCard;

        [SerializeField]
        private AnimationClips specialAnimR;

        [SerializeField]
        private RectTransform specialR;

        [SerializeField]
        private AnimationClips specialAnimS;

        [SerializeField]
        private RectTransform specialS;

        private PackType packType;
        /// <summary>
        /// Index of the next unitParams entry to hand out. It advances once for each card placed in
        /// a slot.
        /// </summary>
        private int currentIndex;
        private int maxCount;
        /// <summary>
        /// Layout of the batch now on screen. OnInfo and OnSkip read it, so they need a batch to
        /// have been shown first.
        /// </summary>
        private Layout selectedLayout;
        private bool isLoaded;
        /// <summary>
        /// Set by OnSkip and read by OnTask's cancel signal. This stops the reveal coroutine so
        /// that OnSkip alone calls CompleteLayout for that batch.
        /// </summary>
        private bool isSkip;
        private bool isInfo;

        /// <summary>
        /// True while some cards have not yet been assigned to a slot. It chooses between showing
        /// the next batch and finishing.
        /// </summary>
        private bool IsNext
        {
            get { return currentIndex < maxCount; }
        }

        #region
        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;
            currentIndex = 0;
            maxCount = p.unitParams.Count;
            touch.text = p.touchCardText;
            btnSkip.Text = p.skipText;
            btnInfo.Text = p.btnInfoText;
            btnEquip.Text = p.btnEquipText;

            // Each pass swaps every entry with a random entry at or before it, which mixes the
            // order in place.
            for (var i = 0; i < shuffleCount; ++i)
            {
                // One pass of a Fisher–Yates shuffle. Random.Range with int bounds excludes the
                // upper bound, so j + 1 lets k equal j. For three items, j = 2 picks k from 0..2,
                // then j = 1 picks k from 0..1.
                for (var j = p.unitParams.Count - 1; j > 0; --j)
                {
                    var k = UnityEngine.Random.Range(0, j + 1);
                    var tmp = p.unitParams[j];
                    p.unitParams[j] = p.unitParams[k];
                    p.unitParams[k] = tmp;
                }
            }

            // Takes the highest gradePrev among the non-null cards by enum order, starting from C.
            // The pack view's Open call receives it.
            var grade = CardGrade.C;
            for (var i = 0; i < p.unitParams.Count; ++i)
            {
                var unitParam = p.unitParams[i];
                if (unitParam == null)
                    continue;

                if (grade < unitParam.gradePrev)
                    grade = unitParam.gradePrev;
            }

            HideAll();
            // When a pack applies, the pack view later calls OnNext as its callback. Without a
            // pack, OnNext(false) starts the first batch at once and skips the select sound.
            if (p.itemSpriteIndex != -1)
            {
                switch (p.itemType)
                {
                    case ItemCategory.CardPackSign:
                    case ItemCategory.CardPackPrism:
                    case ItemCategory.CardPackNormal:
                        background.sprite = backgroundSprites.GetSprite(PackType.Normal);
                        packType = PackType.Normal;
                        packNormal.Open(OnNext, p.itemSpriteIndex, p.touchPackText, grade, () => PlaySound(SoundType.OpenNormalCard));
                        break;

                    case ItemCategory.CardPackRuby:
                    case ItemCategory.CardPackPremium:
                        background.sprite = backgroundSprites.GetSprite(PackType.Premium);
                        packType = PackType.Premium;
                        packPremium.Open(OnNext, p.itemSpriteIndex, p.touchPackText, grade, () => PlaySound(SoundType.OpenPremiumCard));
                        break;
                }
            }
            else
            {
                background.sprite = backgroundSprites.GetSprite(PackType.Sheet);
                packType = PackType.Sheet;
                OnNext(false);
            }
        }

        /// <summary>
        /// Toggles the info overlay on every buffer that has a slot in the current layout. Null
        /// slots and null buffers are passed over.
        /// </summary>
        public void OnInfo()
        {
            PlaySound(SoundType.Small);

            isInfo = !isInfo;
            for (var i = 0; i < selectedLayout.rectTransforms.Count; ++i)
            {
                var rectTransform = selectedLayout.rectTransforms[i];
                if (rectTransform == null)
                    continue;

                var buffer = buffers[i];
                if (buffer == null)
                    continue;

                buffer.InfoVisible = isInfo;
            }
        }

        /// <summary>
        /// Disabling the button means this button can raise the Equip event only once.
        /// </summary>
        public void OnEquip()
        {
            PlaySound(SoundType.Equip);
            DoEvent(EventType.Equip);
            btnEquip.interactable = false;
        }

        /// <summary>
        /// isSkip is set before the loop so that OnTask stops at its next cancel check. Each active
        /// buffer then jumps to its finished state, and the buttons are set at once.
        /// </summary>
        public void OnSkip()
        {
            PlaySound(SoundType.Select);

            isSkip = true;
            for (var i = 0; i < selectedLayout.rectTransforms.Count; ++i)
            {
                var rectTransform = selectedLayout.rectTransforms[i];
                if (rectTransform == null)
                    continue;

                var buffer = buffers[i];
                if (buffer == null)
                    continue;

                buffer.Skip();
            }

            CompleteLayout();
        }

        /// <summary>
        /// While the pack view reports IsLoop, every call goes to the pack instead. After that,
        /// each call shows the next batch or closes the popup.
        /// </summary>
        public void OnNext(bool isPlaySound)
        {
            if (isPlaySound)
            {
                PlaySound(SoundType.Select);
            }

            OpenCardPackView packView = null;
            switch (packType)
            {
                case PackType.Normal: packView = packNormal; break;
                case PackType.Premium: packView = packPremium; break;
            }

            if (packView != null && packView.IsLoop)
            {
                packView.OnTouch();
                return;
            }

            if (IsNext)
            {
                // Batch size is capped at ten. For example, 23 cards give batches of 10, 10 and 3,
                // which use layouts[9], layouts[9] and layouts[2].
                var count = Mathf.Clamp(maxCount - currentIndex, 0, 10);
                if (count > 0)
                {
                    ShowCardAppearLayout(count - 1);
                }                
            }
            else
            {
                Ok();
            }            
        }

        /// <summary>
        /// Putting the buffers back under bufferBase detaches them from the previous layout's slots
        /// before the next layout claims them.
        /// </summary>
        private void HideAll()
        {
            packNormal.Close();
            packPremium.Close();

            for (var i = 0; i < buffers.Length; ++i)
            {
                var buffer = buffers[i];
                if (buffer == null)
                    continue;

                buffer.CachedTransform.SetParent(bufferBase);
                buffer.Hide();
            }

            touch.gameObject.SetActive(false);
            btnSkip.gameObject.SetActive(false);
            btnOk.gameObject.SetActive(false);
            btnInfo.gameObject.SetActive(false);
            btnEquip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called once a batch is fully revealed, either by OnTask or by OnSkip. The OK label reads
        /// the next-batch text while cards remain and the OK text on the last batch.
        /// </summary>
        private void CompleteLayout()
        {
            var p = (Param)paramBuffer;

            touch.gameObject.SetActive(false);
            btnSkip.gameObject.SetActive(false);
            btnOk.gameObject.SetActive(true);
            btnOk.Text = IsNext ? p.btnNextText : p.btnOkText;
            btnInfo.gameObject.SetActive(true);

            // If more batches follow, OK and Info sit side by side and equip stays hidden.
            if (IsNext)
            {
                btnOk.CachedRectTransform.SetAnchoredPositionX(-105f);
                btnInfo.CachedRectTransform.SetAnchoredPositionX(105f);
                btnEquip.gameObject.SetActive(false);
            }
            else if (p.isAutoEquip)
            {
                // With auto equip, the last batch raises the Equip event directly and never shows
                // the equip button.
                btnOk.CachedRectTransform.SetAnchoredPositionX(-105f);
                btnInfo.CachedRectTransform.SetAnchoredPositionX(105f);
                btnEquip.gameObject.SetActive(false);
                DoEvent(EventType.Equip);
            }
            else
            {
                // On the last batch without auto equip, OK is centred, Info moves to 210 and the
                // equip button is shown.
                btnOk.CachedRectTransform.SetAnchoredPositionX(0f);
                btnInfo.CachedRectTransform.SetAnchoredPositionX(210f);
                btnEquip.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// index is the batch size minus one. Each slot takes the buffer with the same index and
        /// the next shuffled card. The card stays inactive until OnTask calls Appear on it.
        /// </summary>
        private void ShowCardAppearLayout(int index)
        {
            var p = (Param)paramBuffer;

            HideAll();
            btnSkip.gameObject.SetActive(true);

            selectedLayout = layouts[index];
            isSkip = false;
            isInfo = false;
            for (var i = 0; i < selectedLayout.rectTransforms.Count; ++i)
            {
                var rectTransform = selectedLayout.rectTransforms[i];
                if (rectTransform == null)
                    continue;

                var unit = buffers[i];
                if (unit == null)
                    continue;

                unit.CachedTransform.SetParent(rectTransform);
                unit.CachedTransform.localPosition = Vector3.zero;
                unit.CachedTransform.localScale = Vector3.one;
                unit.gameObject.SetActive(false);
                // currentIndex++ uses up one card for each filled slot, so after the loop it has
                // advanced by the number of slots filled.
                unit.Ready(p.unitParams[currentIndex++], (soundType, cardParam) =>
                {
                    PlaySound(soundType);
                    // The unit reports a CardTurnR or CardTurnS sound when it turns a special
                    // card. That starts a separate full-screen sequence for that card, and the
                    // other sounds are only played.
                    if (soundType == SoundType.CardTurnR)
                    {
                        CoroutineTaskManager.AddTask(OnSpecialTask(selectedLayout, specialR, specialAnimR, cardParam, unit));
                    }
                    else if (soundType == SoundType.CardTurnS)
                    {
                        CoroutineTaskManager.AddTask(OnSpecialTask(selectedLayout, specialS, specialAnimS, cardParam, unit));
                    }                    
                });
            }

            CoroutineTaskManager.AddTask(OnTask(selectedLayout));
        }

        /// <summary>
        /// Hides the layout and shows the special panel. The large card appears when the
        /// animation's event fires. The coroutine then polls each frame until the clip stops
        /// playing, restores the layout, touch hint and skip button, and calls Complete on the unit
        /// that triggered it. It ends early if the popup is destroyed.
        /// </summary>
        private IEnumerator OnSpecialTask(Layout layout, RectTransform special, AnimationClips anim, AppearCardUnitView.Param param, AppearCardUnitView unit)
        {
            layout.gameObject.SetActive(false);
            special.gameObject.SetActive(true);

            // Clearing the listeners first stops handlers left by earlier special cards from also
            // refreshing specialCard with their own card data.
            anim.RemoveAllEvents();
            anim.EventListener += idx =>
            {
                specialCard.gameObject.SetActive(true);
                specialCard.Refresh(param.cardParam);
            };

            btnSkip.gameObject.SetActive(false);
            touch.gameObject.SetActive(false);

            // Unity's overloaded == makes a destroyed component compare equal to null, so the
            // signal cancels once the popup is gone.
            var signal = new CancellableSignal(() => this == null);
            yield return null;
            if (signal.IsCanceled())
                yield break;

            while (true)
            {
                yield return null;
                if (signal.IsCanceled())
                    yield break;
                if (!anim.Ani.isPlaying)
                    break;
            }

            specialCard.gameObject.SetActive(false);
            btnSkip.gameObject.SetActive(true);
            touch.gameObject.SetActive(true);
            layout.gameObject.SetActive(true);
            special.gameObject.SetActive(false);
            unit.Complete();
        }

        /// <summary>
        /// Waits 0.2 realtime seconds, then reveals each slot's buffer with layout.interval between
        /// reveals. It then shows the touch hint at touchY and polls each frame until the buffers
        /// in the slot range report IsCompleted, after which it calls CompleteLayout. isSkip
        /// cancels it at any yield.
        /// </summary>
        private IEnumerator OnTask(Layout layout)
        {
            // A single WaitForSeconds instance is reused for every reveal. It runs on scaled time,
            // unlike the initial realtime wait.
            var wait = new WaitForSeconds(layout.interval);
            var signal = new CancellableSignal(() => isSkip);

            yield return new WaitForSecondsRealtime(0.2f);
            if (signal.IsCanceled())
                yield break;

            for (var i = 0; i < layout.rectTransforms.Count; ++i)
            {
                var item = buffers[i];
                if (item == null)
                    continue;

                yield return wait;
                if (signal.IsCanceled())
                    yield break;

                PlaySound(SoundType.ReceiveCard);
                item.Appear();
            }

            if (touch != null)
            {
                touch.gameObject.SetActive(true);
                touch.rectTransform.SetAnchoredPositionY(layout.touchY);
            }

            // The count is rebuilt from zero every frame. Null buffers never count, so the loop
            // ends only when every slot index has a non-null completed buffer.
            var completedIndex = 0;
            while (completedIndex < layout.rectTransforms.Count)
            {
                completedIndex = 0;
                for (var i = 0; i < layout.rectTransforms.Count; ++i)
                {
                    var item = buffers[i];
                    if (item == null)
                        continue;

                    if (item.IsCompleted)
                        ++completedIndex;
                }

                yield return null;
                if (signal.IsCanceled())
                    yield break;
            }
            
            CompleteLayout();
        }
        #endregion
    }
}
