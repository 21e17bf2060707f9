/*
 * Collecting this item calls the game manager's onGetItemDimond.
 */
namespace QuaroNor.UI
{
    public class ItemDiamond : Item
    {
        protected override void onCollected(GameManager gameManager)
        {
            gameManager.onGetItemDimond();
        }
    }
}
