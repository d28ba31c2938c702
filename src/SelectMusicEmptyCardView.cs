/*
 * Placeholder card for a member slot without card data, showing only the artist name.
 */
using Quaretra;
using Ext.Unity3D.Cdn;
using FancyScrollViewExamples;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class SelectMusicEmptyCardView : View
    {
        [SerializeField] Text artistName;

        public void SetName(string name)
        {
            artistName.text = name;
        }
    }
}
