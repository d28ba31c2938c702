/*
 * One album cell. It shows the album's large image loaded from a CDN path, and turns on a border
 * when its DataIndex equals the shared SelectedIndex. Each position update freezes an animator at
 * a matching frame, sets the cell's draw order from a depth curve and fades a box overlay. Button
 * clicks forward the cell to context.OnPressedCell.
 */
using System.Collections;
using Quaretra;
using Ext.Unity3D.Cdn;
using UnityEngine;
using UnityEngine.UI;

namespace FancyScrollViewExamples
{
    public class SelectMusicAlbumCellView : FancyScrollViewCell<AlbumDataWrapper.Data, FancySrollViewContext>
    {   
        [SerializeField] Animator animator = default;

        [SerializeField] RawImage image = default;

        [SerializeField] Image border = default;

        [SerializeField] Button button = default;

        [SerializeField] float borderTime;

        [SerializeField] Image box;

        static readonly int scrollTriggerHash = Animator.StringToHash("scroll");
        FancySrollViewContext context;

        /// <summary>
        /// 뎁스 애니메이션을 위한 변수
        /// </summary>
        public AnimationCurve depthCurve = new AnimationCurve(new Keyframe(0.3f, 0.0f), new Keyframe(0.5f, 1.0f), new Keyframe(0.7f, 0.0f));

        /// <summary>
        /// Last loaded image path, so UpdateContent reloads the texture only when the path changes.
        /// </summary>
        private WWWFile.DownloadPath imagePath;

        private int siblingIndex;

        ///<summary>
        ///박스 페이드에 대한 보정치 연산값
        ///</summary>
        private readonly float division_1 = 0.1f;
        /// <summary>
        /// Threshold and multiplier bands used by UpdatePosition to scale the box alpha.
        /// </summary>
        private readonly float division_2 = 0.25f;
        private readonly float multiply_1 = 1.45f;
        private readonly float multiply_2 = 1.5f;
        private readonly float multiply_3 = 1.6f;

        void Start()
        {
            var rect = (RectTransform)transform;

            // Stretches the cell to fill its parent and clears its offset before the first
            // position update.
            rect.anchorMax = Vector2.one;
            rect.anchorMin = Vector2.zero;
            rect.anchoredPosition3D = Vector3.zero;

            UpdatePosition(0);

            button.onClick.AddListener(OnPressedCell);
        }

        public override void SetContext(FancySrollViewContext context)
        {

            this.context = context;
        }

        public override void UpdateContent(AlbumDataWrapper.Data itemData)
        {
            if ((itemData != null) && (imagePath != itemData.ImageLargePath))
            {
                imagePath = itemData.ImageLargePath;

                image.SetCdnTexture(itemData.ImageLargePath);                
            }

            if (context != null)
            {
                // Border visibility follows the shared SelectedIndex, so each redraw moves the
                // border to the selected cell.
                bool isSelected = (context.SelectedIndex == DataIndex);
                border.gameObject.SetActive(isSelected);
            }
        }
        
        IEnumerator WaitAnim(System.Action Callback)
        {
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the callback back.
            yield return new WaitForSeconds(borderTime);

            Callback?.Invoke();
        }

        public override void UpdatePosition(float position)
        {
            // Plays the "scroll" state at normalized time equal to position; the animator speed is
            // set to 0 below, so the pose stays at that frame.
            animator.Play(scrollTriggerHash,-1,position);

            // Folds the position so both sides mirror: 0.8 becomes 0.2 and is treated like 0.2.
            if (position > 0.5f)
            {
                position = 1.0f - position;
            }
                        
            var parent = image.transform.parent;
                        
            float t = depthCurve.Evaluate(position);

            // The curve peaks at 1 in the middle, so the centre cell gets sibling index 9 and
            // cells near the edges get lower ones; t of 0.5 gives 4.
            int index = ((int)(t * 9));

            // Examples: t=0.6 gives 0.35, which is at least 0.25, so ×1.6 = 0.56. t=0.8 gives
            // 0.15, so ×1.5 = 0.225. t=0.9 gives 0.05, so ×1.45 = 0.0725. t=1 goes below 0 and is
            // clamped to 0.
            float _b = 0.95f - t;

            if(_b <= 0)
            {
                _b = 0;
            }
            else if(_b <= division_1)
            {
                _b *= multiply_1;
            }
            else if(_b < division_2)
            {
                _b *= multiply_2;
            }
            else if (_b >= division_2)
            {
                _b *= multiply_3;
            }

            box.canvasRenderer.SetAlpha(_b);

            parent.SetSiblingIndex(index);

            animator.speed = 0;
        }

        void OnPressedCell()
        {
            // Clicks before SetContext are ignored.
            if (context != null)
            {
                context.OnPressedCell(this);
            }
        }
    }
}
