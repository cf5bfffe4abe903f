/*
 * Shared behaviour for particle types. Each type's Init, Update and Draw work only on the Particle
 * passed in, because the class has no fields of its own. Subclasses fill in the particle's fields
 * and then call base.Init, which marks the particle as existing. The default Update moves the
 * particle by its trajectory scaled by frame time. It also counts frame down as remaining life and
 * kills the particle at zero. DrawFromTexture draws one cell of the shared sprite sheet at the
 * particle's screen position, scaled by the scroll depth.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles
{
	public class BaseParticle
	{
		public virtual void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.exists = true;
		}

		public virtual void Update(Particle p)
		{
			p.loc += p.traj * Game1.frameTime;
			p.frame -= Game1.frameTime;
			if(p.frame <= 0f) p.exists = false;
		}

		public virtual void Draw(Particle p, float brite)
		{
		}

		public virtual void DrawFromTexture(Vector3 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a = 1f)
		{
			DrawFromTexture(loc, idx, scale, rotation, r, g, b, a, SpriteEffects.None);
		}

		public virtual bool NetCheck(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			return false;
		}

		/// <summary>
		/// Only the host and client roles are checked. The host queues the particle for sending and
		/// returns false, a client returns true, and any other state returns false.
		/// </summary>
		public bool SyncedNetCheck(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			if(NetSession.IsHost())
			{
				NetSession.netGame.AddParticleToSend(type, loc, traj, size, rotation, flags, owner);
				return false;
			}
			if(NetSession.IsClient()) return true;
			return false;
		}

		public virtual void DrawFromTexture(Vector3 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a, SpriteEffects effects)
		{
			SheetEdit.TextureSheet.XSprite cell = Game1.drawMgr.GetSpritesTexture().cell[idx];
			// A NaN angle is replaced with zero before it reaches the sprite batch.
			if(float.IsNaN(rotation)) rotation = 0f;

			// The cell origin is stored in sheet coordinates, so the source rectangle's corner is
			// subtracted to make it local. Flipping mirrors it across the cell width. For example,
			// with srcRect X 100 and width 40, an origin X of 110 becomes 10, or 30 when flipped.
			Vector2 origin = cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y);
			if(effects == SpriteEffects.FlipHorizontally) origin.X = cell.srcRect.Width - origin.X;

			SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), ScrollManager.GetScreenLoc(loc), cell.srcRect,
			                        new Color(r, g, b, a), rotation, origin, scale * ScrollManager.cannedDepth[0], effects, 1f);
		}
	}
}
