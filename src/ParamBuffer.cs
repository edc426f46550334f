/*
 * Shares one static, thread-safe dictionary from string keys to LogicModelParams.
 */
using System;
using System.Collections.Concurrent;

namespace Hydro.CommonBase
{
    public class ParamBuffer
    {
        public ParamBuffer() {  }

        //加入字典
        public static ConcurrentDictionary<String, LogicModelParams> dict
            = new ConcurrentDictionary<string, LogicModelParams>();
    }
}
