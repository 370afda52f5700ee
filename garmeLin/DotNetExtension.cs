/*
 * Computes how many rows a grid needs for a given number of items and columns.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace garmeLin
{
    public static class DotNetExtension
    {

        /// <summary>
        /// 根据列数查列表需要有多少行
        /// </summary>
        /// <param name="_int"></param>
        /// <param name="ItemCout"></param>
        /// <returns></returns>
        public static int GetItemCount(this int _int , int ItemCout = 2)
        {

            int Count = 0;
            if(_int > 0)
            {
                if (_int <= ItemCout)
                {
                    Count = 1; 
                }
                else
                {
                    // This is ceiling division: 5 items in 2 columns gives 5 / 2 = 2, plus 1 for
                    // the remainder, so 3 rows. Zero or negative item counts skip this and return
                    // 0.
                    Count = _int / ItemCout + (_int % ItemCout > 0 ? 1 : 0);//商，有余数则多一行
                }
            }
 

            return Count;
        }

    }

}
