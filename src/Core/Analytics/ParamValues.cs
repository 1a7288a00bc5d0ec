/*
 * Holds named lowercase string constants in the Core.Analytics namespace, grouped by blank lines
 * into screens, popup actions, coin locations, out-of-coins causes, level results and on/off or
 * yes/no states. They are const fields, so C# copies each value into the code that uses it at
 * compile time. Changing a value here means rebuilding every assembly that reads it.
 */
namespace Core.Analytics
{
    public class ParamValues
    {
        public const string ADVENTURE_SCREEN = "adventure_screen";
        public const string ADVENTURE_LEVEL_SELECT = "adventure_level_select";

        public const string GAMEPLAY_SCREEN = "gameplay_screen";
        
        public const string OK_WITH_ADS = "ok_with_ads";
        public const string PURCHASE = "purchase";
        public const string CLOSE = "close";

        /// <summary>
        /// COINS_LOC_HOME and HOME below share the value "home", so anything receiving the value
        /// cannot tell these two apart.
        /// </summary>
        public const string COINS_LOC_HOME = "home";
        public const string COINS_LOC_SHOP = "coin_shop";
        public const string COINS_LOC_OUTOF = "out_of_coins_popup";

        public const string OUT_OF_COINS_CAUSE_SKIN = "buy_dice_skin";
        /// <summary>
        /// This name spells CAUS where its neighbours spell CAUSE, so references must use it
        /// exactly as written.
        /// </summary>
        public const string OUT_OF_COINS_CAUS_SHUFFLE = "shuffle";
        public const string OUT_OF_COINS_CAUSE_UNDO = "undo";


        public const string COINS = "coins";
        public const string FREE = "free";

        public const string TUTORIAL = "tutorial";
        public const string GAME_OVER = "game_over";

        public const string PAUSE = "pause";
        public const string PAUSE_RETRY = "pause_retry";
        public const string PAUSE_QUIT = "pause_quit";

        public const string CONTINUE_NO_THANKS = "continue_no_thanks";
        public const string ENDLESS = "endless";

        public const string COMPLETE = "complete";
        public const string FAILED = "failed";

        public const string RETRY = "retry";
        public const string NEXT_LEVEL = "next_level";
        public const string SKIP = "skip";
        public const string AUTO_NEXT_LEVEL = "auto_next_level";
        public const string AUTO_HOME = "auto_home";

        public const string YES = "yes";
        public const string NO = "no";

		public const string ON = "on";
		public const string OFF = "off";

		public const string COSMETICS = "cosmetics";

        public const string HOME = "home";

        public const string CLOSED = "closed";

        /// <summary>
        /// ROLLED's value is "roll", which is not its name in lowercase, unlike most entries here.
        /// </summary>
        public const string ROLLED = "roll";
        public const string LEVEL_FINISHED = "level_finished";

        public const string LEVEL_SELECT = "level_select";
        public const string SETTINGS = "settings";

        public const string MENU = "menu";
        public const string GAME = "game";

        public const string VIDEO = "video";
        public const string INTERACTIVE = "interactive";
        public const string ALL = "all";

        public const string PLAYER = "player";
        public const string ENEMY = "enemy";
   
    }

}
