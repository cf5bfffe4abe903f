/*
 * Runs the end-of-game sequence. Init picks a good or bad slide sheet and resets the clock. Update
 * advances frame and drifts a camera offset, and past 220 units it reads a map file and places the
 * players. Draw renders slides into mainTarg, composites that target onto the screen and draws
 * credits on top. Credits parses a fixed list of marked lines into CreditLine values and draws
 * them as a fading title block plus a scrolling list. EndGame.Init must run before Update or Draw
 * because it creates credits and loads tex.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


using CharlieWin.text;

namespace CharlieWin.endgame
{
    /// <summary>
    /// One credits entry: the text to draw and a type that picks colour and scale in Credits.Draw.
    /// A default value has a null str and type 0 (TYPE_TEXT), and Credits.Draw skips it.
    /// </summary>
    public struct CreditLine
    {
        public StringBuilder str;

        public int type;

        /// <summary>
        /// Types 1 to 3 come from a leading '=', '+' or '-' and draw in smaller, paler reds.
        /// TYPE_TEXT draws white at scale 0.45.
        /// </summary>
        public const int TYPE_TEXT = 0;
        public const int TYPE_HEADING_1 = 1;
        public const int TYPE_HEADING_2 = 2;
        public const int TYPE_HEADING_3 = 3;

        /// <summary>
        /// Reads the first character as a marker, so p must be non-empty. Example: "+Heading" gives
        /// type TYPE_HEADING_2 and str "Heading". Text with no marker keeps the whole string and
        /// leaves type as it was, which is TYPE_TEXT for a fresh array element.
        /// </summary>
        internal void InitFromString(string p)
        {
            switch (p[0])
            {
                case '=':
                case '+':
                case '-':
                    // The inner switch maps each marker to its heading level. The outer one only
                    // groups the three markers so they share the Substring call that drops the
                    // marker.
                    switch (p[0])
                    {
                        case '-':
                            type = TYPE_HEADING_3;
                            break;
                        case '+':
                            type = TYPE_HEADING_2;
                            break;
                        case '=':
                            type = TYPE_HEADING_1;
                            break;
                    }
                    str = new StringBuilder(p.Substring(1));
                    break;
                default:
                    str = new StringBuilder(p);
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the parsed credits and draws them. The array index is also the row slot, so blank
    /// entries still take up 32 pixels.
    /// </summary>
    public class Credits
    {
        public const int MICROSOFT_START_IDX = 88;
        /// <summary>
        /// Entries 0 to 11 form the title block that Draw fades in at screen centre during the
        /// game. The scrolling list starts at entry 12.
        /// </summary>
        public const int SCROLLING_START_IDX = 12;
        public const int BODY_CREDITS_START_IDX = 1;

        /// <summary>
        /// Same length as the literal list in Init. Blank entries keep a null str and act as spacer
        /// rows.
        /// </summary>
        private CreditLine[] credits;

        public Credits()
        {
            Init();
        }

        public void Init()
        {
            // Each entry is one row. A leading '=', '+' or '-' marks heading levels 1 to 3, and an
            // empty string is a blank row.
            string[] temp = new string[]{"=Charlie Murder",

                                            "", "", "", "by", "",
            "+Pinecone Studios",
            "",
            "+Team Velvet Lantern",
            "", "", "",

            "+Pinecone Studios is:",
            "",
            "-Lead Dishwasher",
            "Arthur Penrose",
            "",
            "-Art Unicorn",
            "Clara Whitby Penrose",
            "",
            "",
            "+Team Velvet Lantern is:",
            "",
            "-Patron Saint of Warm",
            "Miso Tabbert",
            "",
            "-Court Magician",
            "Pippin Luis Ferro-Ferro",
            "", "",
            "+PC Version",
            "",
            "-Programming by",
            "Martin \"wobblefox\" Orr",
            "Dennis Falk",
            "-Remaster by",
            "Dennis Falk",
            "",
            "+Special Thanks",
            "",
            "-House Party Playtest thanks",
            "",
            "Paul and Rita Calvetti",
            "Simon Thatch",
            "Victor and Paige Brannock",
            "Neil and Dora Fenwick",
            "Hugo and Lena Marsh",
            "Marco Bellingham",
            "Irene Holloway",
            "Gordon and Tessa Pryor",
            "Felix Ondrey and the Ondrey Clan",
            "",
            "-Arthur and Clara thank",
            "",
            "Wade Kessling",
            "Roy Valdane",
            "Cody Harlan",
            "Luca Vrbanek",
            "Peter Lachance",
            "Glen Holm",
            "Bruce Tilden",
            "Ivan and Wendy Corbin",
            "Ross Farrokhzad",
            "Nora Ellery",
            "Gavin Rusk",
            "PlayXBLA",
            "Leon Varga",
            "Troy Mabry",
            "Quinn Hargrove",
            "Dale Ostrow",
            "Celia Mae Durant",
            "Heath Lowe",
            "Mitch Garner",
            "Gina and Owen Serrano",
            "Rafe and Yvonne Talbot",
            "Robin Ashcroft",
            "Gareth Quill",
            "Oscar Whitby",
            "Molly Vandenhout Karvos",
            "Kurt Karvos",
            "Ned Pillsbury (Zombie Skin #4)",
            "Abe Norquist (Zombie Skin #5)",
            "SuperGiant Games",
            "Twisted Pixel Games",
            "PlayXBLA",
            "",
            "-Clara also thanks",
            "Oscar Whitby (again)",
            "Mom and Dad",
            "",
            "-Arthur also thanks",
            "Margot, Edwin and Harold Pike",
            "Lorna and Tariq Haddow",
            "Mom and Dad",
            "and God",
            "",
            "+Bluegate Publishing",
            "",
            "-Producer",
            "Howard P. Lindqvist",
            "",
            "-Lead Tester",
            "Sven Aldrup",
            "",
            "-Design Team",
            "Elliot Maranz",
            "",
            "-Development Team",
            "Lyle “Sprocket” Dunmore, Cole Bramley",
            "",
            "-Release Management",
            "Evan Torvik",
            "Brent Ocampo (Quillworks)",
            "",
            "-Lead Producer",
            "Janet Hale Moreno",
            "",
            "-Executive Producer",
            "Vernon Takeda",
            "",
            "-Senior Director, 1st Party Publishing",
            "Ray Pemberton",
            "",
            "-Business Development",
            "Darla Wingate",
            "",
            "-Portfolio Director",
            "Seth Rennard",
            "",
            "-Product Manager",
            "Lionel McAlister",
            "",
            "-Marketing",
            "Brooke Haverty",
            "Carl Whitlock",
            "",
            "-Community Management",
            "Jamie Coldwell",
            "Quinn Hargrove (Stafflink)",
            "Hazel Brandt (Stafflink)",
            "",
            "-Europe Localization Team",
            "Yasmin Belhadi",
            "Ronan Keogh",
            "Emilio Vasquez",
            "Fergus Dolan",
            "",
            "-Asia Localization Team",
            "Kenji Arata",
            "Takeshi Moriya",
            "Min Jae Seo",
            "Ayumi Sakai",
            "Emi Tanabe",
            "Daiki Ono",
            "",
            "-User Research Team",
            "Lacey Bramwell",
            "",
            "-Special Thanks",
            "Todd Kincaid",
            "Miles Arroyo",
            "Nate Sorensen",
            "Frank Delmore ",
            "Trent Ruppenthal",
            "Boyd \"Crowbar\" Prewitt",
            "Roy Valdane",
            "",
            "+Testwell",
            "",
            "-Senior Test Lead",
            "Kwabena Addo",
            "",
            "-Test Lead",
            "Rosalind Pyke",
            "",
            "-STE Lead",
            "Grant Ellison",
            "Warren Tate",
            "Spencer Langdon",
            "",
            "-Software Test Engineers",
            "Philip Kuhl",
            "Walter Brisk",
            "Marisa Dunhill",
            "Gerald Fane",
            "",
            "-SDETs",
            "Vince Morrow",
            "Oleg Bondarenko",
            "",
            "-Test Associates",
            "Colin Mercer",
            "Barry Tolland",
            "Dwight \"Rotor\" Fennel",
            "Lloyd Kramer",
            "Rex Halvorsen",
            "Fiona Castell",
            "Milo Barrington",
            "Drew Harker",
            "Hal Renner",
            "Kirk Ambler",
            "Jared Pelletier",
            "Norm Weston",
            "Stan Mulcahy",
            "DeMarco Hill",
            "Rupert Hanley",
            "Lars Wendt",
            "Gus Pirelli",
            "Ward Lindell",
            "Joel Baumann",
            "Ian Corrigan",
            "Cliff Marchand",
            "Reid Sabatini"};

            credits = new CreditLine[temp.Length];

            for (int i = 0; i < credits.Length; i++)
            {
                // Empty strings are skipped because InitFromString indexes p[0]. The element stays
                // default with a null str, which Draw treats as a gap.
                if (temp[i] != "")
                {
                    credits[i].InitFromString(temp[i]);
                }
            }
        }

        /// <summary>
        /// Draws the title block (in game only), then the scrolling body starting at loc, which the
        /// caller moves up over time. alpha applies to the body only; title rows work out their own
        /// fade from loc.Y.
        /// </summary>
        public void Draw(Vector2 loc, float alpha, bool inGame)
        {
            int startIdx = (inGame) ? SCROLLING_START_IDX : MICROSOFT_START_IDX;

            startIdx = SCROLLING_START_IDX;

            if (inGame)
            {
                // spot counts the title rows revealed, growing by one for every 30 pixels loc.Y
                // has moved above 700. EndGame passes loc.Y = 700 - frame * 33, so spot is 1.1 *
                // frame. At frame 5, spot is 5.5: rows 0 to 5 show, and row 5 is at half alpha.
                float spot = 700f - loc.Y;
                spot /= 30f;
                float spotLimit = 20f;

                // Once spot reaches 20, the whole title block is gone.
                if (spot < spotLimit)
                {
                    for (int i = 0; i < SCROLLING_START_IDX; i++)
                    {
                        // Row i appears only after spot passes i, and blank rows are skipped.
                        if (credits[i].str != null && spot > i)
                        {
                            float creditAlpha = spot - (float)i;

                            if (creditAlpha > 1f)
                            {
                                creditAlpha = 1f;
                            }

                            // In the last unit before spotLimit, every row fades out together; at
                            // spot 19.5 each alpha is halved.
                            if (spot > spotLimit - 1f)
                            {
                                creditAlpha *= spotLimit - spot;
                            }

                            Color col = new Color(1f, 1f, 1f, creditAlpha);
                            float scale = 0.45f;

                            switch (credits[i].type)
                            {
                                case CreditLine.TYPE_HEADING_1:
                                    col = new Color(1f, 0.3f, 0.3f, creditAlpha);
                                    scale = 0.75f;
                                    break;
                                case CreditLine.TYPE_HEADING_2:
                                    col = new Color(1f, 0.5f, 0.5f, creditAlpha);
                                    scale = 0.55f;
                                    break;
                                case CreditLine.TYPE_HEADING_3:
                                    col = new Color(1f, 0.7f, 0.7f, creditAlpha);
                                    scale = 0.5f;
                                    break;
                            }
                            // Title rows are stacked 32 pixels apart from 150 pixels above screen
                            // centre, whatever loc is.
                            Text.DrawText(credits[i].str, MapEdit.ScrollManager.screenSize / 2f + new Vector2(0, -150 + i * 32), col, scale, 1);
                        }
                    }
                }
            }

            // The body loop starts at startIdx, so the first body row sits exactly at loc.Y before
            // the in-game offset.
            for (int i = startIdx; i < credits.Length; i++)
            {
                if (credits[i].str == null) { continue; }

                Color col = new Color(1f, 1f, 1f, alpha);
                float scale = 0.45f;

                switch (credits[i].type)
                {
                    case CreditLine.TYPE_HEADING_1:
                        col = new Color(1f, 0.3f, 0.3f, alpha);
                        scale = 0.75f;
                        break;
                    case CreditLine.TYPE_HEADING_2:
                        col = new Color(1f, 0.5f, 0.5f, alpha);
                        scale = 0.55f;
                        break;
                    case CreditLine.TYPE_HEADING_3:
                        col = new Color(1f, 0.7f, 0.7f, alpha);
                        scale = 0.5f;
                        break;
                }

                // Rows are 32 pixels apart. In game the list is pushed 640 pixels further down so
                // it follows the title block. Example: at frame 10, loc.Y is 370, so the first
                // body row is drawn at 1010.
                Vector2 draw = loc + new Vector2(0f, (i - startIdx) * 32);

                if (inGame)
                {
                    draw.Y += 640;
                }

                // Rows more than 32 pixels outside the screen are skipped, so only the visible
                // window of the list is drawn.
                if (draw.Y > -32 && draw.Y < MapEdit.ScrollManager.screenSize.Y + 32)
                {

                    // In game every row is pinned to x = 80 and drawn with a last DrawText
                    // argument of 0 instead of 1, so loc.X only matters outside the game.
                    int off = 1;
                    if (inGame)
                    {
                        draw.X = 80;
                        off = 0;
                    }

                    Text.DrawText(credits[i].str, draw, col, scale, off);
                }
            }
        }
    }

    /// <summary>
    /// Drives the end sequence. frame is its only clock, and every stage in Update and Draw is
    /// keyed to thresholds on it.
    /// </summary>
    public class EndGame
    {
        /// <summary>
        /// Time since Init in Game1.frameTime units. Update is the only method here that advances
        /// it.
        /// </summary>
        public float frame;
        private Credits credits;

        /// <summary>
        /// A separate ContentManager rooted at "Content", used here only for the slide sheet loaded
        /// in Init.
        /// </summary>
        private ContentManager creditsContent;
        private Texture2D tex;

        /// <summary>
        /// camVec eases toward camGoalVec, which Update re-rolls. Both shift where the rendered
        /// slides land on screen.
        /// </summary>
        private Vector2 camVec, camGoalVec;

        /// <summary>
        /// Picks the slide sheet and slide timing (7 or 9 units), and decides whether glows, dust,
        /// flicker and the edge light are drawn.
        /// </summary>
        public bool good;

        public EndGame(GameServiceContainer gsc)
        {
            creditsContent = new ContentManager(gsc, "Content");
        }

        /// <summary>
        /// Must run before Update or Draw, since it creates credits and loads tex. It also sets the
        /// game state and the beat-game setting.
        /// </summary>
        public void Init(bool good)
        {
            GameStateManager.gameState = 3;
            Game1.settings.beatGame = true;
            this.frame = 0;
            credits = new Credits();
            this.good = good;

            if (good)
            {
                tex = creditsContent.Load<Texture2D>("gfx/credits_good");
            }
            else
            {
                tex = creditsContent.Load<Texture2D>("gfx/credits_bad");
            }
        }

        public void Update()
        {
            // oldFrame lets the step below detect when frame * 10 crosses an integer.
            float oldFrame = frame;

            frame += Game1.frameTime;

            Game1.map.transMgr.grindDraw.Update();

            float tot = 220f;

            Game1.Map().weatherMgr.Update(Game1.frameTime);
            Game1.Map().weatherMgr.glowsMgr.active = true;

            // Re-rolls the camera goal each time frame crosses a tenth of a unit; for example,
            // going from 1.28 to 1.31 crosses 1.3. The goal is a random vector within ±100 on each
            // axis.
            if ((int)(oldFrame * 10) != (int)(frame * 10))
            {
                camGoalVec = Rand.GetRandomVec2(-1f, 1f, -1f, 1f);
                camGoalVec *= 100;
            }

            // Moves camVec by 2% of the remaining gap per unit of frameTime, so it lags smoothly
            // behind the jittering goal.
            camVec += (camGoalVec - camVec) * Game1.frameTime * 0.02f;

            // After 220 units the sequence ends. The game state is switched, the map file is read,
            // the four characters are placed 180 apart from x = 930, and a map transition starts.
            if (frame > tot)
            {
                GameStateManager.gameState = 2;
                Game1.Clear();
                Game1.map.Read("map/data/internet.zax");
                Game1.map.specialModeMgr.Init(74);
                Game1.map.transMgr.Clear();
                Game1.player.MapInit(false);
                for (int i = 0; i < 4; i++)
                {
                    Game1.character[i].loc = new Vector3(930 + i * 180, 930,2000);
                }

                Game1.map.transMgr.trans = 9;
                Game1.map.transMgr.transFrame = 0;
            }
        }

        /// <summary>
        /// Renders in two passes. The first draws slides, glow and border into mainTarg; the second
        /// composites mainTarg onto the back buffer at alpha isCam, then adds the right-edge light
        /// and the credits. Locals set in the first pass carry into the second.
        /// </summary>
        public void Draw(GraphicsDevice dev, RenderTarget2D mainTarg)
        {
            dev.SetRenderTarget(mainTarg);
            dev.Clear(Color.Black);

            // Credits alpha ramps from 0 to 1 over the first unit of frame.
            float titleAlpha = frame;

            if (titleAlpha > 1f)
            {
                titleAlpha = 1f;
            }

            // isCam is the composite alpha for mainTarg. It stays 0 until camTime, so slides stay
            // hidden before frame 22.
            float isCam = 0f;
            float camTime = 22f;
            int focus = 0;
            float focusWeight = 0f;
            int focusPos = 0;
            bool isFlash = false;

            Game1.map.specialModeMgr.grindFrame = 0.5f;

            if (frame > camTime)
            {
                SpriteTools.BeginAlpha();

                if (good)
                {
                    // Good ending: each slide lasts 7 units. i is the slide index and sc the
                    // position within it, from 0 to 1. Example: frame 40 gives 18 / 7 ≈ 2.571, so
                    // i = 2 and sc ≈ 0.571.
                    float sc = frame - camTime;
                    int i = (int)sc / 7;
                    sc /= 7f;
                    sc -= (int)sc;

                    // Fades the composite in over the first fifth of a slide and out over the last
                    // fifth; sc 0.1 gives isCam 0.5.
                    isCam = 1f;

                    if (sc < 0.2f)
                    {
                        isCam = sc * 5f;
                    }

                    if (sc > 0.8f)
                    {
                        isCam = (1f - sc) * 5;
                    }

                    // Flashes on every other sixtieth of a unit.
                    if ((int)(frame * 60) % 2 == 0)
                    {
                        isFlash = true;
                    }

                    // The first half of a slide shows two close-ups: focus 0 until sc 0.25, then
                    // focus 2 until 0.5. The second half is the full view, focus 1. focusWeight
                    // peaks at 0.2 right at the switch, for example 0.1 at sc 0.49 or 0.51.
                    if (sc < 0.5f)
                    {
                        focus = sc < 0.25f ? 0 : 2;

                        if (sc > 0.48f)
                        {
                            focusWeight = (sc - 0.48f) * 10f;
                        }

                    }
                    else
                    {
                        focus = 1;

                        if (sc < 0.52f)
                        {
                            focusWeight = (0.52f - sc) * 10f;
                        }
                    }

                    // focusPos keeps the uncapped slide index and sets the close-up angle, in
                    // radians, in the composite pass.
                    focusPos = i;

                    // From slide 19 (frame 155) the last slide holds. isCam goes to 1 once 0.2 of
                    // a slide has passed, then from frame 180 falls linearly to 0 at frame 218, in
                    // the full view.
                    if (i >= 19)
                    {
                        i = 19;
                        float pressFrame = frame - camTime;
                        pressFrame /= 7f;
                        pressFrame -= (float)i;

                        if (pressFrame > 0.2f)
                        {
                            isCam = 1f;
                        }

                        if (frame > 180)
                        {
                            isCam = (218 - frame) / 38;
                        }

                        focus = 1;
                        focusWeight = 0f;
                    }

                    // The sheet is a grid of 512x384 cells, four per row. Slide i is at column i %
                    // 4 and row i / 4, so slide 6 reads from (1024, 384). Scaled by 1.25 about its
                    // centre, a cell fills the 640x480 target.
                    SpriteTools.sprite.Draw(tex, new Vector2(320, 240), new Rectangle(i % 4 * 512, i / 4 * 384, 512, 384),
                        new Color(1f, 1f, 1f, 1f), 0f, new Vector2(256, 192), 1.25f, SpriteEffects.None, 1f);

                    float glowsAlpha = 0.2f;

                    // Switches to additive blending for the glow streaks, then back to alpha
                    // blending for the border below.
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    float randGlowX = 640;

                    // The glow's x position cycles through five values with the slide index.
                    switch (i % 5)
                    {
                        case 0:
                            randGlowX = 400;
                            break;
                        case 1:
                        default:
                            randGlowX = 320;
                            break;
                        case 2:
                            randGlowX = 420;
                            break;
                        case 3:
                            randGlowX = 640;
                            break;
                        case 4:
                            randGlowX = 420;
                            break;
                    }

                    // Four layered streaks of sprite 77, each turned a quarter turn, get a
                    // slightly random height on every draw, so they flicker over the slide.
                    Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(randGlowX, 240f), 77,
                        new Vector2(10f, Rand.GetRandomFloat(1f, 1.2f)), (float)(Math.PI / 2), 0.5f, 0.3f, 0.2f, glowsAlpha);
                    Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(randGlowX, 240f), 77,
                        new Vector2(10f, Rand.GetRandomFloat(2f, 2.2f)), (float)(Math.PI / 2), 0.5f, 0.5f, 0.2f, glowsAlpha);
                    Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(randGlowX, 240f), 77,
                        new Vector2(10f, Rand.GetRandomFloat(3f, 3.3f)), (float)(Math.PI / 2), 0.2f, 0.2f, 0.2f, glowsAlpha);
                    Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(randGlowX, 240f), 77,
                        new Vector2(10f, Rand.GetRandomFloat(8f, 8.2f)), (float)(Math.PI / 2), 0.2f, 0.2f, 0.2f, glowsAlpha);

                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                }
                else
                {
                    // Bad ending: 9-unit slides that fade in over their first half. Example: frame
                    // 40 gives i = 2 and sc = 0, so fade is 0.
                    float sc = frame - camTime;
                    int i = (int)sc / 9;
                    sc /= 9f;
                    sc -= (int)sc;

                    float fade = 1f;

                    if (sc < 0.5f)
                    {
                        fade = sc * 2f;
                    }

                    // From frame 202 the index would pass 19, so the last slide stays fully
                    // opaque.
                    if (i > 19)
                    {
                        i = 19;
                        fade = 1f;
                    }


                    // While a new slide fades in, the previous one is drawn beneath it at full
                    // alpha, so the change is a cross-fade rather than a fade from black.
                    if (i > 0 && fade < 1f)
                    {
                        SpriteTools.sprite.Draw(tex, new Vector2(320, 240), new Rectangle((i - 1) % 4 * 512, (i - 1) / 4 * 384, 512, 384),
                            new Color(1f, 1f, 1f, 1f), 0f, new Vector2(256, 192), 1.25f, SpriteEffects.None, 1f);
                    }


                    SpriteTools.sprite.Draw(tex, new Vector2(320, 240), new Rectangle(i % 4 * 512, i / 4 * 384, 512, 384),
                        new Color(1f, 1f, 1f, fade), 0f, new Vector2(256, 192), 1.25f, SpriteEffects.None, 1f);

                    isCam = frame < 15 ? frame - 14 : 1f;

                    // On the final slide the composite fades out from frame 199, losing 1/15 per
                    // unit and reaching 0 at frame 214.
                    if (i == 19)
                    {
                        float backtime = frame - 199;

                        if (backtime > 0)
                        {
                            isCam -= backtime / 15f;

                            if (isCam < 0)
                            {
                                isCam = 0;
                            }
                        }
                    }
                }

                // Sprite 77 is stretched along the top, bottom, left and right edges of the
                // 640x480 target over the slide, in both endings.
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(320f, 0f), 77,
                    new Vector2(6, 0.5f), 0f, 0f, 0f, 0f, 1f);
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(320f, 480f), 77,
                    new Vector2(6, 0.5f), 0f, 0f, 0f, 0f, 1f);
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(0f, 240f), 77,
                    new Vector2(4, 0.5f), (float)(Math.PI / 2), 0f, 0f, 0f, 1f);
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(640f, 240f), 77,
                    new Vector2(4, 0.5f), (float)(Math.PI / 2), 0f, 0f, 0f, 1f);

                Game1.map.transMgr.grindDraw.Draw();

                SpriteTools.End();
            }

            // Second pass: draws to the back buffer, using mainTarg as a texture.
            dev.SetRenderTarget(null);
            dev.Clear(Color.Black);

            // Skipped until isCam rises above 0, so the first pass's output only shows once slides
            // start.
            if (isCam > 0f)
            {
                SpriteTools.BeginAdditive();

                if (good)
                {
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    // The composite sits 200 pixels right of screen centre, plus twice the camera
                    // drift.
                    Vector2 camDraw = MapEdit.ScrollManager.screenSize / 2 + new Vector2(200, 0) + camVec * 2;
                    float camScale = 1f;

                    // Close-ups (focus 0 and 2) halve the scale, move 100 pixels along an angle of
                    // focusPos or focusPos + 1 radians, and add more drift. Every focus rises by
                    // focusWeight * 50 near the switch, at most 10 pixels.
                    switch (focus)
                    {
                        case 0:
                            camDraw += new Vector2((float)Math.Cos(focusPos), (float)Math.Sin(focusPos)) * 100;
                            camDraw += camVec * 2;
                            camScale = 0.5f;

                            if (focusWeight > 0)
                            {
                                camDraw.Y -= focusWeight * 50;
                            }

                            break;
                        case 2:
                            camDraw += new Vector2((float)Math.Cos(focusPos + 1), (float)Math.Sin(focusPos + 1)) * 100;
                            camDraw += camVec * 4;
                            camScale = 0.5f;

                            if (focusWeight > 0)
                            {
                                camDraw.Y -= focusWeight * 50;
                            }

                            break;
                        default:
                            camDraw.Y -= focusWeight * 50;
                            break;
                    }

                    SpriteTools.sprite.Draw(mainTarg, camDraw, new Rectangle(0, 0, 640, 480),
                        new Color(1, 1, 1, isCam), 0, new Vector2(320, 240), camScale, SpriteEffects.None, 1f);
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();

                    // Flash frames add a faint copy, 10% larger, at 5% of isCam.
                    if (isFlash)
                    {
                        SpriteTools.sprite.Draw(mainTarg, camDraw, new Rectangle(0, 0, 640, 480),
                            new Color(1, 1, 1, isCam * 0.05f), 0, new Vector2(320, 240), camScale * 1.1f, SpriteEffects.None, 1f);
                    }

                    // Dust streaks: 64 in the full view, 16 in close-ups.
                    int dustLimit = focus == 1 ? 64 : 16;

                    for (int i = 0; i < dustLimit; i++)
                    {
                        float dustFrame = frame;

                        // i % 4 gives each streak one of four speeds and directions of travel
                        // around the composite.
                        switch (i % 4)
                        {
                            case 1:
                                dustFrame = -dustFrame * 0.9f;
                                break;
                            case 2:
                                dustFrame *= 0.7f;
                                break;
                            case 3:
                                dustFrame *= -0.4f;
                                break;
                        }

                        // alpha is a triangle wave of the streak's phase, between 0 and 0.5.
                        // Example: with 16 streaks, i = 4 (case 0) at frame 30 gives 120 + 0.25,
                        // which leaves 0.25, so alpha is 0.25.
                        float alpha = dustFrame * 4;
                        alpha += (float)i / (float)dustLimit;
                        alpha -= (int)alpha;

                        if (alpha > 0.5f)
                        {
                            alpha = 1f - alpha;
                        }

                        // Places the streak on an ellipse around camDraw, 160 by 120 in close-ups
                        // or 400 by 300 in the full view, turning with dustFrame.
                        Vector2 dustAdd = camDraw + new Vector2((float)Math.Cos(dustFrame + (float)i / (float)dustLimit * (float)(2 * Math.PI)), (float)Math.Sin(dustFrame + (float)i / (float)dustLimit * (float)(2 * Math.PI))) * new Vector2(320f, 240f) * (focus == 1 ? 2.5f : 1f) * 0.5f;
                        Vector2 dustCenter = MapEdit.ScrollManager.screenSize + dustAdd / 2f;

                        // Each streak is a copy of mainTarg squashed to alpha * 0.1 of its height
                        // and faded to 3% of isCam, so brighter phases are also thicker.
                        SpriteTools.sprite.Draw(mainTarg, (dustCenter + dustAdd) / 2, new Rectangle(0, 0, 640, 480),
                            new Color(1, 1, 1, isCam * alpha * 0.03f), Trig.GetAngle(dustCenter, dustAdd),
                            new Vector2(320, 240), new Vector2(1f, alpha * 0.1f), SpriteEffects.None, 1f);
                    }

                    Game1.Map().weatherMgr.DrawAdditive();
                }
                else
                {
                    // The bad ending composites mainTarg once at full scale, adding camVec once
                    // rather than twice.
                    SpriteTools.sprite.Draw(mainTarg, MapEdit.ScrollManager.screenSize / 2 + new Vector2(200, 0) + camVec, new Rectangle(0, 0, 640, 480), new Color(1, 1, 1, isCam),
                        0, new Vector2(320, 240), 1f, SpriteEffects.None, 1f);
                }

                SpriteTools.End();
            }

            if (good)
            {
                SpriteTools.BeginAdditive();

                // After frame 15, each draw has a 10% chance of a ghost copy at a random scale
                // from 1 to 1.2. Its alpha (sc, or 0.1 - sc) is positive only in the first tenth
                // of each unit and peaks at 0.05.
                if (frame > 15)
                {
                    float sc = frame;
                    sc -= (int)frame;

                    if (Rand.CoinToss(0.1f))
                    {
                        SpriteTools.sprite.Draw(mainTarg, MapEdit.ScrollManager.screenSize / 2 + new Vector2(200, 0) + camVec, new Rectangle(0, 0, 640, 480),
                            new Color(1, 1, 1, sc < 0.05f ? sc : 0.1f - sc), 0, new Vector2(320, 240), Rand.GetRandomFloat(1f, 1.2f), SpriteEffects.None, 1f);
                    }
                }

                // randLight drives the right-edge glow: 0 before frame 8, ramping to 1 by frame
                // 14, holding at 1 until 210, then falling to 0 at 212. Example: frame 11 gives
                // 0.5, which is scaled to 0.1.
                float randLight = 0f;

                if (frame < 8f)
                {
                    randLight = 0f;
                }
                else if (frame < 14f)
                {
                    randLight = (frame - 8f) / 6f;
                }
                else if (frame < 210f)
                {
                    randLight = 1f;
                    float randO = frame * 1.3f;

                    // A burst doubles the light while (int)(frame * 1.3) is a multiple of 7, with
                    // 0.1-wide ramps at each end. Example: frame 16.5 gives 21.45, so randLight is
                    // 2 before scaling.
                    if ((int)randO % 7 == 0)
                    {
                        randO = randO - (int)randO;

                        if (randO < 0.1f)
                        {
                            randLight = randLight + randO * 10f;
                        }
                        else if (randO > 0.9f)
                        {
                            randLight = randLight + (1f - randO) * 10f;
                        }
                        else
                        {
                            randLight = randLight + 1f;
                        }
                    }
                }
                else if (frame < 212)
                {
                    randLight = (212 - frame) / 2;
                }
                else
                {
                    randLight = 0f;
                }

                randLight *= 0.2f;

                // Four glow streaks centred on the screen's right edge, with slightly random
                // heights on each draw.
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.Y / 2), 77,
                    new Vector2(10f, Rand.GetRandomFloat(1f, 1.1f)), (float)(Math.PI / 2), 0.5f, 0.3f, 0.2f, randLight);
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.Y / 2), 77,
                    new Vector2(10f, Rand.GetRandomFloat(2f, 2.1f)), (float)(Math.PI / 2), 0.2f, 0.2f, 0.2f, randLight);
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.Y / 2), 77,
                    new Vector2(10f, Rand.GetRandomFloat(3f, 3.1f)), (float)(Math.PI / 2), 0.2f, 0.2f, 0.2f, randLight);
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.Y / 2), 77,
                    new Vector2(10f, Rand.GetRandomFloat(8f, 8.1f)), (float)(Math.PI / 2), 0.2f, 0.2f, 0.2f, randLight);

                SpriteTools.End();
            }

            SpriteTools.BeginAlpha();

            float creditRate = 33f;

            // The credits scroll up 33 pixels per unit from y = 700. In game loc.X has no effect,
            // because rows are pinned to x = 80.
            credits.Draw(new Vector2(250, 700 - frame * creditRate), titleAlpha, true);

            SpriteTools.End();
        }
    }
}
