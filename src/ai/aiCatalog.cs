/*
 * Maps each AI definition number to one shared behaviour object, and runs a global timer that
 * switches every horde character between fleeing and fighting. A character's definition number
 * indexes catalog, so the constants and the array order must stay in step. The chosen object's
 * Update then runs with that character's own CharAI. GlobalAI.Update subtracts the frame time, so
 * it has to be called once per frame for hordeMode to change. Horde reads both hordeMode and
 * hordeFrame when it picks jobs.
 */
using CharlieWin.ai.ais;

namespace CharlieWin.ai
{
    public class AICatalog
    {
        /// <summary>
        /// Each value is the index of its behaviour in catalog. A value of 0 selects the null slot,
        /// so AIDEF_NONE has no object to call.
        /// </summary>
        public const int AIDEF_NONE = 0;
        public const int AIDEF_ZOMBIE = 1;
        public const int AIDEF_NINJA = 2;
        public const int AIDEF_DUMMY = 3;
        public const int AIDEF_FATTY = 4;
        public const int AIDEF_TEPES = 5;
        public const int AIDEF_HOCKEY = 6;
        public const int AIDEF_BABE = 7;
        public const int AIDEF_CIRCE = 8;
        public const int AIDEF_FRIENDLY = 9;
        public const int AIDEF_SASQUATCH = 10;
        public const int AIDEF_TRUCK = 11;
        public const int AIDEF_PIRATE = 12;
        public const int AIDEF_SWAT = 13;
        public const int AIDEF_BOAT = 14;
        public const int AIDEF_SPIDER = 15;
        public const int AIDEF_SNIPER = 16;
        public const int AIDEF_HORDE = 17;
        public const int AIDEF_CRAB = 18;
        public const int AIDEF_BURNING_MAN = 19;
        public const int AIDEF_RUNNING_MAN = 20;
        public const int AIDEF_GHOST = 21;
        public const int AIDEF_SUPPORT = 22;
        public const int AIDEF_NINJASNIPER = 23;
        public const int AIDEF_BABE_SNIPER = 24;
        public const int AIDEF_ZOMBIE_SPEW = 25;
        public const int AIDEF_HOCKEY_SPECIAL = 26;
        public const int AIDEF_BURNING_CLUB_MAN = 27;
        public const int AIDEF_THREE = 28;
        public const int AIDEF_POTATO = 29;

        /// <summary>
        /// Built once by the static initialiser. Each entry is a single instance shared by every
        /// character of that kind, so the objects hold no per-character fields and that state
        /// travels in the CharAI given to Update. Entry n must be the class for the constant whose
        /// value is n. A new kind means a new constant plus a matching entry appended at the end;
        /// inserting in the middle would shift every later mapping.
        /// </summary>
        public static AI[] catalog = {
                                         null,
                                         new Zombie() ,
                                         new Ninja(),
                                         new Dummy(),
                                         new Fatty() ,
                                         new Tepes() ,
                                         new Hockey() ,
                                         new Babe() ,
                                         new Circe() ,
                                         new Friendly() ,
                                         new Sasquatch() ,
                                         new Truck(),
                                         new Pirate() ,
                                         new SWAT() ,
                                         new Boat() ,
                                         new Spider() ,
                                         new Sniper() ,
                                         new Horde() ,
                                         new Crab() ,
                                         new BurningMan() ,
                                         new RunningMan() ,
                                         new Ghost() ,
                                         new Support() ,
                                         new NinjaSniper() ,
                                         new BabeSniper() ,
                                         new ZombieSpew() ,
                                         new HockeySpecial(),
                                         new BurningClubMan(),
                                         new Three()  ,
                                         new Potato()
                                     };
    }

     public class GlobalAI{
        /// <summary>
        /// hordeMode must hold only these two values, because Update flips it with 1 - hordeMode
        /// and that only toggles 0 and 1.
        /// </summary>
        public const int HORDE_FLEE = 0;
        public const int HORDE_FIGHT = 1;

         /// <summary>
         /// Seconds left before the next mode flip. Horde multiplies it into its job durations, so
         /// horde jobs tend to end around the time the mode changes.
         /// </summary>
         public static float hordeFrame;
         /// <summary>
         /// Starts at its static default of 0, which is HORDE_FLEE.
         /// </summary>
         public static int hordeMode;

         public static void Update()
         {
             // hordeFrame also starts at 0, so the first call with a positive frameTime drives it
             // negative and switches the mode to fighting straight away.
             hordeFrame -= Game1.frameTime;
             if (hordeFrame < 0)
             {
                 // Example: while fleeing with hordeFrame 0.01, a frameTime of 0.016 gives -0.006.
                 // The mode becomes 1 - 0 = 1 (fight), and a new period of 4 to 7 seconds starts.
                 hordeMode = 1 - hordeMode;
                 hordeFrame = Rand.GetRandomFloat(4, 7);

             }


         }
     }
}
