/*
 * Builds the jump prompts for a skate sequence: SkateJumpMgr walks the sequence's nodes in order
 * and, for each node whose type is 1, 3, 4 or 5, creates a SkateJump at that node's location with
 * a randomly chosen button and the node's index.
 */
using MapEdit.map.sequence;
using System.Collections.Generic;

namespace CharlieWin.map.sequence.skate
{
    public class SkateJump
    {
        public const int KEY_A = 0;
        public const int KEY_B = 1;
        public const int KEY_X = 2;
        public const int KEY_Y = 3;

        public Microsoft.Xna.Framework.Vector2 loc;
        public int nodeAttach;
        public int key;

        public SkateJump(SkateNode n, int id)
        {
            loc = n.loc;
            key = Rand.GetRandomInt(0, 4);
            // Stores the node's position in seq.node, not the node itself, so the index stays
            // valid only while that list is unchanged.
            nodeAttach = id;
        }
    }

    public class SkateJumpMgr
    {
        public List<SkateJump> skateJump;

        public SkateJumpMgr(SkateSequence seq)
        {
            skateJump = new List<SkateJump>();

            for (int i = 0; i < seq.node.Count; i++)
            {
                SkateNode n = seq.node[i];
                switch (n.type)
                {
                    case 1:
                    case 3:
                    case 4:
                    case 5:
                        skateJump.Add(new SkateJump(n, i));
                        break;
                }
            }
        }
    }
}
