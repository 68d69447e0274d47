/*
 * The type that PatchDeterminator implements and PatchDeterminatorFactory returns; it declares no
 * members.
 */
namespace OBBEBEX.Sesam.Sif.Graph
{
    public interface IPatchDeterminator
    {
    }
}
