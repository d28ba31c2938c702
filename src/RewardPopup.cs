/*
 * Shows a single reward. OnBuild hides all six icon objects, writes the quantity with a leading
 * plus sign and plays the reward sound. It then re-enables only the icon that matches Param.type.
 */
using Ext.String;
using Mina.Wrapper;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class RewardPopup : Popup
    {
        public enum TYPE
        {
            Ruby,
            Diamond,
            RhythmPoint,
            Headphone,
            PassTicket,
            Exp,// ScorePoint
        }

        #region SubClass
        public class Param : Popup.Param
        {
            /// <summary>
            /// Selects which icon shows; a value outside TYPE leaves every icon hidden.
            /// </summary>
            public TYPE type;
            public int quantity;
        }
        #endregion

        #region Fields
        [SerializeField]
        private RectTransform ruby;

        [SerializeField]
        private RectTransform diamond;

        [SerializeField]
        private RectTransform rhythmPoint;

        [SerializeField]
        private RectTransform headphone;

        [SerializeField]
        private RectTransform passTicket;

        [SerializeField]
        private RectTransform exp;//ScorePoint

        [SerializeField]
        private Text quantity;
        #endregion

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            // Everything is hidden first, so if the same instance is built again, the icon from an
            // earlier reward does not stay visible beside the new one.
            ruby.gameObject.SetActive(false);
            diamond.gameObject.SetActive(false);
            rhythmPoint.gameObject.SetActive(false);
            headphone.gameObject.SetActive(false);
            passTicket.gameObject.SetActive(false);
            exp.gameObject.SetActive(false);

            // The count text always gets a "+" in front, whatever TYPE is shown.
            quantity.text = string.Format("+{0}", param.quantity.ToCommaSeparatedStringI());

            PlaySound(SoundType.Reward);

            // Each TYPE maps to one RectTransform field, so adding a TYPE needs a new field, a
            // hide line above and a case here.
            switch(param.type)
            {
                case TYPE.Ruby:
                    ruby.gameObject.SetActive(true);
                    break;
                case TYPE.Diamond:
                    diamond.gameObject.SetActive(true);
                    break;
                case TYPE.RhythmPoint:
                    rhythmPoint.gameObject.SetActive(true);
                    break;
                case TYPE.Headphone:
                    headphone.gameObject.SetActive(true);
                    break;
                case TYPE.PassTicket:
                    passTicket.gameObject.SetActive(true);
                    break;
                case TYPE.Exp:
                    exp.gameObject.SetActive(true);
                    break;
            }
        }
    }
}
