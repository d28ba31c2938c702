/*
 * Shows one texture, or steps through a list of textures one click at a time, at the given scale.
 * When Param.images has entries it takes precedence over Param.image; OnBuild shows the first
 * entry and each click shows the next.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class FullImagePopup : Popup
    {
        [SerializeField]
        private RawImage image;

        [SerializeField]
        private int imageIndex;

        #region Param
        public class Param : Popup.Param
        {
            public Texture2D image = null;
            public List<Texture2D> images = null;
            public Vector3 imageScale = Vector3.one;
        }
		#endregion

        protected override void OnBuild()
        {
            base.OnBuild();
            
            var param = ( Param )paramBuffer;

            if ( param.images != null && 0 < param.images.Count )
            {
                imageIndex = 0;
                RefreshImage( param.images[imageIndex], param.imageScale );
            }
            else
            {
                RefreshImage( param.image, param.imageScale );
            }
        }

        protected override bool OnClickOverride( GameObject go )
        {
            var param = ( Param )paramBuffer;

            // With three images, the first two clicks move to indices 1 and 2 and return false;
            // the third click, or any click without a list, returns true.
            if ( param.images != null && 0 < param.images.Count &&
                imageIndex < param.images.Count - 1 )
            {
                ++imageIndex;

                RefreshImage( param.images[imageIndex], param.imageScale );

                return false;
            }

            return true;
        }

        /// <summary>
        /// A null texture hides the image object instead of showing an empty one. SetNativeSize
        /// resizes the rect to the texture's pixel size, separately from the localScale set before
        /// it.
        /// </summary>
        void RefreshImage( Texture2D image, Vector3 scale )
        {
            if ( image != null )
            {
                this.image.gameObject.SetActive( true );
                this.image.texture = image;
                this.image.rectTransform.localScale = scale;
                this.image.SetNativeSize();
            }
            else
            {
                this.image.gameObject.SetActive( false );
            }
        }
    }
}
