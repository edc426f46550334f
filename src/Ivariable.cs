/*
 * Sets the contract every variable kind shares: a settable integer model index.
 */
namespace Hydro.CommonBase
{
    public interface Ivariable
    {
        int modelIndex { get; set; }
    }
}
