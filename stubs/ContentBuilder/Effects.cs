// Stand-in for MonoGame's content builder, which writes blank placeholder art and plain stand-in
// effects; this file holds the effects. Each is MGFX version 10 for OpenGL (what EffectReader reads
// on DesktopGL) with GLSL 1.10 shaders laid out like MonoGame's own compiled ones: a stage's
// parameters live in one vec4 array named after its constant buffer (vs_uniforms_vec4 or
// ps_uniforms_vec4), each starting on a register, a float4x4 stored as its four columns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ContentBuilder;

static class Effects
{
    public static readonly Dictionary<string, Func<byte[]>> All = new Dictionary<string, Func<byte[]>>
    {
        ["Custom Effects/PlaneEffect"] = PlaneEffect,
        ["Custom Effects/CityEffect"] = CityEffect,
        ["Custom Effects/GaussianBlur"] = GaussianBlur,
        ["Custom Effects/BloomCombine"] = BloomCombine,
        ["Custom Effects/ParticleEffect"] = ParticleEffect,
    };

    class Param
    {
        public string Name;
        public byte Class, Type, Rows, Cols;    // EffectParameterClass / EffectParameterType
        public int Elements;
        public float[] Value;
    }

    static Param Matrix(string name) => new Param { Name = name, Class = 2, Type = 3, Rows = 4, Cols = 4 };
    static Param Float(string name, int cols = 1, int elements = 0, params float[] value) =>
        new Param { Name = name, Class = (byte)(cols == 1 ? 0 : 1), Type = 3, Rows = 1, Cols = (byte)cols, Elements = elements, Value = value };
    static Param Texture(string name) => new Param { Name = name, Class = 3, Type = 7 };

    class Shader
    {
        public bool Vertex;
        public string[] Uses = { };             // parameters in this stage's constant buffer
        public string[] Samplers = { };         // texture parameters; sampler i is "<name>Sampler" on unit i
        public string[] Inputs = { };           // vertex attributes "<usage><index>", read as vs_<usage><index>
        public string Version = "";             // lines that must come first
        public string Globals = "";
        public string Main;
    }

    class Effect
    {
        public Param[] Params;
        public Shader[] Shaders;
        public (string Name, int VertexShader, int PixelShader)[] Techniques;
    }

    // ---- The effects ----

    // Position, normal and texture coordinate in; a little directional shading so shapes read.
    static Shader ModelVertexShader() => new Shader
    {
        Vertex = true,
        Uses = new[] { "World", "WorldViewProjection" },
        Inputs = new[] { "Position0", "Normal0", "TextureCoordinate0" },
        Main = @"
	gl_Position = vs_Position0 * WorldViewProjection;
	vec3 normal = (vec4(vs_Normal0.xyz, 0.0) * World).xyz;
	float light = length(normal) > 0.0 ? max(dot(normalize(normal), vec3(0.36, 0.8, 0.48)), 0.0) : 1.0;
	vFrontColor = vec4(vec3(0.6 + 0.4 * light), 1.0);
	vTexCoord0 = vs_TextureCoordinate0;",
    };

    static Shader GlowPixelShader() => new Shader
    {
        Samplers = new[] { "GlowTexture" },
        Main = "\tgl_FragColor = texture2D(GlowTextureSampler, vTexCoord0.xy);",
    };

    static byte[] PlaneEffect() => Build(new Effect
    {
        Params = new[] { Matrix("World"), Matrix("WorldViewProjection"), Texture("ColorTexture"), Texture("GlowTexture"), Float("EnergyAmount") },
        Shaders = new[]
        {
            ModelVertexShader(),
            new Shader
            {
                Samplers = new[] { "ColorTexture" },
                Main = "\tgl_FragColor = texture2D(ColorTextureSampler, vTexCoord0.xy) * vFrontColor;",
            },
            GlowPixelShader(),
        },
        Techniques = new[] { ("Color", 0, 1), ("Glow", 0, 2) },
    });

    static byte[] CityEffect() => Build(new Effect
    {
        Params = new[]
        {
            Matrix("World"), Matrix("WorldViewProjection"), Matrix("Projection"), Float("CameraPosition", 3), Float("AmbientColor", 3),
            Texture("ColorTexture"), Texture("GlowTexture"), Texture("EmissiveTexture"), Texture("NormalTexture"), Texture("SpecularTexture"),
        },
        Shaders = new[]
        {
            ModelVertexShader(),
            new Shader
            {
                Uses = new[] { "AmbientColor" },
                Samplers = new[] { "ColorTexture" },
                Main = @"
	vec4 color = texture2D(ColorTextureSampler, vTexCoord0.xy);
	gl_FragColor = vec4(color.rgb * vFrontColor.rgb + AmbientColor, color.a);",
            },
            GlowPixelShader(),
        },
        Techniques = new[]
        {
            ("Color", 0, 1), ("Glow", 0, 2), ("ColorNormal", 0, 1), ("ColorNormalSpecular", 0, 1), ("ColorGlowEmissiveNormal", 0, 1),
            ("ColorGlowEmissiveNormalSpecular", 0, 1), ("ColorGlowEmissiveSpecular", 0, 1),
        },
    });

    // Pixel-only: drawn through SpriteBatch, whose vertex shader stays bound and whose texture is on
    // unit 0 (the sampler's default unit, so it is left out of the sampler table).
    static byte[] GaussianBlur() => Build(new Effect
    {
        Params = new[] { Float("SampleWeights", 1, 15), Float("SampleOffsets", 2, 15) },
        Shaders = new[]
        {
            new Shader
            {
                Uses = new[] { "SampleWeights", "SampleOffsets" },
                Globals = "uniform sampler2D SpriteTexture;\n",
                Main = @"
	vec4 sum = vec4(0.0);
	for (int i = 0; i < 15; i++)
		sum += texture2D(SpriteTexture, vTexCoord0.xy + SampleOffsets(i)) * SampleWeights(i);
	gl_FragColor = sum;",
            },
        },
        Techniques = new[] { ("GaussianBlur", -1, 0) },
    });

    // Pixel-only: the blurred glow is SpriteBatch's texture on unit 0; the game binds the scene on
    // unit 1 itself, so neither sampler is in the table.
    static byte[] BloomCombine() => Build(new Effect
    {
        Params = new[] { Float("BloomIntensity", 1, 0, 1), Float("BaseIntensity", 1, 0, 1), Float("BloomSaturation", 1, 0, 1), Float("BaseSaturation", 1, 0, 1) },
        Shaders = new[]
        {
            new Shader
            {
                Version = "#version 130\n#extension GL_ARB_shading_language_420pack : require\n",
                Uses = new[] { "BloomIntensity", "BaseIntensity", "BloomSaturation", "BaseSaturation" },
                Globals = @"layout(binding = 0) uniform sampler2D BloomTexture;
layout(binding = 1) uniform sampler2D SceneTexture;
vec3 Adjust(vec3 color, float saturation)
{
	return mix(vec3(dot(color, vec3(0.3, 0.59, 0.11))), color, saturation);
}
",
                Main = @"
	vec3 bloom = Adjust(texture2D(BloomTexture, vTexCoord0.xy).rgb, BloomSaturation) * BloomIntensity;
	vec3 base = Adjust(texture2D(SceneTexture, vTexCoord0.xy).rgb, BaseSaturation) * BaseIntensity;
	gl_FragColor = vec4(bloom + base, 1.0);",
            },
        },
        Techniques = new[] { ("BloomCombine", -1, 0) },
    });

    // Particles computed on the GPU from their start state: corner (Short2, -1/+1), start position,
    // start velocity, four random bytes and birth time.
    static byte[] ParticleEffect() => Build(new Effect
    {
        Params = new[]
        {
            Matrix("View"), Matrix("Projection"), Float("CurrentTime"), Float("Duration", 1, 0, 1), Float("DurationRandomness"),
            Float("EndVelocity", 1, 0, 1), Float("Gravity", 3), Float("MinColor", 4, 0, 1, 1, 1, 1), Float("MaxColor", 4, 0, 1, 1, 1, 1),
            Float("RotateSpeed", 2), Float("StartSize", 2, 0, 1, 1), Float("EndSize", 2, 0, 1, 1), Texture("Texture"),
        },
        Shaders = new[]
        {
            new Shader
            {
                Vertex = true,
                Uses = new[] { "View", "Projection", "CurrentTime", "Duration", "DurationRandomness", "EndVelocity", "Gravity",
                    "MinColor", "MaxColor", "RotateSpeed", "StartSize", "EndSize" },
                Inputs = new[] { "Position0", "Position1", "Normal0", "Color0", "TextureCoordinate0" },
                Main = @"
	vec4 random = vs_Color0;
	float age = CurrentTime - vs_TextureCoordinate0.x;
	float life = Duration * (1.0 + DurationRandomness * random.x);
	float a = clamp(age / life, 0.0, 1.0);
	vec3 position = vs_Position1.xyz + vs_Normal0.xyz * life * (a + (EndVelocity - 1.0) * a * a / 2.0) + Gravity * age * age / 2.0;
	float size = mix(mix(StartSize.x, StartSize.y, random.w), mix(EndSize.x, EndSize.y, random.w), a);
	float angle = mix(RotateSpeed.x, RotateSpeed.y, random.z) * age;
	vec2 corner = vs_Position0.xy;
	vec2 rotated = vec2(corner.x * cos(angle) - corner.y * sin(angle), corner.x * sin(angle) + corner.y * cos(angle));
	vec4 viewPosition = vec4(position, 1.0) * View;
	viewPosition.xy += rotated * size / 2.0;
	gl_Position = viewPosition * Projection;
	vFrontColor = mix(MinColor, MaxColor, random.y);
	vFrontColor.a *= 1.0 - a;
	vTexCoord0 = vec4((corner.x + 1.0) / 2.0, (1.0 - corner.y) / 2.0, 0.0, 0.0);",
            },
            new Shader
            {
                Samplers = new[] { "Texture" },
                Main = "\tgl_FragColor = texture2D(TextureSampler, vTexCoord0.xy) * vFrontColor;",
            },
        },
        Techniques = new[] { ("Particles", 0, 1) },
    });

    // ---- MGFX writer ----

    static readonly string[] Usages = { "Position", "Color", "TextureCoordinate", "Normal" };    // VertexElementUsage 0..3

    static int Registers(Param p) => Math.Max(p.Elements, 1) * (p.Class == 2 ? 4 : 1);

    static string Glsl(Shader s, Param[] parameters, string buffer)
    {
        var sb = new StringBuilder(s.Version);
        sb.Append("#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n");
        int registers = s.Uses.Sum(n => Registers(parameters.First(p => p.Name == n)));
        if (registers > 0)
            sb.Append($"uniform vec4 {buffer}[{registers}];\n");
        int r = 0;
        foreach (Param p in s.Uses.Select(n => parameters.First(p => p.Name == n)))
        {
            string swizzle = p.Cols == 1 ? ".x" : p.Cols == 2 ? ".xy" : p.Cols == 3 ? ".xyz" : "";
            if (p.Class == 2)
                sb.Append($"#define {p.Name} mat4({buffer}[{r}], {buffer}[{r + 1}], {buffer}[{r + 2}], {buffer}[{r + 3}])\n");
            else if (p.Elements > 0)
                sb.Append($"#define {p.Name}(i) {buffer}[{r} + (i)]{swizzle}\n");
            else
                sb.Append($"#define {p.Name} {buffer}[{r}]{swizzle}\n");
            r += Registers(p);
        }
        if (s.Vertex)
            sb.Append("uniform vec4 posFixup;\n");
        foreach (string t in s.Samplers)
            sb.Append($"uniform sampler2D {t}Sampler;\n");
        foreach (string input in s.Inputs)
            sb.Append($"attribute vec4 vs_{input};\n");
        sb.Append("varying vec4 vTexCoord0;\nvarying vec4 vFrontColor;\n").Append(s.Globals);
        sb.Append("void main()\n{\n").Append(s.Main.Trim('\r', '\n')).Append('\n');
        if (s.Vertex)   // MonoGame's own ending: flip for render targets, half-pixel offset, GL depth range
            sb.Append("\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
                      "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n");
        return sb.Append("}\n").ToString();
    }

    static byte[] Build(Effect fx)
    {
        int Index(string name)
        {
            int i = Array.FindIndex(fx.Params, p => p.Name == name);
            return i >= 0 ? i : throw new Exception("effect has no parameter " + name);
        }

        var body = new MemoryStream();
        var w = new BinaryWriter(body);

        // Constant buffers: one for each shader that uses parameters.
        var buffers = fx.Shaders.Where(s => s.Uses.Length > 0).ToList();
        w.Write(buffers.Count);
        foreach (Shader s in buffers)
        {
            string name = s.Vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
            w.Write(name);
            w.Write((short)(16 * s.Uses.Sum(n => Registers(fx.Params[Index(n)]))));
            w.Write(s.Uses.Length);
            int offset = 0;
            foreach (string n in s.Uses)
            {
                w.Write(Index(n));
                w.Write((ushort)offset);
                offset += 16 * Registers(fx.Params[Index(n)]);
            }
        }

        w.Write(fx.Shaders.Length);
        foreach (Shader s in fx.Shaders)
        {
            w.Write(s.Vertex);
            byte[] code = Encoding.ASCII.GetBytes(Glsl(s, fx.Params, s.Vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4"));
            w.Write(code.Length);
            w.Write(code);
            w.Write((byte)s.Samplers.Length);
            for (int i = 0; i < s.Samplers.Length; i++)
            {
                w.Write((byte)0);               // SamplerType.Sampler2D
                w.Write((byte)i);               // texture unit
                w.Write((byte)i);               // sampler state slot
                w.Write(false);                 // no sampler state of its own
                w.Write(s.Samplers[i] + "Sampler");
                w.Write((byte)Index(s.Samplers[i]));
            }
            if (s.Uses.Length > 0)
            {
                w.Write((byte)1);
                w.Write((byte)buffers.IndexOf(s));
            }
            else
                w.Write((byte)0);
            w.Write((byte)s.Inputs.Length);
            foreach (string input in s.Inputs)
            {
                w.Write("vs_" + input);
                w.Write((byte)Array.IndexOf(Usages, input.Substring(0, input.Length - 1)));
                w.Write((byte)(input[input.Length - 1] - '0'));
                w.Write((short)0);              // location, found when linking
            }
        }

        w.Write(fx.Params.Length);
        foreach (Param p in fx.Params)
            WriteParam(w, p);

        w.Write(fx.Techniques.Length);
        // Every technique gets exactly one pass, named P0, with no blend, depth-stencil or
        // rasterizer state of its own, whatever passes a compiled effect would hold; code that
        // applies Passes[0], as ParticleSystem does, always finds it.
        foreach (var t in fx.Techniques)
        {
            w.Write(t.Name);
            w.Write(0);                         // annotations
            w.Write(1);                         // one pass
            w.Write("P0");
            w.Write(0);
            w.Write(t.VertexShader);
            w.Write(t.PixelShader);
            w.Write(false);                     // no blend, depth-stencil or rasterizer state
            w.Write(false);
            w.Write(false);
        }
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        w.Flush();

        // The key names the effect in MonoGame's effect cache: a hash of its contents.
        byte[] bytes = body.ToArray();
        uint key = 2166136261;
        foreach (byte b in bytes)
            key = (key ^ b) * 16777619;
        var mgfx = new MemoryStream();
        var h = new BinaryWriter(mgfx);
        h.Write(Encoding.ASCII.GetBytes("MGFX"));
        h.Write((byte)10);                      // MGFX version
        h.Write((byte)0);                       // profile: OpenGL
        h.Write((int)key);
        h.Write(bytes);
        h.Flush();
        return mgfx.ToArray();
    }

    static void WriteParam(BinaryWriter w, Param p)
    {
        w.Write(p.Class);
        w.Write(p.Type);
        w.Write(p.Name);
        w.Write("");                            // semantic
        w.Write(0);                             // annotations
        w.Write(p.Rows);
        w.Write(p.Cols);
        w.Write(p.Elements);
        for (int i = 0; i < p.Elements; i++)
            WriteParam(w, new Param { Name = "", Class = p.Class, Type = p.Type, Rows = p.Rows, Cols = p.Cols, Value = p.Value });
        w.Write(0);                             // struct members
        if (p.Elements == 0 && p.Type == 3)
            for (int i = 0; i < p.Rows * p.Cols; i++)
                w.Write(p.Value != null && i < p.Value.Length ? p.Value[i] : 0f);
    }
}
