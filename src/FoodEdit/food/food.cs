/*
 * Holds one food or drink item's stats and moves it to and from a binary stream through Read and
 * Write, which share one fixed field order. The copy constructor copies every field except
 * drawName. SetLevel sets the level, blends hp with a per-level factor from CharStats.levelHPFac,
 * and then reprices the item with MakePrice.
 */
using System.Text;
using CharlieWin.character;

namespace FoodEdit.food
{
    public class Food
    {
       public const int DRINK_FULL = 35;
       public const int DRINK_EMPTY = 36;
       public const int FOOD_FULL = 37;
       public const int FOOD_EMPTY = 38;

       public const int TYPE_DRINK = 0;
       public const int TYPE_FOOD = 1;

       public const int FLAGS_NONE = 0x00;
       public const int FLAGS_BOOZE = 0x01;
       public const int FLAGS_CD = 0x02;

        public StringBuilder name;
        public StringBuilder drawName;
        public int image;
        public int eatenImage;
        public int type;
        public int strength;
        public int speed;
        public int defense;
        public int anarchi;
        public int hp;
        public int mp;
        public float price;
        public int flags;
        public string desc;
        public int level;

        public Food()
        {
           desc = "";
        }

        /// <summary>
        /// The reader must be positioned at a record laid out by Write, because Read consumes
        /// fields in exactly that order.
        /// </summary>
        public Food( System.IO.BinaryReader reader )
        {
            Read( reader );
        }

        /// <summary>
        /// Copies every field except drawName, which stays null. name gets a new StringBuilder, so
        /// editing the copy's name leaves the source unchanged.
        /// </summary>
        public Food( Food food )
        {
            name = new StringBuilder( food.name.ToString() );
            level = food.level;
            image = food.image;
            eatenImage = food.eatenImage;
            type = food.type;
            strength = food.strength;
            speed = food.speed;
            defense = food.defense;
            anarchi = food.anarchi;
            hp = food.hp;
            mp = food.mp;
            price = food.price;
            desc = food.desc;
            flags = food.flags;
        }

        /// <summary>
        /// The order must match Write field for field. desc sits between anarchi and hp, so moving
        /// a line in one method without the other shifts every later value.
        /// </summary>
        public void Read( System.IO.BinaryReader reader )
        {
            name = new StringBuilder( reader.ReadString() );
            level = reader.ReadInt32();
            image = reader.ReadInt32();
            eatenImage = reader.ReadInt32();
            type = reader.ReadInt32();
            strength = reader.ReadInt32();
            speed = reader.ReadInt32();
            defense = reader.ReadInt32();
            anarchi = reader.ReadInt32();
            desc = reader.ReadString();
            hp = reader.ReadInt32();
            mp = reader.ReadInt32();
            price = reader.ReadSingle();
            flags = reader.ReadInt32();
        }

        public void Write( System.IO.BinaryWriter writer )
        {
            writer.Write( name.ToString() );
            writer.Write( level );
            writer.Write( image );
            writer.Write( eatenImage );
            writer.Write( type );
            writer.Write( strength );
            writer.Write( speed );
            writer.Write( defense );
            writer.Write( anarchi );
            writer.Write( desc );
            writer.Write( hp );
            writer.Write( mp );
            writer.Write( price );
            writer.Write( flags );
        }

        /// <summary>
        /// Weights each strength, speed, defense and anarchi point at 4, each hp point at 1/20 and
        /// each mp point at 1/10, then truncates to a multiple of 1/seg. Example with seg 4,
        /// strength 1, hp 30, mp 3: 4 + 1.5 + 0.3 = 5.8, times 4 is 23.2, truncated to 23, and 23 /
        /// 4 gives 5.75.
        /// </summary>
        internal float MakePrice( int seg)
        {
            float stats = 0.0f;
            stats += strength * 4.0f;
            stats += speed * 4;
            stats += defense * 4;
            stats += anarchi * 4;
            stats += hp / 20.0f;
            stats += mp / 10.0f;
            stats *= seg;

            int iprice = (int)stats;
            return (float)iprice / (float)seg;
        }

        internal void SetLevel( int p )
        {
           level = p;

           // level must be a valid index into levelHPFac, or the lookup throws.
           float f = CharlieWin.character.CharStats.levelHPFac[ level ];
           // The new hp is a weighted blend of five parts the old hp and one part the
           // factor-scaled hp, using integer division. Example: hp 60 with f 2.0 gives (300 + 120)
           // / 6 = 70.
           hp = (hp * 5 + (int)( f * hp )) / 6;

           // Prices come in quarter steps, and 0.01 is subtracted from them, so 14.0 becomes
           // 13.99.
           price = MakePrice( 4 ) - 0.01f;
        }
    }
}
