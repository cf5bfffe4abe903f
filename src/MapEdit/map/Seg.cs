/*
 * One placed map segment: a cell index into a named texture sheet, plus position, rotation, scale
 * and extra data. Read and Write share a binary layout of idx, loc, rotation, scaling and texture
 * name. For MapFlags sheets the layout continues with monster, flag, clothes and food. On both
 * paths the texture name must be a key of the sheet dictionary.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SheetEdit.TextureSheet;

namespace MapEdit.map
{
   public class Seg
   {
      public Vector2 loc;
      public int idx;
      public float rotation;
      public Vector2 scaling;
      public Vector3 cVec;
      public int flag;
      public string monsterDef;
	  public string clothes;
	  public string food;
      public float depth;
      public string texture;
      public float height;

      /// <summary>
      /// Leaves depth and height untouched. A null source does nothing.
      /// </summary>
      internal void CopyFrom( Seg seg )
      {
         if ( seg != null )
         {
            try
            {
               this.loc = seg.loc;
               this.idx = seg.idx;
               this.texture = seg.texture;
               this.rotation = seg.rotation;
               this.scaling = seg.scaling;
               this.cVec = seg.cVec;
			   this.clothes = seg.clothes;
			   this.food = seg.food;
			   this.flag = seg.flag;
			   this.monsterDef = seg.monsterDef;

            }
            catch { }
         }
      }

      internal void Read( System.IO.BinaryReader reader, Dictionary<string, SheetEdit.TextureSheet.XTexture> t )
      {
         this.idx = reader.ReadInt32();
         this.loc = new Vector2( reader.ReadSingle(), reader.ReadSingle() );
         this.rotation = reader.ReadSingle();
         this.scaling = new Vector2( reader.ReadSingle(), reader.ReadSingle() );
         this.texture = reader.ReadString();
         // cVec defaults to -1 on every axis. Deco cells with flags 13 or 24 take the cell's cVec,
         // and cells with flags 71 or 72 set only Y to 1.
         cVec = new Vector3( -1, -1, -1 );

         if (t[this.texture].type == SheetEdit.TextureSheet.TextureType.Deco)
         {
            switch ( t[this.texture].cell[this.idx].flags )
            {
            case 13:
            case 24:
               this.cVec = t[this.texture].cell[this.idx].cVec;
               break;

            case 71:
            case 72:
               this.cVec.Y = 1;
               break;
            }
         }

		// For MapFlags sheets, idx becomes the index of the last cell whose name equals
		// monsterDef. The stored idx stands only when no cell matches.
		if (t[this.texture].type == SheetEdit.TextureSheet.TextureType.MapFlags)
		{
			this.monsterDef = reader.ReadString();
			this.flag = reader.ReadInt32();
			this.clothes = reader.ReadString();
			this.food = reader.ReadString();
			for( int i = 0; i < t[this.texture].cell.Length; i++ )
			{
				if( t[this.texture].cell[i] != null && t[this.texture].cell[i].name == this.monsterDef  )
				{
					this.idx = i;
				}
			}
		}

      }

    
      internal void Write( System.IO.BinaryWriter writer, Dictionary<string, SheetEdit.TextureSheet.XTexture> t )
      {

         writer.Write( this.idx );
         writer.Write( this.loc.X );
         writer.Write( this.loc.Y );
         writer.Write( this.rotation );
         writer.Write( this.scaling.X );
         writer.Write( this.scaling.Y );
         writer.Write( this.texture );

         // Null strings are written as empty strings, so Read always finds a string. Null clothes
         // and food are also replaced in the object itself, while monsterDef is not.
         if( t[texture].type == TextureType.MapFlags )
		 {
			//write actor data
			if( monsterDef == null )
			{
				writer.Write("");
			}
			else 
			{
				writer.Write( monsterDef );
			}
			writer.Write( flag  );

			if( clothes == null )
				clothes = "";
			writer.Write( clothes);

			if( food == null )
				food = "";
			 writer.Write( food );

		 }

      }
   }
}
