/*
 * An action that runs and calls onComplete when finished.
 */
namespace QuaroNor
{
    public interface GeneralAction
    {
        void start(System.Action onComplete);
    }
}
