/*
 * Central table of event-name strings, so callers refer to a named member instead of retyping a
 * literal. Most members are const, which the compiler copies into each place that uses them, so an
 * edited value takes effect only where that code is recompiled. The GDPR block mixes in static
 * fields instead. Banner comments group the names by feature, and some groups are marked not to be
 * changed. Constant names and their string values often differ in wording, so a search for an
 * event should use the value.
 */
using UnityEngine;

namespace Core.Analytics
{
    /// <summary>
    /// The class is not static, but every member is a constant or a static field, so an instance
    /// carries nothing. Members are reached through the type name, as in Events.PLAY_PRESSED.
    /// </summary>
    public class Events
    {
        //================================================================================
        //================================================================================
        // Base Events

        public const string PLAY_PRESSED = "play_pressed";
        /// <summary>
        /// The name says button but the value says home. RATE_US_PRESSED further down is a separate
        /// event with its own value, so the two cannot be swapped for each other.
        /// </summary>
        public const string RATE_US_BUTTON_PRESSED = "rate_us_home_pressed";
        public const string RANKING_PRESSED = "ranking_pressed";
        public const string SHOP_PRESSED = "shop_pressed";
        public const string EXPERT_MODE_PRESSED = "expert_mode_pressed";
        public const string NO_ADS_PURCHASED = "no_ads_purchased";
        public const string CONTINUED_GAME = "continued_game";

        public const string SPECIAL_OFFER_CLICKED = "special_offer_clicked";

        /// <summary>
        /// The three game-over choices differ only in their suffix. TENS_GAME_OVER_STATS is a
        /// distinct stats value, and AR_GAME_OVER_STATS further down holds the same shape of name
        /// with an ar_ prefix.
        /// </summary>
        public const string GAME_OVER_RETRY_PRESSED = "game_over_retry_pressed";
        public const string GAME_OVER_HOME_PRESSED = "game_over_home_pressed";
        public const string GAME_OVER_NO_THANKS_PRESSED = "game_over_no_thanks_pressed";
        public const string TENS_GAME_OVER_STATS = "tens_game_over_stats";

        public const string AD_INTERRUPT_SHOWN = "ad_interrupt_shown";
        public const string AD_INTERRUPT_WATCH_AD = "ad_interrupt_watch_ad";

        /// <summary>
        /// Each feature tutorial value ends in _tutorial_played. TUTORIAL_PLAYED in the ads block
        /// is just tutorial_played, which is a separate value.
        /// </summary>
        public const string BLOCKER_TUTORIAL_PLAYED = "blocker_tutorial_played";
        public const string NUMBER_BLOCKER_TUTORIAL_PLAYED = "number_blocker_tutorial_played";
        public const string SHIFTER_TUTORIAL_PLAYED = "shifter_tutorial_played";
        public const string BURN_TUTORIAL_PLAYED = "burn_tutorial_played";
        public const string WARP_TUTORIAL_PLAYED = "warp_tutorial_played";
        public const string REROLL_TUTORIAL_PLAYED = "reroll_tutorial_played";
        public const string NO_ADS_OFFER_SHOWN = "no_ads_offer_shown";

        /// <summary>
        /// INTRODUCING_SHUFFLE has no verb suffix, unlike the _used values that follow it.
        /// </summary>
        public const string INTRODUCING_SHUFFLE = "introducing_shuffle";
        public const string UNDO_USED = "undo_used";
        public const string SHUFFLE_USED = "shuffle_used";
        public const string ROTATE_USED = "rotate_used";
        public const string ROTATE_TUTORIAL_PLAYED = "rotate_tutorial_played";

        public const string ADVENTURE_STARTED = "adventure_started";
        public const string ADVENTURE_COMPLETE = "adventure_complete";
        public const string ADVENTURE_FAILED_NEXT = "adventure_failed_next";
        public const string ADVENTURE_COMPLETE_NEXT = "adventure_complete_next";
        /// <summary>
        /// The value ends in _info where the name says POPUP. A filter on the adventure_ prefix
        /// still catches it.
        /// </summary>
        public const string ADVENTURE_MODE_POPUP = "adventure_mode_info";

        public const string PAUSE_PRESSED = "pause_pressed";
        /// <summary>
        /// The name says RETRY but the value says restart, so anything keyed on the value sees
        /// pause_menu_restart_pressed.
        /// </summary>
        public const string PAUSE_MENU_RETRY_PRESSED = "pause_menu_restart_pressed";
        public const string PAUSE_MENU_QUIT_PRESSED = "pause_menu_quit_pressed";
        public const string PAUSE_MENU_HELP_PRESSED = "pause_menu_help_pressed";

        public const string SKIN_PURCHASED = "skin_purchased";
        public const string LIKE_US_ON_FACEBOOK = "like_us_on_facebook";
        public const string FOLLOW_US_ON_TWITTER = "follow_us_on_twitter";
        public const string SHARE_TENS_ON_FACEBOOK = "share_tens_on_facebook";
        public const string INVITE_YOUR_FRIENDS = "invite_your_friends";
        public const string EXPERT_MODE_NO_THANKS = "expert_mode_no_thanks";
        public const string EXPERT_MODE_PURCHASED = "expert_mode_purchased";
        public const string PAUSE_MENU_SOUND = "pause_menu_sound";
        public const string SETTINGS_OPENED = "settings_opened";

        public const string DOUBLE_COINS_DISPLAYED = "double_coins_displayed";
        public const string DOUBLE_COINS_ACCEPTED = "double_coins_accepted";

        //================================================================================
        //================================================================================
        // Purchasing Events
        public const string BALANCE_PRESSED = "balance_pressed";
        /// <summary>
        /// WATCH_FOR_COINS (watch_video_for_coins) and VIDEO_FOR_COINS near the end
        /// (video_for_coins) are different strings, so code matching one will not catch the other.
        /// </summary>
        public const string WATCH_FOR_COINS = "watch_video_for_coins";
        public const string PURCHASES_PRODUCT_FOR_COINS = "purchased_product_for_coins";
        public const string OUT_OF_COINS_POPUP = "out_of_coins_popup";
        public const string WATCH_TO_DOUBLE_DAILY_BONUS = "watch_video_daily_bonus";

        //Challenges
        public const string SCORE_100_OR_MORE = "score_100_or_more";
        /// <summary>
        /// Score thresholds run 100, 200, 300, 500, 750, 1000, 1500 and 2000. Each number is part
        /// of its string, so a new threshold needs a new constant rather than a parameter.
        /// </summary>
        public const string SCORE_200_OR_MORE = "score_200_or_more";
        public const string SCORE_300_OR_MORE = "score_300_or_more";
        public const string SCORE_500_OR_MORE = "score_500_or_more";
        public const string SCORE_750_OR_MORE = "score_750_or_more";
        public const string SCORE_1000_OR_MORE = "score_1000_or_more";
        public const string SCORE_1500_OR_MORE = "score_1500_or_more";
        public const string SCORE_2000_OR_MORE = "score_2000_or_more";

        /// <summary>
        /// These values spell challange where the names say CHALLENGE, so any comparison against
        /// them must use the spelling as written.
        /// </summary>
        public const string COMPLETE_CHALLENGE_5 = "complete_challange_5";
        public const string COMPLETE_CHALLENGE_10 = "complete_challange_10";
        public const string COMPLETE_CHALLENGE_15 = "complete_challange_15";
        public const string COMPLETE_CHALLENGE_20 = "complete_challange_20";

        /// <summary>
        /// The games-played milestones are 5, 10, 25, 50, 75 and 100. As with the scores, the count
        /// is baked into each string.
        /// </summary>
        public const string PLAYED_5_GAMES = "played_5_games";
        public const string PLAYED_10_GAMES = "played_10_games";
        public const string PLAYED_25_GAMES = "played_25_games";
        public const string PLAYED_50_GAMES = "played_50_games";
        public const string PLAYED_75_GAMES = "played_75_games";
        public const string PLAYED_100_GAMES = "played_100_games";

        //Lives

        public const string OUT_OF_LIVES_POPUP = "out_of_lives_popup";
        /// <summary>
        /// Both out-of-lives values begin with out_of_lives_popup. A prefix match on that string
        /// therefore catches the dismissal too.
        /// </summary>
        public const string OUT_OF_LIVES_POPUP_DISMISSED = "out_of_lives_popup_dismissed";
        public const string WATCHED_REWARD_AD_FOR_LIFE = "watched_reward_ad_for_life";

        //FTUE Tutorial popups
        public const string FTUE_FORCE_ADVENTURE_DISPLAYED = "force_adventure_displayed";
        public const string FTUE_FORCE_ADVENTURE_CLICKED = "force_adventure_clicked";
        public const string FTUE_FORCE_RANKING_DISPLAYED = "force_ranking_displayed";
        public const string FTUE_FORCE_RANKING_CLICKED = "force_ranking_clicked";
        public const string FTUE_CAN_AFFORD_PRODUCT = "can_afford_product_ftue";

        //GIANT BONUS
        public const string DAILY_SPIN_DICE_REWARDED = "daily_dice_rewarded";
        public const string DAILY_SPIN_DISPLAYED = "daily_reward_displayed";
        public const string DAILY_SPIN_COLLECTED = "daily_reward_collected";

        //Standard Analytics

        public const string FEATURE_CELL_PRESSED = "feature_cell_pressed";

        /// <summary>
        /// The value reads forced_upgrade_popup, where the name says FORCE and SHOWN.
        /// </summary>
        public const string FORCE_UPGRADE_SHOWN = "forced_upgrade_popup";
        public const string PUSH_NOTIFICATIONS_ACCEPTED_IOS = "push_notifications_accepted_ios";

        //================================================================================
        //================================================================================
        //BASE EVENTS - DO NOT CHANGE
        public const string NEW_GAME_INSTALLATION = "new_game_installation";
        /// <summary>
        /// These values drop underscores: UI_SCREEN is uiscreen, and UI_BUTTON is uiselect, not
        /// uibutton.
        /// </summary>
        public const string SESSION_LENGTH = "session_length";
        public const string UI_SCREEN = "uiscreen";
        public const string UI_BUTTON = "uiselect";

        //================================================================================
        //ADS - DO NOT CHANGE
        public const string IMAGE_OVER_SIZE_LIMIT = "imageOverSizeLimit";
        /// <summary>
        /// Displayed, show failed and not loaded are three separate outcomes for an interstitial.
        /// Each has its own string, so they are not counted together unless a reader groups them.
        /// </summary>
        public const string AD_INTERSTITIAL_DISPLAYED = "ad_interstitial_displayed";
        public const string AD_INTERSTITIAL_SHOW_FAILED = "ad_interstitial_show_failed";
        public const string AD_INTERSTITIAL_NOT_LOADED = "ad_interstitial_not_loaded";

        public const string AD_REWARD_DISPLAYED = "ad_reward_displayed";
        public const string AD_INTERSTITIAL_CLOSED = "ad_interstitial_closed";
        public const string AD_INTERSTITIAL_CLICKED = "ad_interstitial_clicked";
        public const string AD_REWARD_CLOSED = "ad_reward_closed";
        public const string AD_REWARD_REWARDED = "ad_reward_rewarded";
        public const string AD_REWARD_SKIPPED = "ad_reward_skipped";
        public const string AD_REWARD_FAILED = "ad_reward_failed";

        public const string AD_BANNER_CLICKED = "ad_banner_clicked";
        public const string AD_VIDEO_CONTINUE = "ad_video_continue";

        /// <summary>
        /// NO_ADS_PRESSED is distinct from NO_ADS_PURCHASED and NO_ADS_OFFER_SHOWN in the base
        /// block.
        /// </summary>
        public const string NO_ADS_PRESSED = "no_ads_pressed";

        public const string AD_PLAYABLE_REWARDED = "ad_playable_rewarded";
        public const string AD_PLAYABLE_FAILED = "ad_playable_failed";
        public const string AD_PLAYABLE_CLOSED = "ad_playable_closed";
        public const string AD_PLAYABLE_DISPLAYED = "ad_playable_displayed";
        public const string AD_ATTRIBUTION = "adAttribution";
        public const string AD_ATTRIBUTION_ANON_PLAYER = "adAttributionAnonPlayer";
        public const string TUTORIAL_PLAYED = "tutorial_played";

        //================================================================================
        //================================================================================
        //APPSFLYER - DO NOT CHANGE

        public const string APPSFLYER_PRODUCT_PURCHASED = "appsflyer_product_purchased";
        /// <summary>
        /// PURCHASED_PRODUCT is purchased_product, distinct from PURCHASES_PRODUCT_FOR_COINS's
        /// purchased_product_for_coins. A prefix match on purchased_product would catch both.
        /// </summary>
        public const string PURCHASED_PRODUCT = "purchased_product";

        public const string KANGA_PURCHASE_SPEND = "kanga_purchase_spend";

        //================================================================================
        //EVERYPLAY - DO NOT CHANGE
        public const string EVERYPLAY_REPLAY_MOMENT_CLICKED = "replay_moment_clicked";
        public const string EVERYPLAY_MOMENT_SHARED = "replay_moment_shared";

        //================================================================================
        //FROG COUNTER - DO NOT CHANGE
        public const string GAME_OVER = "game_over";
        /// <summary>
        /// adventure_retry, adventure_home and adventure_next sit beside ADVENTURE_FAILED_NEXT and
        /// ADVENTURE_COMPLETE_NEXT above. adventure_next is a third, separate value.
        /// </summary>
        public const string ADVENTURE_RETRY = "adventure_retry";
        public const string ADVENTURE_HOME = "adventure_home";
        public const string ADVENTURE_NEXT = "adventure_next";
        public const string LEVEL_SKIPPED = "level_skipped";

        /// <summary>
        /// ADVENTURE_PRESSED is distinct from ADVENTURE_STARTED, even though both values start with
        /// adventure_.
        /// </summary>
        public const string ADVENTURE_PRESSED = "adventure_pressed";

        //================================================================================
        //FRIENDS - DO NOT CHANGE
        public const string FACEBOOK_LOGIN_SUCCESS = "facebook_login_success";
        public const string FACEBOOK_LOGIN_FAIL = "facebook_login_fail";
        public const string MOMENT_SHARED = "moment_shared";

        //================================================================================
        public const string AMBIENT_VIDEO_CLICK = "ambient_video_clicked";
        /// <summary>
        /// The constant says banner_add but the value is "ellavio_banner_clicked".
        /// </summary>
        public const string BANNER_ADD_CLICK = "ellavio_banner_clicked";
        /// <summary>
        /// These values keep the intersitial spelling from their names, so matching code must use
        /// it exactly.
        /// </summary>
        public const string ELLAVIO_INTERSITIAL_DISPLAYED = "ellavio_intersitial_displayed";
        public const string ELLAVIO_INTERSITIAL_CLICKED = "ellavio_intersitial_clicked";
        public const string ELLAVIO_INTERSITIAL_CLOSED = "ellavio_intersitial_closed";
        public const string NATIVE_RATEAPP_SHOW = "native_rateapp_show";
        public const string RATE_US_PRESSED = "rate_us_pressed";

        //================================================================================
        public const string COMPETITION_ACKNOWLEDGED = "competition_acknowledged";
        public const string COMPETITION_PICKED_TEAM = "competition_picked_team";
        public const string COMPETITION_STATS_PRESSED = "competition_stats_pressed";
        public const string COMPETITION_PRIZE_CLAIMED = "competition_prize_claimed";
        public const string COMPETITION_PERSONAL_GOAL_ACHIEVED = "competition_personal_goal_achieved";

        //================================================================================
        public const string DOUBLE_XP_DISPLAYED = "double_xp_displayed";
        public const string DOUBLE_XP_ACCEPTED = "double_xp_accepted";
        public const string PRIZE_AWARDED = "prize_awarded";
        public const string PRIZE_REROLL = "prize_reroll";
        public const string COSMETICS_PRESSED = "cosmetics_pressed";
        /// <summary>
        /// The value is costmetics_changed. A filter on the cosmetics_ prefix used by
        /// COSMETICS_PRESSED misses it.
        /// </summary>
        public const string COSMETICS_CHANGED = "costmetics_changed";
        public const string VIDEO_TO_LEVEL_UP_OFFERED = "video_to_level_up_offered";
        public const string VIDEO_TO_LEVEL_UP_ACCEPTED = "video_to_level_up_accepted";
        public const string SPECIAL_OFFER_POPUP = "special_offer_popup";
        public const string FREE_PRIZE_COLLECTED = "free_prize_collected";
        public const string ITEM_EQUIPPED = "item_equipped";
        public const string EMAIL_FEEDBACK_CLICKED = "email_feedback_clicked";
        public const string FACEBOOK_CLICKED = "facebook_clicked";
        public const string TWITTER_CLICKED = "twitter_clicked";
        public const string SOUND_TOGGLED = "sound_toggled";
        public const string HAPTIC_TOGGLED = "haptic_toggled";
        public const string MUSIC_TOGGLED = "music_toggled";
        public const string SFX_TOGGLED = "sfx_toggled";

        /// <summary>
        /// From here through GDPR_INTERRUPTING_POPUP the members are static fields, not const. They
        /// are read at run time, any code can reassign them, and they cannot serve as switch case
        /// labels or attribute arguments.
        /// </summary>
        public static string GDPR_COMPLETE = "gdpr_complete";
        public static string GDPR_LEARN_MORE = "gdpr_learn_more";
        public static string GDPR_AWESOME = "gdpr_awesome";
        public static string GDPR_CONSENT_GENERIC = "gdpr_consent_generic";
        public static string GDPR_CONSENT_GENERIC_CHANGED = "gdpr_consent_generic_changed";
        public static string GDPR_CONSENT_SETTINGS = "gdpr_consent_settings";
        public static string GDPR_CONSENT_SETTINGS_CHANGED = "gdpr_consent_settings_changed";
        public static string GDPR_INTERRUPTING_POPUP = "gdpr_interrupting_popup";
        /// <summary>
        /// The GDPR entries go back to const from here.
        /// </summary>
        public const string GDPR_POPUP_SHOWN = "gdpr_popup_shown";
        public const string GDPR_LINK_PRESSED = "gdpr_link_pressed";
        public const string GDPR_NO_THANKS_PRESSED = "gdpr_no_thanks_pressed";
        public const string GDPR_I_AGREE_OK_PRESSED = "gdpr_I_agree_ok_pressed";


        public const string VIP_PRESSED = "vip_pressed";
        public const string VIP_SHOWN = "vip_shown";

        /// <summary>
        /// The VIP boot values extend vip_ with boot_, so a vip_ prefix match takes in all four VIP
        /// events.
        /// </summary>
        public const string VIP_BOOT_BUTTON_PRESSED = "vip_boot_button_pressed";
        public const string VIP_BOOT_SHOWN = "vip_boot_shown";

        public const string MISSION_SWAP = "mission_swap";
        public const string MISSION_COMPLETE = "mission_complete";
        public const string MULTI_PRIZE_AWARDED = "multi_prize_awarded";
        public const string TRAVEL_TO_WORLD = "travel_to_world";

        /// <summary>
        /// These AR values share the ar_ prefix. ar_game_over_stats mirrors tens_game_over_stats in
        /// the base block.
        /// </summary>
        public const string AR_GAME_OVER_STATS = "ar_game_over_stats";
        public const string AR_GAME_STARTED = "ar_game_started";
        public const string AR_PRESSED = "ar_pressed";
        public const string AR_NEXT_OPTION = "ar_next_option";
        public const string AR_LOST_CONNECTION = "ar_lost_connection";

        public const string USERNAME_CHANGED = "username_changed";
        public const string SETTINGS_PRESSED = "settings_pressed";

        public const string VIDEO_FOR_COINS = "video_for_coins";
        /// <summary>
        /// Both values spell gatcha, and the respin event is a separate string from the first spin.
        /// </summary>
        public const string GATCHA_SPIN = "gatcha_spin";
        public const string GATCHA_RESPIN = "gatcha_respin";
    }
}
