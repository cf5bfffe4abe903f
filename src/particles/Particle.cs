using Microsoft.Xna.Framework;

namespace CharlieWin.particles
{
    /// <summary>
    /// One slot of the particle pool. It only holds state; what a particle does is up to the
    /// shared BaseParticle that ParticleCatalog keeps for its type.
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// Blend the draw pass uses for a particle: NONE is alpha, SPRITE additive, SMALLSPRITE
        /// subtractive.
        /// </summary>
        public enum DRAW
        {
            NONE = 0,
            SPRITE = 1,
            SMALLSPRITE = 3
        }

        public Vector3 loc;
        public Vector3 traj;
        public float size;
        public float rotation;
        public float rDir;
        public float frame;
        public int flags;
        public int owner;
        public int type;
        public int draw;
        public int hp;
        public int ammo;
        public int blood;
        public bool grounded;
        public bool exists;

        /// <summary>
        /// Clears the slot and hands it to its kind. A spawn the kind leaves to the host
        /// (NetCheck true) is not made here unless it came over the net.
        /// </summary>
        public void Init(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner, bool net)
        {
            if (!net && ParticleCatalog.particle[type].NetCheck(type, loc, traj, size, rotation, flags, owner)) return;

            this.type = type;
            this.loc = loc;
            this.traj = traj;
            this.size = size;
            this.rotation = rotation;
            this.flags = flags;
            this.owner = owner;
            rDir = 0;
            frame = 0;
            draw = 0;
            hp = 0;
            ammo = 0;
            blood = 0;
            grounded = false;

            ParticleCatalog.particle[type].Init(this, loc, traj, size, rotation, flags, owner);
        }

        public void Update()
        {
            ParticleCatalog.particle[type].Update(this);
        }

        public void Draw(float brite)
        {
            ParticleCatalog.particle[type].Draw(this, brite);
        }

        /// <summary>
        /// The time step a particle moves by: slowed with the characters while the special mode
        /// slows the world down.
        /// </summary>
        public static float AdjustFrameTime(float frameTime, Particle p)
        {
            if (Game1.map.specialModeMgr.GetSlowDown()) frameTime *= .75f;
            return frameTime;
        }
    }
}
