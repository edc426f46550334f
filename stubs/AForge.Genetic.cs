// Stand-in for AForge.Genetic, which NuGet does not serve here. The library uses these two types
// only as field types (calcParam.chromosome, Quene.ResultChrome), so they carry no members.
namespace AForge.Genetic
{
    public interface IChromosome
    {
    }

    public abstract class ChromosomeBase : IChromosome
    {
    }
}
