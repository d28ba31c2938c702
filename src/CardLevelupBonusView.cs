/*
 * Shows one card level-up bonus slot in one of two states. With a bonus it shows a sprite for the
 * intensify type, an optional plus text placed just right of that sprite, and the number in its
 * first color. Without one it shows an empty marker and the number in its second color. Refresh
 * must run after the serialized fields are wired, and it reads index 0 and 1 of both color arrays.
 */
using Ext.Unity3D;

namespace Quaretra
{
    public class CardLevelupBonusView : View
    {
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text number;
        [UnityEngine.SerializeField]
        UnityEngine.Color32[] numberColors;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Image image;
        [UnityEngine.SerializeField]
        Ext.Unity3D.UI.SpritesComponent imageSprits;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text plus;
        [UnityEngine.SerializeField]
        UnityEngine.Color32[] plusColors;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Image empty;
        [UnityEngine.SerializeField]
        float interval;

        /// <summary>
        /// 레벨 업 보너스
        /// </summary>
        public class Param
        {
            /// <summary>
            /// Chooses both the sprite and which plusColors entry styles the plus text.
            /// </summary>
            public CardIntensifyType type;
            public string plusText;
        }

        /// <summary>
        /// 정보 갱신
        /// </summary>
        /// <param name="param"></param>
        public void Refresh(Param param)
        {
            // A null param means no bonus, which shows the empty marker.
            if (param != null)
            {
                number.color = numberColors[0];

                image.gameObject.SetActive(true);
                image.sprite = imageSprits.GetSprite(param.type);
                // Resizes the image to its sprite, so the width that ResetPosition reads below
                // matches the sprite just set.
                image.SetNativeSize();

                plus.gameObject.SetActive(true);
                // GOOD clears the text and keeps the previous color. PERFECT and SUPER_PERFECT use
                // plusColors 0 and 1. Any other type leaves the text and color from the last call.
                switch (param.type)
                {
                    case CardIntensifyType.GOOD:
                        plus.text = string.Empty;
                        break;
                    case CardIntensifyType.PERFECT:
                        plus.color = plusColors[0];
                        plus.text = param.plusText;
                        break;
                    case CardIntensifyType.SUPER_PERFECT:
                        plus.color = plusColors[1];
                        plus.text = param.plusText;
                        break;
                }

                // Runs after SetNativeSize so the plus text follows the new width.
                ResetPosition();

                empty.gameObject.SetActive(false);
            }
            else
            {
                number.color = numberColors[1];

                image.gameObject.SetActive(false);

                plus.gameObject.SetActive(false);

                empty.gameObject.SetActive(true);
            }
        }

        void ResetPosition()
        {
            // For an image at x 10 with width 40 and interval 5, the plus text goes to x 55. The
            // sum assumes both rects share a parent space and anchors.
            float anchoredX = image.rectTransform.anchoredPosition.x;
            anchoredX += image.rectTransform.sizeDelta.x;
            anchoredX += interval;
            plus.rectTransform.SetAnchoredPositionX(anchoredX);
        }
    }
}
