using System;

namespace QuaroNor.UI
{
    /// <summary>
    /// The mark on the last platform: calls onCollisWithPlayer when the ball reaches it.
    /// </summary>
    public class CompletionPoint : Item
    {
        public Action onCollisWithPlayer;

        protected override void onCollected(GameManager gameManager)
        {
            onCollisWithPlayer();
        }
    }
}
