/*
 * Implements IPatchDeterminator but declares no members of its own.
 */
namespace OBBEBEX.Sesam.Sif.Graph
{
    public class PatchDeterminator : IPatchDeterminator
    {
    }
}
