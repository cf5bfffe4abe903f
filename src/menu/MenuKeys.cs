/*
 * Gives menu screens their input queries by forwarding each one to Game1.player, passing the
 * player index given as owner. It keeps a reference to its Menu but holds no input state of its
 * own, so every result is whatever the player object reports.
 */
using Microsoft.Xna.Framework.Input;
namespace CharlieWin.menu
{
    public class MenuKeys
    {
        Menu parent;
        public MenuKeys(Menu parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Each getter returns the player's int result unchanged.
        /// </summary>
        public int GetUp(int owner)
        {
            return Game1.player.GetUp(owner);
        }

        public int GetDown(int owner)
        {
            return Game1.player.GetDown(owner);
        }

        public int GetLS(int owner)
        {
            return Game1.player.GetLeftShoulder(owner);
        }

        public int GetRS(int owner)
        {
            return Game1.player.GetRightShoulder(owner);
        }

        public int GetLeft(int owner)
        {
            return Game1.player.GetLeft(owner);
        }

        public int GetRight(int owner)
        {
            return Game1.player.GetRight(owner);
        }

        public int GetLeftTrigger(int owner)
        {
            return Game1.player.GetLeftTrigger(owner);
        }

        public int GetRightTrigger(int owner)
        {
            return Game1.player.GetRightTrigger(owner);
        }

        public int GetAccept(int owner)
        {
            return Game1.player.GetAccept(owner);
        }

        public int GetUnlock(int owner)
        {
            return Game1.player.GetUnlock(owner);
        }

        public int GetY(int owner)
        {
            return Game1.player.GetY(owner);
        }

        public int GetCancel(int owner)
        {
            return Game1.player.GetCancel(owner);
        }

        /// <summary>
        /// Unlike the other getters, this one ignores owner and calls the parameterless GetAccept
        /// on the player.
        /// </summary>
        public int GetAcceptIdx(int owner)
        {
            return Game1.player.GetAccept();
        }
    }
}
