// Scene "DialogConfirmBuyBall": after trying a ball, buy it with diamonds (DialogConfirmBuy).
using QuaroNor.UI;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// DialogConfirmBuyBallScene builds the buy dialog with the ball's image and name and a buy
    /// button wired to onClickButtonBuy.
    /// </summary>
    public static class DialogConfirmBuyBallScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall";

        public static void build()
        {
            Transform panel;
            var dialog = dialog<DialogConfirmBuy>(out panel);
            dialog.ballImage = image("Ball", panel);
            dialog.ballName = label("Name", panel);
            var buy = button("Button Buy", panel, dialog.onClickButtonBuy).transform;
            // The price label is a child of the buy button, not of the panel.
            dialog.numberDiamond = label("Price", buy);
        }
    }
}
