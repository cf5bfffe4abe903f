/*
 * A short-lived coloured gem particle: Init places it with a velocity, a random lifetime and a
 * random sprite index, Update moves it and counts the lifetime down by the frame time, and Draw
 * tints it by button type and stretches it while young. Owners treat frame above 0 as alive.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.guitar
{
    public class GuitarSprite
    {
        public Vector2 loc;
        public Vector2 traj;
        public int type;
        public float frame;
        public int idx;

        public const int GEMTYPE_BUTTONA = 0;
        public const int GEMTYPE_BUTTONB = 1;
        public const int GEMTYPE_BUTTONX = 2;
        public const int GEMTYPE_BUTTONY = 3;

        public GuitarSprite()
        {

        }


        public void Init(Vector2 loc, Vector2 traj, int type)
        {
            this.loc = loc;
            this.traj = traj;
            this.type = type;
            // frame is the remaining lifetime and is also passed as the last colour value in Draw,
            // so the gem fades as it runs out.
            frame = Rand.GetRandomFloat(0.3f, 0.5f);
            idx = Rand.GetRandomInt(9, 14);
        }

        public void Update()
        {
            loc += traj*Game1.frameTime;
            frame -= Game1.frameTime;
        }

        public void Draw()
        {
            float R = 1.0f;
            float G = 1.0f;
            float B = 1.0f;

            // Lowering two channels gives A green, B red and X blue, and Y turns yellow by
            // lowering blue.
            switch (type)
            {
                case GEMTYPE_BUTTONA:
                    R = 0.4f;
                    B = 0.4f;
                    break;
                case GEMTYPE_BUTTONB:
                    G = 0.4f;
                    B = 0.4f;
                    break;
                case GEMTYPE_BUTTONX:
                    R = 0.4f;
                    G = 0.4f;
                    break;
                case GEMTYPE_BUTTONY:
                    B=0.1f;
                    break;
            }
            Vector2 scale = new Vector2(1.4f, 1.4f);
            scale *= 0.5f;

            // While frame is above 0.4 the gem is a thin vertical streak; at frame 0.5 the scale
            // is (0.6, 4.2), settling to (0.7, 0.7) once frame falls to 0.4.
            if (frame > 0.4f)
            {
                scale.X -= (frame - 0.4f);
                scale.Y += (frame - 0.4f) * 35;
            }

            Game1.drawMgr.GetSpritesTexture().Draw(loc, idx, scale, 0 * MathHelper.PiOver2, R, G, B, frame);
        }
    }
}
