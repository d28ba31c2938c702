/*
 * Shows one shop product in one of two layouts: a sprite with a name and quantity label, or a CDN
 * profile image with artist and theme names. Refresh hides both layouts and then shows one of
 * them: the profile layout for ItemCategory.Profile, and the sprite layout otherwise. For the
 * sprite layout it maps the item category (and, for card packs, the quantity as well) to a
 * ProductType and fetches that type's sprite from normalSprites. NormalVisible and ProfileVisible
 * wrap the two base objects and tolerate either one being unassigned.
 */
using Ext;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Ext.String;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 상품 뷰.
    /// </summary>
    public class ProductView : View
    {
        #region 변수

        /// <summary>
        /// Parent of the sprite layout; NormalVisible toggles it.
        /// </summary>
        [SerializeField]
        private RectTransform normalBase;
        [SerializeField]
        private Image normal;
        /// <summary>
        /// Sprite source that Refresh queries with the ProductType it computes.
        /// </summary>
        [SerializeField]
        private SpritesComponent normalSprites;
        [SerializeField]
        private Text label;
        /// <summary>
        /// Parent of the profile layout; ProfileVisible toggles it.
        /// </summary>
        [SerializeField]
        private RectTransform profileBase;
        [SerializeField]
        private RawImage profile;
        [SerializeField]
        private Text artistName;
        [SerializeField]
        private Text themeName;

        #endregion

        #region 프로퍼티 (Unity Editor)



        #endregion

        #region 프로퍼티

        /// <summary>
        /// 순수 (이미지 + 라벨) 표시.
        /// </summary>
        public bool NormalVisible
        {
            // With no base assigned, the getter reports false instead of throwing.
            get { return normalBase != null ? normalBase.gameObject.activeSelf : false; }
            set
            {
                // With no base assigned, setting the property does nothing.
                if (normalBase != null)
                    normalBase.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// 프로필 표시.
        /// </summary>
        public bool ProfileVisible
        {
            get { return profileBase != null ? profileBase.gameObject.activeSelf : false; }
            set
            {
                if (profileBase != null)
                    profileBase.gameObject.SetActive(value);
            }
        }

        #endregion

        #region 델리게이트



        #endregion

        #region 이벤트



        #endregion

        #region 메서드

        /// <summary>
        /// 화면에 표시한다.
        /// </summary>
        /// <param name="param">파라미터</param>
        public void Refresh(Param param)
        {
            // Both layouts start hidden, so a view reused for a different product never shows both
            // at once.
            NormalVisible = false;
            ProfileVisible = false;
            // Profile items skip the ProductType mapping entirely.
            if (param.itemType != ItemCategory.Profile)
            {
                // Stays None for any category not handled below.
                ProductType productType = ProductType.None;
                switch (param.itemType)
                {
                    // The paid and free variants of a currency share one sprite.
                    case ItemCategory.PaidDiamond:      // 다이아몬드 (유료)
                    case ItemCategory.FreeDiamond:      // 다이아몬드 (무료)
                        productType = ProductType.Diamond;
                        break;
                    case ItemCategory.PaidRhythmPoint:  // 리듬 포인트 (유료)
                    case ItemCategory.FreeRhythmPoint:  // 리듬 포인트 (무료)
                        productType = ProductType.RhythmPoint;
                        break;
                    case ItemCategory.PaidHeadphone:    // 헤드폰 (유료)
                    case ItemCategory.FreeHeadphone:    // 헤드폰 (무료)
                        productType = ProductType.Headphone;
                        break;
                    case ItemCategory.PaidRuby:         // 루비 (유료)
                    case ItemCategory.FreeRuby:         // 루비 (무료)
                        productType = ProductType.Ruby;
                        break;
                    case ItemCategory.PassTicket:       // 패스 이용권
                        productType = ProductType.PassTicket;
                        break;
                    case ItemCategory.CardPackNormal:   // 노멀
                        // Card pack sprites also depend on quantity. Only 1, 10 and 20 have a
                        // case, so a pack of, say, 5 keeps ProductType.None.
                        switch (param.quantity)
                        {
                            case 1: productType = ProductType.CardPackNormal_01;
                                break;
                            case 10: productType = ProductType.CardPackNormal_10;
                                break;
                            case 20: productType = ProductType.CardPackNormal_20;
                                break;
                        }
                        break;
                    case ItemCategory.CardPackPremium:  // 프리미엄
                        switch (param.quantity)
                        {
                            case 1: productType = ProductType.CardPackPremium_01;
                                break;
                            case 10: productType = ProductType.CardPackPremium_10;
                                break;
                            case 20: productType = ProductType.CardPackPremium_20;
                                break;
                        }
                        break;
                    case ItemCategory.CardPackRuby:     // 루비
                        switch (param.quantity)
                        {
                            case 1: productType = ProductType.CardPackRuby_01;
                                break;
                            case 10: productType = ProductType.CardPackRuby_10;
                                break;
                            case 20: productType = ProductType.CardPackRuby_20;
                                break;
                        }
                        break;
                    case ItemCategory.CardPackSign:     // 시그니쳐
                        switch (param.quantity)
                        {
                            case 1: productType = ProductType.CardPackSign_01;
                                break;
                            case 10: productType = ProductType.CardPackSign_10;
                                break;
                            case 20: productType = ProductType.CardPackSign_20;
                                break;
                        }
                        break;
                    case ItemCategory.CardPackPrism:    // 프리즘
                        switch (param.quantity)
                        {
                            case 1: productType = ProductType.CardPackPrism_01;
                                break;
                            case 10: productType = ProductType.CardPackPrism_10;
                                break;
                            case 20: productType = ProductType.CardPackPrism_20;
                                break;
                        }
                        break;
                    // Graded packs use a single sprite whatever the quantity.
                    case ItemCategory.CardPackC:        // C등급
                        productType = ProductType.CardPackC;
                        break;
                    case ItemCategory.CardPackB:        // B등급
                        productType = ProductType.CardPackB;
                        break;
                    case ItemCategory.CardPackA:        // A등급
                        productType = ProductType.CardPackA;
                        break;
                    case ItemCategory.CardPackS:        // S등급
                        productType = ProductType.CardPackS;
                        break;
                    case ItemCategory.CardPackR:        // R등급
                        productType = ProductType.CardPackR;
                        break;
                }
                // Reached even when productType is still None, so whatever normalSprites returns
                // for None is shown.
                NormalVisible = true;
                normal.sprite = normalSprites.GetSprite(productType);
                // Snaps the image to its sprite's native pixel size, since the sprites differ in
                // size from product to product.
                normal.SetNativeSize();
                // With a name, the label has two lines, name then quantity. For example,
                // productName "Pack" with quantity 10 gives "Pack", a newline, then 10 formatted
                // by ToCommaSeparatedStringI. Without a name, only the formatted quantity appears.
                if (string.IsNullOrEmpty(param.productName) == false)
                    label.text = string.Format("{0}\n{1}", param.productName, param.quantity.ToCommaSeparatedStringI());
                else
                    label.text = param.quantity.ToCommaSeparatedStringI();
            }
            else
            {
                ProfileVisible = true;
                // Profile items take their image from the CDN path; quantity and productName are
                // not used in this layout.
                profile.SetCdnTexture(param.profilePath);
                artistName.text = param.artistName;
                themeName.text = param.themeName;
            }
        }

        #endregion

        // 파라미터
        public class Param
        {
            // 상품 종류
            public ItemCategory itemType;
            // 상품 이름
            public string productName;
            // 갯수
            public int quantity;
            // 프로필 이미지
            public WWWFile.DownloadPath profilePath;
            // 아티스트 명
            public string artistName;
            // 테마 명
            public string themeName;
        }

        /// <summary>
        /// Members take consecutive values from 0 in declaration order, so None is 25. Inserting or
        /// reordering members changes the value of every later member, which matters wherever these
        /// values act as sprite keys.
        /// </summary>
        public enum ProductType : int
        {
            Diamond = 0,
            RhythmPoint,
            Headphone,
            Ruby,
            PassTicket,
            CardPackNormal_01,
            CardPackNormal_10,
            CardPackNormal_20,
            CardPackPremium_01,
            CardPackPremium_10,
            CardPackPremium_20,
            CardPackRuby_01,
            CardPackRuby_10,
            CardPackRuby_20,
            CardPackSign_01,
            CardPackSign_10,
            CardPackSign_20,
            CardPackPrism_01,
            CardPackPrism_10,
            CardPackPrism_20,
            CardPackC,
            CardPackB,
            CardPackA,
            CardPackS,
            CardPackR,
            None
        }
    }
}
