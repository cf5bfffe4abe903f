// Writes blank placeholder content (single-colour textures, a block font, pass-through effects,
// silent XACT audio) in MonoGame 3.8 DesktopGL runtime formats into src/Content.
//   dotnet run --project tools/ContentGen [-- <output dir>]      (default: <repo>/src/Content)
// Output is byte-identical on every run and machine: no timestamps, little-endian throughout.
using System.Text;

static class ContentGen
{
    // ---------------------------------------------------------------- lists

    const uint White = 0xFFFFFF;

    // Textures: content name, width, height, colour 0xRRGGBB (opaque). A single-colour texture
    // draws the same under any source rectangle (sampling clamps at the edge), so sizes stay small.
    // White for anything the code tints; plain colours for logos and backdrops.
    static readonly List<(string Name, int W, int H, uint Rgb)> Textures = new List<(string, int, int, uint)>
    {
        ("gfx/1x1", 1, 1, White),
        ("gfx/skalogo", 64, 64, 0xE07828),    // Loader.Draw, 0-3 s
        ("gfx/trrlogo", 64, 64, 0x8C3CA0),    // Loader.Draw, 3-6 s
        ("gfx/mslogo", 64, 64, 0x3CA03C),
        ("gfx/esrb", 64, 64, 0x5A5A5A),
        ("gfx/gamepad", 64, 64, White),
        ("gfx/text", 64, 64, White),
        ("gfx/glow", 64, 64, White),
        ("gfx/skulls", 64, 64, White),
        ("gfx/stares", 64, 64, White),
        ("gfx/attribs", 64, 64, White),
        ("gfx/gifsplode", 64, 64, White),
        ("gfx/worldback", 256, 256, 0x285A3C), // drawn at its own size (GameWorldMap.cs)
        ("gfx/credits_good", 64, 64, 0x323232), // EndGame.cs
        ("gfx/credits_bad", 64, 64, 0x323232),
        ("gfx/scene/sky", 64, 64, 0x1E2846),   // SceneMgr: menu background pictures (scene/data/city.zcx)
        ("gfx/scene/city", 64, 64, 0x3C3C46),
    }
    .Concat(Enumerable.Range(1, 7).Select(i => ($"gfx/upsell/upsell{i}", 64, 64, 0x3C3C5AU)))    // Upsell.cs: TOTAL_IMAGES 7, i+1
    .Concat(Enumerable.Range(0, 7).Select(i => ($"gfx/mapback/mapback{i}", 64, 64, 0x46506EU))) // MapBack.cs: TOTAL 7
    .ToList();

    // Sprite sheets named by gfx/master.zcm, one line each, (content name, width, height): white,
    // but for the map art, grey so that the white characters stand out on it.
    static readonly (string Name, int W, int H)[] Sheets =
    {
        ("gfx/sprites", 64, 64), ("gfx/charlie", 64, 64), ("gfx/lester", 64, 64), ("gfx/tommy", 64, 64), ("gfx/rex", 64, 64), ("gfx/kelly", 64, 64),
        ("gfx/goobones", 64, 64), ("gfx/blackbones", 64, 64), ("gfx/items", 64, 64), ("gfx/miscitems", 64, 64), ("gfx/food", 64, 64),
        ("gfx/smashbits", 64, 64), ("gfx/squiddlus", 64, 64), ("gfx/moat", 64, 64),
        ("gfx/rcharlie", 64, 64), ("gfx/rlester", 64, 64), ("gfx/rtommy", 64, 64), ("gfx/rrex", 64, 64), ("gfx/rkelly", 64, 64),
        ("gfx/dcharlie", 64, 64), ("gfx/dlester", 64, 64), ("gfx/dtommy", 64, 64), ("gfx/drex", 64, 64), ("gfx/dkelly", 64, 64),
        ("gfx/mcharlie", 64, 64), ("gfx/mlester", 64, 64), ("gfx/mtommy", 64, 64), ("gfx/mrex", 64, 64), ("gfx/mkelly", 64, 64),
        ("gfx/weapons", 64, 64), ("gfx/weapongore", 64, 64), ("gfx/smashables", 64, 64), ("gfx/smashables2", 64, 64),
        ("gfx/clouds", 256, 128), ("gfx/cmlogo", 256, 128), ("gfx/worldmap", 256, 256), ("gfx/toast", 128, 128),
        ("gfx/clothes_whiteshirt", 64, 64), ("gfx/clothes_jacket", 64, 64), ("gfx/hat_beanie", 64, 64), ("gfx/gloves_biker", 64, 64), ("gfx/shoes_sneakers", 64, 64),
        ("gfx/hat_charliehair", 64, 64), ("gfx/hat_lesterhair", 64, 64), ("gfx/hat_kellyhair", 64, 64),
        ("gfx/hat_rcharliehair", 64, 64), ("gfx/hat_rlesterhair", 64, 64), ("gfx/hat_rkellyhair", 64, 64),
        ("gfx/hat_dcharliehair", 64, 64), ("gfx/hat_dlesterhair", 64, 64), ("gfx/hat_dkellyhair", 64, 64),
        ("gfx/hat_mcharliehair", 64, 64), ("gfx/hat_mlesterhair", 64, 64), ("gfx/hat_mkellyhair", 64, 64),
        ("gfx/tattoo_belly", 64, 64), ("gfx/tattoo_bellyflip", 64, 64), ("gfx/tattoo_back", 64, 64), ("gfx/tattoo_chest", 64, 64),
        ("gfx/tattoo_upperarm", 64, 64), ("gfx/tattoo_elbow", 64, 64), ("gfx/tattoo_wrist", 64, 64), ("gfx/tattoo_fist", 64, 64),
        ("gfx/zombie", 64, 64), ("gfx/zombie2", 64, 64), ("gfx/ninja", 64, 64), ("gfx/fatty", 64, 64), ("gfx/potato", 64, 64),
        ("gfx/tepes", 64, 64), ("gfx/circe", 64, 64), ("gfx/inker", 64, 64), ("gfx/bartender", 64, 64), ("gfx/paramedic", 64, 64),
        ("gfx/racks", 64, 64), ("gfx/punktroll", 64, 64), ("gfx/imp", 64, 64), ("gfx/goliath", 64, 64), ("gfx/sasquatch", 64, 64),
        ("gfx/mapfloor", 256, 128), ("gfx/mapprops", 128, 128),
    };

    // Effects: content name, float parameters the code sets (Parameters["x"].SetValue(float)).
    static readonly (string Name, string Floats)[] Effects =
    {
        ("fx/toast", "sat burn brite a"),                                    // BossToast.cs
        ("fx/tshirt", "tR tG tB bR bG bB contrast brite alpha"),             // BossToast.cs
        ("fx/tint", "r g b"),                                                // TintDraw.cs
        ("fx/solid", "r g"),                                                 // DrawMgr.cs
        ("fx/burst", "val centerX centerY"),                                 // Game1.cs
        ("fx/burstblast", "val centerX centerY alpha"),                      // Game1.cs
        ("fx/bloomtint", "tint r g b a"),                                    // Map.cs
        ("fx/agua", "delta"),                                                // AguaDraw.cs
        ("fx/main", "sat brite burnR burnG burnB tR tG tB bR bG bB gamma"),  // MapFX.Prepare
        ("fx/motionblur", ""),                                               // MotionBlur.cs (Textures[1] set by the game)
        ("fx/worldmap", ""),                                                 // GameWorldMap.cs
    };

    // XACT global settings (sfxproj4.xgs). Index 0 Global, 1 Default, 2 Music as in XACT projects.
    static readonly string[] Categories =
        W("Global Default Music Freak FallBaby Chant track_vox track_git track_bass track_drums track_tambo");
    static readonly string[] GlobalVariables = W("AuxFilter Filter"); // Sound.cs, Music.cs; 0..100

    // Cues the code names. fx: literal Sound.PlaySnd(FX, "...") names, SoundPre names (Sound.Init),
    // "gitprog"+(1..6) (BurgerMake.cs), Skate.SKATE_JUMP.
    const string FxCues =
        "assault auto bass bighit blackheart block bomb boom brainlaser brainsplode burned buy carcrash " +
        "carcrash2 cardrive cartjump cartland chainidle charliechant charliecreep chunk churchcome " +
        "churchdestroy churchkill churchtakeme counter crash3 crimeface cross crunch crush defib derpsong " +
        "dozercrank dryfire elec explode fade fire flame flare freak freakfx ghost gitsqueal gitthump glass " +
        "glassfall guestshow guts hellvox hit holy ink land launch levup moatwood nail oldiecreep oldjail " +
        "phonecam phoneclick phonepop pickup pistol poison poisongas poweroff poweron rifle saw scream " +
        "shotty skateland skinless snap spirit5 spiritbuild splash splat splish splish2 spray swing sword1 " +
        "teamhost throw thud thunder thunder2 wear windblast wood yell zapped zbomb zcharge zelem zexplode " +
        "paddle defib carcrash burn acid poison skategrind skate cart followsup levup chime steam creak " +
        "chopper spray dozerdrive sawloop flies coaster slash1 elec fblock " +
        "gitprog1 gitprog2 gitprog3 gitprog4 gitprog5 gitprog6 skatejump";
    // vox: literal Sound.PlaySnd(Vox, "...") names; the monster families among them are completed
    // over the seven MonsterDef voice slots (sndJab ... sndScream come from monster data).
    static readonly string[] VoxCues =
        Cross("frost hice ice lfrost lskeleton lzom skeleton tice", "jab fierce hit growl laugh die scream")
        .Concat(W("dudehelp dudescream fallbaby octoscream onelaugh spiritdie")).ToArray();
    // track: GuitarMgr.Init, soloCatalog name + "_" + stem.
    static readonly string[] TrackCues = Cross("hum letter guest", "_crowd _tambo _vox _bass _git _drums");
    // music: Music.library, all 40 tracks.
    const string MusicCues =
        "crowd menu metal rain rap boss stomp credits beeps dnb techno cem cheese beats pirates funka drone " +
        "drips wrack tribe djshow rainsmash dob epic raindrone trips choir mood malls worldmap hotelsong " +
        "haunt thrumb agua mermaidsong fortress murderin back today oldie";

    // Sound banks: file name = bank name, streaming wave bank?, wave bank the cues play from, cues.
    // MonoGame 3.8.3 DesktopGL cannot play from a streaming wave bank (WaveBank.PlatformCreateStream
    // throws NotImplementedException), so the music cues play the silent wave of the in-memory "fx"
    // bank; music.xwb exists only because Music.Init opens it.
    static readonly (string Name, bool Streaming, string PlaysFrom, string[] Cues)[] Banks =
    {
        ("fx", false, "fx", W(FxCues)),
        ("vox", false, "vox", VoxCues),
        ("track", false, "track", TrackCues),
        ("music", true, "fx", W(MusicCues)),  // Music.cs: new WaveBank(engine, path, 0, 4)
    };

    static string CategoryOf(string cue, string bank)
    {
        if (bank == "music") return "Music";
        if (cue is "freak" or "freakfx") return "Freak";
        if (cue == "fallbaby") return "FallBaby";
        if (cue == "charliechant") return "Chant";
        if (bank == "track" && !cue.EndsWith("_crowd")) return "track" + cue[cue.LastIndexOf('_')..];
        return "Default";
    }

    const int Rate = 22050, Samples = Rate / 10; // silent PCM: 0.1 s, 16-bit mono

    // ---------------------------------------------------------------- main

    static int Main(string[] args)
    {
        string outDir = args.Length > 0 ? args[0] : Path.Combine(FindRepo(), "src", "Content");
        int files = 0;
        void Save(string rel, byte[] data)
        {
            string path = Path.Combine(outDir, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            files++;
        }

        foreach (var t in Textures.Concat(Sheets.Select(s => (s.Name, s.W, s.H, Rgb: s.Name.StartsWith("gfx/map") ? 0x606878u : White))))
            Save(t.Name + ".xnb", Xnb(new[] { Texture2DReader }, w => { w.Write7BitEncodedInt(1); Texture(w, t.W, t.H, t.Rgb); }));
        Save("fonts/Arial.xnb", Font());
        Save("SpriteFont1_JPN.xnb", Font()); // Loader.cs, Japanese UI culture only; unknown glyphs draw as '?'

        foreach (var e in Effects)
        {
            byte[] mgfx = Mgfx(Path.GetFileName(e.Name), W(e.Floats));
            Save(e.Name + ".xnb", Xnb(new[] { "Microsoft.Xna.Framework.Content.EffectReader" + XnaGraphics },
                w => { w.Write7BitEncodedInt(1); w.Write(mgfx.Length); w.Write(mgfx); }));
        }
        Save("sfx/sfxproj4.xgs", Xgs());
        foreach (var b in Banks)
        {
            Save($"sfx/{b.Name}.xwb", Xwb(b.Name, b.Streaming));
            Save($"sfx/{b.Name}.xsb", Xsb(b.Name, b.PlaysFrom, b.Cues.Distinct().ToArray()));
        }
        Console.WriteLine($"ContentGen: wrote {files} files to {Path.GetFullPath(outDir)}");
        return 0;
    }

    static string FindRepo()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "CharlieWin.csproj")))
                    return d.FullName;
        throw new DirectoryNotFoundException("CharlieWin.csproj not found above the current folder; pass the output folder.");
    }

    static string[] W(string s) => s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    static string[] Cross(string a, string b) => W(a).SelectMany(x => W(b).Select(y => x + y)).ToArray();

    static byte[] Build(Action<BinaryWriter> write)
    {
        var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms, Encoding.UTF8, true)) write(w);
        return ms.ToArray();
    }

    static void Patch(BinaryWriter w, long at, uint value)
    {
        long here = w.BaseStream.Position;
        w.BaseStream.Position = at;
        w.Write(value);
        w.BaseStream.Position = here;
    }

    static void Pad(BinaryWriter w, string s, int size) // fixed-size, zero-padded name
    {
        var b = new byte[size];
        Encoding.UTF8.GetBytes(s, 0, s.Length, b, 0);
        w.Write(b);
    }

    // ---------------------------------------------------------------- XNB (ContentManager.ReadAsset)

    const string XnaGraphics = ", Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
    const string XnaFramework = ", Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
    const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader" + XnaGraphics;
    const string Mscorlib = ", mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
    static string ListReader(string type) => $"Microsoft.Xna.Framework.Content.ListReader`1[[{type}]]";

    // "XNB", platform 'd' (DesktopGL), version 5, flags 0 (uncompressed), Int32 file size,
    // 7-bit reader count + (reader name, Int32 version), 7-bit shared resource count, primary object.
    static byte[] Xnb(string[] readers, Action<BinaryWriter> body) => Build(w =>
    {
        w.Write("XNBd"u8);
        w.Write((byte)5);
        w.Write((byte)0);
        w.Write(0);
        w.Write7BitEncodedInt(readers.Length);
        foreach (var r in readers) { w.Write(r); w.Write(0); }
        w.Write7BitEncodedInt(0);
        body(w);
        Patch(w, 6, (uint)w.BaseStream.Length);
    });

    // Texture2DReader: Int32 SurfaceFormat (0 = Color), UInt32 width, height, Int32 levels,
    // per level Int32 size + RGBA bytes (premultiplied; opaque here).
    static void Texture(BinaryWriter w, int width, int height, uint rgb) =>
        Texture(w, width, height, (x, y) => rgb | 0xFF000000u);

    static void Texture(BinaryWriter w, int width, int height, Func<int, int, uint> argb)
    {
        w.Write(0);
        w.Write(width);
        w.Write(height);
        w.Write(1);
        w.Write(width * height * 4);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                uint c = argb(x, y);
                w.Write((byte)(c >> 16)); w.Write((byte)(c >> 8)); w.Write((byte)c); w.Write((byte)(c >> 24));
            }
    }

    // SpriteFontReader: Texture2D, List<Rectangle> glyph bounds, List<Rectangle> cropping,
    // List<char>, Int32 line spacing, Single spacing, List<Vector3> kerning, Boolean + char default.
    // Every glyph is a white block in an 8x16 cell (lowercase shorter, space empty); advance 8 px.
    static byte[] Font()
    {
        var chars = Enumerable.Range(32, 95).Concat(Enumerable.Range(160, 96)).Select(i => (char)i).ToArray();
        const int cellW = 8, cellH = 16, perRow = 16, blockW = 6, lineSpacing = 16;
        int rows = (chars.Length + perRow - 1) / perRow;
        int Top(char c) => char.IsLower(c) ? 6 : 2;
        Rectangle Bounds(int i) => new(i % perRow * cellW, i / perRow * cellH, blockW, cellH - 2 - Top(chars[i]));
        bool Inked(int x, int y)
        {
            int i = y / cellH * perRow + x / cellW;
            if (i >= chars.Length || chars[i] == ' ' || chars[i] == '\u00A0') return false;
            var r = Bounds(i);
            return x >= r.X && x < r.X + r.W && y >= r.Y && y < r.Y + r.H;
        }
        string[] readers =
        {
            "Microsoft.Xna.Framework.Content.SpriteFontReader" + XnaGraphics, Texture2DReader,
            ListReader("Microsoft.Xna.Framework.Rectangle" + XnaFramework), "Microsoft.Xna.Framework.Content.RectangleReader" + XnaFramework,
            ListReader("System.Char" + Mscorlib), "Microsoft.Xna.Framework.Content.CharReader" + XnaFramework,
            ListReader("Microsoft.Xna.Framework.Vector3" + XnaFramework), "Microsoft.Xna.Framework.Content.Vector3Reader" + XnaFramework,
        };
        return Xnb(readers, w =>
        {
            w.Write7BitEncodedInt(1);
            w.Write7BitEncodedInt(2);
            Texture(w, perRow * cellW, rows * cellH, (x, y) => Inked(x, y) ? 0xFFFFFFFFu : 0u);
            w.Write7BitEncodedInt(3);
            w.Write(chars.Length);
            for (int i = 0; i < chars.Length; i++) Bounds(i).Write(w);
            w.Write7BitEncodedInt(3);
            w.Write(chars.Length);
            for (int i = 0; i < chars.Length; i++) new Rectangle(0, Top(chars[i]), blockW, Bounds(i).H).Write(w);
            w.Write7BitEncodedInt(5);
            w.Write(chars.Length);
            foreach (var c in chars) w.Write(c);
            w.Write(lineSpacing);
            w.Write(0f);
            w.Write7BitEncodedInt(7);
            w.Write(chars.Length);
            foreach (var c in chars) { w.Write(1f); w.Write((float)blockW); w.Write(1f); }
            w.Write(true);
            w.Write('?');
        });
    }

    record struct Rectangle(int X, int Y, int W, int H)
    {
        public void Write(BinaryWriter w) { w.Write(X); w.Write(Y); w.Write(W); w.Write(H); }
    }

    // ---------------------------------------------------------------- MGFX (Effect.ReadEffect, v10, OpenGL)

    // Same fragment shader as MonoGame's own SpriteEffect (texture sample x vertex colour), reading
    // the varyings of SpriteBatch's vertex shader. The effect has no vertex shader (index -1), as
    // XNA sprite effects do: SpriteBatch applies its own pass (MatrixTransform, posFixup) first and
    // EffectPass.Apply keeps the bound vertex shader when the pass has none.
    const string PixelShader =
        "#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n\n" +
        "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n\n" +
        "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

    static byte[] Mgfx(string name, string[] floats)
    {
        byte[] body = Build(w =>
        {
            w.Write(0);                         // constant buffers
            w.Write(1);                         // shaders
            w.Write(false);                     // pixel shader
            byte[] glsl = Encoding.ASCII.GetBytes(PixelShader);
            w.Write(glsl.Length);
            w.Write(glsl);
            w.Write((byte)1);                   // samplers: Sampler2D, texture slot 0, sampler slot 0,
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
            w.Write(false);                     // no sampler state
            w.Write("ps_s0");
            w.Write((byte)floats.Length);       // parameter index of "Texture"
            w.Write((byte)0);                   // constant buffer refs
            w.Write((byte)0);                   // attributes
            w.Write(floats.Length + 1);         // parameters
            foreach (var f in floats)
            {
                Parameter(w, 0, 3, f, 1, 1);    // Scalar, Single
                w.Write(0f);
            }
            Parameter(w, 3, 7, "Texture", 0, 0); // Object, Texture2D
            w.Write(1);                         // techniques
            w.Write(name);
            w.Write(0);                         // annotations
            w.Write(1);                         // passes
            w.Write("");
            w.Write(0);
            w.Write(-1);                        // vertex shader: none
            w.Write(0);                         // pixel shader 0
            w.Write(false); w.Write(false); w.Write(false); // blend, depth, rasterizer states
            w.Write("MGFX"u8);                  // tail check
        });
        uint key = 2166136261;                  // FNV-1a: the per-device effect cache key
        foreach (byte b in body) key = (key ^ b) * 16777619;
        return Build(w => { w.Write("MGFX"u8); w.Write((byte)10); w.Write((byte)0); w.Write(key); w.Write(body); });
    }

    static void Parameter(BinaryWriter w, byte cls, byte type, string name, byte rows, byte cols)
    {
        w.Write(cls); w.Write(type); w.Write(name); w.Write("");
        w.Write(0);                             // annotations
        w.Write(rows); w.Write(cols);
        w.Write(0); w.Write(0);                 // elements, struct members
    }

    // ---------------------------------------------------------------- XACT (AudioEngine, WaveBank, SoundBank)

    const byte Volume0dB = 0xB4;

    static byte[] Xgs() => Build(w =>
    {
        w.Write("XGSF"u8);
        w.Write((ushort)46); w.Write((ushort)42); w.Write((ushort)0); // tool version, format version, crc
        w.Write(0L);                                                 // last modified
        w.Write((byte)1);                                            // platform
        w.Write((ushort)Categories.Length); w.Write((ushort)GlobalVariables.Length);
        w.Write((ushort)0); w.Write((ushort)0);
        w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); // RPC curves, DSP presets, DSP params
        long offsets = w.BaseStream.Position;
        for (int i = 0; i < 11; i++) w.Write(0);
        Patch(w, offsets, (uint)w.BaseStream.Position);              // categories
        for (int i = 0; i < Categories.Length; i++)
        {
            w.Write((byte)0xFF);                                      // no instance limit
            w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0); // fade in/out ms, flags
            w.Write((ushort)(i == 0 ? 0xFFFF : 0));                   // parent
            w.Write(Volume0dB);
            w.Write((byte)(Categories[i] == "Music" ? 3 : 2));        // public (+ background music)
        }
        Patch(w, offsets + 4, (uint)w.BaseStream.Position);          // variables
        foreach (var v in GlobalVariables)
        {
            w.Write((byte)0x01);                                      // public, global, writable
            w.Write(100f); w.Write(0f); w.Write(100f);                // initial, min, max
        }
        Patch(w, offsets + 24, (uint)w.BaseStream.Position);         // category names
        foreach (var c in Categories) { w.Write(Encoding.UTF8.GetBytes(c)); w.Write((byte)0); }
        Patch(w, offsets + 28, (uint)w.BaseStream.Position);         // variable names
        foreach (var v in GlobalVariables) { w.Write(Encoding.UTF8.GetBytes(v)); w.Write((byte)0); }
    });

    // XACT 3 wave bank (version 46): five segments; one silent 16-bit mono PCM entry.
    static byte[] Xwb(string name, bool streaming) => Build(w =>
    {
        const int samples = Samples;
        const int headerSize = 52, bankDataSize = 96, metaSize = 24, align = 2048;
        int dataLength = samples * 2, playRegion = align;
        w.Write("WBND"u8);
        w.Write(46); w.Write(44);                                   // version, header version
        w.Write(headerSize); w.Write(bankDataSize);                 // bank data
        w.Write(headerSize + bankDataSize); w.Write(metaSize);      // entry metadata
        w.Write(0); w.Write(0);                                     // seek tables
        w.Write(0); w.Write(0);                                     // entry names
        w.Write(playRegion); w.Write(dataLength);                   // wave data
        w.Write(streaming ? 1 : 0);                                 // flags: streaming type
        w.Write(1);                                                 // entries
        Pad(w, name, 64);
        w.Write(metaSize); w.Write(64); w.Write(align);
        w.Write(0);                                                 // compact format
        w.Write(0L);                                                // build time
        w.Write(samples << 4);                                      // flags and duration
        w.Write(0u | 1u << 2 | (uint)Rate << 5 | 2u << 23 | 1u << 31); // PCM, mono, rate, block align 2, 16-bit
        w.Write(0); w.Write(dataLength);                            // offset in play region, length
        w.Write(0); w.Write(0);                                     // loop start, length
        w.Write(new byte[playRegion - (int)w.BaseStream.Position]);
        w.Write(new byte[dataLength]);
    });

    // Sound bank (format 43): one simple cue per name; each cue plays its category's sound, which
    // plays track 0 of wave bank waveBank.
    static byte[] Xsb(string bank, string waveBank, string[] cues) => Build(w =>
    {
        var cats = cues.Select(c => CategoryOf(c, bank)).Distinct().ToList();
        byte[] names = Encoding.UTF8.GetBytes(string.Concat(cues.Select(c => c + "\0")));
        w.Write("SDBK"u8);
        w.Write((ushort)46); w.Write((ushort)43); w.Write((ushort)0); // tool version, format version, crc
        w.Write(0L);                                                 // last modified
        w.Write((byte)1);                                            // platform
        w.Write((ushort)cues.Length); w.Write((ushort)0);            // simple, complex cues
        w.Write((ushort)0); w.Write((ushort)cues.Length);
        w.Write((byte)1);                                            // wave banks
        w.Write((ushort)cats.Count);                                 // sounds
        w.Write((ushort)names.Length);
        w.Write((ushort)0);
        long offsets = w.BaseStream.Position;
        for (int i = 0; i < 10; i++) w.Write(0);
        Pad(w, bank, 64);
        Patch(w, offsets + 24, (uint)w.BaseStream.Position);         // wave bank names
        Pad(w, waveBank, 64);
        long sounds = w.BaseStream.Position;
        Patch(w, offsets + 36, (uint)sounds);
        foreach (var c in cats)                                      // simple sound, 12 bytes
        {
            w.Write((byte)0);                                         // flags: simple, no RPC/DSP
            w.Write((ushort)Array.IndexOf(Categories, c));
            w.Write(Volume0dB);
            w.Write((short)0); w.Write((byte)0); w.Write((ushort)0);  // pitch, priority, filter
            w.Write((ushort)0); w.Write((byte)0);                     // track, wave bank
        }
        Patch(w, offsets, (uint)w.BaseStream.Position);              // simple cues
        foreach (var c in cues)
        {
            w.Write((byte)0);
            w.Write((uint)(sounds + 12 * cats.IndexOf(CategoryOf(c, bank))));
        }
        Patch(w, offsets + 8, (uint)w.BaseStream.Position);          // cue names
        w.Write(names);
    });
}
