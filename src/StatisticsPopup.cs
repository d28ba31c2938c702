/*
 * Fills a fixed set of statistics cell views in OnBuild from a parallel list of cell parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
    public class StatisticsPopup : Popup
    {
        #region SubClass
        public class Param : Popup.Param
        {
            public List<StatisticsCellView.Param> cellParams;
        }
        #endregion

        #region 
        [SerializeField]
        private List<StatisticsCellView> cellViews;
        #endregion

        public StatisticsPopup()
         : base()
        {

        }

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = (Param)paramBuffer;

            // Pairs cellViews[i] with cellParams[i] by position. Null views are skipped but still
            // use up their index, and cellParams needs at least as many entries as cellViews.
            for(int i = 0; i < cellViews.Count; ++i)
            {
                var cell = cellViews[i];
                if(cell == null)
                {
                    continue;
                }

                var cellParam = param.cellParams[i];
                cell.Refresh(cellParam);
            }
        }
    }
}
