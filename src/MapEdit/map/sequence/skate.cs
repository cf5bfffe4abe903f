/*
 * Describes a skate route as an ordered list of SkateNodes and moves a SkateRider along it. Nodes
 * are added either from strings, with the type name mapped to a SKATE_ constant, or from values.
 * SkateRider.Update advances prog from 0 to 1 over the segment from node to node+1, shaping the
 * path by the start node's type, and then steps to the next node. done is set once the rider
 * reaches the last node.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MapEdit.map.sequence
{
   public class SequenceMgr
   {
      
      public SkateSequence skate;


      public void Reset()
      {
         if ( skate != null )
         {
            skate = null;
         }
      }
   }

   public class SkateNode
   {
      public const int SKATE_NORMAL = 0;
      public const int SKATE_JUMP = 1;
      public const int SKATE_HALFPIPE_UP = 2;
      public const int SKATE_HALFPIPE_LAUNCH_FLIP = 3;
      public const int SKATE_HALFPIPE_LAUNCH_TRANSFER = 4;
      public const int SKATE_HALFPIPE_LAUNCH_HANG = 5;
      public const int SKATE_GRIND = 6;
      public const int SKATE_CROUCH = 7;
      public const int SKATE_HALFPIPE_DOWN = 8;

      public const int FACE_LEFT = 0;
      public const int FACE_RIGHT = 1;

      public Vector2 loc;
      public int type;
      public int face;
      /// <summary>
      /// Its meaning depends on type: a duration for launch nodes and a speed factor for the other
      /// types.
      /// </summary>
      public int val;

      public SkateNode( Vector2 loc, int face, int type, int val )
      {
         this.loc = loc;
         this.face = face;
         this.type = type;
         this.val = val;
      }
   }

   public class SkateRider
   {
      
      public const int JUMP_PENDING = 0;
      public const int JUMP_SUCCESS = 1;
      public const int JUMP_FAIL = 2;

      /// <summary>
      /// node is the index where the current segment starts, and prog is the fraction of that
      /// segment already covered.
      /// </summary>
      public int node;
      public float prog;
      public bool done;
      public int type;
      public int face;
      public Vector2 location;
      public float lastlength;
      public int jumpKey = -1;
      public int jumpNode;
      public int jumpState;
      public int lastState;

      public void Update( float fTime, SkateSequence seq )
      {
         // The route needs at least two nodes. With fewer, done is set on the first call.
         if ( node < seq.node.Count - 1 )
         {
            SkateNode a = seq.node[node];
            SkateNode b = seq.node[node + 1];
            float length = ( b.loc - a.loc ).Length();

            #region if jumping, jump pattern is sinusoidal stuff
            type = a.type;
            face = a.face;
            switch ( type )
            {
            case SkateNode.SKATE_HALFPIPE_LAUNCH_FLIP:               
            case SkateNode.SKATE_HALFPIPE_LAUNCH_TRANSFER:
            case SkateNode.SKATE_HALFPIPE_LAUNCH_HANG:
               // val is a duration in 60ths, so val 30 takes 0.5 fTime units per segment. The lift
               // follows a sine that peaks at prog 0.5 at val × 10 above the straight line, with
               // screen Y decreasing upward.
               prog += fTime / ( (float)a.val / 60.0f );
               location = ( b.loc - a.loc ) * prog + a.loc;
               location.Y -= (float)Math.Sin( prog * Math.PI ) * (float)( a.val * 10.0f );
               break;

            case SkateNode.SKATE_JUMP:
               // Speed scales with val × 7 divided by the segment length: a 140-long segment with
               // val 2 advances 0.1 per fTime unit. The arc peaks at half the segment length.
               prog += fTime / length * (float)a.val * 7.0f;
               location = ( b.loc - a.loc ) * prog + a.loc;
               location.Y -= (float)Math.Sin( prog * Math.PI ) * (float)length * 0.5f;
               break;

            case SkateNode.SKATE_HALFPIPE_DOWN:
               prog += ( fTime / length ) * (float)a.val * 7;
               // Quarter arc around (b.X, a.Y) with angles from π to 1.5π. At prog 0 the location
               // is a.loc, and at prog 1 it is (b.X, a.Y - (a.Y - b.Y)), which is b.loc.
               Vector2 doArcCenter = new Vector2( b.loc.X, a.loc.Y );
               float doArcRot = prog * (float)Math.PI * 0.5f + (float)Math.PI;

               location = doArcCenter + new Vector2( (float)Math.Cos( doArcRot ), (float)Math.Sin( doArcRot ) ) * new Vector2( doArcCenter.X - a.loc.X, doArcCenter.Y - b.loc.Y );

               break;

            case SkateNode.SKATE_HALFPIPE_UP:
               prog += fTime / length * (float)a.val * 7.0f;
               Vector2 upArcCenter = new Vector2( a.loc.X, b.loc.Y );
               // Quarter arc around (a.X, b.Y) with angles from 1.5π to 2π. It also starts at
               // a.loc and ends at b.loc.
               float upArcRotation = prog * (float)Math.PI * 0.5f + (float)Math.PI + (float)Math.PI / 2;

               location = upArcCenter + new Vector2( (float)Math.Cos( upArcRotation ), (float)Math.Sin( upArcRotation ) ) * new Vector2( b.loc.X - upArcCenter.X, upArcCenter.Y - a.loc.Y );
               break;

            default:
               prog += fTime / length * (float)a.val * 7.0f;
               location = ( b.loc - a.loc ) * prog + a.loc;
               lastlength = length;
               break;
            }
            #endregion

            // Progress past 1 is discarded rather than carried into the next segment. node + 1 is
            // still valid here because the guard above ensured node < Count - 1.
            if ( prog > 1.0f )
            {
               prog = 0.0f;
               node++;
               type = seq.node[node].type;
            }

         }
         else
         {
            done = true;
         }
      }
   }

    public class SkateSequence
    {
        public List<SkateNode> node;

        public SkateSequence()
        {
            node = new List<SkateNode>();
        }

        /// <summary>
        /// An empty val skips the node. Any parse failure is swallowed, so a bad entry is silently
        /// dropped. An unknown type name maps to -1, which Update treats as straight-line motion.
        /// </summary>
        public void AddNode(string x, string y, string face, string type, string val)
        {
            if (val.Length > 0)
            {
                try
                {
                    SkateNode sNode = new SkateNode(new Vector2(Convert.ToInt32(x), Convert.ToInt32(y)), Convert.ToInt32(face), StringToSkateNode(type), Convert.ToInt32(val));
                    node.Add(sNode);
                }
                catch  
                {
                }
            }
        }

        /// <summary>
        /// Returns the SKATE_ constant matching the name, from 0 for "normal" to 8 for
        /// "halfpipedown", or -1 for any other name.
        /// </summary>
        private int StringToSkateNode( string face  )
        {
           switch ( face )
           {
           case "normal":
              return 0;

           case "jump":
              return 1;

           case "halfpipeup":
              return 2;

           case "halfpipelaunchflip":
              return 3;

           case "halfpipelaunchtransfer":
              return 4;

           case "halfpipelaunchhang":
              return 5;

           case "grind":
              return 6;

           case "crouch":
              return 7;

           case "halfpipedown":
              return 8;
           }
           return -1;
        }

        public void AddNode( Vector2 loc, int face, int type, int val )
        {
           SkateNode sNode = new SkateNode( loc, face, type, val );
           node.Add( sNode );
        }
    }

}
