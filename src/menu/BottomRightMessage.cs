using System.Text;
using Microsoft.Xna.Framework;
using CharlieWin.text;

namespace CharlieWin
{
    /// <summary>
    /// Button prompts along the bottom of the screen. Slot 0 sits in the bottom-right corner and
    /// each higher slot is one step further left.
    /// </summary>
    public class BottomRightMessage
    {
        public enum Button
        {
            A,
            B,
            X,
            Y,
            RB,
            None
        }

        public enum Msg
        {
            Accept,
            Back,
            Cancel,
            Close,
            ContinueWithoutSaving,
            Enter,
            Exit,
            FilterAll,
            FilterFriends,
            FilterMe,
            InviteFriends,
            InviteParty,
            Resume,
            Retry,
            SelectStorageDevice,
            SignIn,
            Skip,
            UnlockFullGame,
            ViewGamercard,
            WaitingForHost
        }

        public enum position
        {
            left,
            middle,
            right
        }

        private const float SLOT_WIDTH = 240f;
        private const float MARGIN = 60f;

        // Text tokens that Text.DrawText turns into the player's own button glyph, by Button.
        private static readonly string[] buttonStr = { "[a] ", "[b] ", "[x] ", "[y] ", "[rb] ", "" };
        private static StringBuilder[] msgStr;

        /// <summary>
        /// Builds the prompt texts, in the order of Msg. The game's texts must be loaded first.
        /// </summary>
        public static void Init()
        {
            msgStr = new StringBuilder[]
            {
                new StringBuilder(CharlieText.brm_accept),
                new StringBuilder(CharlieText.brm_back),
                new StringBuilder(CharlieText.brm_cancel),
                new StringBuilder(CharlieText.brm_close),
                new StringBuilder(CharlieText.brm_continue_without_saving),
                new StringBuilder(CharlieText.brm_enter),
                new StringBuilder(CharlieText.brm_exit),
                new StringBuilder(CharlieText.brm_filter_overall),
                new StringBuilder(CharlieText.brm_filter_friends),
                new StringBuilder(CharlieText.brm_filter_me),
                new StringBuilder(CharlieText.brm_invitefriends),
                new StringBuilder(CharlieText.brm_inviteparty),
                new StringBuilder(CharlieText.brm_resume),
                new StringBuilder(CharlieText.brm_retry),
                new StringBuilder(CharlieText.brm_select_storage_device),
                new StringBuilder(CharlieText.brm_signin),
                new StringBuilder(CharlieText.brm_skip),
                new StringBuilder(CharlieText.brm_unlock_full_game),
                new StringBuilder(CharlieText.brm_view_gamercard),
                new StringBuilder(CharlieText.brm_waiting_for_host)
            };
        }

        public static void DrawButton(Button button, Msg msg, int slot)
        {
            DrawButton(button, msg, slot, 1f);
        }

        /// <summary>
        /// Draws the button glyph and its text inside the given slot. Must run between a
        /// SpriteTools begin and end.
        /// </summary>
        public static void DrawButton(Button button, Msg msg, int slot, float alpha)
        {
            Vector2 loc = new Vector2(MapEdit.ScrollManager.screenSize.X - MARGIN - (slot + 1) * SLOT_WIDTH,
                MapEdit.ScrollManager.screenSize.Y - MARGIN);
            Text.PrepareExtraText(buttonStr[(int)button]);
            Text.DrawText(msgStr[(int)msg], loc, new Color(1f, 1f, 1f, alpha), 0.5f, Text.ALIGN_LEFT);
        }
    }
}
