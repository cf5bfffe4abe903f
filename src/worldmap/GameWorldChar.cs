/*
 * Moves one character's token on the world map, whose nodes are the segments of layer 1. In path
 * mode it walks from node to node along edges, picks edges by direction key and carries on through
 * nodes that have no map. In follow mode it drifts toward the character that
 * Game1.worldMap.GetNeighborChar returns. NetWrite and NetRead carry position, progress, state and
 * nodes so a peer can mirror the token, and both switch between the run and idle animations as the
 * state changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CharlieWin.character;
using WorldMapEdit.map;
using CharlieWin.netplay;

namespace CharlieWin.worldmap
{
	public class GameWorldChar
	{
        public const int STATE_IDLE = 0;
        public const int STATE_WALKING = 1;
        public const string ANIM_IDLE = "mapidle";
        public const string ANIM_RUN = "maprun";

        public int ID;

        public int node;
        public int state;

        /// <summary>
        /// Fraction of the way from node to destNode, which runs from 0 to just over 1 before it
        /// wraps.
        /// </summary>
        private float nodeProg;
        private int destNode;
        
        public Vector2 loc;

        /// <summary>
        /// Time spent resting in follow mode; following starts again only once this passes 0.15.
        /// </summary>
        private float idleFrame;
		
		public GameWorldChar(int ID)
		{
            this.ID = ID;
            state = STATE_IDLE;
        }

        public void Init()
        {
            WorldMapLayer layer = Game1.worldMap.worldMap.layer[1];
            
            for (int i = 0; i < layer.seg.Length; i++)
            {
                WorldMapNode wmn = (WorldMapNode)layer.seg[i];
                // Takes the first node whose map is the last map played; if none matches, node
                // keeps its previous value, which is 0 after construction.
                if (wmn.map == Game1.worldMap.latestMap)
                {
                    node = i;
                    break;
                }
            }

            state = STATE_IDLE;

            Game1.character[ID].cAnim.SetAnimation(ANIM_IDLE);
            loc = layer.seg[node].loc;
        }

        /// <summary>
        /// The field order here must match NetRead exactly, because the values carry no tags.
        /// </summary>
        public void NetWrite(PacketWriter writer)
        {
            NetPacker.WriteVec2(writer, loc);
            NetPacker.WriteTinyFloat(writer, nodeProg);
            NetPacker.WriteByte(writer, state);
            NetPacker.WriteSmallInt(writer, node);
            NetPacker.WriteSmallInt(writer, destNode);
        }

        public void NetRead(PacketReader reader)
        {
            loc = NetPacker.ReadVec2(reader);
            nodeProg = NetPacker.ReadTinyFloat(reader);
            int newState = NetPacker.ReadByte(reader);

            // The animation is restarted only when the state changes, so repeated packets don't
            // reset it; an unknown state is still stored but leaves the animation alone.
            if (newState != state)
            {
                Character c = Game1.character[ID];
                
                switch (newState)
                {
                    case STATE_IDLE:
                        c.cAnim.SetAnimation(ANIM_IDLE);
                        break;
                    case STATE_WALKING:
                        c.cAnim.SetAnimation(ANIM_RUN);
                        break;
                }
            }

            state = newState;

            int newNode = NetPacker.ReadSmallInt(reader);
            int newDestNode = NetPacker.ReadSmallInt(reader);

            // Indices outside layer 1's segments are dropped and the old value is kept, so a bad
            // packet can't point Update outside the array.
            if (IsNodeInRange(newNode))
                node = newNode;
            if (IsNodeInRange(newDestNode))
                destNode = newDestNode;
        }

        private static bool IsNodeInRange(int idx)
        {
            WorldMapLayer layer = Game1.worldMap.worldMap.layer[1];
            return idx >= 0 && idx < layer.seg.Length;
        }

        public void Update(bool one)
        {
            WorldMapLayer layer = Game1.worldMap.worldMap.layer[1];
            Character character = Game1.character[ID];

            if (one)
            {
                if (state == STATE_WALKING)
                {
                    // Position is computed from the progress before this frame's step, so it
                    // trails by one frame; for example, progress 0.5 puts the token halfway
                    // between the two node locations.
                    loc = layer.seg[node].loc + (layer.seg[destNode].loc - layer.seg[node].loc) * nodeProg;
                    // With frameTime 0.016 the progress gains 0.16 per frame, so one edge takes
                    // about seven frames.
                    nodeProg += Game1.frameTime * 10f;

                    if (nodeProg > 1)
                    {
                        int prevNode = node;

                        // Subtracting one keeps the overshoot as progress on the next edge instead
                        // of losing it.
                        nodeProg--;
                        node = destNode;
                        WorldMapNode wmn = (WorldMapNode)layer.seg[node];

                        // A node with no map is a waypoint, and walking carries on to a neighbor
                        // other than the one just left; if several neighbors qualify, the last one
                        // in the list wins.
                        if (wmn.map == null)
                        {
                            for (int i = 0; i < wmn.neighbors.Count; i++)
                            {
                                if (wmn.neighbors[i] != prevNode)
                                {
                                    destNode = wmn.neighbors[i];
                                }
                            }
                        }
                        else
                        {
                            state = STATE_IDLE;
                            character.cAnim.SetAnimation(ANIM_IDLE);
                        }
                    }
                }
                else
                {
                    Player player = Game1.gamerPlayerMap.GetPlayer(character);

                    WorldMapNode cur = (WorldMapNode)layer.seg[node];

                    loc = layer.seg[node].loc;

                    for (int i = 0; i < cur.visitableNeighbors.Count; i++)
                    {
                        int neighborIdx = cur.visitableNeighbors[i];
                        WorldMapNode neighbor = (WorldMapNode)layer.seg[neighborIdx];

                        Vector2 diff = neighbor.loc - cur.loc;
                        
                        // Each test covers a 90-degree wedge around the current node: right needs
                        // diff.X > |diff.Y|, left -diff.X > |diff.Y|, down diff.Y > |diff.X| and
                        // up -diff.Y > |diff.X|. For example, diff (30, -10) lies in the right
                        // wedge. Exact diagonals and zero offsets match no key, and when several
                        // neighbors or keys match, the last matching test wins.
                        if ((diff.X > diff.Y && diff.Y >= 0 || diff.X > -diff.Y && diff.Y <= 0)
                            && player.keyRight)
                        {                           
                            destNode = neighborIdx;
                            state = STATE_WALKING;
                            character.cAnim.SetAnimation(ANIM_RUN);
                            character.face = Character.FACE_RIGHT;
                            nodeProg = 0;
                        }
                        if ((-diff.X > diff.Y && diff.Y >= 0 || -diff.X > -diff.Y && diff.Y <= 0)
                            && player.keyLeft)
                        {
                            destNode = neighborIdx;
                            state = STATE_WALKING;
                            character.cAnim.SetAnimation(ANIM_RUN);
                            character.face = Character.FACE_LEFT;
                            nodeProg = 0;
                        }
                        if ((diff.Y > diff.X && diff.X >= 0 || diff.Y > -diff.X && diff.X <= 0)
                            && player.keyDown)
                        {
                            destNode = neighborIdx;
                            state = STATE_WALKING;
                            character.cAnim.SetAnimation(ANIM_RUN);
                            // Vertical moves take their facing from the sign of the horizontal
                            // offset, so a straight vertical move faces right.
                            character.face = diff.X < 0 ? Character.FACE_LEFT : Character.FACE_RIGHT;
                            nodeProg = 0;
                        }
                        if ((-diff.Y > diff.X && diff.X >= 0 || -diff.Y > -diff.X && diff.X <= 0)
                            && player.keyUp)
                        {
                            destNode = neighborIdx;
                            state = STATE_WALKING;
                            character.cAnim.SetAnimation(ANIM_RUN);
                            character.face = diff.X < 0 ? Character.FACE_LEFT : Character.FACE_RIGHT;
                            nodeProg = 0;
                        }
                    }
                }
            }
            else
            {
                // Follow mode: the rest radius is 50, or 55 for a remote character in a host or
                // client session.
                float contactRad = 50f;

                if ((NetSession.IsHost() || NetSession.IsClient()) && character.charUpdate.IsRemoteCharacter())
                {
                    contactRad = 55f;
                }
                
                GameWorldChar neighborChar = Game1.worldMap.GetNeighborChar(ID);

                // Points from the neighbor to this token, so subtracting it below moves the token
                // toward the neighbor.
                Vector2 idleTendency = loc - neighborChar.loc;
                float dist = idleTendency.Length();

                if (dist > contactRad && idleFrame > 0.15f)
                {
                    // Closes 4 × frameTime of the gap each frame; for example, a gap of 100 with
                    // frameTime 0.016 moves the token 6.4 units.
                    loc -= idleTendency * Game1.frameTime * 4f;

                    if (state == STATE_IDLE)
                    {
                        state = STATE_WALKING;
                        character.cAnim.SetAnimation(ANIM_RUN);
                    }

                    // Positive X means the neighbor is to the left, so the token faces left.
                    character.face = idleTendency.X > 0 ? Character.FACE_LEFT : Character.FACE_RIGHT;
                }
                else
                {
                    if (state == STATE_WALKING)
                    {
                        // Resetting here makes the token rest for at least 0.15 before it can
                        // follow again.
                        idleFrame = 0;
                        state = STATE_IDLE;
                        character.cAnim.SetAnimation(ANIM_IDLE);
                    }

                    idleFrame += Game1.frameTime;
                }
            }

            // In the menu, any animation other than idle or run is replaced with idle.
            if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
            {
                switch (character.cAnim.animName)
                {
                    case ANIM_IDLE: break;
                    case ANIM_RUN: break;
                    default:
                        character.cAnim.SetAnimation(ANIM_IDLE);
                        break;
                }
            }
        }
	}
}
