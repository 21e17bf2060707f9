/*
 * Keeps the user's diamond balance and the diamond price of continuing a game. Balance changes go
 * to the local user and to the server. The price starts at 10 and doubles on each
 * updateDiamondNeedContinue call until resetDiamondNeedContinue.
 */
namespace QuaroNor
{
    public static class Diamond
    {
        const int FIRST_CONTINUE_PRICE = 10;
        const int CONTINUE_PRICE_MULTIPLIER = 2;

        public static int diamondNeedToContinue = FIRST_CONTINUE_PRICE;

        public static void updateUserDiamond(int amount)
        {
            User.main.diamonds += amount;
            ParseClient.updateUserDiamond(amount);
        }

        public static bool canContinueWithDiamond()
        {
            return User.main.diamonds >= diamondNeedToContinue;
        }

        public static void updateDiamondNeedContinue()
        {
            // For example, the price goes 10, 20, 40, 80 across successive calls.
            diamondNeedToContinue *= CONTINUE_PRICE_MULTIPLIER;
        }

        public static void resetDiamondNeedContinue()
        {
            diamondNeedToContinue = FIRST_CONTINUE_PRICE;
        }
    }
}
