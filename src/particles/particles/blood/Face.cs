/*
 * Animates a face that spins and sheds blood while flying, then lands, lies flat and slides to a
 * stop while smearing floor blood. p.frame is a countdown in seconds used by all three methods:
 * Update paces blood on its 1/60-second boundaries and removes the particle at zero, and Draw uses
 * it for the wobble. p.grounded switches Update and Draw between the flying and lying states.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin.draw;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.particles.particles.blood
{
    public class Face : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            // The face lives ten seconds. The rotation passed in is ignored, so spin starts at
            // zero.
            p.frame = 10;
            p.grounded = false;
            p.rotation = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            p.loc += p.traj * Game1.frameTime;
            float lastFrame = p.frame;
            p.frame -= Game1.frameTime;

            if (p.grounded)
            {
                if(p.traj.X != 0)
                {
                    // The integer part of frame*60 changes when a 1/60 s boundary is crossed, so
                    // there is at most one blood mark per update. For example, frame 9.50 to 9.48
                    // gives 570 then 568.
                    if ((int)(p.frame * 60) != (int)(lastFrame * 60))
                    {
                        Game1.pMan.AddFloorBlood(new Vector2(p.loc.X, p.loc.Y), 0, 0);
                    }

                    // Friction of 1000 units/s² pulls X toward zero. The clamp stops the sign from
                    // flipping: 10 minus 16 becomes 0, not -6, so the opposite check below does
                    // nothing.
                    if (p.traj.X > 0)
                    {
                        p.traj.X -= Game1.frameTime*1000;

                        

                        if (p.traj.X < 0) p.traj.X = 0;
                    }

                    if (p.traj.X < 0)
                    {
                        p.traj.X += Game1.frameTime * 1000;

                        

                        if (p.traj.X > 0) p.traj.X = 0;
                    }
                }
            }
            else
            {

                if ((int)(p.frame * 60) != (int)(lastFrame * 60))
                {
                    Game1.pMan.AddParticle(ParticleCatalog.BLOOD, p.loc+new Vector3(0,-50,-50), Rand.GetRandomVec3(-100,100,-100,100,-100,0), Rand.GetRandomFloat(0,1), 0, 0, -1);
                }
                // Gravity of 1000 units/s². Z grows upward, so falling below the ground height
                // counts as a landing.
                p.traj.Z -= Game1.frameTime * 1000;

                if (p.loc.Z < Game1.Map().GetGround(p.loc))
                {
                    p.loc.Z = Game1.Map().GetGround(p.loc);
                    p.traj.Z = 0;
                    // Lays the face on its side. The spin step further down still runs once during
                    // this landing update.
                    p.rotation = (float)Math.PI / 2;
                    p.grounded = true;
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "chunk");
                }

                p.rotation += Game1.frameTime * 10;
            }


            

            
            if(p.frame<=0){
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            Vector2 scaleSet = new Vector2(1, 1);
            if (p.grounded)
            {
                scaleSet.X = 0.7f;
            }
            else
            {
                //dizzy fx
                scaleSet.X += (float)Math.Cos(p.frame*15)*0.25f;
                scaleSet.Y += (float)Math.Sin(p.frame*15)*0.25f;
            }
            // Uses cell 23 from the texture of the first live character, from slot 4 onward, whose
            // defIdx is 9. If there is none, only the base draw runs.
            for(int a=4;a<Game1.character.Length;a++){
                if(Game1.character[a].exists){
                    int me = Game1.character[a].defIdx;
                    if(me==9){
                        SheetEdit.TextureSheet.XSprite test = Game1.character[a].draw.xTex.cell[23];
                        SpriteTools.sprite.Draw(Game1.character[a].draw.xTex.GetTexture(), ScrollManager.GetScreenLoc(p.loc, 0), test.srcRect, new Color(1f,1f,1f,1f), p.rotation, new Vector2(test.srcRect.Width/2f,test.srcRect.Height/2f), scaleSet*ScrollManager.cannedDepth[0], SpriteEffects.None, 1);
                        return;
                    }
                }
            }
            base.Draw(p, brite);
        }
    }
}
