/*
 * Song difficulty; NoteGeneration thins notes only for Normal.
 */
namespace Evvezo.Data
{
    public enum Difficulty
    {
        Normal,
        KHO
    }
}
