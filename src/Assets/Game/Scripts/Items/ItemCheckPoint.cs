/*
 * When the ball collects it, the item hands its note index to the game manager's checkpoint
 * handler.
 */
namespace QuaroNor.UI
{
    public class ItemCheckPoint : Item
    {
        public int noteIndex;

        protected override void onCollected(GameManager gameManager)
        {
            gameManager.onGetCheckPointItem(noteIndex);
        }
    }
}
