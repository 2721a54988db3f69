#!/usr/bin/env python3
# Writes the placeholder content that MGCB can't build on these machines, in the binary forms
# MonoGame 3.8.3 DesktopGL reads (MonoGame's source is the reference for each layout):
#   Shader/Wave.xnb  an XNB holding an MGFX effect (version 10, OpenGL profile) whose one pass has
#                    only a GLSL pixel shader that draws the sprite texture unchanged, so
#                    SpriteBatch's own vertex shader does the transform; parameters xValue, yValue,
#                    Timer (Level_00.cs).
#   Sound.xgs        XACT settings: categories and variables (AudioEngine.cs).
#   wavebank.xwb     an in-memory XACT wave bank with one short silent 16-bit PCM wave (WaveBank.cs).
#   soundbank.xsb    a sound bank with every cue the game names, each a simple sound of that wave
#                    (SoundBank.cs, XactSound.cs).
# Run from anywhere: python3 Content/tools/generate_placeholders.py. The outputs are committed.
import os
import struct
import zlib

CONTENT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))


def write(name, data):
    path = os.path.join(CONTENT, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)
    print('wrote', name, len(data), 'bytes')


def varint(n):
    out = b''
    while n >= 0x80:
        out += bytes([(n & 0x7F) | 0x80])
        n >>= 7
    return out + bytes([n])


def dotnet_string(s):
    """BinaryWriter.Write(string): 7-bit encoded length, then UTF-8."""
    b = s.encode('utf-8')
    return varint(len(b)) + b


#region Effect

PIXEL_SHADER = '''#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
'''

CLASS_SCALAR, CLASS_OBJECT = 0, 3
TYPE_SINGLE, TYPE_TEXTURE2D = 3, 7


def effect_parameter(cls, typ, name, rows, cols, data=b''):
    return (bytes([cls, typ]) + dotnet_string(name) + dotnet_string('')
            + struct.pack('<i', 0) + bytes([rows, cols])
            + struct.pack('<ii', 0, 0) + data)


def mgfx():
    body = struct.pack('<i', 0)  # constant buffers: none, the shader reads no parameter

    # One pixel shader: isVertexShader, GLSL text, samplers, constant buffers, attributes.
    glsl = PIXEL_SHADER.encode('ascii')
    texture_parameter = 3
    shader = (b'\x00' + struct.pack('<i', len(glsl)) + glsl
              + bytes([1, 0, 0, 0, 0]) + dotnet_string('ps_s0') + bytes([texture_parameter])
              + b'\x00' + b'\x00')
    body += struct.pack('<i', 1) + shader

    params = [effect_parameter(CLASS_SCALAR, TYPE_SINGLE, n, 1, 1, struct.pack('<f', 0.0))
              for n in ('xValue', 'yValue', 'Timer')]
    params.append(effect_parameter(CLASS_OBJECT, TYPE_TEXTURE2D, 'Texture', 0, 0))
    body += struct.pack('<i', len(params)) + b''.join(params)

    # One technique with one pass: no vertex shader (-1), pixel shader 0, no render states.
    body += struct.pack('<i', 1) + dotnet_string('Wave') + struct.pack('<i', 0)
    body += struct.pack('<i', 1) + dotnet_string('Pass0') + struct.pack('<i', 0)
    body += struct.pack('<ii', -1, 0) + b'\x00\x00\x00'

    effect_key = zlib.crc32(body) & 0x7FFFFFFF
    header = b'MGFX' + bytes([10, 0]) + struct.pack('<i', effect_key)
    return header + body + b'MGFX'


def xnb_effect():
    effect = mgfx()
    reader = ('Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, '
              'Version=3.8.3.0, Culture=neutral, PublicKeyToken=null')
    content = (varint(1) + dotnet_string(reader) + struct.pack('<i', 0)
               + varint(0) + varint(1) + struct.pack('<i', len(effect)) + effect)
    head = b'XNBd' + bytes([5, 0])
    return head + struct.pack('<I', len(head) + 4 + len(content)) + content

#endregion

#region XACT

# Categories the code names (AudioCaller.cs: Gui, Music, Sfx, Ambience) and XACT's Default.
CATEGORIES = ['Default', 'Music', 'Sfx', 'Ambience', 'Gui']

# (name, flags, initial, min, max). Flags: 1 public, 4 cue instance (else global), 8 reserved.
# Health is set on the engine (BasePlayer), DistanceVolume and LoopVolume on cues
# (AudioManager), Distance and OrientationAngle by MonoGame's Cue.Apply3D.
VARIABLES = [
    ('Health', 0x01, 100.0, 0.0, 100000.0),
    ('DistanceVolume', 0x05, 0.0, 0.0, 1000000.0),
    ('LoopVolume', 0x05, 0.0, 0.0, 1000000.0),
    ('Distance', 0x0D, 0.0, 0.0, 3.4e38),
    ('OrientationAngle', 0x0D, 0.0, -180.0, 180.0),
]

# Every cue name AudioCaller builds.
CLASSES = ['small_', 'medium_', 'large_']
CUES = (['music_menu', 'music_practice', 'music_jalverixgameslogo', 'amb_jungle',
         'sfx_menu_nav', 'sfx_menu_back', 'sfx_menu_forward', 'death_dissapear', 'practice_hit',
         'sfx_powers_heal', 'sfx_powers_hurt', 'sfx_jalverixlogo', 'sfx_network_foundserver',
         'sfx_network_working', 'sfx_network_newplayer', 'sfx_weapon_plant_hold',
         'sfx_weapon_plant_release', 'sfx_weapon_plant_retrieve', 'sfx_weapon_gun_hit_take']
        + ['sfx_player_%s_%s' % (e, m) for e in ('move', 'land', 'jump')
           for m in ('grass', 'stone', 'gravel', 'wood')]
        + ['sfx_weapon_%s%s' % (c, s) for c in CLASSES
           for s in ('shoot', 'shootAlt', 'shootAlt_flying')]
        + ['sfx_player_%s%s' % (c, s) for c in CLASSES for s in ('hurt', 'death')]
        + ['sfx_weapon_%sexplosion' % b for b in ('bee_', 'painapple_', 'honey_', 'nut_', 'seed_')])

WAVEBANK_NAME = 'wavebank'
RATE, SAMPLES = 22050, 2205  # a tenth of a second of silence


def category_of(cue):
    if cue.startswith('music_'):
        return CATEGORIES.index('Music')
    if cue.startswith('amb_'):
        return CATEGORIES.index('Ambience')
    return CATEGORIES.index('Sfx')


def xgs():
    header_size = 77
    cats = b''.join(struct.pack('<BHHBHBB', 0xFF, 0, 0, 0, 0, 0xB4, 0x02) for _ in CATEGORIES)
    variables = b''.join(struct.pack('<Bfff', f, i, lo, hi) for _, f, i, lo, hi in VARIABLES)
    cat_names = b''.join(c.encode('ascii') + b'\0' for c in CATEGORIES)
    var_names = b''.join(v[0].encode('ascii') + b'\0' for v in VARIABLES)
    cats_off = header_size
    vars_off = cats_off + len(cats)
    cat_names_off = vars_off + len(variables)
    var_names_off = cat_names_off + len(cat_names)
    header = (b'XGSF' + struct.pack('<HHHIIB', 0, 42, 0, 0, 0, 3)
              + struct.pack('<HHHHHHH', len(CATEGORIES), len(VARIABLES), 0, 0, 0, 0, 0)
              + struct.pack('<' + 'I' * 11, cats_off, vars_off, 0, 0, 0, 0,
                            cat_names_off, var_names_off, 0, 0, 0))
    assert len(header) == header_size
    return header + cats + variables + cat_names + var_names


def xwb():
    data = b'\0' * (SAMPLES * 2)
    # MiniWaveFormat: tag PCM (0), 1 channel, rate, block align 2, 16 bits (1).
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    bank_data_off, bank_data_len = 52, 96
    meta_off, meta_len = bank_data_off + bank_data_len, 24
    wave_off = 2048
    header = b'WBND' + struct.pack('<ii', 46, 44)
    header += struct.pack('<' + 'I' * 10, bank_data_off, bank_data_len, meta_off, meta_len,
                          0, 0, 0, 0, wave_off, len(data))
    bank_data = (struct.pack('<ii', 0, 1) + WAVEBANK_NAME.encode('ascii').ljust(64, b'\0')
                 + struct.pack('<iiiiQ', 24, 64, 2048, 0, 0))
    meta = struct.pack('<IIIIII', SAMPLES << 4, fmt, 0, len(data), 0, 0)
    out = header + bank_data + meta
    return out.ljust(wave_off, b'\0') + data


def xsb():
    header_size = 74 + 64
    names = b''.join(c.encode('ascii') + b'\0' for c in CUES)
    wavebank_names = WAVEBANK_NAME.encode('ascii').ljust(64, b'\0')
    sounds_off = header_size
    # One simple sound a category: flags, category, volume (0 dB), pitch, priority, filter,
    # track 0 of wave bank 0.
    used = sorted(set(category_of(c) for c in CUES))
    sound_at = {}
    sounds = b''
    for cat in used:
        sound_at[cat] = sounds_off + len(sounds)
        sounds += struct.pack('<BHBhBHHB', 0, cat, 0xB4, 0, 0, 0, 0, 0)
    cues_off = sounds_off + len(sounds)
    cues = b''.join(struct.pack('<BI', 0, sound_at[category_of(c)]) for c in CUES)
    wavebank_names_off = cues_off + len(cues)
    names_off = wavebank_names_off + len(wavebank_names)
    header = (b'SDBK' + struct.pack('<HHHIIB', 0, 43, 0, 0, 0, 3)
              + struct.pack('<HHHHBHHH', len(CUES), 0, 0, len(CUES), 1, len(used), len(names), 0)
              + struct.pack('<' + 'I' * 10, cues_off, 0, names_off, 0, 0, 0,
                            wavebank_names_off, 0, 0, sounds_off)
              + b'soundbank'.ljust(64, b'\0'))
    assert len(header) == header_size
    return header + sounds + cues + wavebank_names + names

#endregion


if __name__ == '__main__':
    write('Shader/Wave.xnb', xnb_effect())
    write('Sound.xgs', xgs())
    write('wavebank.xwb', xwb())
    write('soundbank.xsb', xsb())
