/*
 * Builds two static lookup tables: sender display names, and message records holding a title, a
 * body, a sender and a short text key. The integer constants below serve as the array indices.
 * Init must run before anything reads emails or senders, because both arrays stay null until it
 * allocates them from TOTAL_SENDERS and TOTAL_EMAILS. Init fills every slot by constant and joins
 * each body from CharlieText pieces with newline and carriage-return separators. Each Email stores
 * its sender as an index into senders rather than as text. GetEmailIDFromFriendlyName turns a text
 * key back into an index by scanning the filled slots.
 */
using System.Text;

namespace CharlieWin.player.squiddlus
{
    /// <summary>
    /// Every member is static, so both tables are shared by the whole process. Any caller that
    /// edits a title or sender StringBuilder in place changes it for every later reader, until Init
    /// runs again and replaces both arrays.
    /// </summary>
    public class EmailBank
    {
        /// <summary>
        /// Sender ids run from 0 to 10 with no gaps and are used directly as indices into senders.
        /// Init gives each of these 11 slots a builder, so every id here has a name. A new sender
        /// needs the next free value and a matching increase in TOTAL_SENDERS.
        /// </summary>
        public const int SENDER_TAANDT_SERVICE = 0;
        public const int SENDER_A_FRIEND = 1;
        public const int SENDER_EXPERT_THURGOOD = 2;
        public const int SENDER_SQUIDDLUS = 3;
        public const int SENDER_PAUL_BITTERMAN = 4;
        public const int SENDER_TROLLMAIL_SERVICE= 5;
        public const int SENDER_ICHI_ANIME = 6;
        public const int SENDER_ACTIVIPER = 7;
        public const int SENDER_ANDREI_IVKIN = 8;
        public const int SENDER_CLOTHESLESS = 9;
        public const int SENDER_CIRCE = 10;

        /// <summary>
        /// This is the length of senders. It must be one more than the highest SENDER_ id;
        /// otherwise the Init assignment for that id throws IndexOutOfRangeException.
        /// </summary>
        public const int TOTAL_SENDERS = 11;
        
        /// <summary>
        /// These ids index emails directly. Message ids take 0 to 80 and 147 to 159, while the
        /// UNLOCK_ constants further down take 81 to 146. All of them share one index space, so a
        /// new id must avoid every value already used or its Init assignment will overwrite another
        /// entry.
        /// </summary>
        public const int EMAIL_WELCOME_TO_TROLLMAIL = 0;
        public const int EMAIL_FRIEND_1 = 1;
        public const int EMAIL_NEW_SQUIDDLUS = 2;
        public const int EMAIL_CURB_STOMP_UPGRADE = 3;
        public const int EMAIL_CHARLIE_UPGRADE_1 = 4;
        public const int EMAIL_CHARLIE_UPGRADE_2 = 5;
        public const int EMAIL_CHARLIE_TEAM_UPGRADE = 6;
        public const int EMAIL_UPGRADE_COUNTER = 7;
        public const int EMAIL_HEART_RIP = 8;
        public const int EMAIL_3_SLOTS = 9;
        public const int EMAIL_4_SLOTS = 10;
        public const int EMAIL_5_SLOTS = 11;
        public const int EMAIL_6_SLOTS = 12;
        public const int EMAIL_7_SLOTS = 13;
        public const int EMAIL_8_SLOTS = 14;
        public const int EMAIL_UNLIMITED_SLOTS = 15;
        /// <summary>
        /// The numbers in these names do not match the CharlieText keys Init uses. EMAIL_INV_35 to
        /// EMAIL_INV_50 take the email_inv_60, _70, _80 and _90 text in that order, and
        /// EMAIL_INV_55 and EMAIL_INV_60 use literal strings instead.
        /// </summary>
        public const int EMAIL_INV_35 = 16;
        public const int EMAIL_INV_40 = 17;
        public const int EMAIL_INV_45 = 18;
        public const int EMAIL_INV_50 = 19;
        public const int EMAIL_INV_55 = 20;
        public const int EMAIL_INV_60 = 21;
        public const int EMAIL_LESTER_UPGRADE_1 = 22;
        public const int EMAIL_LESTER_UPGRADE_2 = 23;
        public const int EMAIL_LESTER_TEAM_UPGRADE = 24;
        public const int EMAIL_TOMMY_UPGRADE_1 = 25;
        public const int EMAIL_TOMMY_UPGRADE_2 = 26;
        public const int EMAIL_TOMMY_TEAM_UPGRADE = 27;
        public const int EMAIL_REX_UPGRADE_1 = 28;
        public const int EMAIL_REX_UPGRADE_2 = 29;
        public const int EMAIL_REX_TEAM_UPGRADE = 30;
        public const int EMAIL_KELLY_UPGRADE_1 = 31;
        public const int EMAIL_KELLY_UPGRADE_2 = 32;
        public const int EMAIL_KELLY_TEAM_UPGRADE = 33;

        /// <summary>
        /// EMAIL_PAUL_1_CHARLIE to _5 occupy 34 to 38, but _6 to _8 sit at 156 to 158. The series
        /// is not one contiguous range, so it cannot be walked by adding 1 past the fifth entry.
        /// </summary>
        public const int EMAIL_PAUL_1_CHARLIE = 34;
        public const int EMAIL_PAUL_2_CHARLIE = 35;
        public const int EMAIL_PAUL_3_CHARLIE = 36;
        public const int EMAIL_PAUL_4_CHARLIE = 37;
        public const int EMAIL_PAUL_5_CHARLIE = 38;

        /// <summary>
        /// Both reminders get ordinary body-plus-signature entries in Init. The squiddlus reminder
        /// comes from SENDER_SQUIDDLUS, and the phone reminder from SENDER_TAANDT_SERVICE.
        /// </summary>
        public const int EMAIL_SQUIDDLUS_REMINDER = 39;
        public const int EMAIL_CAM_PHONE_REMINDER = 40;

        /// <summary>
        /// Init fills these four ids from SENDER_ICHI_ANIME, and all four share one title.
        /// </summary>
        public const int EMAIL_ICHI_ANIME_1 = 41;
        public const int EMAIL_ICHI_ANIME_2 = 42;
        public const int EMAIL_ICHI_ANIME_3 = 43;
        public const int EMAIL_ICHI_ANIME_4 = 44;

        public const int EMAIL_ACTIVIPER_1 = 45;
        public const int EMAIL_ACTIVIPER_2 = 46;
        public const int EMAIL_ACTIVIPER_3 = 47;
        public const int EMAIL_ACTIVIPER_4 = 48;

        /// <summary>
        /// The seven Andrei ids are contiguous from 49 to 55. The FRIEND ids that follow are
        /// scattered across the table: 1, 56 to 63, 151 to 155, and 159.
        /// </summary>
        public const int EMAIL_ANDREI_1 = 49;
        public const int EMAIL_ANDREI_2 = 50;
        public const int EMAIL_ANDREI_3 = 51;
        public const int EMAIL_ANDREI_4 = 52;
        public const int EMAIL_ANDREI_5 = 53;
        public const int EMAIL_ANDREI_6 = 54;
        public const int EMAIL_ANDREI_7 = 55;
        public const int EMAIL_FRIEND_2 = 56;
        public const int EMAIL_FRIEND_3 = 57;
        public const int EMAIL_FRIEND_4 = 58;
        public const int EMAIL_FRIEND_5 = 59;
        public const int EMAIL_FRIEND_6 = 60;
        public const int EMAIL_FRIEND_7 = 61;
        public const int EMAIL_FRIEND_8 = 62;
        public const int EMAIL_FRIEND_9 = 63;

        /// <summary>
        /// Init fills only EMAIL_CLOTHESLESS (64) and the RUNES, GLOVES, HATS and CLOTHES ids (67
        /// to 70). EMAIL_CLOTHESLESS_2, _3 and _4 to _13 (65, 66 and 71 to 80) get no assignment
        /// and stay null, so readers of emails must check for null before using them.
        /// </summary>
        public const int EMAIL_CLOTHESLESS = 64;
        public const int EMAIL_CLOTHESLESS_2 = 65;
        public const int EMAIL_CLOTHESLESS_3 = 66;
        public const int EMAIL_CLOTHESLESS_RUNES = 67;
        public const int EMAIL_CLOTHESLESS_GLOVES = 68;
        public const int EMAIL_CLOTHESLESS_HATS = 69;
        public const int EMAIL_CLOTHESLESS_CLOTHES = 70;
        public const int EMAIL_CLOTHESLESS_4 = 71;
        public const int EMAIL_CLOTHESLESS_5 = 72;
        public const int EMAIL_CLOTHESLESS_6 = 73;
        public const int EMAIL_CLOTHESLESS_7 = 74;
        public const int EMAIL_CLOTHESLESS_8 = 75;
        public const int EMAIL_CLOTHESLESS_9 = 76;
        public const int EMAIL_CLOTHESLESS_10 = 77;
        public const int EMAIL_CLOTHESLESS_11 = 78;
        public const int EMAIL_CLOTHESLESS_12 = 79;
        public const int EMAIL_CLOTHESLESS_13 = 80;

        public const int UNLOCK_BASE_MINUS_ICON = 69;
        /// <summary>
        /// UNLOCK_ ids from 81 to 146 index the same emails array as the message ids, with no gaps.
        /// Init gives every one of them a SENDER_TAANDT_SERVICE entry whose body is only the
        /// matching description text, with no signature appended.
        /// </summary>
        public const int UNLOCK_STOMP = 81;
        public const int UNLOCK_CHARLIE_1 = 82;
        public const int UNLOCK_LESTER_1 = 83;
        public const int UNLOCK_TOMMY_1 = 84;
        public const int UNLOCK_REX_1 = 85;
        public const int UNLOCK_CHARLIE_TEAM = 86;
        public const int UNLOCK_LESTER_TEAM = 87;
        public const int UNLOCK_TOMMY_TEAM = 88;
        public const int UNLOCK_REX_TEAM = 89;
        public const int UNLOCK_COUNTER = 90;
        public const int UNLOCK_CHARLIE_2 = 91;
        public const int UNLOCK_LESTER_2 = 92;
        public const int UNLOCK_TOMMY_2 = 93;
        public const int UNLOCK_REX_2 = 94;
        public const int UNLOCK_INV_35 = 95;
        public const int UNLOCK_INV_40 = 96;
        public const int UNLOCK_INV_45 = 97;
        public const int UNLOCK_INV_50 = 98;
        public const int UNLOCK_INV_55 = 99;
        public const int UNLOCK_INV_60 = 100;
        public const int UNLOCK_HEART = 101;
        public const int UNLOCK_ITEM_3 = 102;
        public const int UNLOCK_ITEM_4 = 103;
        public const int UNLOCK_ITEM_5 = 104;
        public const int UNLOCK_ITEM_6 = 105;
        public const int UNLOCK_ITEM_7 = 106;
        public const int UNLOCK_ITEM_8 = 107;
        public const int UNLOCK_ITEM_INF = 108;
        public const int UNLOCK_KELLY_1 = 109;
        public const int UNLOCK_KELLY_2 = 110;
        public const int UNLOCK_KELLY_TEAM = 111;
        /// <summary>
        /// The three passive tiers are laid out in blocks of ten. A kind's tier-n id is its tier-1
        /// id plus 10 times (n minus 1). For example, UNLOCK_PASSIVE_GUNS is 117, _GUNS_2 is 127
        /// and _GUNS_3 is 137.
        /// </summary>
        public const int UNLOCK_PASSIVE_THROWING = 112;
        public const int UNLOCK_PASSIVE_SLASHING = 113;
        public const int UNLOCK_PASSIVE_CHAINSAW = 114;
        public const int UNLOCK_PASSIVE_BLUDGEON = 115;
        public const int UNLOCK_PASSIVE_SPEED = 116;
        public const int UNLOCK_PASSIVE_GUNS = 117;
        public const int UNLOCK_PASSIVE_CRITS = 118;
        public const int UNLOCK_PASSIVE_SPLODER = 119;
        public const int UNLOCK_PASSIVE_DAXE = 120;
        public const int UNLOCK_PASSIVE_BLOCK = 121;
        public const int UNLOCK_PASSIVE_THROWING_2 = 122;
        public const int UNLOCK_PASSIVE_SLASHING_2 = 123;
        public const int UNLOCK_PASSIVE_CHAINSAW_2 = 124;
        public const int UNLOCK_PASSIVE_BLUDGEON_2 = 125;
        public const int UNLOCK_PASSIVE_SPEED_2 = 126;
        public const int UNLOCK_PASSIVE_GUNS_2 = 127;
        public const int UNLOCK_PASSIVE_CRITS_2 = 128;
        public const int UNLOCK_PASSIVE_SPLODER_2 = 129;
        public const int UNLOCK_PASSIVE_DAXE_2 = 130;
        public const int UNLOCK_PASSIVE_BLOCK_2 = 131;
        public const int UNLOCK_PASSIVE_THROWING_3 = 132;
        public const int UNLOCK_PASSIVE_SLASHING_3 = 133;
        public const int UNLOCK_PASSIVE_CHAINSAW_3 = 134;
        public const int UNLOCK_PASSIVE_BLUDGEON_3 = 135;
        public const int UNLOCK_PASSIVE_SPEED_3 = 136;
        public const int UNLOCK_PASSIVE_GUNS_3 = 137;
        public const int UNLOCK_PASSIVE_CRITS_3 = 138;
        public const int UNLOCK_PASSIVE_SPLODER_3 = 139;
        public const int UNLOCK_PASSIVE_DAXE_3 = 140;
        public const int UNLOCK_PASSIVE_BLOCK_3 = 141;
        public const int UNLOCK_HEART_2 = 142;
        public const int UNLOCK_HEART_3 = 143;
        public const int UNLOCK_OVERDRIVE = 144;
        public const int UNLOCK_OVERDRIVE_2 = 145;
        public const int UNLOCK_OVERDRIVE_3 = 146;

        /// <summary>
        /// These four ids come from SENDER_CIRCE and share one title, email_dearest_tommy. They are
        /// told apart only by body and key.
        /// </summary>
        public const int EMAIL_TOMMY_LOVE_1 = 147;
        public const int EMAIL_TOMMY_LOVE_2 = 148;
        public const int EMAIL_TOMMY_LOVE_3 = 149;
        public const int EMAIL_TOMMY_LOVE_4 = 150;

        public const int EMAIL_FRIEND_10 = 151;
        public const int EMAIL_FRIEND_11 = 152;
        public const int EMAIL_FRIEND_12 = 153;  
        public const int EMAIL_FRIEND_13 = 154;
        public const int EMAIL_FRIEND_14 = 155;

        public const int EMAIL_PAUL_6_CHARLIE = 156;
        public const int EMAIL_PAUL_7_CHARLIE = 157;
        public const int EMAIL_PAUL_8_CHARLIE = 158;

        public const int EMAIL_FRIEND_15 = 159;

        /// <summary>
        /// This is the length of emails, one more than the highest id, EMAIL_FRIEND_15 at 159. An
        /// id of 160 or more makes its Init assignment throw, so raise this value whenever a higher
        /// id is added.
        /// </summary>
        public const int TOTAL_EMAILS = 160;

        /// <summary>
        /// This array is indexed by both the EMAIL_ and the UNLOCK_ ids. It is null until Init
        /// runs, and any slot Init does not assign holds null.
        /// </summary>
        public static Email[] emails;
        /// <summary>
        /// This array is indexed by the SENDER_ ids and holds StringBuilder objects rather than
        /// strings. Anyone holding a reference to a builder sees in-place edits to it.
        /// </summary>
        public static StringBuilder[] senders;

        /// <summary>
        /// Scans emails from index 0 upward and returns the lowest index whose friendlyName equals
        /// s by ordinal string equality, or -1 if none matches. Many entries share a key, so later
        /// ones cannot be reached this way. For example, "unlock2" belongs to UNLOCK_CHARLIE_1
        /// (82), _LESTER_1 (83), _TOMMY_1 (84), _REX_1 (85) and _KELLY_1 (109), and the scan
        /// returns 82. "unlock6" returns 95, UNLOCK_INV_35, because no lower index uses that key.
        /// </summary>
        public static int GetEmailIDFromFriendlyName(string s)
        {
            // Reading emails.Length throws NullReferenceException if Init has not run yet. The
            // loop can visit all 160 slots, so each miss costs a full pass.
            for (int i = 0; i < emails.Length; i++)
            {
                // The null check skips slots Init never assigns, such as 65. A null s matches
                // nothing, because every friendlyName Init sets is a non-null literal, so that
                // case falls through to -1.
                if (emails[i] != null && emails[i].friendlyName == s)
                {
                    // Returning on the first match is what makes the lowest index win when several
                    // entries share a key.
                    return i;
                }
            }

            // Callers must test for -1 before indexing, because emails[-1] throws
            // IndexOutOfRangeException.
            return -1;
        }

        /// <summary>
        /// Holds one message record. For a lookup in senders to succeed, sender must be a SENDER_
        /// id between 0 and 10; the constructor does not check the range.
        /// </summary>
        public class Email
        {
            /// <summary>
            /// Each Email gets its own new StringBuilder, so editing one title leaves other entries
            /// built from the same CharlieText string unchanged. The body, by contrast, is kept as
            /// an immutable string.
            /// </summary>
            public StringBuilder title;
            /// <summary>
            /// This is an index into EmailBank.senders, not the sender's name.
            /// </summary>
            public int sender;
            public string body;
            /// <summary>
            /// This is the key searched by GetEmailIDFromFriendlyName. It is not unique across
            /// emails, so it cannot stand in for an id when several entries share it.
            /// </summary>
            public string friendlyName;

            /// <summary>
            /// The arguments are sender, key, title and body, in that order. The last three are all
            /// strings, so swapping them still compiles and only shows up in the displayed text.
            /// </summary>
            public Email(int sender, string friendlyName, string title, string body)
            {
                this.title = new StringBuilder(title);
                this.sender = sender;
                this.body = body;
                this.friendlyName = friendlyName;
            }
        }

        /// <summary>
        /// Allocates both tables afresh and fills them, so a second call discards the earlier
        /// arrays and any in-place edits to their builders. The statements may appear in any order,
        /// because each writes its own constant index. Two statements naming the same index would
        /// keep only the later one.
        /// </summary>
        public static void Init()
        {
            // The senders are filled out of numeric order, which has no effect, since each builder
            // goes to its own constant slot. All 11 slots end up non-null.
            senders = new StringBuilder[TOTAL_SENDERS];
            senders[SENDER_A_FRIEND] = new StringBuilder(CharlieText.email_sender_a_friend);
            senders[SENDER_EXPERT_THURGOOD] = new StringBuilder(CharlieText.email_sender_expert_thurgood);
            senders[SENDER_PAUL_BITTERMAN] = new StringBuilder(CharlieText.email_sender_paul_bitterman);
            senders[SENDER_SQUIDDLUS] = new StringBuilder(CharlieText.email_sender_squiddlus);
            senders[SENDER_TAANDT_SERVICE] = new StringBuilder(CharlieText.email_sender_taandt_service);
            senders[SENDER_TROLLMAIL_SERVICE] = new StringBuilder(CharlieText.email_sender_trollmail_service);
            senders[SENDER_ICHI_ANIME] = new StringBuilder(CharlieText.email_sender_ichi_anime);
            senders[SENDER_ACTIVIPER] = new StringBuilder(CharlieText.email_sender_activiper);
            senders[SENDER_ANDREI_IVKIN] = new StringBuilder(CharlieText.email_sender_andrei_ivkin);
            senders[SENDER_CLOTHESLESS] = new StringBuilder(CharlieText.email_sender_clothesless);
            senders[SENDER_CIRCE] = new StringBuilder(CharlieText.email_sender_circe);
            // This creates a fresh array of 160 null references, which the statements below fill
            // one slot at a time.
            emails = new Email[TOTAL_EMAILS];
            // Unlock keys are grouped, not unique. "unlock1" marks STOMP, "unlock2" each _1
            // upgrade, "unlock3" each _2, "unlock4" each _TEAM, "unlock5" COUNTER, and "unlock6"
            // every remaining unlock. A key lookup for any of these groups therefore yields only
            // the lowest index in the group.
            emails[UNLOCK_STOMP] = new Email(SENDER_TAANDT_SERVICE, "unlock1", CharlieText.unlock_stomp, CharlieText.unlock_stomp_desc);
            emails[UNLOCK_CHARLIE_1] = new Email(SENDER_TAANDT_SERVICE, "unlock2", CharlieText.unlock_charlie_1, CharlieText.unlock_charlie_1_desc);
            emails[UNLOCK_CHARLIE_2] = new Email(SENDER_TAANDT_SERVICE, "unlock3", CharlieText.unlock_charlie_2, CharlieText.unlock_charlie_2_desc);
            emails[UNLOCK_CHARLIE_TEAM] = new Email(SENDER_TAANDT_SERVICE, "unlock4", CharlieText.unlock_charlie_team, CharlieText.unlock_charlie_team_desc);
            // The Kelly unlocks reuse the same "unlock2", "unlock3" and "unlock4" keys as the
            // other _1, _2 and _TEAM upgrades. Because their ids (109 to 111) are higher, a key
            // lookup never reaches them.
            emails[UNLOCK_KELLY_1] = new Email(SENDER_TAANDT_SERVICE, "unlock2", CharlieText.unlock_kelly_1, CharlieText.unlock_kelly_1_desc);
            emails[UNLOCK_KELLY_2] = new Email(SENDER_TAANDT_SERVICE, "unlock3", CharlieText.unlock_kelly_2, CharlieText.unlock_kelly_2_desc);
            emails[UNLOCK_KELLY_TEAM] = new Email(SENDER_TAANDT_SERVICE, "unlock4", CharlieText.unlock_kelly_team, CharlieText.unlock_kelly_team_desc);
            emails[UNLOCK_LESTER_1] = new Email(SENDER_TAANDT_SERVICE, "unlock2", CharlieText.unlock_lester_1, CharlieText.unlock_lester_1_desc);
            emails[UNLOCK_LESTER_2] = new Email(SENDER_TAANDT_SERVICE, "unlock3", CharlieText.unlock_lester_2, CharlieText.unlock_lester_2_desc);
            emails[UNLOCK_LESTER_TEAM] = new Email(SENDER_TAANDT_SERVICE, "unlock4", CharlieText.unlock_lester_team, CharlieText.unlock_lester_team_desc);
            emails[UNLOCK_TOMMY_1] = new Email(SENDER_TAANDT_SERVICE, "unlock2", CharlieText.unlock_tommy_1, CharlieText.unlock_tommy_1_desc);
            emails[UNLOCK_TOMMY_2] = new Email(SENDER_TAANDT_SERVICE, "unlock3", CharlieText.unlock_tommy_2, CharlieText.unlock_tommy_2_desc);
            emails[UNLOCK_TOMMY_TEAM] = new Email(SENDER_TAANDT_SERVICE, "unlock4", CharlieText.unlock_tommy_team, CharlieText.unlock_tommy_team_desc);
            emails[UNLOCK_REX_1] = new Email(SENDER_TAANDT_SERVICE, "unlock2", CharlieText.unlock_rex_1, CharlieText.unlock_rex_1_desc);
            emails[UNLOCK_REX_2] = new Email(SENDER_TAANDT_SERVICE, "unlock3", CharlieText.unlock_rex_2, CharlieText.unlock_rex_2_desc);
            emails[UNLOCK_REX_TEAM] = new Email(SENDER_TAANDT_SERVICE, "unlock4", CharlieText.unlock_rex_team, CharlieText.unlock_rex_team_desc);
            // COUNTER alone uses "unlock5", so "unlock5" is the only unlock key here that resolves
            // to exactly one entry, 90. "unlock1" is likewise held by STOMP alone.
            emails[UNLOCK_COUNTER] = new Email(SENDER_TAANDT_SERVICE, "unlock5", CharlieText.unlock_counter, CharlieText.unlock_counter_desc);
            // The heart and overdrive tiers all use "unlock6". Their titles and descriptions come
            // from matching _2 and _3 CharlieText keys.
            emails[UNLOCK_HEART] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_heart, CharlieText.unlock_heart_desc);
            emails[UNLOCK_HEART_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_heart_2, CharlieText.unlock_heart_2_desc);
            emails[UNLOCK_HEART_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_heart_3, CharlieText.unlock_heart_3_desc);
            emails[UNLOCK_OVERDRIVE] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_overdrive, CharlieText.unlock_overdrive_desc);
            emails[UNLOCK_OVERDRIVE_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_overdrive_2, CharlieText.unlock_overdrive_2_desc);
            emails[UNLOCK_OVERDRIVE_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_overdrive_3, CharlieText.unlock_overdrive_3_desc);
            // The backpack texts step in line with the ids: UNLOCK_INV_35 takes backpack_1,
            // UNLOCK_INV_40 backpack_2, and so on up to UNLOCK_INV_60 with backpack_6.
            emails[UNLOCK_INV_35] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_backpack_1, CharlieText.unlock_backpack_1_desc);
            emails[UNLOCK_INV_40] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_backpack_2, CharlieText.unlock_backpack_2_desc);
            emails[UNLOCK_INV_45] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_backpack_3, CharlieText.unlock_backpack_3_desc);
            emails[UNLOCK_INV_50] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_backpack_4, CharlieText.unlock_backpack_4_desc);
            emails[UNLOCK_INV_55] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_backpack_5, CharlieText.unlock_backpack_5_desc);
            emails[UNLOCK_INV_60] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_backpack_6, CharlieText.unlock_backpack_6_desc);
            // UNLOCK_ITEM_3 to _8 and _INF map in order onto relic_1 to relic_7. ITEM_3 takes
            // relic_1, ITEM_8 takes relic_6, and ITEM_INF takes relic_7.
            emails[UNLOCK_ITEM_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_1, CharlieText.unlock_relic_1_desc);
            emails[UNLOCK_ITEM_4] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_2, CharlieText.unlock_relic_2_desc);
            emails[UNLOCK_ITEM_5] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_3, CharlieText.unlock_relic_3_desc);
            emails[UNLOCK_ITEM_6] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_4, CharlieText.unlock_relic_4_desc);
            emails[UNLOCK_ITEM_7] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_5, CharlieText.unlock_relic_5_desc);
            emails[UNLOCK_ITEM_8] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_6, CharlieText.unlock_relic_6_desc);
            emails[UNLOCK_ITEM_INF] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_relic_7, CharlieText.unlock_relic_7_desc);
            // There are ten passive kinds with three tiers each, 30 entries in all. Each kind's
            // tier-n unlock pairs with the CharlieText keys ending in _n and _n_desc.
            emails[UNLOCK_PASSIVE_THROWING] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_throwing_1, CharlieText.unlock_passive_throwing_1_desc);
            emails[UNLOCK_PASSIVE_SLASHING] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_slashing_1, CharlieText.unlock_passive_slashing_1_desc);
            emails[UNLOCK_PASSIVE_CHAINSAW] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_chainsaw_1, CharlieText.unlock_passive_chainsaw_1_desc);
            emails[UNLOCK_PASSIVE_BLUDGEON] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_bludgeon_1, CharlieText.unlock_passive_bludgeon_1_desc);
            // The SPEED unlocks read the sprinter text keys at all three tiers, so a search for
            // speed text must look under sprinter.
            emails[UNLOCK_PASSIVE_SPEED] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_sprinter_1, CharlieText.unlock_passive_sprinter_1_desc);
            emails[UNLOCK_PASSIVE_GUNS] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_guns_1, CharlieText.unlock_passive_guns_1_desc);
            emails[UNLOCK_PASSIVE_CRITS] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_crits_1, CharlieText.unlock_passive_crits_1_desc);
            emails[UNLOCK_PASSIVE_SPLODER] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_sploder_1, CharlieText.unlock_passive_sploder_1_desc);
            emails[UNLOCK_PASSIVE_DAXE] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_daxe_1, CharlieText.unlock_passive_daxe_1_desc);
            emails[UNLOCK_PASSIVE_BLOCK] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_block_1, CharlieText.unlock_passive_block_1_desc);
            emails[UNLOCK_PASSIVE_THROWING_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_throwing_2, CharlieText.unlock_passive_throwing_2_desc);
            emails[UNLOCK_PASSIVE_SLASHING_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_slashing_2, CharlieText.unlock_passive_slashing_2_desc);
            emails[UNLOCK_PASSIVE_CHAINSAW_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_chainsaw_2, CharlieText.unlock_passive_chainsaw_2_desc);
            emails[UNLOCK_PASSIVE_BLUDGEON_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_bludgeon_2, CharlieText.unlock_passive_bludgeon_2_desc);
            emails[UNLOCK_PASSIVE_SPEED_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_sprinter_2, CharlieText.unlock_passive_sprinter_2_desc);
            emails[UNLOCK_PASSIVE_GUNS_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_guns_2, CharlieText.unlock_passive_guns_2_desc);
            emails[UNLOCK_PASSIVE_CRITS_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_crits_2, CharlieText.unlock_passive_crits_2_desc);
            emails[UNLOCK_PASSIVE_SPLODER_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_sploder_2, CharlieText.unlock_passive_sploder_2_desc);
            emails[UNLOCK_PASSIVE_DAXE_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_daxe_2, CharlieText.unlock_passive_daxe_2_desc);
            emails[UNLOCK_PASSIVE_BLOCK_2] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_block_2, CharlieText.unlock_passive_block_2_desc);
            emails[UNLOCK_PASSIVE_THROWING_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_throwing_3, CharlieText.unlock_passive_throwing_3_desc);
            emails[UNLOCK_PASSIVE_SLASHING_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_slashing_3, CharlieText.unlock_passive_slashing_3_desc);
            emails[UNLOCK_PASSIVE_CHAINSAW_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_chainsaw_3, CharlieText.unlock_passive_chainsaw_3_desc);
            emails[UNLOCK_PASSIVE_BLUDGEON_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_bludgeon_3, CharlieText.unlock_passive_bludgeon_3_desc);
            emails[UNLOCK_PASSIVE_SPEED_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_sprinter_3, CharlieText.unlock_passive_sprinter_3_desc);
            emails[UNLOCK_PASSIVE_GUNS_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_guns_3, CharlieText.unlock_passive_guns_3_desc);
            emails[UNLOCK_PASSIVE_CRITS_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_crits_3, CharlieText.unlock_passive_crits_3_desc);
            emails[UNLOCK_PASSIVE_SPLODER_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_sploder_3, CharlieText.unlock_passive_sploder_3_desc);
            emails[UNLOCK_PASSIVE_DAXE_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_daxe_3, CharlieText.unlock_passive_daxe_3_desc);
            emails[UNLOCK_PASSIVE_BLOCK_3] = new Email(SENDER_TAANDT_SERVICE, "unlock6", CharlieText.unlock_passive_block_3, CharlieText.unlock_passive_block_3_desc);

            // Clothesless bodies join their CharlieText lines with "\n" and end with the shared
            // email_sig_clotheless signature. Each of these five entries has its own key, so a key
            // lookup reaches every one of them.
            emails[EMAIL_CLOTHESLESS_CLOTHES] = new Email(SENDER_CLOTHESLESS, "clotheslessdarkfire", CharlieText.email_clothes, CharlieText.email_clothes_1 + "\n" + CharlieText.email_clothes_2 + "\n" + CharlieText.email_clothes_3 + "\n" + CharlieText.email_clothes_4 + "\n" + CharlieText.email_clothes_5 + "\n" + CharlieText.email_clothes_6 + "\n" + CharlieText.email_clothes_7 + "\n" + CharlieText.email_clothes_8 + "\n" + CharlieText.email_clothes_9 + "\n" + CharlieText.email_sig_clotheless);
            emails[EMAIL_CLOTHESLESS_HATS] = new Email(SENDER_CLOTHESLESS, "clotheslessice", CharlieText.email_hats, CharlieText.email_hats_1 + "\n" + CharlieText.email_hats_2 + "\n" + CharlieText.email_hats_3 + "\n" + CharlieText.email_hats_4 + "\n" + CharlieText.email_hats_5 + "\n" + CharlieText.email_hats_6 + "\n" + CharlieText.email_hats_7 + "\n" + CharlieText.email_sig_clotheless);
            emails[EMAIL_CLOTHESLESS_GLOVES] = new Email(SENDER_CLOTHESLESS, "clotheslesspoison", CharlieText.email_gloves, CharlieText.email_gloves_1 + "\n" + CharlieText.email_gloves_2 + "\n" + CharlieText.email_gloves_3 + "\n" + CharlieText.email_gloves_4 + "\n" + CharlieText.email_gloves_5 + "\n" + CharlieText.email_gloves_6 + "\n" + CharlieText.email_gloves_7 + "\n" + CharlieText.email_gloves_8 + "\n" + CharlieText.email_gloves_9 + "\n" + CharlieText.email_gloves_10 + "\n" + CharlieText.email_gloves_11 + "\n" + CharlieText.email_sig_clotheless);
            // Both the title and the body of this entry are literal strings, not CharlieText
            // values. The body contains a non-ASCII character, so the file must be saved in an
            // encoding that keeps it intact.
            emails[EMAIL_CLOTHESLESS_RUNES] = new Email(SENDER_CLOTHESLESS, "clotheslesslightning", "Thunder Gloves!", "Found a pair of gloves with a ɋ icon? Sounds dangerous to wear on your body, right?\nWrong!!\nYou've got some shock-infused mitts there, and anyone you hit might just get zapped!\n" + CharlieText.email_sig_clotheless);
            emails[EMAIL_CLOTHESLESS] = new Email(SENDER_CLOTHESLESS, "clothesless", CharlieText.email_clothesless, CharlieText.email_clothesless_1 + "\n" + CharlieText.email_clothesless_2 + "\n" + CharlieText.email_clothesless_3 + "\n" + CharlieText.email_clothesless_4 + "\n" + CharlieText.email_sig_clotheless);
            // All seven Andrei entries share the title email_andrei_f and the opening line
            // email_andrei_h. Only the middle line, email_andrei_1 to _7, and the key differ from
            // one to the next.
            emails[EMAIL_ANDREI_1] = new Email(SENDER_ANDREI_IVKIN, "andrei1", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_1 + "\n" + CharlieText.email_sig_andrei);
            emails[EMAIL_ANDREI_2] = new Email(SENDER_ANDREI_IVKIN, "andrei2", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_2 + "\n" + CharlieText.email_sig_andrei);
            emails[EMAIL_ANDREI_3] = new Email(SENDER_ANDREI_IVKIN, "andrei3", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_3 + "\n" + CharlieText.email_sig_andrei);
            emails[EMAIL_ANDREI_4] = new Email(SENDER_ANDREI_IVKIN, "andrei4", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_4 + "\n" + CharlieText.email_sig_andrei);
            emails[EMAIL_ANDREI_5] = new Email(SENDER_ANDREI_IVKIN, "andrei5", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_5 + "\n" + CharlieText.email_sig_andrei);
            emails[EMAIL_ANDREI_6] = new Email(SENDER_ANDREI_IVKIN, "andrei6", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_6 + "\n" + CharlieText.email_sig_andrei);
            emails[EMAIL_ANDREI_7] = new Email(SENDER_ANDREI_IVKIN, "andrei7", CharlieText.email_andrei_f, CharlieText.email_andrei_h + "\n" + CharlieText.email_andrei_7 + "\n" + CharlieText.email_sig_andrei);
            // Each ACTIVIPER entry n takes the title email_vendetta_n and two lines,
            // email_vendetta_n_1 and _n_2, followed by email_sig_activiper.
            emails[EMAIL_ACTIVIPER_1] = new Email(SENDER_ACTIVIPER, "activiper1", CharlieText.email_vendetta_1, CharlieText.email_vendetta_1_1 + "\n" + CharlieText.email_vendetta_1_2 + "\n" + CharlieText.email_sig_activiper);
            emails[EMAIL_ACTIVIPER_2] = new Email(SENDER_ACTIVIPER, "activiper2", CharlieText.email_vendetta_2, CharlieText.email_vendetta_2_1 + "\n" + CharlieText.email_vendetta_2_2 + "\n" + CharlieText.email_sig_activiper);
            emails[EMAIL_ACTIVIPER_3] = new Email(SENDER_ACTIVIPER, "activiper3", CharlieText.email_vendetta_3, CharlieText.email_vendetta_3_1 + "\n" + CharlieText.email_vendetta_3_2 + "\n" + CharlieText.email_sig_activiper);
            emails[EMAIL_ACTIVIPER_4] = new Email(SENDER_ACTIVIPER, "activiper4", CharlieText.email_vendetta_4, CharlieText.email_vendetta_4_1 + "\n" + CharlieText.email_vendetta_4_2 + "\n" + CharlieText.email_sig_activiper);
            emails[EMAIL_ICHI_ANIME_4] = new Email(SENDER_ICHI_ANIME, "anime4", CharlieText.email_ichi_h, CharlieText.email_ichi_h4 + "\n" + CharlieText.email_ichi_a13 + "\r" + CharlieText.email_ichi_a14 + "\r" + CharlieText.email_ichi_a15 + "\r" + CharlieText.email_ichi_a16 + "\r" + CharlieText.email_ichi_web + "\n" + CharlieText.email_sig_anime);
            emails[EMAIL_ICHI_ANIME_3] = new Email(SENDER_ICHI_ANIME, "anime3", CharlieText.email_ichi_h, CharlieText.email_ichi_h3 + "\n" + CharlieText.email_ichi_a9 + "\r" + CharlieText.email_ichi_a10 + "\r" + CharlieText.email_ichi_a11 + "\r" + CharlieText.email_ichi_a12 + "\r" + CharlieText.email_ichi_web + "\n" + CharlieText.email_sig_anime);
            emails[EMAIL_ICHI_ANIME_2] = new Email(SENDER_ICHI_ANIME, "anime2", CharlieText.email_ichi_h, CharlieText.email_ichi_h2 + "\n" + CharlieText.email_ichi_a5 + "\r" + CharlieText.email_ichi_a6 + "\r" + CharlieText.email_ichi_a7 + "\r" + CharlieText.email_ichi_a8 + "\r" + CharlieText.email_ichi_web + "\n" + CharlieText.email_sig_anime);
            emails[EMAIL_ICHI_ANIME_1] = new Email(SENDER_ICHI_ANIME, "anime1", CharlieText.email_ichi_h, CharlieText.email_ichi_h1 + "\n" + CharlieText.email_ichi_a1 + "\r" + CharlieText.email_ichi_a2 + "\r" + CharlieText.email_ichi_a3 + "\r" + CharlieText.email_ichi_a4 + "\r" + CharlieText.email_ichi_web + "\n" + CharlieText.email_sig_anime);
            // Each entry has one body line followed by email_sig_circe. The number in the key
            // matches the number in both the id and the text key.
            emails[EMAIL_TOMMY_LOVE_1] = new Email(SENDER_CIRCE, "tommylove1", CharlieText.email_dearest_tommy, CharlieText.email_dearest_tommy_1 + "\n" + CharlieText.email_sig_circe);
            emails[EMAIL_TOMMY_LOVE_2] = new Email(SENDER_CIRCE, "tommylove2", CharlieText.email_dearest_tommy, CharlieText.email_dearest_tommy_2 + "\n" + CharlieText.email_sig_circe);
            emails[EMAIL_TOMMY_LOVE_3] = new Email(SENDER_CIRCE, "tommylove3", CharlieText.email_dearest_tommy, CharlieText.email_dearest_tommy_3 + "\n" + CharlieText.email_sig_circe);
            emails[EMAIL_TOMMY_LOVE_4] = new Email(SENDER_CIRCE, "tommylove4", CharlieText.email_dearest_tommy, CharlieText.email_dearest_tommy_4 + "\n" + CharlieText.email_sig_circe);

            // Entry n takes the title email_pc_n and lines email_pc_n_1 and _n_2. Every entry in
            // this series is signed with email_sig_lord_mortimer, even though the sender slot is
            // SENDER_PAUL_BITTERMAN.
            emails[EMAIL_PAUL_1_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul1charlie", CharlieText.email_pc_1, CharlieText.email_pc_1_1 + "\n" + CharlieText.email_pc_1_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_2_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul2charlie", CharlieText.email_pc_2, CharlieText.email_pc_2_1 + "\n" + CharlieText.email_pc_2_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_3_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul3charlie", CharlieText.email_pc_3, CharlieText.email_pc_3_1 + "\n" + CharlieText.email_pc_3_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_4_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul4charlie", CharlieText.email_pc_4, CharlieText.email_pc_4_1 + "\n" + CharlieText.email_pc_4_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_5_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul5charlie", CharlieText.email_pc_5, CharlieText.email_pc_5_1 + "\n" + CharlieText.email_pc_5_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_6_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul6charlie", CharlieText.email_pc_6, CharlieText.email_pc_6_1 + "\n" + CharlieText.email_pc_6_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_7_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul7charlie", CharlieText.email_pc_7, CharlieText.email_pc_7_1 + "\n" + CharlieText.email_pc_7_2 + "\n" + CharlieText.email_sig_lord_mortimer);
            emails[EMAIL_PAUL_8_CHARLIE] = new Email(SENDER_PAUL_BITTERMAN, "paul8charlie", CharlieText.email_pc_8, CharlieText.email_pc_8_1 + "\n" + CharlieText.email_pc_8_2 + "\n" + CharlieText.email_sig_lord_mortimer);

            // The welcome entry joins four lines with "\n" and has no signature appended.
            emails[EMAIL_WELCOME_TO_TROLLMAIL] = new Email(SENDER_TROLLMAIL_SERVICE, "welcomemail", CharlieText.email_troll, CharlieText.email_troll_1 + "\n" + CharlieText.email_troll_2 + "\n" + CharlieText.email_troll_3 + "\n" + CharlieText.email_troll_4);
            // Friend entries take a single body string with no signature. For n from 1 to 15,
            // EMAIL_FRIEND_n pairs with the text keys email_friend_n and email_friend_n_1 and the
            // key "friend" followed by n, even though the ids are scattered across the table.
            emails[EMAIL_FRIEND_1] = new Email(SENDER_A_FRIEND, "friend1", CharlieText.email_friend_1, CharlieText.email_friend_1_1);
            emails[EMAIL_FRIEND_2] = new Email(SENDER_A_FRIEND, "friend2", CharlieText.email_friend_2, CharlieText.email_friend_2_1);
            emails[EMAIL_FRIEND_3] = new Email(SENDER_A_FRIEND, "friend3", CharlieText.email_friend_3, CharlieText.email_friend_3_1);
            emails[EMAIL_FRIEND_4] = new Email(SENDER_A_FRIEND, "friend4", CharlieText.email_friend_4, CharlieText.email_friend_4_1);
            emails[EMAIL_FRIEND_5] = new Email(SENDER_A_FRIEND, "friend5", CharlieText.email_friend_5, CharlieText.email_friend_5_1);
            emails[EMAIL_FRIEND_6] = new Email(SENDER_A_FRIEND, "friend6", CharlieText.email_friend_6, CharlieText.email_friend_6_1);
            emails[EMAIL_FRIEND_7] = new Email(SENDER_A_FRIEND, "friend7", CharlieText.email_friend_7, CharlieText.email_friend_7_1);
            emails[EMAIL_FRIEND_8] = new Email(SENDER_A_FRIEND, "friend8", CharlieText.email_friend_8, CharlieText.email_friend_8_1);
            emails[EMAIL_FRIEND_9] = new Email(SENDER_A_FRIEND, "friend9", CharlieText.email_friend_9, CharlieText.email_friend_9_1);
            emails[EMAIL_FRIEND_10] = new Email(SENDER_A_FRIEND, "friend10", CharlieText.email_friend_10, CharlieText.email_friend_10_1);
            emails[EMAIL_FRIEND_11] = new Email(SENDER_A_FRIEND, "friend11", CharlieText.email_friend_11, CharlieText.email_friend_11_1);
            emails[EMAIL_FRIEND_12] = new Email(SENDER_A_FRIEND, "friend12", CharlieText.email_friend_12, CharlieText.email_friend_12_1);
            emails[EMAIL_FRIEND_13] = new Email(SENDER_A_FRIEND, "friend13", CharlieText.email_friend_13, CharlieText.email_friend_13_1);
            emails[EMAIL_FRIEND_14] = new Email(SENDER_A_FRIEND, "friend14", CharlieText.email_friend_14, CharlieText.email_friend_14_1);
            emails[EMAIL_FRIEND_15] = new Email(SENDER_A_FRIEND, "friend15", CharlieText.email_friend_15, CharlieText.email_friend_15_1);

            // The two squiddlus entries each join two lines with "\n" and close with
            // email_sig_squiddlus.
            emails[EMAIL_NEW_SQUIDDLUS] = new Email(SENDER_SQUIDDLUS, "welcomesquiddlus", CharlieText.email_new_squiddlus, CharlieText.email_new_squiddlus_1 + "\n" + CharlieText.email_new_squiddlus_2 + "\n" + CharlieText.email_sig_squiddlus);
            emails[EMAIL_SQUIDDLUS_REMINDER] = new Email(SENDER_SQUIDDLUS, "squiddlusreminder", CharlieText.email_remind_squiddlus, CharlieText.email_remind_squiddlus_1 + "\n" + CharlieText.email_remind_squiddlus_2 + "\n" + CharlieText.email_sig_squiddlus);

            // This entry shares SENDER_TAANDT_SERVICE with the unlock entries. Unlike them, it has
            // a multi-line body that ends with email_sig_taandt_service.
            emails[EMAIL_CAM_PHONE_REMINDER] = new Email(SENDER_TAANDT_SERVICE, "camphonereminder", CharlieText.email_phone_remind, CharlieText.email_phone_remind_1 + "\n" + CharlieText.email_phone_remind_2 + "\n" + CharlieText.email_sig_taandt_service);

            // Every SENDER_EXPERT_THURGOOD body from here on ends with the same block:
            // email_sig_love_and_kisses, then ",\n", then email_sig_expert_thurgood, "\r" and
            // email_sig_thurgood. A change to that sign-off must be repeated on each of these
            // statements. Their keys, such as "unlockstomp", are distinct from the grouped unlock
            // keys, so a lookup by one key never returns the other entry.
            emails[EMAIL_CURB_STOMP_UPGRADE] = new Email(SENDER_EXPERT_THURGOOD, "unlockstomp", CharlieText.email_curb_stomp, CharlieText.email_curb_stomp_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_CHARLIE_UPGRADE_1] = new Email(SENDER_EXPERT_THURGOOD, "unlockcharlie1", CharlieText.email_charlie_upgrade_1, CharlieText.email_charlie_upgrade_1_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_CHARLIE_UPGRADE_2] = new Email(SENDER_EXPERT_THURGOOD, "unlockcharlie2", CharlieText.email_charlie_upgrade_2, CharlieText.email_charlie_upgrade_2_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_CHARLIE_TEAM_UPGRADE] = new Email(SENDER_EXPERT_THURGOOD, "unlockcharlieteam", CharlieText.email_charlie_team_upgrade, CharlieText.email_charlie_team_upgrade_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_UPGRADE_COUNTER] = new Email(SENDER_EXPERT_THURGOOD, "unlockcounter", CharlieText.email_upgrade_counter, CharlieText.email_upgrade_counter_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);

            // The id names and text keys differ here: EMAIL_INV_35 takes email_inv_60, _40 takes
            // email_inv_70, _45 takes email_inv_80, and _50 takes email_inv_90. The keys still
            // follow the id names, for example "unlockinv35".
            emails[EMAIL_INV_35] = new Email(SENDER_EXPERT_THURGOOD, "unlockinv35", CharlieText.email_inv_60, CharlieText.email_inv_60_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_INV_40] = new Email(SENDER_EXPERT_THURGOOD, "unlockinv40", CharlieText.email_inv_70, CharlieText.email_inv_70_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_INV_45] = new Email(SENDER_EXPERT_THURGOOD, "unlockinv45", CharlieText.email_inv_80, CharlieText.email_inv_80_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_INV_50] = new Email(SENDER_EXPERT_THURGOOD, "unlockinv50", CharlieText.email_inv_90, CharlieText.email_inv_90_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            // The last two inventory entries use literal titles and first lines instead of
            // CharlieText values, but still append the shared Thurgood sign-off.
            emails[EMAIL_INV_55] = new Email(SENDER_EXPERT_THURGOOD, "unlockinv55", "New Inventory Slots!", "5 extra inventory slots are ready! Time to do some looting, am I right?\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_INV_60] = new Email(SENDER_EXPERT_THURGOOD, "unlockinv60", "New Inventory Slots!", "You've got 60 inventory slots! Hoard! Hoard!\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            // In this group the names and text keys do line up: EMAIL_3_SLOTS to EMAIL_8_SLOTS
            // take email_relic_3 to _8, and EMAIL_UNLIMITED_SLOTS takes email_relic_inf.
            emails[EMAIL_3_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlock3slots", CharlieText.email_relic_3, CharlieText.email_relic_3_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_4_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlock4slots", CharlieText.email_relic_4, CharlieText.email_relic_4_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_5_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlock5slots", CharlieText.email_relic_5, CharlieText.email_relic_5_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_6_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlock6slots", CharlieText.email_relic_6, CharlieText.email_relic_6_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_7_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlock7slots", CharlieText.email_relic_7, CharlieText.email_relic_7_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_8_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlock8slots", CharlieText.email_relic_8, CharlieText.email_relic_8_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_UNLIMITED_SLOTS] = new Email(SENDER_EXPERT_THURGOOD, "unlockinfslots", CharlieText.email_relic_inf, CharlieText.email_relic_inf_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            // The heart entry has the single line email_heartrip_1 before the shared sign-off.
            emails[EMAIL_HEART_RIP] = new Email(SENDER_EXPERT_THURGOOD, "unlockheartrip", CharlieText.email_heartrip, CharlieText.email_heartrip_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);

            // Each character's upgrade entries take keys made of "unlock", the name, and 1, 2 or
            // "team". Each of these keys appears only once, so a lookup returns that exact entry.
            emails[EMAIL_LESTER_UPGRADE_1] = new Email(SENDER_EXPERT_THURGOOD, "unlocklester1", CharlieText.email_lester_upgrade_1, CharlieText.email_lester_upgrade_1_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_LESTER_UPGRADE_2] = new Email(SENDER_EXPERT_THURGOOD, "unlocklester2", CharlieText.email_lester_upgrade_2, CharlieText.email_lester_upgrade_2_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_LESTER_TEAM_UPGRADE] = new Email(SENDER_EXPERT_THURGOOD, "unlocklesterteam", CharlieText.email_lester_team_upgrade, CharlieText.email_lester_team_upgrade_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_TOMMY_UPGRADE_1] = new Email(SENDER_EXPERT_THURGOOD, "unlocktommy1", CharlieText.email_tommy_upgrade_1, CharlieText.email_tommy_upgrade_1_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_TOMMY_UPGRADE_2] = new Email(SENDER_EXPERT_THURGOOD, "unlocktommy2", CharlieText.email_tommy_upgrade_2, CharlieText.email_tommy_upgrade_2_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_TOMMY_TEAM_UPGRADE] = new Email(SENDER_EXPERT_THURGOOD, "unlocktommyteam", CharlieText.email_tommy_team_upgrade, CharlieText.email_tommy_team_upgrade_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_REX_UPGRADE_1] = new Email(SENDER_EXPERT_THURGOOD, "unlockrex1", CharlieText.email_rex_upgrade_1, CharlieText.email_rex_upgrade_1_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_REX_UPGRADE_2] = new Email(SENDER_EXPERT_THURGOOD, "unlockrex2", CharlieText.email_rex_upgrade_2, CharlieText.email_rex_upgrade_2_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_REX_TEAM_UPGRADE] = new Email(SENDER_EXPERT_THURGOOD, "unlockrexteam", CharlieText.email_rex_team_upgrade, CharlieText.email_rex_team_upgrade_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_KELLY_UPGRADE_1] = new Email(SENDER_EXPERT_THURGOOD, "unlockkelly1", CharlieText.email_kelly_upgrade_1, CharlieText.email_kelly_upgrade_1_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_KELLY_UPGRADE_2] = new Email(SENDER_EXPERT_THURGOOD, "unlockkelly2", CharlieText.email_kelly_upgrade_2, CharlieText.email_kelly_upgrade_2_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);
            emails[EMAIL_KELLY_TEAM_UPGRADE] = new Email(SENDER_EXPERT_THURGOOD, "unlockkellyteam", CharlieText.email_kelly_team_upgrade, CharlieText.email_kelly_team_upgrade_1 + "\n" + CharlieText.email_sig_love_and_kisses + ",\n" + CharlieText.email_sig_expert_thurgood + "\r" + CharlieText.email_sig_thurgood);

        }
    }
}
