using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.chars.script;
using MonsterEdit.monsters;
using xCharEdit.Character;

namespace DataGen
{
    /// <summary>
    /// Writes character/data/&lt;key&gt;.zsx for every CharDefList key through CharDef.Write: one
    /// set of poses (a plain body of six sheet cells plus trigger parts) and one animation table
    /// shared by all, every name the code sets or compares, with the few differences the code needs
    /// between heroes and the rest.
    /// </summary>
    public static partial class Characters
    {
        const float Cell = 32f;     // Sheets: every body cell is a 32x32 block, origin at its centre

        // Body cells in draw order, back to front: cell, x, y, width, height (facing left, feet at
        // 0, up is -y). Cells: 0 head, 1 torso, 2 front arm, 3 back arm, 4 front leg, 5 back leg.
        static readonly float[][] Body =
        {
            new float[] { 5, 10, -45, 24, 90 }, new float[] { 3, 12, -150, 20, 80 },
            new float[] { 1, 0, -150, 64, 110 }, new float[] { 4, -10, -45, 24, 90 },
            new float[] { 0, 0, -235, 56, 56 }, new float[] { 2, -12, -150, 20, 80 },
        };

        // Trigger codes (xCharEdit.Triggers) that hold or anchor someone: kept in a pose's plain
        // frame. Every other trigger only fires from the pose's "!" frame.
        static readonly int[] Holds = { 7, 8, 9, 10, 60, 61, 62, 63, 66, 93, 99, 100, 104 };

        // name[<base] | "cell dx dy rot" moves and "Tcode x y rot" triggers, ';' apart. "=" keeps
        // only the listed cells. Forward is -x; a trigger aimed forward has rotation pi.
        static readonly string[] Poses =
        {
            "stand|", "breathe|1 0 3 0;0 0 5 0;2 0 4 0;3 0 4 0",
            "run1|4 -20 -5 0.5;5 20 -5 -0.5;2 15 0 -0.6;3 -15 0 0.6;1 -5 0 -0.1;0 -8 0 0",
            "run2|4 20 -5 -0.5;5 -20 -5 0.5;2 -15 0 0.6;3 15 0 -0.6;1 -5 0 -0.1;0 -8 0 0",
            "crouch|1 0 30 0;0 0 35 0;2 0 30 0.3;3 0 30 -0.3;4 -15 10 0.4;5 15 10 -0.4",
            "air|4 -15 -25 0.7;5 15 -20 -0.5;2 -10 -30 -2.4;3 10 -30 2.4",
            "windup|2 25 -5 0.9;1 5 0 0.12;0 6 0 0",
            "punch|2 -45 -35 1.57;1 -8 0 -0.15;0 -10 0 0;T0 -150 -175 3.14",
            "punch2|3 -50 -35 1.57;2 15 0 0.4;1 -8 0 -0.15;0 -10 0 0;T0 -150 -175 3.14",
            "kick|4 -50 -40 1.3;1 10 0 0.2;0 12 0 0;T1 -150 -90 3.14",
            "upper|2 -25 -70 2.8;1 -5 -5 -0.2;0 -8 -5 0;T3 -120 -230 -2.36",
            "smash|2 -45 10 0.6;3 -35 10 0.5;1 -10 10 -0.35;0 -25 15 0;T2 -140 -60 2.36",
            "hurt|1 10 0 0.25;0 22 0 0;2 12 0 -0.5;3 16 0 -0.5",
            "hurtair|1 10 -30 1;0 45 -40 0;2 10 -40 2;3 15 -40 2.2;4 -20 -40 0.8;5 -10 -35 0.6",
            "down|1 60 110 1.57;0 140 200 0;2 72 105 1.57;3 48 105 1.57;4 -35 25 1.57;5 -55 25 1.57",
            "getup|1 0 40 -0.3;0 -15 45 0;2 -10 40 0.5;3 0 40 0.3;4 -20 15 1.2;5 10 20 0",
            "block|2 -30 -20 1.1;3 -20 -25 0.9;1 5 0 0.05",
            "cast|2 -45 -45 1.9;3 -40 -40 1.7;T48 -130 -170 3.14;T14 -130 -170 3.14",
            "reach|2 -45 -30 1.57;3 -40 -25 1.57;T27 -110 -150 3.14",
            "hold|2 -45 -30 1.57;3 -40 -25 1.57;T8 -110 -60 3.14",
            "holdpunch<hold|3 -60 -40 1.57;T0 -110 -150 3.14",
            "hold93|2 -45 -30 1.57;3 -40 -25 1.57;T93 -110 -60 3.14",
            "throw|2 -50 -60 2.4;3 -45 -55 2.2;T8 -120 -120 3.14",
            "stomp|4 -30 -10 0.3;1 -5 5 -0.1;T65 -60 -20 3.14",
            "pound|4 -30 -10 0.3;1 -5 5 -0.1;T106 -60 -20 3.14",
            "stomped<down|T66 -110 0 0", "downhold<down|T104 -40 -80 0",
            "barge|1 -15 5 -0.35;0 -30 10 0;2 -35 -10 1.2;3 -25 -5 1;T22 -110 -150 3.14",
            "airkick<air|4 -55 -50 1.4;T1 -140 -100 2.8", "airpunch<air|2 -45 -40 1.57;T0 -140 -170 3.14",
            "wave|2 -10 -80 2.9", "cheer|2 -10 -80 2.9;3 10 -80 -2.9", "shrug|2 -25 -20 -1.2;3 25 -20 1.2",
            "swing|2 -50 -50 2.2;1 -10 0 -0.2;T6 -120 -160 3.14",
            "totem|2 -50 -50 2.2;1 -10 0 -0.2;T84 -120 -160 3.14",
            "chop<hurt|T13 0 -235 0", "armoff<hurt|T57 -12 -150 0", "burst<hurt|T71 0 -150 0;T70 0 -235 0;T69 -12 -150 0",
            "bitrun1<run1|T100 10 -240 0", "bitrun2<run2|T100 10 -240 0",
            "carry|2 -20 -70 2.8;3 20 -70 -2.8;T60 0 -250 0", "robo|2 -20 -70 2.8;3 20 -70 -2.8;T63 0 -250 0",
            "headonly|=0 0 235 0", "armonly|=2 12 150 0",
        };

        // Guns: one pose each, the arm held out with the weapon's shot trigger.
        static readonly int[] Guns = { 30, 31, 32, 33, 91, 92 };

        // Keyframes "pose[!] duration[~][|command...]", ', ' apart. "!" fires the pose's triggers,
        // "~" blends into the next key. Commands are script lines (ScriptCommandParser words).
        static readonly string[] Templates =
        {
            "STAND=stand 12~, breathe 12~", "RUN=run1 5~, stand 3~, run2 5~, stand 3~", "AIR=air 10",
            "FALL=hurtair 10", "JMID=hurtair 4~, air 4", "JUMP=crouch 2|joyjump|setanim fly",
            "LAND=crouch 3, stand 1|setanim idle", "HIT=hurt 9, stand 2|setanim idle",
            "HITLAND=down 10, down 8|deathcheck, getup 6, stand 1|setanim idle",
            "DIE=hurt 6, down 10|killme", "DEATH=down 2|deathcheck, down 40", "DEAD=down 30",
            "EXE=chop! 0, down 2|deathcheck, down 40", "SPLODE=burst! 0, down 2|deathcheck, down 40",
            "ARMCHOP=armoff! 0, down 2|deathcheck, down 40", "STOMPED=stomped 2|deathcheck, stomped 40",
            "ACT=crouch 6~, stand 16~, stand 2|setanim idle", "PICKUP=crouch 6~, stand 2|setanim idle",
            "WAVE=wave 6~, stand 4~, wave 6~, stand 4|setanim idle", "CHEER=cheer 12~, stand 4|setanim idle",
            "SHRUG=shrug 12~, stand 4|setanim idle", "BLOCK=block 10", "BLOCKABS=block 6, block 2|setanim idle",
            "PUNCH=windup 8|play swing, punch! 0, punch 6, stand 6|setanim idle",
            "KICK=windup 10|play swing, kick! 0, kick 8, stand 6|setanim idle",
            "SMASH=crouch 8, smash! 0, smash 10, stand 6|setanim idle",
            // X: punch, punch, kick; Y after either punch (or alone, UPPER) launches.
            "COMBO=windup 2|play swing, punch! 0, punch 4|setatkgoto 4|setstronggoto 12, punch 4|setanim idle, " +
                "windup 2|play swing, punch2! 0, punch2 4|setatkgoto 8|setstronggoto 12, punch2 4|setanim idle, " +
                "windup 3|play swing, kick! 0, kick 6, stand 4|setanim idle, " +
                "crouch 3|play swing, upper! 0, upper 6, stand 4|setanim idle",
            "UPPER=crouch 4|play swing, upper! 0, upper 8, stand 4|setanim idle",
            "CAST=cast 6, cast! 0, cast 10, stand 2|setanim idle",
            "FATK=air 1, airkick! 0, airkick 8, air 1|setanim fly",
            "FPUNCH=air 1, airpunch! 0, airpunch 4|setatkgoto 0, air 2|setanim fly",
            "FGRAB=reach 1, reach! 0, reach 6, air 1|setanim fly",
            "GRABS=reach 3, reach! 0, reach 6, stand 2|setanim idle", "HOLD=hold 30, hold 30",
            "GRABATK=hold 2, holdpunch! 0, holdpunch 5, hold 2|setanim grab",
            "GTHROW=hold 3, throw 3|grabthrow, stand 6|setanim idle",
            "GRABBEDHIT=hurtair 6|setanim jhitgrabbed", "SOARHIT=hurtair 6|setanim soar",
            "SWING=windup 3|play swing, swing! 0, swing 6, stand 4|setanim idle",
            "BARGE=crouch 2, barge! 0, barge 10, stand 4|setanim idle", "DASH=barge 10",
            "STOMP=crouch 3, stomp! 0, stomp 8, stand 4|setanim idle", "POUND=pound 6, pound! 0, pound 6",
            "DOWNHOLD=downhold 10", "BITTEN=bitrun1 2|setanim bittenrun", "BITRUN=bitrun1 5, bitrun2 5",
            "CARRY=carry 10", "BEASTMORPH=carry 10, carry 10|setanim beast", "ROBO=robo 10",
            "ROBOMORPH=robo 10, robo 10|setanim robostomp", "HEARTRIP=hold93 6, hold93 2|heartrip",
            "DEFIB=getup 3|rightfibwait, getup 3|leftfibwait, getup 1|defibwait, getup 6|ifdefibbinggoto 0, stand 2|setanim idle",
            "PADDLED=down 6|deathcheck, getup 6, stand 1|setanim idle",
            "EXPLODE=hurt 6, hurt 6|setanim explode2", "DESPAWN=crouch 6, crouch 2|killme",
            "TOTEM=windup 4, totem! 0, swing 6, stand 2|setanim idle",
            "CHARGEEND=crouch 2, upper! 0, upper 8, stand 4|setanim idle",
            "CHARGEBATTER=airkick! 0, airkick 10, air 2|setanim fly", "HEAD=headonly 10", "ARM=armonly 10",
            "PROP=stand 30",
            // The church killer takes up the scythe and strikes once (ChurchKiller mode 1 waits on it).
            "SCYTHE=crouch 6|grabscythe, windup 8|play swing, swing 6|strikescythe, stand 4|setanim rageidle",
            // Tepes carries Circe off in "sads" (TepesCirceHurtSads ends once he is high above);
            // One turns into Three, the boss OneMode fights, in "activate".
            "SADS=stand 6, stand 2|setjump 4500, air 20|setjump 4500, air 40", "GOTHREE=stand 6, stand 2|gothree",
        };

        // Template, then the names that use it (the first two, idle and run, take slots 0 and 1).
        // Names no line gives are one-shots (ACT). Sources: SetAnimation/CheckAnim/animName tests
        // in src (character, particles, ai, player, map, specialModes) and CharAnim's renames.
        static readonly string[] Table =
        {
            "STAND idle idlea idlec idled idleg idlem idler idles idlew idlex mapidle hostinit phone surf cartidle " +
                "caridle broomidle rbroomidle broom cart car truck xbow xbowfront saw mstompidle chargeup slamdance " +
                "stunned sit sit1 sit2 sit3 sit4 lsit sads sadsit sadstand stand standonly standrock rockidle " +
                "rageidle gitidle eidle skate skateboard skatecrouch skategrind hover hoverg hoverin hovstart tambo " +
                "strum strum1 strum2 sstrum1 sstrum2 git bass snare tom svox1 svox2 svox3 evox1 evox2 evox3 vox1 vox2 " +
                "estrum etrump talk ghost wires wireson church altar beaten torture sacrificed cross intro " +
                "tunnellook secrets sign clouds cont pick murder murdera rage scythe defibbed",
            "RUN run runa runc rund rung runm runr runs runw runx sprint sprinta sprintc sprintd sprintg sprintm " +
                "sprintr sprints sprintw sprintx maprun escape ragerun irun grun hurtrun rockwalk controlsmove drift",
            "AIR fly flya flyc flyd flyg flym flyr flys flyw flyx surffly cartfly carfly soar spring xbowfly xbowin " +
                "hanged chargefly flung vanfly skatefly skatejump skatepiped skatepipeu skatepipevert skatepipeflip " +
                "skatepipeflipd skateup ride robotop biteride voxride barrow wallspiked fsploded heartripped pop " +
                "signfall chairfall crossfall bounce",
            "FALL jhit jfall jhitgrabbed jmidgrabbed jfallgrabbed jdecapgrabbed", "JMID jmid",
            "JUMP jump jumpa jumpc jumpg jumpm jumps jumpw jumpx sitjump cartjump",
            "LAND land landa landc landd landg landm landr lands landw landx cartland surfland specialland jgrabland slamland",
            "HIT hit zaphit carthit carhit surfhit broomhit rbroomhit xbowhit skatehit sadhit tambohit hurt hurtup",
            "HITLAND hitland", "SCYTHE rage2", "DIE die broomdie gitdie sacdie stabdie",
            "DEATH zapped bludged skinless guts drained brainsmash fsplodedland heartripland popland",
            "EXE exe", "SPLODE sploded", "ARMCHOP armchop", "STOMPED stomped", "DEAD explode2", "EXPLODE explode",
            "BLOCK block blockw", "BLOCKABS blockabs blockwabs", "PUNCH attack", "KICK strong",
            "SMASH special nuclear hoverspecial hovernuclear", "FATK fatk fatka fatkc fatkw fatkx",
            "FPUNCH fpunch", "FGRAB fgrab", "GRABS grabs", "HOLD grab grabrun jgrab jgrabhit piledriver",
            "GRABATK grabatk", "GTHROW gthrow", "GRABBEDHIT jgrabbedhit", "SOARHIT soarhit",
            "SWING attacka attackc attackd attackw attackx surfatk carattack broomatk rbroomatk rideatk robotopatk " +
                "xbowatk hoveratk hovergatk standatk counteratk witchattack slamspecial strike slam grabslice acid",
            "GUN30 shoot shootm", "GUN31 smg assault", "GUN32 shotty", "GUN33 rpg", "GUN91 flamethrower",
            "GUN92 glauncher", "BARGE barge carram", "DASH chargex chargexf", "STOMP stomp mstomp mstompend leech",
            "POUND grabstomp grabstompw", "DOWNHOLD grabbedstomped", "BITTEN bitten", "BITRUN bittenrun",
            "CARRY hostidle hostrun beast", "BEASTMORPH beastmorph", "ROBO robostomp", "ROBOMORPH robomorph",
            "LAND roboend beastend", "HEARTRIP heartrip", "DEFIB defib", "PADDLED paddled", "DESPAWN despawn",
            "TOTEM totem", "CHARGEEND chargeend", "CHARGEBATTER chargebatter", "HEAD head", "ARM arm",
            "WAVE wave", "CHEER hooray", "SHRUG shrug", "PICKUP pickupc pickupd pickupg pickups pickupw pickupx",
            "ACT activate alium altarrise phoneout tortureno bare bareout beatenend bite braineat buy cargetin cartgetin cartstart cartyell " +
                "circe clothes crash devour drink drop dropspawn eat emerge emerge2 estart " +
                "factivate fdeactivate firespawn food foodonly freak freakcrash freakscram freakup gas gasp getout " +
                "getup gitback gitonly gitout gitstart gurg hat heal hugs hurtcrash ink inked keypuke leashthrow " +
                "leashthrowend leashthrowin marisoloo marisolring megive meknee pad ping puke rockaghast " +
                "rockexe rockmad rockpoint rocksad roll sacgutted sacrifice sacstabbed sadactivate sawkey " +
                "sitactivate sithappy skatekick spawn spaz standgrab switch tepes transform trip turnno turnno2 " +
                "tvmove vic waterspawn yeah broomgetin",
        };

        // What only some defs may have, because the code reads a def's abilities from the names it
        // holds (CharAnim.CheckAnimCaps, Character.Init): heroes drive, ride brooms, block and grab;
        // the executions and gory deaths are for the rest (a hero must go down in "hitland" to be
        // revived). Nobody has "stompled" (Damage keeps such a def above 1 hp), "init" (doubles a
        // monster's hp) or the AI counter stance.
        const string HeroOnly = "caridle carfly carhit carattack carram cargetin broom broomidle broomatk broomhit " +
            "broomgetin broomdie rbroomidle rbroomatk rbroomhit block blockw grabs";
        const string OthersOnly = "skinless zapped guts exe armchop brainsmash braineat stomped sploded bludged " +
            "wallspiked drained fsploded fsplodedland heartripped heartripland";
        const string Nobody = "stompled stompledend init counteridle counterrun";
        // Heroes fight with the X/Y combo and cast their spell as "special": trigger 48 runs its
        // OneShotMagic, 14 its ContinuousMagic.
        static readonly Dictionary<string, string> HeroTable = new Dictionary<string, string>
        {
            { "attack", "COMBO" }, { "strong", "UPPER" }, { "special", "CAST" },
        };
        // Defs whose animation of that name does what a special mode waits for.
        static readonly Dictionary<string, string> DefTable = new Dictionary<string, string>
        {
            { "tepes sads", "SADS" }, { "one activate", "GOTHREE" },
        };
        // Shop and door actors pick animations by index (GameMap.cs:408, PlayerSell.cs:118-291).
        static readonly string[] PropKeys = { "racks", "props" };
        const int PropSlots = 130;

        static List<Frame> frames = new List<Frame>();
        static Dictionary<string, int> frameOf = new Dictionary<string, int>();
        static Dictionary<string, string> templates = new Dictionary<string, string>();

        public static void Write()
        {
            ScriptCommandParser.Init();
            BuildFrames();
            foreach (string t in Templates)
                templates[t.Substring(0, t.IndexOf('='))] = t.Substring(t.IndexOf('=') + 1);
            foreach (int g in Guns)
                templates["GUN" + g] = "stand 2, gun" + g + "! 0, gun" + g + " 6, stand 2|setanim idle";
            Dictionary<string, string> tex = MonsterTextures();
            foreach (KeyValuePair<string, int> def in new CharDefList().list)
            {
                string key = def.Key;
                bool hero = def.Value < 5;
                var names = new List<string>();
                var anims = new List<Animation>();
                if (Array.IndexOf(PropKeys, key) > -1)
                    for (int i = 0; i < PropSlots; i++)
                        Add(names, anims, i == 0 ? "idle" : i == 1 ? "clothes_rack" : i == 2 ? "hat_rack" : i == 3 ? "gloves_rack" : "prop" + i, i == 0 ? "STAND" : "PROP");
                string[] left = (Nobody + " " + (hero ? OthersOnly : HeroOnly)).Split(' ');
                foreach (string row in Table)
                {
                    string[] w = row.Split(' ');
                    for (int i = 1; i < w.Length; i++)
                        if (!left.Contains(w[i]))
                            Add(names, anims, w[i], hero && HeroTable.ContainsKey(w[i]) ? HeroTable[w[i]] : DefTable.ContainsKey(key + " " + w[i]) ? DefTable[key + " " + w[i]] : w[0]);
                }
                string texName = tex.ContainsKey(key) ? tex[key] : Sheets.Textures.ContainsKey(key) ? key : "sprites";
                // Dropped clothes are drawn on the racks' frames 40-82 (Loot.cs, InvLoot.cs): the
                // stand pose fills those past the poses.
                List<Frame> own = key == "racks" ? frames.Concat(Enumerable.Repeat(frames[frameOf["stand"]], Math.Max(0, 83 - frames.Count))).ToList() : frames;
                using (BinaryWriter w = Program.Create("character/data/" + key + ".zsx"))
                    new CharDef(texName, anims.ToArray(), own.ToArray()).Write(w);
            }
        }

        static void Add(List<string> names, List<Animation> anims, string name, string template)
        {
            if (names.Contains(name))
                return;
            names.Add(name);
            var keys = new List<KeyFrame>();
            foreach (string k in templates[template].Split(", "))
            {
                string[] c = k.Split('|');
                string[] p = c[0].Split(' ');
                var key = new KeyFrame { frameRef = frameOf[p[0]], lerp = p[1].EndsWith("~") };
                key.duration = int.Parse(p[1].TrimEnd('~'));
                key.scriptCommand = new ScriptCommand[c.Length - 1];
                for (int i = 1; i < c.Length; i++)
                {
                    key.scriptCommand[i - 1] = ScriptCommandParser.ParseString(c[i]);
                    if (ScriptCommandParser.command[key.scriptCommand[i - 1].command].text != c[i].Split(' ')[0])
                        throw new Exception("script line parses as another command: " + c[i]);
                }
                keys.Add(key);
            }
            anims.Add(new Animation { name = name, keyFrame = keys.ToArray() });
        }
    }
}
