/*
 * Creates a new PatchDeterminator on every call and returns it through IPatchDeterminator.
 */
namespace OBBEBEX.Sesam.Sif.Graph
{
    public static class PatchDeterminatorFactory
    {
        public static IPatchDeterminator Create()
        {
            return new PatchDeterminator();
        }
    }
}
