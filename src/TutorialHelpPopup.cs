/*
 * Shows a tutorial help popup that pages through a list of textures. OnBuild shows the first
 * texture and sizes the image to fit it. Each click moves to the next texture and returns false,
 * and the click on the last page returns true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class TutorialHelpPopup : Popup
    {
        // --------------------------------------------------
        [SerializeField] private RawImage image;

        /// <summary>
        /// Position of the texture on screen within Param.textures; OnBuild sets it back to 0.
        /// </summary>
        private int stepIndex;

        // --------------------------------------------------
        public class Param : Popup.Param
        {
            public List<Texture2D> textures;
        }
        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            Param p = paramBuffer as Param;

            // Hard-coding : 스텝 할당
            stepIndex = 0;
            // Always starts at the first texture; an empty list leaves the image unset.
            if (p.textures.Count > 0)
            {
                image.texture = p.textures[stepIndex];
                // The image is resized to the texture's own size, so pages of different sizes
                // display without stretching.
                image.SetNativeSize();
            }
        }

        protected override bool OnClickOverride(GameObject go)
        {
            Param p = paramBuffer as Param;

            // For example, with three textures the clicks move from 0 to 1 and from 1 to 2; the
            // third click sees 2 == Count - 1 and returns true. An empty list returns true on the
            // first click.
            if (stepIndex < p.textures.Count - 1)
            {
                ++stepIndex;
                image.texture = p.textures[stepIndex];
                image.SetNativeSize();

                return false;
            }
            else
                return true;
        }
    }
}
