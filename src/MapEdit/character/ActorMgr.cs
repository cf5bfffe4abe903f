/*
 * Keeps a fixed pool of 32 Actor objects that are created once and reused. A slot counts as in use
 * when its exists flag is set. AddActor hands the first free slot to Actor.Init and returns its
 * index, or -1 when every slot is taken. Reset clears only the flags, and Update and
 * DrawGroundShadows visit existing actors only.
 */
using Microsoft.Xna.Framework;
using ClothesEdit.character;

namespace MapEdit.character
{
   public class ActorMgr
   {
      public Actor[] actor;
      public static int actIdx;

      public ActorMgr()
      {
         actor = new Actor[32];
         for ( int i = 0; i < actor.Length; i++ )
            actor[ i ] = new Actor();
      }

      public int AddActor( Vector3 loc, MonsterEdit.monsters.MonsterDef mDef, xCharEdit.Character.CharDef cDef, int face, string anim, CharlieWin.clothes.ClothesCatalog clothes )
      {
         return AddActor( loc, mDef, cDef, face, anim, clothes, -1 );
      }

      /// <summary>
      /// Scans from slot 0, so lower slots are reused first. The shorter overload passes -1 for
      /// bIdx.
      /// </summary>
      public int AddActor( Vector3 loc, MonsterEdit.monsters.MonsterDef mDef, xCharEdit.Character.CharDef cDef, int face, string anim, CharlieWin.clothes.ClothesCatalog clothes, int bIdx )
      {
         for ( int i = 0; i < actor.Length; i++ )
         {
            if ( !actor[ i ].exists )
            {
               actor[ i ].Init( loc, mDef, cDef, face, anim, clothes, bIdx );
               return i;
            }
         }
         return -1;
      }

      public void Reset()
      {
         for ( int i = 0; i < actor.Length; i++ )
            actor[ i ].exists = false;
      }

      public void Update( GameTime gameTime )
      {
         for ( int i = 0; i < actor.Length; i++ )
         {
            if ( actor[ i ].exists )
               actor[ i ].Update( gameTime );
         }
      }

      internal void DrawGroundShadows()
      {
         for ( int i = 0; i < actor.Length; i++ )
         {
            if ( actor[ i ].exists )
               actor[ i ].DrawGroundShadow();
         }
      }
   }
}
