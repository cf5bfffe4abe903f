/*
 * Holds one map's three drawable layers, its grid of collision codes and its script lines, and
 * draws, queries, saves and loads them. Update advances the animation clock delta, which Draw
 * reads to animate each segment according to its sprite cell flags. While it draws, Draw switches
 * the shared sprite batch between plain alpha, bloom-tint, additive and subtractive states, and it
 * passes every segment to UpdateGlows, which feeds light sources to a GlowMgr. The collision
 * queries (GetGround, GetGroundForEscape, TestCol, GetEscapeX, GetMinimumX) first turn a world
 * position into a grid column and row through GetAdjustedXTest and GetAdjustedYTest, then read
 * col. Write and Read share one binary layout, and Read loads the collision grid and scripts
 * before asking the layers to adjust heights and refresh depths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;
using MapEdit.glows;
using CharlieWin;
using CharlieWin.map.weather;
using MapEdit.map.sequence;
using CharlieWin.map.specialModes;
using CharlieWin.map.specialModes.mode;

namespace MapEdit.map
{
    public class Map
    {
        /// <summary>
        /// Width of one map cell in world units. It equals ten 128-unit collision columns, so a map
        /// xSize cells wide spans xSize * 1280 units, which Read uses as the starting right light
        /// position.
        /// </summary>
        public const float CELL_WIDTH = 1280f;
        /// <summary>
        /// Collision codes stored in col. Codes 3 to 10 are floors whose height is (code - 2) * 64,
        /// so COL_LEV_3 is 192 units high. The COL_PUSH_ codes 11 to 21 mirror full, pit, the eight
        /// levels and none, and GetAdjustedXTest gives them diagonal edges.
        /// </summary>
        public const int COL_NONE = 0;
        public const int COL_FULL = 1;
        public const int COL_PIT = 2;
        public const int COL_LEV_1 = 3;
        public const int COL_LEV_2 = 4;
        public const int COL_LEV_3 = 5;
        public const int COL_LEV_4 = 6;
        public const int COL_LEV_5 = 7;
        public const int COL_LEV_6 = 8;
        public const int COL_LEV_7 = 9;
        /// <summary>
        /// Its value, 10, also serves as the number of collision rows and as the number of
        /// collision columns per map cell in the bounds checks below.
        /// </summary>
        public const int COL_LEV_8 = 10;
        public const int COL_PUSH_FULL = 11;
        public const int COL_PUSH_PIT = 12;
        public const int COL_PUSH_LEV_1 = 13;
        public const int COL_PUSH_LEV_2 = 14;
        public const int COL_PUSH_LEV_3 = 15;
        public const int COL_PUSH_LEV_4 = 16;
        public const int COL_PUSH_LEV_5 = 17;
        public const int COL_PUSH_LEV_6 = 18;
        public const int COL_PUSH_LEV_7 = 19;
        public const int COL_PUSH_LEV_8 = 20;
        public const int COL_PUSH_NONE = 21;
        public const int COL_HALF_FULL = 22;
        public const int COL_TOP_HALF_FULL = 23;
        /// <summary>
        /// Ramp codes 24 to 32 start at height (code - 24) * 64 and slope toward the height of the
        /// column to their right, as GetRampY works out.
        /// </summary>
        public const int COL_RAMP_LEV_0 = 24;
        public const int COL_RAMP_LEV_1 = 25;
        public const int COL_RAMP_LEV_2 = 26;
        public const int COL_RAMP_LEV_3 = 27;
        public const int COL_RAMP_LEV_4 = 28;
        public const int COL_RAMP_LEV_5 = 29;
        public const int COL_RAMP_LEV_6 = 30;
        public const int COL_RAMP_LEV_7 = 31;
        public const int COL_RAMP_LEV_8 = 32;
        /// <summary>
        /// PUSH_MIN to PUSH_MAX is the inclusive range 11 to 21, which takes in every push code
        /// including COL_PUSH_NONE.
        /// </summary>
        private const int PUSH_MIN = COL_PUSH_FULL;
        private const int PUSH_MAX = COL_PUSH_NONE;
        /// <summary>
        /// Texture names matched by string: Draw shrinks these segments to 80% of their scale, and
        /// the editor hide rule skips them.
        /// </summary>
        public const string WEAPONS = "weapons";
        public const string SMASHABLES = "smashables";
        public const string SMASHABLES2 = "smashables2";

        /// <summary>
        /// Three layers, which the constructor gives depths 5, 1 and 0. Draw batches layer 0 by
        /// bloom-tint depth, cuts layer 2 to 20% brightness, and adds lens flares for glows on
        /// layer 2 only.
        /// </summary>
        public Layer[] layer;
        /// <summary>
        /// Collision grid indexed [column, row], with each cell 128 units square, so a point falls
        /// in column x / 128 and row y / 128. It is allocated 100 by 10, and the bounds tests allow
        /// xSize * 10 columns.
        /// </summary>
        public int[,] col;
        /// <summary>
        /// Script entries. Unused slots hold empty strings so that Write can find the last
        /// non-empty one.
        /// </summary>
        public string[] script;

        public int xSize=1;
        public int ySize=1;

        /// <summary>
        /// Animation clock that Update advances and wraps at 62.82. Draw and UpdateGlows derive
        /// every time-based offset, fade and blink from it.
        /// </summary>
        public float delta;
        /// <summary>
        /// Alpha scale for the glowing segment flags in Draw. darkBrite plays the same role for the
        /// subtractive flag 57.
        /// </summary>
        public float glowBrite;
        public float darkBrite;
        /// <summary>
        /// Light positions that MoveLights scrolls. Read resets them to the two ends of the map.
        /// </summary>
        public float leftLightX;
        public float rightLightX;

        public WeatherMgr weatherMgr;
        public SequenceMgr sequenceMgr;

        /// <summary>
        /// Starts with three empty layers, 128 empty script entries and a zeroed collision grid.
        /// brite starts at 1, and the other lighting values stay zero until Read fills them.
        /// </summary>
        public Map()
        {
            weatherMgr = new WeatherMgr();
            sequenceMgr = new SequenceMgr();

            layer = new Layer[3];
            for (int i = 0; i < layer.Length; i++)
            {
                layer[i] = new Layer();
            }
            layer[0].depth = 5f;
            layer[1].depth = 1f;
            layer[2].depth = 0f;

            script = new string[128];
            for (int i = 0; i < script.Length; i++)
            {
                script[i] = "";
            }

            col = new int[100, COL_LEV_8];
            brite = 1f;
        }

        /// <summary>
        /// Asks each of the three layers to recompute its depths against the texture table. Read
        /// calls this last, after the layers have adjusted their heights.
        /// </summary>
        public void RefreshDepths(Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < 3; i++) layer[i].RefreshDepths(textures);
        }

        public float gamma;

        public float ceiling;

        public bool waterpits;

        public int level;

        public float lR;
        public float lG;
        public float lB;
        public float rR;
        public float rG;
        public float rB;
        public float brite;
        public float sat;
        public float burnR;
        public float burnG;
        public float burnB;

        #region Moving Lights
        /// <summary>
        /// Scrolls both light positions left by x and wraps each by span once it drops below min.
        /// For example, with leftLightX 10, x 30, min 0 and span 1280, the light goes to -20 and
        /// then to 1260.
        /// </summary>
        public void MoveLights(float x, float min, float span)
        {
            MoveLeftLight(x, min, span);
            MoveRightLight(x, min, span);
        }

        private void MoveLeftLight(float x, float min, float span)
        {
            leftLightX -= x;
            // A single span is added per call, so a move larger than span can leave the value
            // below min until a later call.
            if (leftLightX < min) leftLightX += span;
        }

        private void MoveRightLight(float x, float min, float span)
        {
            rightLightX -= x;
            if (rightLightX < min) rightLightX += span;
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draws layers startLayer up to but not including endLayer, segment by segment in array
        /// order, and leaves a plain alpha batch open. A batch must already be open on entry,
        /// because each state change calls SpriteTools.End before beginning again. alpha scales
        /// every tint, and game selects the in-game hide rule instead of the editor rule. The two
        /// mode flags track the open blend state, and oldLayerDepth and layerDepth track which
        /// bloom-tint batch layer 0 has open, with -1 meaning a plain batch.
        /// </summary>
        public void Draw(int startLayer, int endLayer, Dictionary<string, XTexture> textures, GlowMgr glowMgr, MapFX mapFx, float alpha, bool game)
        {
            bool isAdditiveMode = false;
            bool isSubtractiveMode = false;
            float oldLayerDepth = -1f;
            float layerDepth = -1;

            bool isTunnelVision = false;
            // Tunnel vision turns off layer 0's per-depth bloom batching, and further down it
            // replaces layer 0 tints with an alpha that depends on the segment's location.
            if (Game1.map.specialModeMgr.GetTunnelBright()) isTunnelVision = true;

            // The background colors are refreshed only when drawing starts at layer 0, so that the
            // bloom-tint parameters set below use the current background.
            if (startLayer == 0)
            {
                this.SetTints(Game1.map.background);
            }

            for (int i = startLayer; i < endLayer; i++)
            {
                Layer l = layer[i];

                // Per-layer brightness. Layer 2 is cut to 20%, and then every layer is scaled by
                // the special mode's brightness for it; layer 2 at a mode brightness of 0.5 gives
                // 0.1.
                float layerBrite = 1f;
                if (i == 2) layerBrite *= 0.2f;
                
                layerBrite *= Game1.map.specialModeMgr.GetLayerBrite(i);
                Color colorTint = new Color(layerBrite, layerBrite, layerBrite, alpha);
                for (int j = 0; j < l.seg.Length; j++)
                {
                    Seg s = l.seg[j];
                    if (s == null) continue;

                    XTexture texture = textures[s.texture];
                    XSprite c = texture.cell[s.idx];

                    Vector2 scaling = s.scaling;
                    // Weapon and smashable sprites are drawn at 80% of their stored scale. The
                    // change applies to the local copy and leaves the segment itself unchanged.
                    if (s.texture == WEAPONS || s.texture == SMASHABLES || s.texture == SMASHABLES2) scaling *= 0.8f;

                    // The tint is rebuilt for every segment because the flag cases below overwrite
                    // it.
                    colorTint = new Color(layerBrite, layerBrite, layerBrite, alpha);
                    bool noDraw = false;

                    // Layer 0 batches runs of segments by depth. Each time a segment's depth
                    // differs from the previous one a new batch begins, so consecutive segments at
                    // equal depth share one batch.
                    if (i == 0 && !isTunnelVision)
                    {
                        float newLayerDepth = s.depth;
                        // The glow and effect flags listed first get depth -1, which means a plain
                        // alpha batch with no bloom tint. Every other flag, including those listed
                        // with only a break, keeps the segment's own depth.
                        switch (c.flags)
                        {
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 19:
                            case 20:
                            case 21:
                            case 23:
                            case 57:
                            case 59:
                            case 62:
                            case 63:
                            case 64:
                                newLayerDepth = -1f;
                                break;
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                            case 17:
                            case 18:
                            case 22:
                            case 58:
                            case 60:
                            case 61:
                                break;
                        }
                        if (newLayerDepth != oldLayerDepth)
                        {
                            // oldLayerDepth takes the new value, so the comparison on the next
                            // segment is against this segment's depth.
                            oldLayerDepth = newLayerDepth;
                            layerDepth = newLayerDepth;
                            // Switching to a -1 run only reopens a plain alpha batch.
                            if (newLayerDepth == -1f)
                            {
                                SpriteTools.End();
                                SpriteTools.BeginAlpha();
                            }
                            else
                            {
                                // A new bloom batch starts in alpha blending, so both blend flags
                                // are cleared.
                                isSubtractiveMode = false;
                                isAdditiveMode = false;
                                SpriteTools.End();
                                // Bloom tint strength grows with depth as a = depth / 30, so depth
                                // 15 gives 0.5. When the special mode dims layer 0, a is
                                // multiplied by (1 - brightness) * 10 and capped at 1: depth 15
                                // stays 0.5 at brightness 0.9 and becomes 1 at brightness 0.8.
                                float a = s.depth / 30f;
                                if (Game1.map.specialModeMgr.GetLayerBrite(0) < 1f)
                                {
                                    a *= (1f - Game1.map.specialModeMgr.GetLayerBrite(0))*10f;
                                    if (a > 1f) a = 1f;
                                }
                                // The effect receives the background color set by SetTints and the
                                // background tint weighted by a.
                                mapFx.bloomTintEffect.Parameters["r"].SetValue(bgR);
                                mapFx.bloomTintEffect.Parameters["g"].SetValue(bgG);
                                mapFx.bloomTintEffect.Parameters["b"].SetValue(bgB);
                                mapFx.bloomTintEffect.Parameters["a"].SetValue(alpha);
                                mapFx.bloomTintEffect.Parameters["tint"].SetValue(bgTint * a);
                                SpriteTools.BeginAlpha(mapFx.bloomTintEffect);
                            }
                        }
                    }

                    // The editor and the game each have their own hide rule. A hidden segment
                    // still reaches UpdateGlows at the end of the loop.
                    if (!game) noDraw = GetMapNoDraw(texture, s, i);
                    else noDraw = GetNoDraw(texture, s, i);
                    // Type-3 textures on layers 0 and 2 act as anchors for actors. Every existing
                    // actor whose bIdx equals this segment's index is given the segment's depth
                    // and drawn at this point, so actors interleave with the scenery. Both hide
                    // rules return true for type 3, so the anchor itself is not drawn.
                    if (texture.type == 3 && (i == 0 || i == 2))
                    {
                        // layerBrite is not reset per segment, so under tunnel vision the location
                        // alpha set here also feeds the tints of later segments in this layer.
                        if (i == 0 && Game1.map.specialModeMgr.GetTunnelBright())
                        {
                            layerBrite = Game1.map.specialModeMgr.GetTunnelBrightAlpha(s.loc);
                        }
                        for (int actorNo = 0; actorNo < Game1.actorMgr.actor.Length; actorNo++)
                        {
                            if (Game1.actorMgr.actor[actorNo].exists && Game1.actorMgr.actor[actorNo].bIdx == j)
                            {
                                Game1.actorMgr.actor[actorNo].bLayer = s.depth;
                                Game1.actorMgr.actor[actorNo].Draw(textures, layerBrite, null);
                            }
                        }
                    }
                    if (!noDraw)
                    {
                        // Default screen position and rotation. Several flags below replace them
                        // with animated values.
                        Vector2 pos = ScrollManager.GetScreenLoc(s.loc, s.depth);
                        float rotation = s.rotation;
                        switch (c.flags)
                        {
                            case 17:
                            case 18:
                            case 20:
                                // An additive batch is opened only when one is not already open.
                                if (!isAdditiveMode || isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    isAdditiveMode = true;
                                    isSubtractiveMode = false;
                                }
                                // These three flags draw in untinted white and ignore the layer
                                // brightness.
                                Color c2 = new Color(1f, 1f, 1f, alpha);
                                float ox, oy, d, f, od, scan, netRot, diffX, diffY;

                                switch (c.flags)
                                {
                                    case 18:
                                        // Flag 18 circles an ellipse 200 units wide and 80 tall
                                        // around its stored location, completing one turn per π
                                        // units of delta. The segment index shifts the phase so
                                        // that neighbouring segments do not move in step.
                                        pos = ScrollManager.GetScreenLoc(s.loc + new Vector2((float)Math.Cos(delta * 2f + j), (float)Math.Sin(delta * 2f + j)) * new Vector2(200f, 80f), s.depth);
                                        break;
                                    case 17:
                                        ox = 400f;
                                        // Flag 17 snaps its location down to a 400-unit grid using
                                        // integer division, then slides it in +Y by up to 800
                                        // units as the fraction of delta goes from 0 to 1. A
                                        // location of (950, 1230) becomes (800, 1200 + 800 *
                                        // frac(delta)).
                                        pos = ScrollManager.GetScreenLoc(new Vector2((int)s.loc.X / (int)ox * ox, (int)s.loc.Y / (int)ox * ox + (delta - (int)delta) * ox * 2f), s.depth);
                                        break;
                                    case 20:
                                        // Flag 20 runs on a two-unit cycle of delta, offset by its
                                        // location so that segments differ. Only the first half of
                                        // the cycle is visible.
                                        ox = s.loc.Y;
                                        if (ox < 0f) ox = -ox;
                                        oy = delta + s.loc.X + ox;
                                        oy = (oy / 2f) - (int)(oy / 2f);
                                        oy *= 2f;
                                        if (oy < 1f)
                                        {
                                            // During the visible half the sprite starts twice as
                                            // tall and shrinks, rises by up to 400 units, and
                                            // drifts sideways by d * 100 * oy, where d = |loc.X|
                                            // mod 5 - 2 lies in [-2, 3). Its rotation leans in the
                                            // same direction.
                                            scaling.Y *= 2f - oy;
                                            d = s.loc.X;
                                            if (d < 0) d = -d;
                                            d = d % 5f - 2f;
                                            pos = ScrollManager.GetScreenLoc(s.loc + new Vector2(d * 100f * oy, oy * -400f), s.depth);
                                            rotation = s.rotation + oy * 0.5f * d;

                                            // Alpha ramps in over the first tenth of the cycle as
                                            // oy * 9, reaching up to 0.9, then fades as 0.9 - oy.
                                            // At oy 0.05 the factor is 0.45, and at 0.5 it is 0.4.
                                            oy = (oy < 0.1f) ? oy * 9f : 0.9f - oy;
                                            c2 = new Color(1f, 1f, 1f, oy * alpha);
                                        }
                                        else
                                        {
                                            // The second half of the cycle is drawn fully
                                            // transparent.
                                            c2 = new Color(1f, 1f, 1f, 0f);
                                        }
                                        break;
                                }
                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, c2, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                break;
                            case 82:
                            case 83:
                                if (!isAdditiveMode || isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    isAdditiveMode = true;
                                    isSubtractiveMode = false;
                                }
                                // Flags 82 and 83 first shift negative coordinates to positive
                                // values with the same fractional part, so the phases below stay
                                // positive. For example, -3.4 becomes 9.6.
                                f = s.loc.X;
                                if (f < 0f) f += (int)(-f) + 10f;
                                od = s.loc.Y;
                                if (od < 0f) od += (int)(-od) + 10f;
                                // netRot is the fractional phase times 0.6, so it lies in [0, 0.6)
                                // and falls into three 0.2-wide bands. Each band blends between
                                // pale tints built on a 0.4 base, with green lifted to 0.6, which
                                // gives a slow colour cycle.
                                netRot = delta + f + od;
                                netRot -= (int)netRot;
                                netRot *= 0.6f;
                                diffX = 0.4f;
                                diffY = 0.2f;
                                colorTint = (netRot < 0.2f) ? new Color(diffX + netRot / 0.2f * diffY * 0.1f, 0.2f + diffX, diffX + (0.2f - netRot) / 0.2f * diffY, alpha) :
                                            ((netRot >= 0.4f) ? new Color(diffX, 0.2f + diffX + (0.6f - netRot) / 0.2f * diffY, diffX + (netRot - 0.4f) / 0.2f * diffY, alpha) :
                                            new Color(diffX + (0.4f - netRot) / 0.2f * diffY * 0.1f, 0.2f + diffX + (netRot - 0.2f) / 0.2f * diffY, diffX, alpha));
                                // On layers other than 1 the effect is drawn at a third of its
                                // alpha.
                                if (i != 1)
                                {
                                    colorTint.A /= 3;
                                }
                                // Flag 82 traces a closed five-leg path. The leg offsets (2,-1),
                                // (-1,2), (-2,-1), (1,-2) and (0,2) sum to zero, so the sprite
                                // returns to its start each cycle. Each leg is scaled by 10 * d,
                                // where d is 30% of the screen size at this depth.
                                if (c.flags == 82)
                                {
                                    scan = delta * 0.35f + f + od;
                                    scan -= (int)scan;
                                    d = ScrollManager.GetSize(s.depth) * 0.3f;

                                    if (scan < 0.2f)
                                    {
                                        pos += new Vector2(2f, -1f) * (scan / 0.2f) * 10f * d;
                                    }
                                    else if (scan < 0.4f)
                                    {
                                        pos += new Vector2(2f, -1f) * 10f * d + new Vector2(-1f, 2f) * ((scan - 0.2f) / 0.2f) * 10f * d;
                                    }
                                    else if (scan < 0.6f)
                                    {
                                        pos += new Vector2(1f, 1f) * 10f * d + new Vector2(-2f, -1f) * ((scan - 0.4f) / 0.2f) * 10f * d;
                                    }
                                    else if (scan < 0.8f)
                                    {
                                        pos += new Vector2(-1f, 0f) * 10f * d + new Vector2(1f, -2f) * ((scan - 0.6f) / 0.2f) * 10f * d;
                                    }
                                    else
                                    {
                                        pos += new Vector2(0f, -2f) * 10f * d + new Vector2(0f, 2f) * ((scan - 0.8f) / 0.2f) * 10f * d;
                                    }
                                }
                                else
                                {
                                    // Flag 83 slides along its rotation direction by up to 1300 *
                                    // scaling.X * d as scan goes from 0 to 1. Its alpha follows a
                                    // triangle that peaks at half strength when scan is 0.5.
                                    scan = delta * 0.35f + f + od;
                                    scan -= (int)scan;
                                    d = ScrollManager.GetSize(s.depth) * 0.3f;
                                    pos += new Vector2((float)Math.Cos(s.rotation), (float)Math.Sin(s.rotation)) * d * scan * 1300f * s.scaling.X;
                                    if (scan > 0.5f) scan = 1f - scan;
                                    colorTint.A = (byte)(colorTint.A * scan);
                                }
                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, colorTint, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                break;
                            case 85:
                                //faint flicker
                                if (!isAdditiveMode || isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    isAdditiveMode = true;
                                    isSubtractiveMode = false;
                                }
                                // Flag 85 picks a new random alpha between 0.6 and 1 and a new
                                // vertical stretch between 0.9 and 1.1 on every draw.
                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, new Color(1f, 1f, 1f, Rand.GetRandomFloat(0.6f, 1f)), rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth) * new Vector2(1f, Rand.GetRandomFloat(0.9f, 1.1f)), SpriteEffects.None, 1f);
                                break;
                            case 84:
                                //sparkle
                                if (!isAdditiveMode || isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    isAdditiveMode = true;
                                    isSubtractiveMode = false;
                                }

                                // Flag 84 folds frac(delta * 10) into a triangle from 0 to 0.5, so
                                // its alpha swings between 0.25 and 0.5 ten times per unit of
                                // delta.
                                float var = delta;
                                var *= 10f;
                                var -= (int)var;
                                if (var > 0.5f) var = 1f - var;
                                colorTint = new Color(1f, 1f, 1f, var * 0.5f + 0.25f);
                                // The sparkle circles its location at a radius of 50, or 10 for
                                // sprites more than 900 pixels tall.
                                float fVar = 50f;
                                if (c.srcRect.Height > 900) fVar = 10;
                                pos = ScrollManager.GetScreenLoc(s.loc + new Vector2((float)Math.Cos(j + delta), (float)Math.Sin(j + delta)) * fVar, s.depth);

                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, colorTint, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                break;
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 19:
                            case 23:
                                if (!isAdditiveMode || isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    isAdditiveMode = true;
                                    isSubtractiveMode = false;
                                }
                                // Switching the blend state ended any bloom batch, so both depth
                                // trackers reset to -1. The next layer-0 segment with its own
                                // depth then starts a fresh bloom batch, and the restart at the
                                // end of the layer is skipped.
                                oldLayerDepth = -1;
                                layerDepth = -1;

                                // Glows pulse by ±10% in size on a slow cosine phased by segment
                                // index. cos(delta * 0.1) has a period of 20π, which is close to
                                // the 62.82 wrap in Update.
                                scaling *= 1f + (float)Math.Cos(delta * 0.1f + j) * 0.1f;
                                // Each glow flag sets its tint with alpha glowBrite * alpha. On
                                // layer 2 only, it also adds a lens flare, at half that alpha for
                                // most flags.
                                switch (c.flags)
                                {
                                    case 9://red lantern
                                        colorTint = new Color(1f, 0.6f, 0.6f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 0.6f, 0.6f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 8://yellow lamp
                                        colorTint = new Color(1f, 1f, 0.6f, glowBrite * alpha);
                                        // Under a dimmed layer, flag 8 scales its green and blue
                                        // channels by the layer brightness, so it turns redder as
                                        // the mode darkens. At brightness 0.5 the tint is (1, 0.5,
                                        // 0.4).
                                        if (Game1.map.specialModeMgr.GetLayerBrite(i) < 1f)
                                        {
                                            colorTint = new Color(1f, 1f * Game1.map.specialModeMgr.GetLayerBrite(i), 0.8f * Game1.map.specialModeMgr.GetLayerBrite(i), glowBrite * alpha);
                                        }
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 1f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 10:
                                        colorTint = new Color(0.6f, 1f, 0.6f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 0.8f, 1f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 11:
                                        colorTint = new Color(0.6f, 0.6f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 0.8f, 0.8f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 12:
                                        colorTint = new Color(1f, 0.6f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 0.8f, 1f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 7:
                                        colorTint = new Color(1f, 1f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 1f, 1f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 23:
                                        colorTint = new Color(1f, 1f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 1f, 1f, glowBrite * alpha * 0.5f);
                                        break;

                                    case 19://lamp with flicker
                                        colorTint = new Color(1f, 0.5f, 0.1f, glowBrite * alpha);
                                        // Flag 19 adds its flare at full glow alpha, and only for
                                        // even segment indices.
                                        if (i == 2 && j % 2 == 0) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 0.8f, 0.1f, glowBrite * alpha);
                                        break;
                                }
                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, colorTint, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                break;
                            case 57:
                                // Flag 57 draws in a subtractive batch at half of darkBrite.
                                if (isAdditiveMode || !isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginSubtractive();
                                    isAdditiveMode = false;
                                    isSubtractiveMode = true;
                                }
                                oldLayerDepth = -1;
                                layerDepth = -1;

                                scaling *= 1f + (float)Math.Cos(delta * 0.1f + j) * 0.1f;
                                colorTint = new Color(1f, 1f, 1f, darkBrite * 0.5f * alpha);
                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, colorTint, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                break;
                            case 80:
                                //blood
                                if (isAdditiveMode || !isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginSubtractive();
                                    isAdditiveMode = false;
                                    isSubtractiveMode = true;
                                }
                                oldLayerDepth = -1;
                                layerDepth = -1;

                                // Flag 80's tint depends on the blood setting: bloodType 1 swaps
                                // which of the first two channels is lowered to 0.25.
                                colorTint = new Color(0.25f, 1f, 1f, alpha * 0.65f);
                                if (Game1.settings.bloodType == 1)
                                    colorTint = new Color(1f, 0.25f, 1f, alpha * 0.65f);

                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, colorTint, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                break;
                            default:
                                // All remaining flags draw in a plain alpha batch. An open
                                // additive or subtractive batch is closed first, but the bloom
                                // depth trackers are not reset here.
                                if (isAdditiveMode || isSubtractiveMode)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAlpha();
                                    isAdditiveMode = false;
                                    isSubtractiveMode = false;
                                }

                                switch (c.flags)
                                {
                                    case 9://red lantern
                                        colorTint = new Color(1f, 0.8f, 0.8f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 0.8f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 8://yellow lamp
                                        colorTint = new Color(1f, 1f, 0.8f, glowBrite * alpha);
                                        if (Game1.map.specialModeMgr.GetLayerBrite(i) < 1f)
                                        {
                                            colorTint = new Color(1f, 1f * Game1.map.specialModeMgr.GetLayerBrite(i), 0.8f * Game1.map.specialModeMgr.GetLayerBrite(i), glowBrite * alpha);
                                        }
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 1f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 10:
                                        colorTint = new Color(0.8f, 1f, 0.8f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 0.8f, 1f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 11:
                                        colorTint = new Color(0.8f, 0.8f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 0.8f, 0.8f, 0.8f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 12:
                                        colorTint = new Color(1f, 0.8f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 0.8f, 1f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 7:
                                        colorTint = new Color(1f, 1f, 1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 1f, 1f, glowBrite * alpha * 0.5f);
                                        break;
                                    case 19://lamp with flicker
                                        colorTint = new Color(1f, 0.5f, 0.1f, glowBrite * alpha);
                                        if (i == 2) AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 0.5f, 0.8f, glowBrite * alpha);
                                        break;
                                    case 77:
                                        // Flag 77 uses a slow phase offset by 37 per segment
                                        // index, folded into the range 0 to 1 and pushed up
                                        // steeply past 0.5; for example, 0.8 becomes 1.7, which
                                        // Color clamps. The sprite stays dim for much of the cycle
                                        // and then brightens sharply, and its lens flare is added
                                        // on any layer.
                                        float m = j * 37f + delta / MathHelper.TwoPi * 20f;
                                        m /= 100f;
                                        m -= (int)m;
                                        if (m > 0.5f) m = 1f - m;
                                        m *= 2f;
                                        if (m > 0.5f) m += (m - 0.5f) * 3f;
                                        colorTint = new Color(m, 1f, 1f, m);
                                        AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 0.1f, 1f, 0.1f, m * 0.5f);
                                        break;
                                    case 57:
                                        colorTint = new Color(0f, 0f, 0f, glowBrite * 1.2f*alpha);
                                        break;
                                    case 23:
                                        colorTint = new Color(1f, 1f, 1f, glowBrite * alpha);
                                        AddLensFlare(ScrollManager.GetScreenLoc(s.loc, s.depth), 1f, 1f, 0.8f, glowBrite * alpha * 1.5f);
                                        rotation = pos.X / 1000f;
                                        break;
                                    case 21:
                                        // Flag 21 uses y = frac(delta / π + j / 4). The sprite
                                        // drifts right by up to 100 units, leans by up to 0.25
                                        // radians, and fades in and out as a triangle of y.
                                        float y = delta / MathHelper.Pi + j / 4f;
                                        y -= (int)y;
                                        pos.X += y * 100f;
                                        colorTint = (y < 0.5f) ? new Color(1f, 1f, 1f, y * 2f * alpha) : new Color(1f, 1f, 1f, (1f - y) * 2f * alpha);
                                        rotation += y * 0.25f;
                                        break;
                                    case 61:
                                        rotation += (float)Math.Sin(delta) * 0.01f;
                                        // Flag 61 sways by ±0.01 radians. While special mode 15 is
                                        // active, that catalog entry is read as a Moat, and a
                                        // positive crashFrame tilts the sprite further by 0.125
                                        // radians per unit.
                                        if (Game1.map.specialModeMgr.mode == 15)
                                        {
                                            float cF = ((Moat)Game1.map.specialModeMgr.catalog.mode[15]).crashFrame;
                                            if (cF > 0f)
                                            {
                                                rotation -= cF * 0.125f;
                                            }
                                        }
                                        break;
                                    case 59:
                                        // Flag 59 circles a flat ellipse 20 by 2 units around its
                                        // location.
                                        pos = ScrollManager.GetScreenLoc(s.loc + new Vector2((float)Math.Cos(delta * 2f + j), (float)Math.Sin(delta * 2f + j)) * new Vector2(20f, 2f), s.depth);
                                        break;
                                    case 63:
                                        // Flag 63 uses z = frac(j / 5 + delta / π), one cycle per
                                        // π units of delta. It turns by z radians and fades in and
                                        // out over the cycle.
                                        float z = j / 5f + delta*2f / MathHelper.TwoPi;
                                        z -= (int)z;
                                        rotation += z;
                                        colorTint = new Color(1f, 1f, 1f, 2f*(z < 0.5f ? z : 1f - z)*alpha);
                                        break;
                                    case 64:
                                        float q = j / 5f + delta * 2f / MathHelper.TwoPi;
                                        q -= (int)q;
                                        // Flag 64 moves up to 500 units in +Y from its location
                                        // over each cycle, fading in and out.
                                        pos = ScrollManager.GetScreenLoc(s.loc + new Vector2(0f, q)*500f, s.depth);
                                        colorTint = new Color(1f, 1f, 1f, 2f * (q < 0.5f ? q : 1f - q)*alpha);
                                        break;
                                    case 62:
                                        // Flag 62 stretches its width to between 1.35 and 1.65
                                        // times and draws at 10% alpha with the layer brightness.
                                        scaling.X *= 1.5f + (float)Math.Cos(2f * (delta - j)) * 0.15f;
                                        colorTint = new Color(layerBrite, layerBrite, layerBrite, 0.1f * alpha);
                                        break;
                                    case 60:
                                        // Flag 60 slides along its rotation by up to 200 times the
                                        // depth's screen size per unit of delta. It fades as a
                                        // triangle at quarter strength, pulses its width like flag
                                        // 62 and wobbles slightly.
                                        float x = delta + j;
                                        x -= (int)x;
                                        pos += new Vector2((float)Math.Cos(s.rotation), (float)Math.Sin(s.rotation)) * x * ScrollManager.GetSize(s.depth)*200f;
                                        colorTint = new Color(layerBrite, layerBrite, layerBrite, (x > 0.5f ? 1f - x : x)*0.25f * alpha);
                                        scaling.X *= 1.5f + (float)Math.Cos(2f * (delta - j)) * 0.15f;
                                        rotation += (float)Math.Sin(2f * (delta - s.loc.Y))*0.02f;
                                        break;
                                    case 22:
                                        // Flag 22 keeps red at the layer brightness and swings
                                        // green and blue between -0.25 and 0.25. Color clamps the
                                        // negative half to zero.
                                        float shade = (float)Math.Cos(delta * 2f + s.loc.X + s.loc.Y) * 0.25f;
                                        colorTint = new Color(layerBrite, shade, shade, 1f*alpha);
                                        break;
                                    case 48:
                                        // Flag 48 hops: x swings by ±10 and y moves up by as much
                                        // as 40 following |sin(7 * delta)|, with a small rocking
                                        // rotation.
                                        pos = ScrollManager.GetScreenLoc(s.loc + new Vector2((float)Math.Cos(delta * 2f + j), -Math.Abs((float)Math.Sin(delta * 7f + j))) * new Vector2(10f, 40f), s.depth);
                                        rotation += (float)Math.Cos(delta * 5f + j) * 0.1f;
                                        break;
                                    case 56:
                                        // Flag 56 sways by ±0.1 radians.
                                        rotation += (float)Math.Cos(delta * 2f) * 0.1f;
                                        break;
                                }
                                // On layer 0, tunnel vision overrides any tint chosen above with
                                // white at this location's alpha.
                                if (i == 0 && Game1.map.specialModeMgr.GetTunnelBright())
                                {
                                    float brite2 = Game1.map.specialModeMgr.GetTunnelBrightAlpha(s.loc);
                                    colorTint = new Color(1f, 1f, 1f, brite2);
                                }
                                SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, colorTint, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth), SpriteEffects.None, 1f);
                                // Flag 81 gets a second additive pass, 5% larger, drawn over the
                                // first.
                                if (c.flags == 81)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    Color c3 = new Color(1f, 1f, 1f, 1f);
                                    // Alpha steps through 100, 150, 200 and the default 255 as
                                    // (int)(delta * 5) + j runs through the values mod 4; case 3
                                    // keeps the default.
                                    switch (((int)(delta * 5f) + j) % 4)
                                    {
                                        case 0:
                                            c3.A = 100;
                                            break;
                                        case 1:
                                            c3.A = 150;
                                            break;
                                        case 2:
                                            c3.A = 200;
                                            break;
                                    }
                                    // One or two colour channels drop to 100 in a six-step cycle
                                    // that advances three steps per unit of delta.
                                    switch (((int)(delta * 3f) + j) % 6)
                                    {
                                        case 0:
                                            c3.G = 100;
                                            break;
                                        case 1:
                                            c3.B = 100;
                                            break;
                                        case 2:
                                            c3.R = 100;
                                            break;
                                        case 3:
                                            c3.G = 100;
                                            c3.B = 100;
                                            break;
                                        case 4:
                                            c3.G = 100;
                                            c3.R = 100;
                                            break;
                                        case 5:
                                            c3.R = 100;
                                            c3.B = 100;
                                            break;
                                    }
                                    SpriteTools.sprite.Draw(texture.GetTexture(), pos, c.srcRect, c3, rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scaling * ScrollManager.GetSize(s.depth) * 1.05f, SpriteEffects.None, 1f);
                                    // Marking the batch as additive makes the next ordinary
                                    // segment reopen an alpha batch.
                                    isAdditiveMode = true;
                                }
                                break;
                        }
                    }

                    // Glows are registered for every non-null segment, whether it was drawn or
                    // hidden.
                    UpdateGlows(texture, s, glowMgr, mapFx, l);
                }
                // A bloom-tint batch left open by layer 0 is closed so that the next layer starts
                // with a plain batch.
                if (layerDepth != -1f)
                {
                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                }
            }
            if (isSubtractiveMode || isAdditiveMode)
            {
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
        }

        private void AddLensFlare(Vector2 loc, float r, float g, float b, float a)
        {
            Game1.lensFlareDraw.AddLensFlare(loc, r, g, b, a);
        }

        /// <summary>
        /// In-game hide rule. Type-3 textures are not drawn, and type-2 cells with the listed flags
        /// are hidden; flags 13 and 24 are hidden on layer 1 only.
        /// </summary>
        private bool GetNoDraw(XTexture texture, Seg seg, int layer)
        {
            //while playing the game, don't draw any texture of this type
            switch (texture.type)
            {
                case 2:
                    switch (texture.cell[seg.idx].flags)
                    {
                        case 25:
                        case 26:
                        case 27:
                        case 47:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:

                        case 58:
                        case 79:
                            return true;
                        case 13:
                        case 24:
                            if (layer == 1) return true;
                            else return false;
                        case 14:
                        case 15:
                        case 16:
                        case 75:
                        case 76:
                            return true;
                        case 46:
                            return true;
                    }
                    break;
                case 3:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Editor hide rule. Type-2 cells are hidden on layer 1 only when their flag equals
        /// COL_PUSH_LEV_1 or COL_RAMP_LEV_0, which are 13 and 24, the same values the game hides
        /// there. Type-3 textures are hidden, and so are the weapon and smashable textures, which
        /// the game rule draws.
        /// </summary>
        private bool GetMapNoDraw(XTexture texture, Seg seg, int layer)
        {
            switch (texture.type)
            {
                case 2:
                    int flags = texture.cell[seg.idx].flags;
                    if (flags == COL_PUSH_LEV_1 || flags == COL_RAMP_LEV_0)
                    {
                        if (layer == 1) return true;
                        else return false;
                    }
                    break;
                case 3:
                    return true;
            }
            if (texture.name == SMASHABLES || texture.name == SMASHABLES2 || texture.name == WEAPONS) return true;
            return false;
        }

        /// <summary>
        /// Advances the animation clock and wraps it by one subtraction of 62.82, which is just
        /// under 20π, so that delta stays small.
        /// </summary>
        public void Update(float frameTime)
        {
            delta += frameTime;
            if (delta > 62.82f) delta -= 62.82f;
            weatherMgr.Update(frameTime);
        }

        public void DrawFloor(SpriteBatch sprite)
        {
            weatherMgr.DrawFloor();
        }

        public void DrawFore(SpriteBatch sprite)
        {
            weatherMgr.DrawAdditive();
        }

        /// <summary>
        /// Registers a glow with glowMgr for type-2 cells with flags 49 to 55; other textures and
        /// flags add nothing. Each glow goes at the segment's screen position, with glow type 1 and
        /// the fixed depth ScrollManager.cannedDepth[0], and its colour is scaled by half the
        /// transition-adjusted glow brightness.
        /// </summary>
        private void UpdateGlows(XTexture texture, Seg seg, GlowMgr glowMgr, MapFX mapFx, Layer lr)
        {
            float bMax = Game1.map.GetTransitionAdjustedGlowBrite();
            switch (texture.type)
            {
                case 2:
                    float r = 0f;
                    float g = 0f;
                    float b = 0f;
                    float depth = 0f;
                    int type = -1;
                    switch (texture.cell[seg.idx].flags)
                    {
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                            type = 1;
                            depth = ScrollManager.cannedDepth[0] * 1f;
                            switch (texture.cell[seg.idx].flags)
                            {
                                case 49:
                                    r = 1f;
                                    g = 1f;
                                    b = 1f;
                                    break;
                                case 55:
                                    r = 1f;
                                    g = 1f;
                                    b = 1f;
                                    // Flag 55 blinks: its colour is zeroed whenever (int)(delta *
                                    // 20) is even, so it toggles every 0.05 units of delta.
                                    if ((int)(delta * 20f) % 2 == 0)
                                    {
                                        float c = 0f;
                                        b = c;
                                        g = c;
                                        r = c;
                                    }
                                    break;
                                case 50:
                                    r = 1f;
                                    g = 1f;
                                    b = 0.8f;
                                    break;
                                case 51:
                                    r = 1f;
                                    g = 0.8f;
                                    b = 0.8f;
                                    break;
                                case 54:
                                    r = 1f;
                                    g = 0.8f;
                                    b = 1f;
                                    break;
                                case 52:
                                    r = 0.8f;
                                    g = 1f;
                                    b = 0.8f;
                                    break;
                                case 53:
                                    r = 0.8f;
                                    g = 0.8f;
                                    b = 1f;
                                    break;
                            }
                            // With bMax at 1, flag 49 gives (0.5, 0.5, 0.5).
                            r *= bMax * 0.5f;
                            g *= bMax * 0.5f;
                            b *= bMax * 0.5f;
                            while (seg.rotation < 0f) seg.rotation += MathHelper.TwoPi;
                            // The segment's stored rotation has just been made non-negative in
                            // place, and that change stays on the segment after this call. The
                            // glow angle adds a full turn and a ±0.2 radian wobble, so a rotation
                            // of -1 gives about 5.28 + 6.28 plus the wobble.
                            float rr = seg.rotation;
                            rr += MathHelper.TwoPi;
                            rr += (float)Math.Cos(delta + seg.rotation) * 0.2f;
                            glowMgr.Add(type, ScrollManager.GetScreenLoc(seg.loc, seg.depth), r, g, b, depth, rr);
                            break;
                    }
                    break;
            }
        }
        #endregion
        #region File I/O
        /// <summary>
        /// Saves the map in the order Read expects: xSize, fourteen lighting floats, level, the
        /// three layers, the 100 × 10 collision ints column by column, then the script count and
        /// that many length-prefixed strings. ceiling and waterpits are not saved, and Read resets
        /// them.
        /// </summary>
        public void Write(string path, Dictionary<string, XTexture> textures)
        {
            BinaryWriter bw = new BinaryWriter(File.Open(path, FileMode.OpenOrCreate, FileAccess.Write));

            bw.Write(xSize);

            bw.Write(brite);
            bw.Write(glowBrite);
            bw.Write(darkBrite);
            bw.Write(gamma);
            bw.Write(lR);
            bw.Write(lG);
            bw.Write(lB);
            bw.Write(rR);
            bw.Write(rG);
            bw.Write(rB);
            bw.Write(sat);
            bw.Write(burnR);
            bw.Write(burnG);
            bw.Write(burnB);

            bw.Write(level);

            //write layers
            for (int i = 0; i < layer.Length; i++)
            {
                layer[i].Write(bw, textures);
            }

            //write collision
            for (int xIdx = 0; xIdx < 100; xIdx++)
            {
                for (int yIdx = 0; yIdx < COL_LEV_8; yIdx++)
                {
                    bw.Write(col[xIdx, yIdx]);
                }
            }

            //write script
            int cnt = 0;
            // cnt is one past the last non-empty entry, so blank entries before it are kept as
            // empty strings. With entries 0 and 5 filled, cnt is 6 and six strings are written.
            for (int i = 0; i < script.Length; i++)
            {
                if (script[i] != "")
                {
                    cnt = i + 1;
                }
            }

            bw.Write(cnt);
            for (int i = 0; i < cnt; i++)
            {
                bw.Write(script[i]);
            }

            bw.Close();
        }

        /// <summary>
        /// Background colour, tint and blur that SetTints sets; Draw feeds the colour and tint to
        /// the bloom-tint effect.
        /// </summary>
        public float bgBlur;
        public float bgR;
        public float bgG;
        public float bgB;
        public float bgTint;
        
        #endregion
        #region Map Functions
        /// <summary>
        /// Ground height of the cell under loc, used by the escape checks. Unlike GetGround, it
        /// ignores platforms and returns 576 for full cells, which is above the highest level of
        /// 512. Cells off the grid and the half and ramp codes return 0.
        /// </summary>
        public float GetGroundForEscape(Vector3 loc)
        {
            int xSpot = GetAdjustedXTest(loc.X, loc.Y, (int)(loc.Y / 128f));
            int ySpot = GetAdjustedYTest(loc.X, loc.Y, xSpot);
            if (xSpot >= 0 && ySpot >= 0 && xSpot < xSize * COL_LEV_8 && ySpot < COL_LEV_8)
            {
                switch (col[xSpot, ySpot])
                {
                    case COL_NONE:
                        return 0f;
                    case COL_FULL:
                        return 576f;
                    case COL_LEV_1:
                        return 64f;
                    case COL_LEV_2:
                        return 128f;
                    case COL_LEV_3:
                        return 192f;
                    case COL_LEV_4:
                        return 256f;
                    case COL_LEV_5:
                        return 320f;
                    case COL_LEV_6:
                        return 384f;
                    case COL_LEV_7:
                        return 448f;
                    case COL_LEV_8:
                        return 512f;

                    case COL_PIT:
                        return -5000f;
                    case COL_PUSH_NONE:
                        return 0f;
                    case COL_PUSH_FULL:
                        return 576f;
                    case COL_PUSH_LEV_1:
                        return 64f;
                    case COL_PUSH_LEV_2:
                        return 128f;
                    case COL_PUSH_LEV_3:
                        return 192f;
                    case COL_PUSH_LEV_4:
                        return 256f;
                    case COL_PUSH_LEV_5:
                        return 320f;
                    case COL_PUSH_LEV_6:
                        return 384f;
                    case COL_PUSH_LEV_7:
                        return 448f;
                    case COL_PUSH_LEV_8:
                        return 512f;

                    case COL_PUSH_PIT:
                        return -5000f;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Walking height at loc. This is the floor height of its collision cell, or the platform
        /// height if a platform under loc is higher than that floor. Full and half cells report 0
        /// here, and pits report -5000.
        /// </summary>
        public float GetGround(Vector3 loc)
        {
            int xSpot = GetAdjustedXTest(loc.X, loc.Y, (int)(loc.Y / 128f));
            int ySpot = GetAdjustedYTest(loc.X, loc.Y, xSpot);
            // The column is clamped into the grid, so only an out-of-range row reaches the else
            // branch, which gives a height of 0.
            if (xSpot < 0) xSpot = 0;
            if (xSpot >= xSize * COL_LEV_8) xSpot = xSize * COL_LEV_8 - 1;
            float platZ = -5000f;
            platZ = Game1.map.platformMgr.GetPlatformZ(loc);

            float spotZ = -5000f;
            if (xSpot >= 0 && ySpot >= 0 && xSpot < xSize * COL_LEV_8 && ySpot < COL_LEV_8)
            {
                switch (col[xSpot, ySpot])
                {
                    case COL_NONE:
                        spotZ = 0f;
                        break;
                    case COL_FULL:
                        spotZ = 0f;
                        break;
                    case COL_LEV_1:
                        spotZ = 64f;
                        break;
                    case COL_LEV_2:
                        spotZ = 128f;
                        break;
                    case COL_LEV_3:
                        spotZ = 192f;
                        break;
                    case COL_LEV_4:
                        spotZ = 256f;
                        break;
                    case COL_LEV_5:
                        spotZ = 320f;
                        break;
                    case COL_LEV_6:
                        spotZ = 384f;
                        break;
                    case COL_LEV_7:
                        spotZ = 448f;
                        break;
                    case COL_LEV_8:
                        spotZ = 512f;
                        break;

                    case COL_PIT:
                        spotZ = -5000f;
                        break;
                    case COL_PUSH_NONE:
                        spotZ = 0f;
                        break;
                    case COL_PUSH_FULL:
                        spotZ = 0f;
                        break;
                    case COL_PUSH_LEV_1:
                        spotZ = 64f;
                        break;
                    case COL_PUSH_LEV_2:
                        spotZ = 128f;
                        break;
                    case COL_PUSH_LEV_3:
                        spotZ = 192f;
                        break;
                    case COL_PUSH_LEV_4:
                        spotZ = 256f;
                        break;
                    case COL_PUSH_LEV_5:
                        spotZ = 320f;
                        break;
                    case COL_PUSH_LEV_6:
                        spotZ = 384f;
                        break;
                    case COL_PUSH_LEV_7:
                        spotZ = 448f;
                        break;
                    case COL_PUSH_LEV_8:
                        spotZ = 512f;
                        break;
                    case COL_PUSH_PIT:
                        spotZ = -5000f;
                        break;

                    case COL_HALF_FULL:
                        spotZ = 0f;
                        break;
                    case COL_TOP_HALF_FULL:
                        spotZ = 0f;
                        break;

                    // Ramps interpolate from their own start height toward the height of the next
                    // column to the right.
                    case COL_RAMP_LEV_0:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_1:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_2:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_3:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_4:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_5:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_6:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_7:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                    case COL_RAMP_LEV_8:
                        spotZ = GetRampY((col[xSpot, ySpot] - Map.COL_RAMP_LEV_0) * 64f, xSpot + 1, ySpot, loc.X);
                        break;
                }
            }
            else
            {
                spotZ = 0f;
            }
            // A platform wins only if one exists (platZ above -1) and it is higher than the floor.
            // For example, a platform at 200 over a COL_LEV_2 floor of 128 returns 200.
            if (platZ > -1f && platZ > spotZ) return platZ;
            return spotZ;
        }

        /// <summary>
        /// Linear interpolation across one 128-unit column. endY comes from cell (dX, dY): level
        /// codes give (code - 2) * 64, push levels give (code - 12) * 64, ramps give (code - 24) *
        /// 64, and any other code gives 0. For a COL_RAMP_LEV_2 cell (start 128) next to COL_LEV_4
        /// (end 256) at x = 192, the fraction is 0.5 and the result is 192.
        /// </summary>
        private float GetRampY(float startY, int dX, int dY, float locX)
        {
            // At the right edge dX is clamped back to the ramp's own column, so the ramp reads its
            // own height as the end and stays flat.
            if (dX >= xSize * COL_LEV_8) dX = xSize * COL_LEV_8 - 1;
            float endY = 0f;
            switch (col[dX, dY])
            {
                case COL_LEV_1:
                case COL_LEV_2:
                case COL_LEV_3:
                case COL_LEV_4:
                case COL_LEV_5:
                case COL_LEV_6:
                case COL_LEV_7:
                case COL_LEV_8:
                    endY = (col[dX, dY] - 2) * 64f;
                    break;
                case COL_PUSH_LEV_1:
                case COL_PUSH_LEV_2:
                case COL_PUSH_LEV_3:
                case COL_PUSH_LEV_4:
                case COL_PUSH_LEV_5:
                case COL_PUSH_LEV_6:
                case COL_PUSH_LEV_7:
                case COL_PUSH_LEV_8:
                    endY = (col[dX, dY] - Map.COL_PUSH_PIT) * 64f;
                    break;

                case COL_RAMP_LEV_0:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_1:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_2:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_3:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_4:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_5:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_6:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_7:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
                case COL_RAMP_LEV_8:
                    endY = (col[dX, dY] - Map.COL_RAMP_LEV_0) * 64f;
                    break;
            }
            float dx = locX / 128f;
            dx -= (int)dx;
            return startY + (endY - startY) * dx;
        }

        /// <summary>
        /// Finds the column for point (x, y) in row tY, giving push cells diagonal edges. Within
        /// column i, with local offsets lx and ly from 0 to 127, a push cell on the left claims the
        /// corner where ly &lt; 128 - lx, and a push cell on the right claims the corner where ly
        /// &lt; lx. Rows outside 0 to 9 return the plain column. Example: x = 130 and y = 10, with
        /// a push cell in column 0 and none in column 2, give lx 2 and ly 10; since 10 &lt; 126,
        /// column 0 is returned.
        /// </summary>
        private int GetAdjustedXTest(float x, float y, int tY)
        {
            int i = (int)(x / 128f);
            bool lowerTheFellow = false;
            if (tY >= COL_LEV_8 || tY < 0) return i;
            if (i > 0 && i < xSize * COL_LEV_8 && col[i - 1, tY] >= PUSH_MIN && col[i - 1, tY] <= PUSH_MAX && y - (int)(y / 128f) * 128f < 128f - (x - (int)(x / 128f) * 128f))
            {
                lowerTheFellow = true;
            }
            if (i > -1 && i < xSize * COL_LEV_8 - 1 && col[i + 1, tY] >= PUSH_MIN && col[i + 1, tY] <= PUSH_MAX && y - (int)(y / 128f) * 128f < x - (int)(x / 128f) * 128f)
            {
                // When both neighbours claim the point, the left wins if it is COL_PUSH_FULL or
                // has the higher code. col[i - 1] is in range here because lowerTheFellow is set
                // only when i > 0.
                if (lowerTheFellow)
                {
                    if (col[i - 1, tY] == COL_PUSH_FULL)
                    {
                        return i - 1;
                    }
                    if (col[i - 1, tY] > col[i + 1, tY])
                    {
                        return i - 1;
                    }
                }
                return i + 1;
            }
            else if (lowerTheFellow)
            {
                return i - 1;
            }
            return i;
        }

        /// <summary>
        /// Finds the row for y in column tX. Negative y is moved one row lower, so y = -10 gives
        /// row -1 rather than 0. In rows 1 to 9, a COL_HALF_FULL cell hands its upper half (local y
        /// below 64) to the row above, and a COL_TOP_HALF_FULL cell hands its lower half to the row
        /// below. A result of 10 falls outside the grid, and each caller's bounds check handles it.
        /// </summary>
        private int GetAdjustedYTest(float x, float y, int tX)
        {
            int j = (int)(y / 128f);
            if (y < 0f) j--;
            if (j >= COL_LEV_8 || j < 1) return j;
            {
                if (tX >= 0 && tX < xSize * COL_LEV_8)
                {
                    if (col[tX, j] == Map.COL_HALF_FULL && y - (int)(y / 128f) * 128f < 64f)
                    {
                        return j - 1;
                    }
                    if (col[tX, j] == Map.COL_TOP_HALF_FULL && y - (int)(y / 128f) * 128f > 64f)
                    {
                        return j + 1;
                    }
                }
            }
            return j;
        }

        /// <summary>
        /// Returns true when loc is blocked. i is the height band, Z / 64 truncated, and a level-N
        /// cell blocks bands below N: COL_LEV_3 blocks Z 150 (band 2) but not Z 200 (band 3).
        /// Anything below the top of a platform under loc is blocked first. Full and half cells
        /// block, pits do not, ramps 0 to 2 do not, and ramps 3 to 8 block below their level minus
        /// 2. Empty cells block only negative bands, and positions off the grid count as blocked.
        /// </summary>
        public bool TestCol(Vector3 loc)
        {
            int i = (int)(loc.Z / 64f);
            int xSpot = GetAdjustedXTest(loc.X, loc.Y, (int)(loc.Y / 128f));
            int ySpot = GetAdjustedYTest(loc.X, loc.Y, xSpot);
            float platZ = Game1.map.platformMgr.GetPlatformZ(loc);
            if (platZ > -1f)
            {
                if (loc.Z < platZ)
                {
                    return true;
                }
            }
            if (xSpot >= 0 && ySpot >= 0 && xSpot < xSize * COL_LEV_8 && ySpot < COL_LEV_8)
            {
                switch (col[xSpot, ySpot])
                {
                    case COL_NONE:
                        return (i < 0);
                    case COL_FULL:
                        return true;
                    case COL_LEV_1:
                        return (i < 1);
                    case COL_LEV_2:
                        return (i < 2);
                    case COL_LEV_3:
                        return (i < 3);
                    case COL_LEV_4:
                        return (i < 4);
                    case COL_LEV_5:
                        return (i < 5);
                    case COL_LEV_6:
                        return (i < 6);
                    case COL_LEV_7:
                        return (i < 7);
                    case COL_LEV_8:
                        return (i < 8);

                    case COL_PIT:
                        return false;
                    case COL_PUSH_NONE:
                        return (i < 0);
                    case COL_PUSH_FULL:
                        return true;
                    case COL_PUSH_LEV_1:
                        return (i < 1);
                    case COL_PUSH_LEV_2:
                        return (i < 2);
                    case COL_PUSH_LEV_3:
                        return (i < 3);
                    case COL_PUSH_LEV_4:
                        return (i < 4);
                    case COL_PUSH_LEV_5:
                        return (i < 5);
                    case COL_PUSH_LEV_6:
                        return (i < 6);
                    case COL_PUSH_LEV_7:
                        return (i < 7);
                    case COL_PUSH_LEV_8:
                        return (i < 8);

                    case COL_PUSH_PIT:
                        return false;

                    case COL_HALF_FULL:
                        return true;
                    case COL_TOP_HALF_FULL:
                        return true;

                    case COL_RAMP_LEV_0:
                        return false;
                    case COL_RAMP_LEV_1:
                        return false;
                    case COL_RAMP_LEV_2:
                        return false;
                    case COL_RAMP_LEV_3:
                        return (i < 1);
                    case COL_RAMP_LEV_4:
                        return (i < 2);
                    case COL_RAMP_LEV_5:
                        return (i < 3);
                    case COL_RAMP_LEV_6:
                        return (i < 4);
                    case COL_RAMP_LEV_7:
                        return (i < 5);
                    case COL_RAMP_LEV_8:
                        return (i < 6);
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads only the map width, the first int in the file, without loading the rest, and
        /// resets level to 1.
        /// </summary>
        public void ReadSize(string path)
        {
            BinaryReader br = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
            level = 1;

            xSize = br.ReadInt32();

            br.Close();
        }

        /// <summary>
        /// Loads a file written by Write, field by field in the same order, so any change to one
        /// must be mirrored in the other. The lights are placed at the two ends of the map, and
        /// ceiling and waterpits are reset because the file does not hold them.
        /// </summary>
        public void Read(string path, Dictionary<string, XTexture> texture)
        {
            BinaryReader br = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
            level = 1;
            ceiling = 0f;
            waterpits = false;
            xSize = br.ReadInt32();
            leftLightX = 0f;
            rightLightX = xSize * Map.CELL_WIDTH;

            brite = br.ReadSingle();
            glowBrite = br.ReadSingle();
            darkBrite = br.ReadSingle();
            gamma = br.ReadSingle();
            lR = br.ReadSingle();
            lG = br.ReadSingle();
            lB = br.ReadSingle();
            rR = br.ReadSingle();
            rG = br.ReadSingle();
            rB = br.ReadSingle();
            sat = br.ReadSingle();
            burnR = br.ReadSingle();
            burnG = br.ReadSingle();
            burnB = br.ReadSingle();

            level = br.ReadInt32();

            for (int i = 0; i < layer.Length; i++)
            {
                layer[i].Read(br, texture);
            }

            for (int xIdx = 0; xIdx < 100; xIdx++)
            {
                for (int yIdx = 0; yIdx < COL_LEV_8; yIdx++)
                {
                    col[xIdx, yIdx] = br.ReadInt32();
                }
            }

            // Only cnt strings are read. Every slot from cnt up is cleared, so nothing from an
            // earlier map remains.
            int cnt = br.ReadInt32();
            for (int i = 0; i < script.Length; i++)
            {
                if (i < cnt)
                {
                    script[i] = br.ReadString();
                }
                else
                {
                    script[i] = "";
                }
            }
            // For a file named groceryback, three script slots are overwritten with fixed commands
            // after loading.
            if (Path.GetFileNameWithoutExtension(path) == "groceryback")
            {
                script[18] = "ifglobaltruegoto tepescircekill tepescircekill";
                script[43] = "setglobalflag tepescircekill";
                script[46] = "#tepescircekill";
            }

            // The stream is closed before the layers adjust their heights. They receive this map
            // with its collision grid already filled, and depths are refreshed last.
            br.Close();

            for (int i = 0; i < layer.Length; i++)
            {
                layer[i].AdjustHeights(texture, this);
            }
            RefreshDepths(texture);
        }
        #endregion

        /// <summary>
        /// Draws one layer-1 segment by index at its location, raised by its height and tinted by
        /// brite times layer 1's mode brightness. Outside trip mode it is drawn plainly.
        /// </summary>
        internal void DrawSeg(Dictionary<string, XTexture> textures, int idx,float brite)
        {
            Layer l = layer[1];
            Seg s = l.seg[idx];

            float oldScale = 1f;

            brite *= Game1.map.specialModeMgr.GetLayerBrite(1);

            float redrodneck = 0f;

            XTexture texture = textures[s.texture];
            XSprite c = texture.cell[s.idx];

            float stupidBrite = brite;

            // In trip mode the segment reacts to the nearest of the four characters, measured by
            // Manhattan distance.
            if (Game1.map.specialModeMgr.IsTrip())
            {
                float closest = -1f;
                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists)
                    {
                        Vector2 path = new Vector2(Game1.character[i].loc.X - s.loc.X, Game1.character[i].loc.Y - s.loc.Y);
                        if (path.X < 0f) path.X = -path.X;
                        if (path.Y < 0f) path.Y = -path.Y;
                        float dist = path.X + path.Y;
                        if (closest == -1f || dist < closest)
                        {
                            closest = dist;
                        }
                     }
                 }
                // When no character exists, the segment is not drawn at all.
                if (closest == -1f) return;
                // Distance beyond 300 is scaled by 0.025, so a distance of 780 gives 12.
                closest -= 300f;
                if (closest < 0f) closest = 0f;

                closest *= 0.025f;

                // A positive cVec.X means the segment is skipped on this draw. Once a character
                // comes within 780 units (closest under 12), cVec.X is set to -closest.
                if (s.cVec.X > 0f)
                {
                    //falling
                    if (closest < 300f / 25f)
                    {
                        s.cVec.X = -closest;
                    }
                    return;
                }
                else if (s.cVec.X < 0f)
                {
                    // A negative cVec.X climbs back toward 0 by frameTime * 10 per call and stops
                    // at 0.
                    s.cVec.X += Game1.frameTime * 10f;
                    if (s.cVec.X > 0f)
                    {
                        s.cVec.X = 0f;
                    }

                    // The fourth power sets the drop. A cVec.X of -3 gives 81, so the sprite draws
                    // 81 units lower at 91.9% brightness and scale; the factor reaches zero near
                    // |cVec.X| = 5.62.
                    redrodneck = (s.cVec.X * s.cVec.X * s.cVec.X * s.cVec.X);
                    stupidBrite *= (1000f - redrodneck) / 1000f;
                    oldScale *= (1000f - redrodneck) / 1000f;
                }
            }

            SpriteTools.sprite.Draw(texture.GetTexture(), ScrollManager.GetScreenLoc(s.loc + new Vector2(0f,-s.height+redrodneck), s.depth), c.srcRect, new Color(stupidBrite, stupidBrite, stupidBrite, 1f), s.rotation, c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), s.scaling * ScrollManager.GetSize(s.depth) * oldScale, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// Returns ±300 as a horizontal speed for leaving the current spot. On a platform, when Z
        /// is no more than 4 above its top, the direction points away from the platform's map x.
        /// Otherwise it checks one column and then two columns away, left before right, for ground
        /// no higher than Z. If none qualifies, points in the left half of the xSize * 10 columns
        /// go right and points in the right half go left.
        /// </summary>
        internal float GetEscapeX(Vector3 loc)
        {
            int xSpot = GetAdjustedXTest(loc.X, loc.Y, (int)(loc.Y/128f));
            int ySpot = GetAdjustedYTest(loc.X, loc.Y, xSpot);
            float xSpd = 300f;

            //check platforms
            int p = Game1.map.platformMgr.Land(loc);
            if (p > -1)
            {
                if (loc.Z < Game1.map.platformMgr.GetPlatformZ(loc) + 4f)
                {
                    if (loc.X > Game1.map.platformMgr.platform[p].mapLoc.X) return xSpd;
                    return -xSpd;
                }
            }

            if (xSpot >= 1 && ySpot >= 0 && xSpot < xSize * 10 - 1 && ySpot < COL_LEV_8)
            {
                if (GetGroundForEscape(loc + new Vector3(-128f, 0f, 0f)) <= loc.Z) return -xSpd;
                if (GetGroundForEscape(loc + new Vector3(128f, 0f, 0f)) <= loc.Z) return xSpd;
            }
            if (xSpot >= 2 && ySpot >= 0 && xSpot < xSize * 10 - 2 && ySpot < COL_LEV_8)
            {
                if (GetGroundForEscape(loc + new Vector3(-256f, 0f, 0f)) <= loc.Z) return -xSpd;
                if (GetGroundForEscape(loc + new Vector3(256f, 0f, 0f)) <= loc.Z) return xSpd;
            }
            if (xSpot < xSize * 5) return xSpd;
            return -xSpd;
        }

        /// <summary>
        /// Steps x right 64 units at a time while the cell under loc is COL_FULL or COL_PUSH_FULL,
        /// then adds 128 if it moved at all. If a step leaves the grid, the starting x is returned.
        /// With columns 0 and 1 COL_FULL, column 2 open and no push cells nearby, x 100 steps to
        /// 164, 228 and 292, and the method returns 420.
        /// </summary>
        internal float GetMinimumX(Vector3 loc)
        {
            Vector3 first = loc;
            bool run = true;
            bool rock = false;
            while (run)
            {
                int xSpot = GetAdjustedXTest(loc.X, loc.Y, (int)(loc.Y / 128f));
                int ySpot = GetAdjustedYTest(loc.X, loc.Y, xSpot);
                if (xSpot >= 0 && ySpot >= 0 && xSpot < xSize * COL_LEV_8 && ySpot < COL_LEV_8)
                {
                    int c = col[xSpot, ySpot];
                    if (c == COL_FULL || c == COL_PUSH_FULL)
                    {
                        loc.X += 64f;
                        rock = true;
                    }
                    else
                    {
                        run = false;
                    }
                }
                else
                {
                    return first.X;
                }
            }
            return loc.X + (rock ? 128 : 0);
        }

        /// <summary>
        /// Sets the background colour for a background index: -1 gives black, 0 to 3 give fixed
        /// colours, and 4 and 6 give -0.5 on every channel; other indices keep the previous colour.
        /// bgTint and bgBlur are reset to 1 each time, and the special mode manager's SetTints runs
        /// last.
        /// </summary>
        internal void SetTints(int background)
        {
            switch (background)
            {
                case -1:
                    bgR = 0f;
                    bgG = 0f;
                    bgB = 0f;
                    break;
                case 0:
                    bgR = 0.12f;
                    bgG = 0.18f;
                    bgB = 0.25f;
                    break;
                case 1:
                    bgR = 0.61f;
                    bgG = 0.43f;
                    bgB = 0.31f;
                    break;
                case 2:
                    bgR = 0.18f;
                    bgG = 0.32f;
                    bgB = 0.72f;
                    break;
                case 3:
                    bgR = 0.10f;
                    bgG = 0.17f;
                    bgB = 0.19f;
                    break;
                case 4:
                    bgR = -0.5f;
                    bgG = -0.5f;
                    bgB = -0.5f;
                    break;
                case 6:
                    bgR = -0.5f;
                    bgG = -0.5f;
                    bgB = -0.5f;
                    break;
            }
            bgTint = 1f;
            bgBlur = 1f;

            Game1.map.specialModeMgr.SetTints();
        }
    }
}
