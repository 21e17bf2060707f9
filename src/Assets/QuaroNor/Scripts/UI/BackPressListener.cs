/*
 * Implemented by screens that take the back key from BackPressHandler.
 */
namespace QuaroNor
{
    public interface BackPressListener
    {
        bool onBackPress();
    }
}
