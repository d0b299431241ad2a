/*
 * Holds the game's tunable values as public, mutable fields with defaults: file names for story
 * and content data, hex colour codes, the password range endpoint, and economy, rating and server
 * capacity parameters. The static GameConfig field holds one shared instance, but nothing here
 * assigns it, so it stays null until other code does.
 */
namespace GameConfiguration
{
    public class GameSettings
    {
        public static GameSettings GameConfig;
        /// <summary>
        /// Has no initializer, so it is 0 unless something assigns it.
        /// </summary>
        public int START_USERS;

        // Settings for saving and loading story.
        public string PATH_P1_STORY = "story.jsonc";
        public string PATH_P1_END_SCREEN_DATA = "phaseOneEndScreen.jsonc";
        public string PATH_P2_STORY = "incidents.jsonc";
        public string PATH_P2_END_SCREEN_DATA = "phaseTwoEndScreen.jsonc";
        public string PATH_WEBSITES = "websites.jsonc";
        public string PATH_EMAILS = "emails.jsonc";
        public string PATH_CHATS = "chats.jsonc";
        public string PATH_MONITORING_PAGES = "monitoringPages.jsonc";
        public string PATH_ACHIEVEMENTS = "achievements.jsonc";

        // Colors:
        public string COLOR_ICS_DARK_PINK = "#E21E79";
        public string COLOR_ICS_LIGHT_PINK = "#FAD2E4";
        public string COLOR_ICS_DARK_BLUE = "#061F63";
        public string COLOR_ICS_LIGHT_BLUE = "#0072CE";
        public string COLOR_ICS_VERY_LIGHT_BLUE = "#CCE3F5";
        public string COLOR_WHITE = "#FFFFFF";
        public string COLOR_BLACK = "#000000";

        // Password check: range address of the pwned-passwords API, the first five SHA-1 hex digits are appended.
        public string PWNED_PASSWORDS_RANGE_URL = "https://api.pwnedpasswords.com/range/";


        // General Game Settings

        public int START_MONEY = 13;
        /// <summary>
        /// Kept as text rather than a DateTime, in day-first order with a 24-hour time, so it needs
        /// parsing with a matching format before use.
        /// </summary>
        public string START_DATE = "18.08.2025 23:59";

        /// <summary>
        /// Repeats the dark pink hex code instead of referring to COLOR_ICS_DARK_PINK, so editing
        /// one leaves the other unchanged; the two button colours below repeat dark blue and very
        /// light blue the same way.
        /// </summary>
        public string SOLUTION_NOT_AFFORDABLE_COLOR = "#E21E79";
        public string BUTTON_ACTIVE_COLOR = "#061F63"; // Button that can be pressed.
        public string BUTTON_INACTIVE_COLOR = "#CCE3F5"; // Buttons that cannot be pressed.

        public float MESSAGE_PREVIEW_DISPLAY_TIME = 4.5f;
        public float MESSAGE_PREVIEW_FADE_OUT_DURATION = 1.0f;
        public float MESSAGE_PREVIEW_FADE_IN_DURATION = 1.0f;

        public float CYCLE_LENGTH = 10.0f;  // In secs / one day.
        public float INCIDENT_FREQUENCY = 11.0f;  // Every x days etwas passiert.
        /// <summary>
        /// Example: 50 users at 2 each earn 100 per day, and at the default CYCLE_LENGTH one day
        /// lasts 10 seconds.
        /// </summary>
        public int INCOME_PER_USER = 2;  // Income per user and day.
        public float FAST_FORWARD_TIME_MOD = 2.5f; // Change of day per sec.
        public float REGULAR_TIME_MOD = 1.0f;

        // Parameters rating
        public int START_RATING = 3;
        public int MIN_RATING = 1;
        public int MAX_RATING = 5;

        // Parameters Server
        // Server Storage
        public int SERVER_STORAGE_INITIAL_CAPACITY_GB = 1000;

        /// <summary>
        /// With 1000 GB at 10 GB per user, storage fills at 100 users, and the 0.8 warning
        /// threshold is reached at 800 GB (80 users).
        /// </summary>
        public int STORAGE_PER_USER_GB = 10;
        /// <summary>
        /// The small upgrade costs 0.1 per GB (10 for 100 GB); the big one costs 0.09 per GB (90
        /// for 1000 GB).
        /// </summary>
        public int STORAGE_UPGRADE_COST_SMALL = 10;
        public int STORAGE_UPGRADE_AMOUNT_SMALL = 100;
        public int STORAGE_UPGRADE_COST_BIG = 90;
        public int STORAGE_UPGRADE_AMOUNT_BIG = 1000;
        public float STORAGE_UPGRADE_DURATION = 3.0f;
        public float SERVER_STORAGE_CAPACITY_WARNING_THRESHOLD = 0.8f;
        
        // Server RAM
        public int SERVER_RAM_INITIAL_CAPACITY_GB = 8;
        
        /// <summary>
        /// With 8 GB at 0.6 GB per user, the 0.8 warning level (6.4 GB) is passed at 11 users, and
        /// the 0.9 full level (7.2 GB) is reached at about 12.
        /// </summary>
        public float SERVER_RAM_PER_USER_GB = 0.6f;
        /// <summary>
        /// Both RAM upgrades cost 2.5 per GB (40 for 16 GB, 80 for 32 GB).
        /// </summary>
        public int RAM_UPGRADE_COST_SMALL = 40;
        public int RAM_UPGRADE_COST_BIG = 80;
        public int RAM_UPGRADE_AMOUNT_SMALL = 16;
        public int RAM_UPGRADE_AMOUNT_BIG = 32;
        public float RAM_UPGRADE_DURATION = 10.0f;
        public float SERVER_RAM_CAPACITY_WARNING_THRESHOLD = 0.8f;
        public float SERVER_RAM_FULL_THRESHOLD = 0.9f;
        public float MAX_RAM_FULL_TIME = 0.4f;
        
        // Server CPU Load
        public float SERVER_CPU_LOAD_WARNING_THRESHOLD = 0.8f;
        public float CPU_LOAD_PER_USER_START = 0.4f;
        public float CPU_UPGRADE_LOAD_REDUCTION_1 = 0.01f;
        public int CPU_UPGRADE_COST_BIG = 100;
        public float SERVER_UPGRADE_FACTOR_SMALL = 2.0f;
        public float SERVER_UPGRADE_FACTOR_BIG = 4.0f;
        
        // General threshold for when the rating decreases
        public float RATING_USER_LEAVE_THRESHOLD = 2.9f;
        public int RATING_USERS_CANT_JOIN = 2;
        public int RATING_STORAGE_FULL = 1;
        public int RATING_RAM_FULL_TOO_LONG = 2;
    }
}
