/*
 * Pairs items from two lists whose Key values are equal and passes each pair to a callback,
 * merging sorted copies so the input lists keep their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hydro.CommonBase
{
    /// <summary>
    /// 快速匹配
    /// </summary>
    public class QuickListTreat
    {
        /// <summary>
        /// 快速匹配
        /// </summary>
        /// <param name="listA_source"></param>
        /// <param name="listB_source"></param>
        /// <param name="treat">处理</param>
        public static void MatchAndTreat(List<dynamic> listA_source, List<dynamic> listB_source, Action<dynamic, dynamic> treat)
        {
            // Keys go through dynamic binding and must support == and < at run time. Each match
            // consumes one item per side: keys A=[1,1,2], B=[1,2] give pairs (1,1) and (2,2).
            var listA = listA_source.OrderBy(item => item.Key).ToList();
            var listB = listB_source.OrderBy(item => item.Key).ToList();
            var indexA = 0;
            var indexB = 0;
            while (indexA < listA.Count && indexB < listB.Count)
            {
                if (listA[indexA].Key == listB[indexB].Key)
                {
                    treat(listA[indexA], listB[indexB]);
                    indexA++; indexB++;
                }
                else if (listA[indexA].Key < listB[indexB].Key)
                {
                    indexA++;
                }
                else
                {
                    indexB++;
                }
            }
          
        }
    }
}
