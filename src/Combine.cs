using System.Collections.Generic;

namespace Hydro.CommonBase
{
    /// <summary>
    /// Lists every ascending selection of selectNum indices out of 0..totalNum-1 in lexicographic
    /// order; for 4 choose 2 that is six arrays from {0,1} to {2,3}.
    /// </summary>
    public class Combine
    {
        static List<int[]> _combine_list;
  
        public static List<int[]> Get_combine_list(int totalNum, int selectNum)
        {
            // The static list is replaced on every call, so callers on different threads share one
            // list and overwrite each other's results.
            _combine_list = new List<int[]>();
            int[] cs = new int[selectNum];
            for (int i = 0; i < selectNum; i++)
                cs[i] = i;
            // Each entry is a clone because cs keeps changing while the list fills.
            _combine_list.Add((int[])cs.Clone());
            Get_combine_inc(totalNum, selectNum, cs, selectNum - 1);
            return _combine_list;
        }
 
        static void Get_combine_inc(int totalNum, int selectNum, int[] cs, int k)
        {
            // Position k may rise only while it stays below totalNum-selectNum+k, leaving room for
            // the positions after it; those are then reset to consecutive values just after it.
            // A loop, not recursion, moves on to the next position, so the stack does not grow
            // with the number of combinations.
            while (true)
            {
                if (cs[k] < totalNum - selectNum + k)
                {
                    cs[k]++;
                    for (int i = k + 1; i < selectNum; i++)
                        cs[i] = cs[i - 1] + 1;
                    if (k < selectNum - 1)
                        k = selectNum - 1;
                    _combine_list.Add((int[])cs.Clone());
                }
                else
                {
                    // Once position 0 can no longer rise, the listing is complete.
                    if (k > 0)
                        k--;
                    else
                        return;
                }
            }
        }
    }
}
