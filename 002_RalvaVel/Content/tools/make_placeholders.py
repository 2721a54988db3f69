#!/usr/bin/env python3
"""Writes the placeholder art, the SpriteFont descriptions and the XML data of the game's content,
and the matching section of Content.mgcb (between the '#begin placeholders' and '#end placeholders'
lines; the rest of the file is left alone).

Run from anywhere: python3 002_RalvaVel/Content/tools/make_placeholders.py
Only the standard library is used, so the output is the same on every machine.

Sizes follow what the code does with each texture:
- sprite sheets are exactly columns x frame size (Core/Graphics/Animation_Collection.cs);
- the player hitbox images and Levels/*/Platform/Hitbox/NN are never drawn: their width and
  height are the collision shapes (BaseClass.cs, Light/Medium/Heavy.cs, BaseLevel.cs);
- `target` is a circle of radius Width/2; tiles are 512x512; Screen/blank is opaque white.
Everything else is transparent.
"""
import os
import re
import struct
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
CONTENT = os.path.dirname(HERE)
XMLREADER = os.path.join(CONTENT, '..', '..', '001_XMLreader', 'src', 'xmlBase.cs')

CLEAR = (0, 0, 0, 0)
WHITE = (255, 255, 255, 255)


def png(path, width, height, rgba=CLEAR):
    """A width x height PNG filled with one RGBA colour."""
    row = b'\x00' + bytes(rgba) * width
    raw = zlib.compress(row * height, 9)

    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))

    head = struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0)
    data = b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', head) + chunk(b'IDAT', raw) + chunk(b'IEND', b'')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


# (file name, width, height, colour, asset name when it differs from the file's)
textures = []


def tex(name, w, h, rgba=CLEAR, asset=None):
    textures.append((name, w, h, rgba, asset))


# UI and general
tex('Screen/blank', 4, 4, WHITE)
tex('Screen/titleScreen', 1280, 720)
tex('Screen/WELVEREX', 512, 256)
tex('Screen/Shaaark', 512, 256)
tex('border1', 1280, 12)
tex('arrow', 400, 64)
tex('TimeBG', 256, 64)
tex('radarDotLarge', 128, 128)
tex('radarDotSmall', 6, 6)
tex('target', 100, 100)
tex('Levels/Thumbnails/0', 320, 180)
tex('Levels/Thumbnails/1', 320, 180)

# Projectiles: drawn with a fixed origin (6,6); the honey loop is a 3x2 sheet of 80x80 frames
for name in ('nut', 'seed', 'granat'):
    tex('Projectiles/' + name, 12, 12)
tex('Projectiles/Honung_loop', 240, 160)
for name in ('bear_honey', 'tiger_grenade', 'bear_bees', 'squirrel_nuts', 'squirrel_seeds', 'tiger_tongue', 'none'):
    tex('Projectiles/Icons/' + name, 30, 30)

# Players: (file, frame size, columns, rows) as Animation_Collection.cs builds them
HEADS = range(1, 6)
sheets = {
    'Squirrel': [('squirrel_gun', 39, 1, 1), ('squirrel_body_idle', 100, 3, 4), ('squirrel_legs_idle', 100, 3, 4),
                 ('squirrel_body_run', 100, 3, 4), ('squirrel_legs_run', 100, 3, 4),
                 ('squirrel_body_begin_fly', 100, 3, 3), ('squirrel_legs_begin_fly', 100, 3, 3),
                 ('squirrel_body_fly', 100, 1, 1), ('squirrel_legs_fly', 100, 3, 4),
                 ('squirrel_body_idle_shoot', 100, 3, 4), ('squirrel_body_run_shoot', 100, 3, 4),
                 ('squirrel_body_fly_shoot', 100, 1, 1),
                 ('squirrel_legs_jump', 100, 1, 1), ('squirrel_legs_falling', 100, 1, 1)]
                + [('Heads/squirrel_head_%s_%d' % (a, n), 100, 3, 3 if a == 'begin_fly' else 4)
                   for a in ('idle', 'run', 'begin_fly', 'fly') for n in HEADS],
    'Bear': [('bear_gun', 128, 1, 1), ('bear_body_idle', 128, 3, 4), ('bear_legs_idle', 128, 3, 4),
             ('bear_body_run', 128, 3, 4), ('bear_legs_run', 128, 3, 4),
             ('bear_legs_jump', 128, 1, 1), ('bear_legs_falling', 128, 1, 1)]
            + [('Heads/bear_head_%s_%d' % (a, n), 128, 3, 4) for a in ('idle', 'run') for n in HEADS],
    'Tiger': [('tiger_gun_idle', 400, 3, 4), ('tiger_gun_utan_tunga', 400, 1, 1),
              ('tiger_body_idle', 200, 3, 4), ('tiger_legs_idle', 200, 3, 4),
              ('tiger_body_run', 200, 3, 4), ('tiger_legs_run', 200, 3, 4),
              ('tiger_legs_jump', 200, 1, 1), ('tiger_legs_falling', 200, 1, 1)]
             + [('Heads/tiger_head_%s_%d' % (a, n), 200, 3, 4) for a in ('idle', 'run') for n in HEADS],
}
for animal, items in sheets.items():
    for name, frame, cols, rows in items:
        tex('Players/%s/%s' % (animal, name), frame * cols, frame * rows)
    for n in HEADS:
        tex('Players/%s/Heads/Head_%d' % (animal, n), 64, 64)
# the tongue: 580x100 frames, one column of 11
tex('Players/Tiger/tiger_tunga', 580, 1100)

# Player hitboxes, W x H. Light: box W x (H - W/2) over a wheel of radius W/2 (a comment in
# BaseClass.cs names a 64-wide texture); Medium: box W x (H - 0.6W), a 100-high texture per
# Medium.cs; Heavy: geom W x (H - 0.6W), body 20 shorter, so H > 0.6W + 20. Each rig is about
# H tall, less than the 123-px gaps between Level_00's overlapping shelves (28 over 6).
tex('Players/hitboxLight', 64, 96)
tex('Players/hitboxMedium', 70, 100)
tex('Players/hitboxHeavy', 80, 120)

# Levels. Tiles: BaseLevel.CreateTiles loads Overlay\Frontlayer\n and Overlay\Backlayer\n for the
# unmirrored numbers n of each row (Level_00: columns 0-3 of 7 rows; Level_01: columns 0-4).
# Platforms: Hitbox\NN for NN = 00 .. platforms-1; the size is the static rectangle.
WOOD, GRASS, ROCK, LEDGE, PILLAR, BASE = (300, 20), (320, 32), (400, 40), (200, 40), (128, 120), (300, 40)
levels = {
    0: dict(rows=7, cols=4, water=(2048, 1030),
            # Level_00.cs Initialize, in AddInfo order
            platforms=[ROCK, PILLAR, ROCK, BASE, LEDGE, WOOD, WOOD, WOOD, WOOD, WOOD, WOOD, GRASS, WOOD, WOOD,
                       LEDGE, WOOD, WOOD, WOOD, WOOD, WOOD, WOOD, GRASS, WOOD, WOOD, GRASS, WOOD, GRASS, WOOD,
                       WOOD, WOOD, WOOD, WOOD, WOOD, WOOD]),
    # Level_01.cs: 7 rows of 10 columns (columns 5-9 mirror 4-0) and 7 platforms of 400x40
    1: dict(rows=7, cols=5, water=None, platforms=[ROCK] * 7),
}
for level, spec in levels.items():
    folder = 'Levels/Level_%02d/' % level
    for row in range(1, spec['rows'] + 1):
        for col in range(spec['cols']):
            for layer in ('Frontlayer', 'Backlayer'):
                tex('%sOverlay/%s/%d%d' % (folder, layer, row, col), 512, 512)
    for i, (w, h) in enumerate(spec['platforms']):
        tex('%sPlatform/Hitbox/%02d' % (folder, i), w, h)
    if spec['water']:
        tex(folder + 'water', *spec['water'])
    # Background.cs spells the folder "BackGround" for three images and "Background" for tree_01:
    # the files share one folder (a case-insensitive checkout has only one), the assets don't.
    tex(folder + 'BackGround/bakgrund_01', 1024, 1024)
    tex(folder + 'BackGround/bakgrund_02', 256, 256)
    tex(folder + 'BackGround/tree_01', 1024, 1024, asset=folder + 'Background/tree_01')
    tex(folder + 'BackGround/tree_02', 256, 256)

# SpriteFonts: (name, size)
FONTS = [('MenuFont', 18), ('MenuFont16', 16), ('MenuFont20', 20), ('MenuFont24', 24), ('MenuFont28', 28),
         ('MenuFont36', 36), ('FeedbackFont', 14), ('StatsFont', 14), ('NameFont', 12), ('diagnosticFont', 10),
         ('xboxFont', 48)]
SPRITEFONT = '''<?xml version="1.0" encoding="utf-8"?>
<!-- Placeholder font: DejaVu Sans (Debian fonts-dejavu-core), ASCII 32-126. -->
<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">
  <Asset Type="Graphics:FontDescription">
    <FontName>DejaVu Sans</FontName>
    <Size>%d</Size>
    <Spacing>0</Spacing>
    <UseKerning>true</UseKerning>
    <Style>Regular</Style>
    <DefaultCharacter>?</DefaultCharacter>
    <CharacterRegions>
      <CharacterRegion>
        <Start>&#32;</Start>
        <End>&#126;</End>
      </CharacterRegion>
    </CharacterRegions>
  </Asset>
</XnaContent>
'''

# XML data: every public field of the XMLreader class (base class first), values from the
# initializers in xmlBase.cs; the four fields xmlBase leaves without one get these.
XML = [('GameStats', 'xmlBase'), ('classLight', 'xmlClassLight'), ('classMedium', 'xmlClassMedium'),
       ('classHeavy', 'xmlClassHeavy')]
NO_INITIALIZER = {'RestitutionCoefficient': '0.1', 'Health': '100', 'Ammo': '10', 'Reload': '1'}


def xml_fields():
    """class name -> (base class, [(field, type, value)]) read from xmlBase.cs."""
    src = open(XMLREADER, encoding='utf-8').read()
    classes = {}
    for m in re.finditer(r'public class (\w+)(?:\s*:\s*(\w+))?\s*\{(.*?)\n    \}', src, re.S):
        fields = []
        for f in re.finditer(r'public (float|int|bool) (\w+)(?:\s*=\s*([^;]+))?;', m.group(3)):
            kind, name, value = f.groups()
            if value is None:
                value = NO_INITIALIZER.get(name)
            elif kind == 'float':
                value = repr(float(value.rstrip('fF')))
            fields.append((name, value))
        classes[m.group(1)] = (m.group(2), fields)
    return classes


def all_fields(classes, name):
    base, fields = classes[name]
    return (all_fields(classes, base) if base else []) + fields


def main():
    entries = ['/importer:TextureImporter', '/processor:TextureProcessor']
    for name, w, h, rgba, asset in textures:
        png(os.path.join(CONTENT, name + '.png'), w, h, rgba)
        entries.append('/build:%s.png' % name + (';%s.png' % asset if asset else ''))

    entries += ['', '/importer:FontDescriptionImporter', '/processor:FontDescriptionProcessor']
    for name, size in FONTS:
        path = os.path.join(CONTENT, 'Fonts', name + '.spritefont')
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, 'w', encoding='utf-8', newline='\n') as f:
            f.write(SPRITEFONT % size)
        entries.append('/build:Fonts/%s.spritefont' % name)

    classes = xml_fields()
    entries += ['', '/importer:XmlImporter', '/processor:PassThroughProcessor']
    for asset, cls in XML:
        lines = ['<?xml version="1.0" encoding="utf-8"?>', '<XnaContent>',
                 '  <Asset Type="XMLreader.%s">' % cls]
        lines += ['    <%s>%s</%s>' % (n, v, n) for n, v in all_fields(classes, cls)]
        lines += ['  </Asset>', '</XnaContent>', '']
        path = os.path.join(CONTENT, 'XML', asset + '.xml')
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, 'w', encoding='utf-8', newline='\n') as f:
            f.write('\n'.join(lines))
        entries.append('/build:XML/%s.xml' % asset)

    mgcb = os.path.join(CONTENT, 'Content.mgcb')
    text = open(mgcb, encoding='utf-8').read()
    section = '#begin placeholders (written by tools/make_placeholders.py)\n' + '\n'.join(entries) + '\n#end placeholders\n'
    pattern = re.compile(r'#begin placeholders.*?#end placeholders\n', re.S)
    text = pattern.sub(lambda m: section, text) if pattern.search(text) else text.rstrip('\n') + '\n\n' + section
    with open(mgcb, 'w', encoding='utf-8', newline='\n') as f:
        f.write(text)
    print('%d textures, %d fonts, %d XML assets' % (len(textures), len(FONTS), len(XML)))


if __name__ == '__main__':
    main()
