/*
 * Builds the static text data for an in-game message feed: a list of account handles and, for each
 * topic constant, a pool of message templates with bracketed tokens. GetPhrase fills one random
 * template by replacing tokens from Phraser.phrase, so Init must run first, since Init also calls
 * Phraser.Init. SquidRender keeps an 800 by 720 render target into which each active player's feed
 * is drawn, and its Draw cuts one player's column out of it.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.player.squiddlus
{
    public class SquiddleCatalog
    {
        // 0 - whatsup
        public const int TOPIC_MISC = 0;
        // 1 - can't believe he just did that
        public const int TOPIC_BEAT_BOSS = 1;
        // 2 - ff
        public const int TOPIC_NEW_FOLLOW = 2;
        // 3 - charlie on vox. awesome.
        public const int TOPIC_CHARLIE = 3;
        // 4 - lester on guitar. amazing.
        public const int TOPIC_LESTER = 4;
        // 5 - tommy fab on bass.
        public const int TOPIC_TOMMY = 5;
        // 6 - rex on drums. all hits.
        public const int TOPIC_REX = 6;
        // 7 - kelly on vox. cute.
        public const int TOPIC_KELLY = 7;

        /// <summary>
        /// Template pools keyed by the TOPIC constants; GetPhrase picks one entry from the pool for
        /// the requested topic.
        /// </summary>
        public static Dictionary<int, string[]> topic;
        public static List<StringBuilder> squipper;
        /// <summary>
        /// Equals squipper.Count once Init has run.
        /// </summary>
        public static int totalSquippers = 0;
        public static SquidRender render;

        public static void Init()
        {
            // Handles are added in a fixed order, so a given list index selects the same handle on
            // every run.
            SquiddleCatalog.squipper = new List<StringBuilder>();
            SquiddleCatalog.squipper.Add(new StringBuilder("@Jaker"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Jonosplode"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Langsta4Life"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Painballer"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@derrylN"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@c00kie"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@OySergio"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@UniSeriBat"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Treeman51"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Deeburger"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@BURNIE"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Wargromp"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@TehCollector"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Sharkface"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Imonaboat"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@JerryW"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@RonRaygun"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Jimanio"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Gamoplasty"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Cuber"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Shellack"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Menlo"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Burgens"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Teatron"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Scottsols"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Andy1242"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Dagron"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@DMZillor"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Battleblog"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Splatt"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@TripleKill"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Alspine"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Vesselz"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Bloodmits"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Charon"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Beestein"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Lancer64"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@TehDisher"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@rtron"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@Jonosdad"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@rlan"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@tinybunny"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@nrod"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@cpal"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@superD"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@debY"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@tmg"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@tmj"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@aj"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@ismedario"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@decktime"));
            SquiddleCatalog.squipper.Add(new StringBuilder("@mmuccio"));
            SquiddleCatalog.totalSquippers = SquiddleCatalog.squipper.Count;
            // Phrase tables are prepared before the templates are stored; GetPhrase reads
            // Phraser.phrase for every token.
            PlayerSquiddlus.InitSquiddleStrs();
            Phraser.Init();	
            SquiddleCatalog.topic = new Dictionary<int, string[]>();
            // Bracketed tokens are placeholders that GetPhrase swaps for text; a token with no
            // matching key in Phraser.phrase stays in the message as written.
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_MISC] = new string[] {
				"[name] been listening to [you] guys lately... [awesome] stuff[exclaim]",
				"[name] sometimes i put on [album] and [flipout][exclaim]",
				"[name] still can't believe how [awesome] [song] is",
				"[name] [awesome] show [timeago][exclaim]",
				"[name] I just saw [you] [beatingup] [baddy]",
				"[name] watch out for those [baddy][exclaim]",
				"[name] [beatup] some [baddy] for me[exclaim]",
				"Watching [name] [beatup] some [baddy][exclaim]"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_BEAT_BOSS] = new string[] {
				"Guess who just [beatup] [boss]? [name], that's who[exclaim]",
				"Looking out my window... [name] is [beatingup] [boss][exclaim]"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_NEW_FOLLOW] = new string[] {
				"[name] [hi]! [love] [your] [stuffmusic][exclaim]",
				"Following [name]. [you] should too[exclaim]",
				"[name] [hi]. Saw [you] [timeago] and figured a follow was in order[exclaim]",
				"[name] [hi][exclaim]",
				"Just started following [name]",
				"[name] [hi]",
				"#ff [name] @Pixelfox @Tidewalker @Mossbyte @GrindhouseGames",
				"#FF [name] @GrindhouseGames @Tidewalker @Pixelfox @Lanternmoth"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_CHARLIE] = new string[] {
				"[name] [youre] a [awesome] singer[exclaim]",
				"[name] [awesome] [vocals] on [song][exclaim]",
				"[name] [love] [your] [vocals]"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_LESTER] = new string[] {
				"[name] [youre] a [awesome] guitarist[exclaim]",
				"[name] [awesome] [guitar] on [song][exclaim]",
				"[name] [love] [your] [guitar]"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_TOMMY] = new string[] {
				"[name] [youre] a [awesome] bassist[exclaim]",
				"[name] [awesome] [bass] on [song][exclaim]",
				"[name] [love] [your] [bass]"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_REX] = new string[] {
				"[name] [youre] a [awesome] drummer[exclaim]",
				"[name] [awesome] [drums] on [song][exclaim]",
				"[name] [love] [your] [drums]"
			};
            SquiddleCatalog.topic[SquiddleCatalog.TOPIC_KELLY] = new string[] {
				"[name] [youre] hot[exclaim]",
				"[name] [awesome] [vocals] on [song][exclaim]",
				"[name] [love] [your] [vocals]"
			};
        }

        /// <summary>
        /// Picks a random template for _topic, which must be a key set by Init or the dictionary
        /// indexer throws. charDefIdx selects the [name] text; every other token gets a random
        /// entry from its list.
        /// </summary>
        public static string GetPhrase(int charDefIdx, int squipper, int _topic)
        {
            int ridx = Rand.GetRandomInt(0, SquiddleCatalog.topic[_topic].Length);
            string q = SquiddleCatalog.topic[_topic][ridx];
            foreach (KeyValuePair<string, string[]> iter in Phraser.phrase)
            {
                // Replace swaps every occurrence of a token with the same choice, so a token used
                // twice gets one word both times. For example, "[name] [hi][exclaim]" with
                // charDefIdx 2 takes entry 2 of the [name] list and a random pick for [hi] and
                // [exclaim].
                if (q.Contains(iter.Key))
                {
                    switch (iter.Key)
                    {
                        case "[name]":
                            q = q.Replace(iter.Key, iter.Value[charDefIdx]);
                            break;
                        default:
                            int sidx = Rand.GetRandomInt(0, iter.Value.Length);
                            q = q.Replace(iter.Key, iter.Value[sidx]);
                            break;
                    }
                }
            }
            return q;
        }
    }

    public class SquiddleTopic
    {
        /// <summary>
        /// Message pool for one topic, stored as the array reference passed in.
        /// </summary>
        public string[] squip;
        public SquiddleTopic(string[] squip)
        {
            this.squip = squip;
        }
    }

    /// <summary>
    /// Shares one render target across the four player slots. Prepare redraws it when any feed is
    /// visible, and Draw samples one region of it.
    /// </summary>
    public class SquidRender
    {
        private RenderTarget2D rTarg;
        public SquidRender(GraphicsDevice gd)
        {
            // A width of 800 fits four 200-pixel columns, the last ending at 3 * 200 + 160 = 760.
            this.rTarg = new RenderTarget2D(gd, 800, 720);
        }
        public void Prepare(GraphicsDevice gd)
        {
            // Skips all work, including clearing the target, when no existing character's player
            // has a visible feed, so the target keeps its previous contents.
            bool squipped = false;
            for (int n = 0; n < 4; n++)
            {
                if (Game1.character[n].exists)
                {
                    Player player =
                        Game1.gamerPlayerMap.GetPlayer(Game1.character[n]);
                    if (player != null && player.squiddlus.alpha > 0)
                    {
                        squipped = true;
                        break;
                    }
                }
            }
            if (!squipped)
            {
                return;
            }
            // The target is cleared to light grey, then each visible feed draws into it inside one
            // sprite batch opened by BeginPMAlpha and closed by End.
            gd.SetRenderTarget(this.rTarg);
            gd.Clear(new Color(0.9f, 0.9f, 0.9f, 1f));
            CharlieWin.SpriteTools.BeginPMAlpha();
            for (int n = 0; n < 4; n++)
            {
                CharlieWin.character.Character ch = Game1.character[n];
                if (ch.exists)
                {
                    Player p =
                        Game1.gamerPlayerMap.GetPlayer(ch);
                    if (p != null && p.squiddlus.alpha > 0)
                    {
                        p.squiddlus.Prepare(ch);
                    }
                }
            }
            CharlieWin.SpriteTools.End();
        }
        /// <summary>
        /// Takes a 160 by 272 region from column ID at vertical offset scroll (truncated to int)
        /// and draws it centred on loc, enlarged 1.25 times. For example, ID 2 with scroll 40.7
        /// samples from (400, 40).
        /// </summary>
        internal void Draw(int ID, Vector2 loc, float r, float scale, float scroll)
        {
            CharlieWin.SpriteTools.sprite.Draw(this.rTarg,
                loc, new Rectangle(ID * 200, (int)(scroll), 160, 272),
                Color.White, r,
                new Vector2(80, 136), scale * 1.25f,
                SpriteEffects.None, 1f);
        }
    }

}
