/*
 * Both methods take no arguments and have empty bodies, so calling them has no effect.
 */
namespace OBBEBEX.Sesam.Sif.Graph
{
    public static class PartitionImprovement
    {
        public static void KernighanLin()
        {
        }

        public static void FiducciaMattheyses()
        {
        }
    }
}
