/*
 * Holds one static flag, encryLockState, which starts false.
 */
namespace Hydro.CommonBase
{
    public class EncryState
    {
        public static bool encryLockState = false;

        //构造函数
        public EncryState() { }
    }
}
