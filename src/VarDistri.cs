/*
 * A variable tied to one model object, carrying per-UID values.
 */
using System.Collections.Generic;

namespace Hydro.CommonBase
{
    public class VarDistri : Ivariable
    {
        public int modelIndex { get; set; }
        public string modelObjectID { get; set; }
        public List<uvalue> uvalues { get; set; }
    }
}
