/*
 * Holds the current Screen value and a fade phase for a set of display screens, and turns that
 * phase into a draw alpha through GetScreenAlpha. The constructor builds one Character(0) and
 * keeps it in rosterCharacter.
 */
using CharlieWin.character;
using Microsoft.Xna.Framework;
using CharlieWin.character.fore;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;

namespace CharlieWin.attact
{
    public class Attract
    {
        public enum ScreenTrans{In,Stay,Out}
        enum RosterChar{Charlie=0,Lester=1,Tommy=2,Rex=3,Mortimer=4,Tepes=5,Circe=6,Baal=7}

        public enum Screen { NoDrugs, Title, Roster, Demo, Comic, EvilRoster, HighScores, SelectCharacter = 10, GameOver = 11 }
        public Screen screen;

        RosterChar rosterChar;
        ScreenTrans screenTrans;
        float screenTransFrame;
        float screenUberFrame;
        Character rosterCharacter;

        /// <summary>
        /// Maps the fade phase to an opacity. In returns screenTransFrame as is, Stay is fully
        /// opaque and Out returns its complement, so a frame of 0.25 gives 0.25 fading in and 0.75
        /// fading out. The result stays a valid alpha only while screenTransFrame runs from 0 to 1.
        /// </summary>
        public float GetScreenAlpha() {
            switch (screenTrans) {
                case ScreenTrans.In: return screenTransFrame;
                case ScreenTrans.Stay: return 1f;
                case ScreenTrans.Out: return 1f-screenTransFrame;
            }
            return 0f;
        }

        private Vector2[] pToken = new Vector2[] { new Vector2(640f, 360f), new Vector2(640f, 360f), new Vector2(640f, 360f), new Vector2(640f, 360f) };
        public const string CMLOGO = "cmlogo";
        public const string SELECT = "select";
        public const string SPRITES = "sprites";
        public const string MENU = "menu";
        public Attract() {
            rosterCharacter = new Character(0);
        }

        public void Update() {

        }

        public void Draw() {

        }
    }
}
