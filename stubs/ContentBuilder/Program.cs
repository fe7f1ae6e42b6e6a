// Stand-in for MonoGame's content builder (mgcb), which cannot run on this machine. It scans the
// game's sources for the assets they load and writes one .xnb for each: blank placeholder art
// (flat textures, boxes, silence, a DejaVu font) and plain stand-in effects (see Effects.cs).
// Usage: ContentBuilder <sourceDir> <outputDir>
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using StbTrueTypeSharp;

namespace ContentBuilder;

static class Program
{
    const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
    const string SilenceOgg = "Audio/Music/silence.ogg";
    static readonly string[] Types = { "Texture2D", "Model", "SoundEffect", "Song", "SpriteFont", "Effect" };

    // A C# string literal, regular or verbatim (Q stands for a double quote).
    static readonly string Str = @"@Q(?:[^Q]|QQ)*Q|Q(?:[^Q\\\n]|\\.)*Q".Replace('Q', '"');
    static readonly Regex Comments = new Regex(Str + @"|'(?:[^'\\\n]|\\.)+'|//[^\n]*|/\*.*?\*/", RegexOptions.Singleline);
    static readonly Regex LoadCall = new Regex(@"\bLoad\s*<\s*(\w+)\s*>\s*\(\s*(" + Str + @")\s*\)");
    static readonly Regex TextureName = new Regex(@"\bTextureName\s*=\s*(" + Str + ")");

    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: ContentBuilder <sourceDir> <outputDir>");
            return 2;
        }
        try
        {
            Build(args[0], args[1]);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("ContentBuilder: error: " + e.Message);
            return 1;
        }
    }

    static void Build(string sourceDir, string outputDir)
    {
        if (!Directory.Exists(sourceDir))
            throw new Exception("source directory not found: " + sourceDir);
        SortedDictionary<string, string> assets = Scan(sourceDir);
        foreach (var asset in assets.Where(a => a.Value == "Effect"))
            if (!Effects.All.ContainsKey(asset.Key))
                throw new Exception("no stand-in effect is defined for '" + asset.Key + "'");

        var counts = Types.ToDictionary(t => t, t => 0);
        foreach (var asset in assets)
        {
            string name = asset.Key;
            string path = Path.Combine(outputDir, name + ".xnb");
            switch (asset.Value)
            {
                case "Texture2D": WriteTexture(path, name); break;
                case "Model": WriteModel(path, name); break;
                case "SoundEffect": WriteSoundEffect(path); break;
                case "Song": WriteSong(path, outputDir); break;
                case "SpriteFont": WriteFont(path); break;
                case "Effect": WriteEffect(path, Effects.All[asset.Key]()); break;
            }
            counts[asset.Value]++;
        }
        if (counts["Song"] > 0)
            WriteSilentOgg(Path.Combine(outputDir, SilenceOgg));
        Console.WriteLine("ContentBuilder: " + assets.Count + " assets in " + outputDir + ": " +
            string.Join(", ", Types.Select(t => t + " " + counts[t])));
    }

    // Asset name (with '/' for the code's '\\') -> content type.
    static SortedDictionary<string, string> Scan(string sourceDir)
    {
        var assets = new SortedDictionary<string, string>(StringComparer.Ordinal);
        var files = Directory.GetFiles(sourceDir, "*.cs", SearchOption.AllDirectories);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            string code = Comments.Replace(File.ReadAllText(file), m => m.Value[0] == '/' ? " " : m.Value);
            // Asset names come only from string literals in Load calls and TextureName
            // assignments, so a name built at run time is never found. mgcb instead builds exactly
            // the assets listed in its .mgcb project.
            var found = LoadCall.Matches(code).Select(m => (m.Groups[1].Value, m.Groups[2].Value))
                .Concat(TextureName.Matches(code).Select(m => ("Texture2D", m.Groups[1].Value)));
            foreach (var (type, literal) in found)
            {
                string name = Unquote(literal).Replace('\\', '/');
                if (!Types.Contains(type))
                    throw new Exception(file + ": Load<" + type + ">(\"" + name + "\"): unsupported content type");
                if (assets.TryGetValue(name, out string other) && other != type)
                    throw new Exception("'" + name + "' is loaded both as " + other + " and as " + type);
                assets[name] = type;
            }
        }
        return assets;
    }

    static string Unquote(string literal)
    {
        if (literal[0] == '@')
            return literal.Substring(2, literal.Length - 3).Replace("\"\"", "\"");
        var sb = new StringBuilder();
        for (int i = 1; i < literal.Length - 1; i++)
        {
            char c = literal[i];
            if (c == '\\')
            {
                c = literal[++i];
                c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
            }
            sb.Append(c);
        }
        return sb.ToString();
    }

    // ---- XNB container ----

    // Writes "XNB", platform 'd' (DesktopGL), version 5, no flags, the file size, the type readers,
    // the shared-resource count and the object's reader (the first one), then what 'content' writes:
    // the object's data and the shared resources.
    static void WriteXnb(string path, string[] readers, Action<BinaryWriter> content, int shared = 0)
    {
        var stream = new MemoryStream();
        using (var w = new BinaryWriter(stream, Encoding.UTF8, true))
        {
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(0);
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write("Microsoft.Xna.Framework.Content." + reader);
                w.Write(0);
            }
            w.Write7BitEncodedInt(shared);
            w.Write7BitEncodedInt(1);
            content(w);
        }
        byte[] bytes = stream.ToArray();
        BitConverter.TryWriteBytes(bytes.AsSpan(6), bytes.Length);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllBytes(path, bytes);
    }

    // ---- Texture2D: one flat colour, SurfaceFormat.Color, one level ----

    static void WriteTexture(string path, string name)
    {
        // Texture sizes are fixed by asset name (1280 by 720, 256 by 128, otherwise 64 by 64).
        // mgcb takes a texture's size and pixels from its source image.
        bool fullWindow = name == "GUI/Title" || name == "GUI/Controls";
        bool scoreShell = name == "GUI/Ingame UI/uiTimerScore";       // wide enough for the score and timer laid over it
        int width = fullWindow ? 1280 : scoreShell ? 256 : 64, height = fullWindow ? 720 : scoreShell ? 128 : 64;
        byte[] rgba =
            name == "GUI/Ingame UI/uiHealth" ? new byte[] { 0, 0, 0, 0 } :      // HUD frame over the 3D view
            name.Contains("glow", StringComparison.OrdinalIgnoreCase) ? new byte[] { 0, 0, 0, 255 } :
            name.StartsWith("Particles/") ? new byte[] { 240, 240, 240, 255 } :
            new byte[] { 128, 128, 128, 255 };
        var pixels = new byte[width * height * 4];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = rgba[i % 4];
        WriteXnb(path, new[] { "Texture2DReader" }, w => WriteTextureData(w, width, height, pixels));
    }

    static void WriteTextureData(BinaryWriter w, int width, int height, byte[] rgba)
    {
        w.Write(0);          // SurfaceFormat.Color (bytes r, g, b, a)
        w.Write(width);
        w.Write(height);
        w.Write(1);          // mip levels
        w.Write(rgba.Length);
        w.Write(rgba);
    }

    // ---- Audio: 0.1 s of silence for sound effects; songs point at one short silent Ogg ----

    // The 16 bytes of a WAVEFORMAT for 16-bit mono PCM.
    static void WritePcmFormat(BinaryWriter w, int rate)
    {
        foreach (int v in new[] { 1, 1 })   // PCM, mono
            w.Write((short)v);
        w.Write(rate);
        w.Write(rate * 2);
        w.Write((short)2);
        w.Write((short)16);
    }

    static void WriteSoundEffect(string path)
    {
        const int rate = 22050, samples = rate / 10;
        WriteXnb(path, new[] { "SoundEffectReader" }, w =>
        {
            w.Write(18);                // WAVEFORMATEX, then its cbSize of 0
            WritePcmFormat(w, rate);
            w.Write((short)0);
            w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
            w.Write(0);                 // loop start
            w.Write(samples);           // loop length
            w.Write(samples * 1000 / rate);
        });
    }

    static void WriteSong(string path, string outputDir)
    {
        // SongReader resolves this path against the song's own asset path.
        string ogg = Path.GetFullPath(Path.Combine(outputDir, SilenceOgg));
        string relative = Path.GetRelativePath(Path.GetDirectoryName(Path.GetFullPath(path)), ogg).Replace('\\', '/');
        WriteXnb(path, new[] { "SongReader", "Int32Reader" }, w =>
        {
            w.Write(relative);
            w.Write7BitEncodedInt(2);
            w.Write(1000);              // duration in ms
        });
    }

    static void WriteSilentOgg(string ogg)
    {
        const int rate = 44100, samples = rate;     // one second
        string wav = ogg + ".tmp.wav";
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ogg)));
        using (var w = new BinaryWriter(File.Create(wav)))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + samples * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            WritePcmFormat(w, rate);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
        }
        try
        {
            // A fixed stream serial number keeps the output identical from run to run.
            var info = new ProcessStartInfo("oggenc") { RedirectStandardError = true };
            foreach (string arg in new[] { "-Q", "--serial", "1", "-o", ogg, wav })
                info.ArgumentList.Add(arg);
            Process process;
            try { process = Process.Start(info); }
            catch (Exception e) { throw new Exception("cannot run oggenc (Debian package vorbis-tools): " + e.Message); }
            string errors = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new Exception("oggenc failed: " + errors);
        }
        finally
        {
            File.Delete(wav);
        }
    }

    // ---- SpriteFont: printable ASCII from DejaVu Sans, white premultiplied glyphs ----

    static unsafe void WriteFont(string path)
    {
        if (!File.Exists(FontFile))
            throw new Exception("font not found: " + FontFile + " (Debian package fonts-dejavu-core)");
        StbTrueType.stbtt_fontinfo font = StbTrueType.CreateFont(File.ReadAllBytes(FontFile), 0);
        if (font == null)
            throw new Exception("cannot read font " + FontFile);
        // Glyphs are rasterised from one system font at a fixed 20-pixel height, whatever font
        // name and size the game's .spritefont file gives. mgcb builds the font from those
        // .spritefont settings.
        float scale = StbTrueType.stbtt_ScaleForPixelHeight(font, 20);
        int ascent, descent, lineGap;
        StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
        int baseline = (int)Math.Ceiling(ascent * scale);
        int lineSpacing = (int)Math.Ceiling((ascent - descent + lineGap) * scale);

        const int size = 256;
        var pixels = new byte[size * size * 4];
        var bounds = new List<int[]>();
        var cropping = new List<int[]>();
        var kerning = new List<float[]>();
        int penX = 1, penY = 1, rowHeight = 0;
        // Only printable ASCII 32 to 126 is packed, and '?' is the default character. mgcb takes
        // the character regions and any default character from the .spritefont file.
        for (int c = 32; c <= 126; c++)
        {
            int x0, y0, x1, y1, advance, bearing;
            StbTrueType.stbtt_GetCodepointBitmapBox(font, c, scale, scale, &x0, &y0, &x1, &y1);
            StbTrueType.stbtt_GetCodepointHMetrics(font, c, &advance, &bearing);
            int w = x1 - x0, h = y1 - y0;
            if (penX + w + 1 > size)
            {
                penX = 1;
                penY += rowHeight + 1;
                rowHeight = 0;
            }
            if (penY + h + 1 > size)
                throw new Exception("font texture too small");
            if (w > 0 && h > 0)
            {
                var coverage = new byte[w * h];
                fixed (byte* p = coverage)
                    StbTrueType.stbtt_MakeCodepointBitmap(font, p, w, h, w, scale, scale, c);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int i = ((penY + y) * size + penX + x) * 4;
                        pixels[i] = pixels[i + 1] = pixels[i + 2] = pixels[i + 3] = coverage[y * w + x];
                    }
            }
            bounds.Add(new[] { penX, penY, w, h });
            cropping.Add(new[] { 0, baseline + y0, w, lineSpacing });
            float width = (float)Math.Round(advance * scale);
            kerning.Add(new[] { (float)x0, w, width - x0 - w });
            penX += w + 1;
            rowHeight = Math.Max(rowHeight, h);
        }

        string list = "ListReader`1[[{0}]]";
        WriteXnb(path, new[] { "SpriteFontReader", "Texture2DReader",
            string.Format(list, "Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework"),
            string.Format(list, "System.Char, mscorlib"),
            string.Format(list, "Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework"),
            "RectangleReader", "CharReader", "Vector3Reader" }, w =>
        {
            w.Write7BitEncodedInt(2);
            WriteTextureData(w, size, size, pixels);
            foreach (var rectangles in new[] { bounds, cropping })
            {
                w.Write7BitEncodedInt(3);
                w.Write(rectangles.Count);
                foreach (int v in rectangles.SelectMany(r => r))
                    w.Write(v);
            }
            w.Write7BitEncodedInt(4);
            w.Write(95);
            for (int c = 32; c <= 126; c++)
                w.Write((char)c);
            w.Write(lineSpacing);
            w.Write(0f);                // extra spacing between characters
            w.Write7BitEncodedInt(5);
            w.Write(kerning.Count);
            foreach (float v in kerning.SelectMany(k => k))
                w.Write(v);
            w.Write(true);
            w.Write('?');               // default character
        });
    }

    // ---- Model: every mesh is one box (24 vertices, 36 16-bit indices) placed by its bone ----

    class Part
    {
        public string Name;
        public float[] Half;            // box half-size in mesh space
        public float Scale = 1;
        public float[] Offset = { 0, 0, 0 };
        public float[] Color;           // BasicEffect diffuse colour
    }

    static Part[] ModelParts(string name)
    {
        float[] grey = { 0.6f, 0.6f, 0.6f };
        if (name.StartsWith("Models/Player Ships/"))
            return new[]
            {
                // Drawn at 0.05 scale and turned 180 degrees, so +Z is the nose: about 10 units long.
                new Part { Name = "body", Half = new[] { 60f, 20, 100 }, Color = grey },
                new Part { Name = "wings", Half = new[] { 130f, 5, 35 }, Offset = new[] { 0f, 0, -30 }, Color = grey },
                new Part { Name = "cockpit", Half = new[] { 18f, 12, 30 }, Offset = new[] { 0f, 30, 30 }, Color = grey },
            };
        if (name.StartsWith("Models/Items/"))
            // Collision uses radius x 8 (about 7 units); drawing uses 0.05 x the bone's 30: 1.5 units.
            return new[] { new Part { Name = "bullet", Half = new[] { 0.5f, 0.5f, 0.5f }, Scale = 30, Color = new[] { 1f, 1, 1 } } };
        if (name.StartsWith("Models/Enviroment/"))
            // The level is drawn x8 and 100 units down: a floor 2600 wide with its top at y -100,
            // and a block 150 wide and 500 tall centred on (300, 150, -250).
            return new[]
            {
                new Part { Name = "cityBaseGrid", Half = new[] { 162.5f, 2, 162.5f }, Offset = new[] { 0f, -2, 0 }, Color = new[] { 0.2f, 0.25f, 0.3f } },
                new Part { Name = "buildingA", Half = new[] { 9.375f, 31.25f, 9.375f }, Offset = new[] { 37.5f, 31.25f, -31.25f }, Color = new[] { 0.45f, 0.5f, 0.6f } },
            };
        return new[] { new Part { Name = "box", Half = new[] { 1f, 1, 1 }, Color = grey } };
    }

    static void WriteModel(string path, string name)
    {
        // Each mesh is a plain box of fixed half-sizes and a flat colour. mgcb imports the meshes,
        // bones and materials of the source model file.
        Part[] parts = ModelParts(name);
        // Readers: 1 Model, 2 String, 3 VertexBuffer, 4 VertexDeclaration, 5 IndexBuffer, 6 BasicEffect.
        WriteXnb(path, new[] { "ModelReader", "StringReader", "VertexBufferReader", "VertexDeclarationReader",
            "IndexBufferReader", "BasicEffectReader" }, w =>
        {
            // Bones: a root, then one child bone per mesh holding its scale and offset.
            w.Write((uint)(parts.Length + 1));
            for (int b = 0; b <= parts.Length; b++)
            {
                Part part = b == 0 ? null : parts[b - 1];
                w.Write7BitEncodedInt(2);
                w.Write(b == 0 ? "root" : part.Name);
                float s = b == 0 ? 1 : part.Scale;
                float[] t = b == 0 ? new float[3] : part.Offset;
                foreach (float v in new[] { s, 0, 0, 0, 0, s, 0, 0, 0, 0, s, 0, t[0], t[1], t[2], 1 })
                    w.Write(v);
            }
            w.Write((byte)0);                       // root: no parent
            w.Write((uint)parts.Length);
            for (int b = 1; b <= parts.Length; b++)
                w.Write((byte)(b + 1));
            for (int b = 1; b <= parts.Length; b++)
            {
                w.Write((byte)1);                   // parent: root
                w.Write(0u);
            }

            w.Write(parts.Length);
            for (int m = 0; m < parts.Length; m++)
            {
                Part part = parts[m];
                w.Write7BitEncodedInt(2);
                w.Write(part.Name);
                w.Write((byte)(m + 2));             // parent bone m + 1
                w.Write(0f); w.Write(0f); w.Write(0f);
                w.Write((float)Math.Sqrt(part.Half.Sum(h => h * h)));
                w.Write7BitEncodedInt(0);           // mesh tag
                w.Write(1);                         // one part
                w.Write(0); w.Write(24); w.Write(0); w.Write(12);
                w.Write7BitEncodedInt(0);           // part tag
                w.Write7BitEncodedInt(m * 3 + 1);   // shared vertex buffer
                w.Write7BitEncodedInt(m * 3 + 2);   // shared index buffer
                w.Write7BitEncodedInt(m * 3 + 3);   // shared effect
            }
            w.Write((byte)1);                       // root bone
            w.Write7BitEncodedInt(0);               // model tag

            foreach (Part part in parts)
            {
                w.Write7BitEncodedInt(3);
                w.Write(32);                        // VertexPositionNormalTexture
                w.Write(3);
                foreach (int v in new[] { 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0 })
                    w.Write(v);
                w.Write(24u);
                WriteBox(w, part.Half);
                w.Write7BitEncodedInt(5);
                w.Write(true);                      // 16-bit indices
                w.Write(72);
                for (int face = 0; face < 6; face++)
                    foreach (int i in new[] { 0, 2, 1, 0, 3, 2 })
                        w.Write((short)(face * 4 + i));
                w.Write7BitEncodedInt(6);
                w.Write("");                        // no texture
                foreach (float v in part.Color.Concat(new[] { 0f, 0, 0, 0.2f, 0.2f, 0.2f, 16, 1 }))
                    w.Write(v);                     // diffuse, emissive, specular, power, alpha
                w.Write(false);                     // no vertex colours
            }
        }, parts.Length * 3);
    }

    // Four vertices per face: position, outward normal, texture coordinate. The faces are wound
    // clockwise as seen from outside, the front-face order of XNA's default culling.
    static void WriteBox(BinaryWriter w, float[] half)
    {
        int[][] faces =     // normal, then u and v with u x v = normal
        {
            new[] { 1, 0, 0, 0, 0, -1, 0, 1, 0 }, new[] { -1, 0, 0, 0, 0, 1, 0, 1, 0 },
            new[] { 0, 1, 0, 1, 0, 0, 0, 0, -1 }, new[] { 0, -1, 0, 1, 0, 0, 0, 0, 1 },
            new[] { 0, 0, 1, 1, 0, 0, 0, 1, 0 }, new[] { 0, 0, -1, -1, 0, 0, 0, 1, 0 },
        };
        int[][] corners = { new[] { -1, -1 }, new[] { 1, -1 }, new[] { 1, 1 }, new[] { -1, 1 } };
        foreach (int[] f in faces)
            foreach (int[] c in corners)
            {
                for (int k = 0; k < 3; k++)
                    w.Write((f[k] + c[0] * f[3 + k] + c[1] * f[6 + k]) * half[k]);
                for (int k = 0; k < 3; k++)
                    w.Write((float)f[k]);
                w.Write((c[0] + 1) / 2f);
                w.Write((1 - c[1]) / 2f);
            }
    }

    // ---- Effect: MGFX bytes from Effects.cs ----

    static void WriteEffect(string path, byte[] mgfx)
    {
        WriteXnb(path, new[] { "EffectReader" }, w =>
        {
            w.Write(mgfx.Length);
            w.Write(mgfx);
        });
    }
}
