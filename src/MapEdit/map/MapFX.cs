/*
 * Holds a map's colour-grading values and copies them into an effect's named parameters in
 * Prepare. ResetAll sets the neutral values. Prepare writes to the effect passed in, not to
 * bloomTintEffect, and that effect must declare every parameter named by the string constants.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MapEdit.map
{
   public class MapFX
   {
      private const string SAT = "sat";
      private const string BRITE = "brite";
      private const string BURN_R = "burnR";
      private const string BURN_G = "burnG";
      private const string BURN_B = "burnB";
      private const string V_TR = "tR";
      private const string V_TG = "tG";
      private const string V_TB = "tB";
      private const string V_BR = "bR";
      private const string V_BG = "bG";
      private const string V_BB = "bB";
      private const string GAMMA = "gamma";

      public Effect bloomTintEffect;

      public float tR; public float tG; public float tB;
      public float bR; public float bG; public float bB;
      public float burnR; public float burnG; public float burnB;
      public float gamma;

      public float sat;
      public float brite;

      public MapFX( Effect bloomTintEffect )
      {
         this.bloomTintEffect = bloomTintEffect;
      }

      /// <summary>
      /// Each string constant is the parameter name in the effect. All twelve values are pushed on
      /// every call, so Prepare runs again after a field changes.
      /// </summary>
      public void Prepare( Effect effect )
      {
         effect.Parameters[SAT].SetValue( sat );
         effect.Parameters[BRITE].SetValue( brite );
         effect.Parameters[BURN_R].SetValue( burnR );
         effect.Parameters[BURN_G].SetValue( burnG );
         effect.Parameters[BURN_B].SetValue( burnB );

         effect.Parameters[V_TR].SetValue( tR );
         effect.Parameters[V_TG].SetValue( tG );
         effect.Parameters[V_TB].SetValue( tB );
         effect.Parameters[V_BR].SetValue( bR );
         effect.Parameters[V_BG].SetValue( bG );
         effect.Parameters[V_BB].SetValue( bB );
         effect.Parameters[GAMMA].SetValue( gamma );
      }

      /// <summary>
      /// Neutral values are gamma 0 and 1 for every multiplier. The constructor does not set them,
      /// so every field stays 0 until this runs.
      /// </summary>
      internal void ResetAll()
      {
         gamma = 0.0f;
         sat = 1.0f;
         brite = 1.0f;
         burnR = 1.0f;
         burnG = 1.0f;
         burnB = 1.0f;
         tR = 1.0f;
         tG = 1.0f;
         tB = 1.0f;
         bR = 1.0f;
         bG = 1.0f;
         bB = 1.0f;
      }
   }
}
