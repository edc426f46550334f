namespace Hydro.CommonBase
{
    /// <summary>
    /// Holds two values as plain public fields, so either can be reassigned after construction.
    /// </summary>
    public class TempForEnum<TKey, TValue>
    {
        /// <summary>
        /// 第一个值
        /// </summary>
        public TKey Item1;

        /// <summary>
        /// 第二个值
        /// </summary>
        public TValue Item2;

        /// <summary>
        /// 使用两个传入的值初始化对象
        /// </summary>
        public TempForEnum(TKey key, TValue value)
        {
            Item1 = key;
            Item2 = value;
        }
    }
}
