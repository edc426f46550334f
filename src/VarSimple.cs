/*
 * A variable kind that carries nothing beyond its model index.
 */
namespace Hydro.CommonBase
{
    public class VarSimple : Ivariable
    {
        public int modelIndex { get; set; }
    }
}
