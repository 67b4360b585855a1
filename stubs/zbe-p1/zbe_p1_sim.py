#!/usr/bin/env python3
"""Stand-in for the ZBE P1 programming adapter and the ONE sensor attached to it -- not the real device.

It opens a pseudo-terminal, links its slave to a fixed path (default /tmp/ttyZBE) and answers the Bp frames
ZbeP1Win sends (framing: src/MelriNo/Dranerel/Connection/BpConnectionClass.cs; payloads: the job classes) as the adapter plus
the sensor chosen on the command line:
  hpg      HPG-configurable pressure switch (--device eds3000 | eds824 | unknown, or --material/--group)
  hpg3000  HPG 3000 hand-held in direct mode, holding HPG parameter sets
  eds81x   EDS 81x on the adapter's IO-Link port (material 921950)
  eds4000  EDS 4000 whose LorsaRo ASIC sits on the adapter's I2C bus (material 921234)
  none     the adapter alone
  dranerel a DRANEREL device on the line itself (no adapter), for the library's service window DemoDialogClass
Every answer is computed from the state held here; what a message writes, a later read returns.
Mono 6.8 can open the pty only with the LD_PRELOAD library ptyshim.c beside this file (make -C stubs/zbe-p1).
Python 3 standard library only.
"""
import argparse, math, os, pty, select, signal, struct, sys, time, tty

RSP = ord('*')
TEXTS = {1: 'Invalid data length', 2: 'Value out of range', 3: 'Unknown section'}  # DRANEREL text ids (msg 10)


def le(fmt, *values):
    return struct.pack('<' + fmt, *values)


def seg(text):
    """7-segment encoding: one byte per character, a '.' sets bit 7 of the character before it."""
    out = bytearray()
    for ch in text:
        if ch == '.' and out:
            out[-1] |= 0x80
        else:
            out.append(ord(ch) & 0x7F)
    return bytes(out)


def wave(level, ripple, period, phase=0.0):
    """A normalized (0..10000) value that moves around level."""
    return lambda t: int(round((level + ripple * math.sin(2 * math.pi * t / period + phase)) * 10000))


class Multipacket:
    """Both directions of the multipacket transfer (BpConnectionClass.Receive/TransmitMultipacket)."""
    def __init__(self):
        self.incoming = bytearray()

    @staticmethod
    def read(blob, payload):                    # request i32 offset -> next chunk, empty at the end
        offset = struct.unpack_from('<i', payload)[0]
        return bytes(blob[offset:offset + 200])

    def write(self, payload):                   # request i32 offset + chunk; the last one carries no data
        offset, chunk = struct.unpack_from('<i', payload)[0], payload[4:]
        if offset == 0 and chunk:
            self.incoming = bytearray()
        if not chunk:
            return b'\0', bytes(self.incoming)  # complete blob
        if offset != len(self.incoming):
            return b'\1', None                  # not acknowledged: packet out of sequence
        self.incoming += chunk
        return b'\0', None


# ---------------------------------------------------------------------------------------------------------------
# HPG-configurable sensor (DRANEREL protocol with the HPG messages 90..96)
# Ranges in 1/1000 units: (section id, lower, upper, step, decimals, 7-segment unit).
BAR, PSI, MPA, CEL = (0x20, 0, 250000, 100, 1, 'bar'), (0x21, 0, 3625000, 1000, 0, 'psi'), \
                     (0x22, 0, 25000, 100, 1, 'MPa'), (0x23, -25000, 100000, 100, 1, 'c')
# channels: (code, range indices, level, ripple); sp: channel of each switch point; misc: last config section
DEVICES = {
    'eds3000': dict(id='EDS3446 V02.10', material=906001, group=1, ranges=[BAR, PSI, MPA],
                    channels=[('P', [0, 1, 2], None, 0.004)], sp=[0, 0], misc='eds3000'),
    'eds824': dict(id='EDS824  V01.05', material=906301, group=4, ranges=[BAR, CEL],
                   channels=[('P', [0], None, 0.004), ('T', [1], 0.376, 0.0024)], sp=[0, 0, 1, 1], misc='eds824'),
    'unknown': dict(id='EDS3400 V02.10', material=906999, group=9, ranges=[BAR, PSI, MPA],
                    channels=[('P', [0, 1, 2], None, 0.004)], sp=[0, 0], misc='eds3000'),
}
MISC3000 = ['uni', 'uni2', 'map1', 'map2', 'out2', 'out2a', 'disp', 'loc']  # Eds3000MiscellaneousSectionClass
OU = ['Hno', 'Hnc', 'Fno', 'Fnc']                                          # ou = mode * 2 + direction


class HpgSensor:
    def __init__(self, args, device):
        spec = DEVICES[device]
        self.cls, self.ident, self.serial = args.hpg_class, spec['id'], 12345678
        self.material = args.material if args.material is not None else spec['material']
        self.group = args.group if args.group is not None else spec['group']
        self.ranges, self.sp, self.misc = spec['ranges'], spec['sp'], spec['misc']
        self.channels = [(code, rix, wave(args.pressure / 100.0 if lvl is None else lvl, rip, 7.0 + 3 * i, i))
                         for i, (code, rix, lvl, rip) in enumerate(spec['channels'])]
        # parameter memory and its factory defaults
        d = {}
        for n in range(1, len(self.sp) + 1):
            d.update({'SP%d' % n: 9000 - 1000 * ((n - 1) % 2), 'rP%d' % n: 1000 + 1000 * ((n - 1) % 2),
                      'dS%d' % n: 0, 'dr%d' % n: 0, 'ou%d' % n: 0})
        d.update(dict.fromkeys(MISC3000 if self.misc == 'eds3000' else ['Src1', 'Src2'], 0))
        if self.misc == 'eds824':
            d['Src2'] = 1
        d['ofs'] = 0                                   # zero offset of channel 0, set by CALi
        self.defaults, self.p = d, dict(d)
        # menus: (label, kind, argument); entry id = position + 1
        std, ext = [], []
        for n in range(1, len(self.sp) + 1):
            std += [('SP%d' % n, 'sp', n), ('rP%d' % n, 'rp', n)]
            ext += [('dS%d' % n, 'delay', None), ('dr%d' % n, 'delay', None), ('ou%d' % n, 'sel', OU)]
        if self.misc == 'eds3000':
            ext.append(('uni', 'range', 0))
        else:
            ext += [('Src1', 'sel', ['Pres', 'Temp']), ('Src2', 'sel', ['Pres', 'Temp'])]
        for ci, (code, _, _) in enumerate(self.channels):
            ext += [('Lo.' + code, 'min', ci), ('Hi.' + code, 'max', ci)]
        ext += [('Rs.HL', 'action', None), ('CALi', 'action', None), ('rES', 'action', None)]
        self.entries, self.std_count = std + ext, len(std)
        self.texts = ['nEw', 'Err']                    # nEw at 0: a 0 reply means "ok" everywhere
        for label, kind, arg in self.entries:
            for t in [label] + (arg if kind == 'sel' else []):
                if t not in self.texts:
                    self.texts.append(t)
        self.texts_blob = b''.join(seg(t).ljust(5, b'\0') for t in self.texts)
        self.config_sids = list(range(1, len(self.sp) + 2))
        self.t0, self.last, self.switched = time.monotonic(), None, [False] * len(self.sp)
        self.minmax = [None] * len(self.channels)

    # -- measurement
    def shown(self, ci, t):
        return self.channels[ci][2](t) + (self.p['ofs'] if ci == 0 else 0)

    def sample(self):
        """Follows the values since the last request (min/max every 50 ms) and returns the time now."""
        now = time.monotonic() - self.t0
        t = now if self.last is None else max(self.last, now - 10)
        while True:
            for ci in range(len(self.channels)):
                v, mm = self.shown(ci, t), self.minmax[ci]
                self.minmax[ci] = (v, v) if mm is None else (min(mm[0], v), max(mm[1], v))
            if t >= now:
                break
            t = min(now, t + 0.05)
        self.last = now
        return now

    def range_index(self, ci):
        rix = self.channels[ci][1]
        return rix[self.p['uni']] if len(rix) > 1 else rix[0]

    @staticmethod
    def state(v):                                     # b1 underrun, b2 overflow
        return (2 if v < -200 else 0) | (4 if v > 10200 else 0)

    def measured_values(self):
        now = self.sample()
        bits = 0
        for n, ci in enumerate(self.sp, 1):           # hysteresis (H) or window (F), normally open/closed
            v, hi, lo, ou = self.shown(ci, now), self.p['SP%d' % n], self.p['rP%d' % n], self.p['ou%d' % n]
            if ou >> 1:
                on = lo <= v <= hi
            else:
                on = v >= hi or (self.switched[n - 1] and v > lo)
            self.switched[n - 1] = on
            bits |= (on != bool(ou & 1)) << (n - 1)
        out = bytes([0, len(self.sp) << 5 | bits])
        for ci, ch in enumerate(self.channels):
            raw = ch[2](now)
            ofs = self.p['ofs'] if ci == 0 else 0
            out += bytes([2, self.range_index(ci)]) + le('iiB', raw, ofs, self.state(raw + ofs))
        return out

    # -- menu items
    def bounds(self, name, n):
        return (self.p['rP%d' % n], 10000) if name.startswith('SP') else (0, self.p['SP%d' % n])

    def item(self, eid):
        label, kind, arg = self.entries[eid - 1]
        if kind in ('sp', 'rp'):                       # BoundedNormalized, reload the menu (bounds) on change
            ci = self.sp[arg - 1]
            return bytes([0x84, self.range_index(ci)]) + le('iiii', self.p[label], 0, *self.bounds(label, arg))
        if kind == 'delay':                            # Delay in ms, 0..50 s in 10 ms steps
            return bytes([7, 0xFF]) + le('iiihb', self.p[label], 0, 50000, 10, 2)
        if kind == 'sel':                              # TextSelection
            return bytes([8, 0xFF, self.p[label]] + [self.texts.index(t) for t in arg])
        if kind == 'range':                            # RangeSelection, reload menu and ranges on change
            return bytes([0xC9, 0xFF, self.p['uni']] + self.channels[arg][1])
        if kind in ('min', 'max'):                     # MeasuredValue, read-only
            self.sample()
            v = self.minmax[arg][kind == 'max']
            return bytes([2, self.range_index(arg)]) + le('iiB', v, 0, self.state(v))
        return bytes([0x2A, 0xFF])                     # Action, hidden in the HTML file

    def change(self, eid, data):
        """95: writes a menu item; answers the id of a response text (0 = "nEw" = ok)."""
        err = self.texts.index('Err')
        if not 1 <= eid <= len(self.entries):
            return err
        label, kind, arg = self.entries[eid - 1]
        if kind in ('sp', 'rp', 'delay') and len(data) == 4:
            v = struct.unpack('<i', data)[0]
            lo, hi = self.bounds(label, arg) if kind != 'delay' else (0, 50000)
            if not lo <= v <= hi:
                return err
            self.p[label] = v
        elif kind in ('sel', 'range') and len(data) == 1:
            if data[0] >= (len(arg) if kind == 'sel' else len(self.channels[arg][1])):
                return err
            self.p['uni' if kind == 'range' else label] = data[0]
        elif kind == 'action':
            if data[:1] == b'\1' and label == 'Rs.HL':
                self.sample()
                self.minmax = [None] * len(self.channels)
                self.sample()
            elif data[:1] == b'\1' and label == 'CALi':   # zero adjustment within 5 % of the span
                raw = self.channels[0][2](self.sample())
                if abs(raw) > 500:
                    return err
                self.p['ofs'] = -raw
                self.minmax = [None] * len(self.channels)
            elif data[:1] == b'\1' and label == 'rES':
                self.p = dict(self.defaults)
                self.minmax = [None] * len(self.channels)
        else:
            return err
        return 0

    # -- config sections (13 read / 14 write); layouts of Sections/HpgConfigurableDevice/SwitchPointSectionClass and the misc sections
    def section(self, sid):
        if sid <= len(self.sp):
            g = lambda k: self.p['%s%d' % (k, sid)]
            return le('IIhhBB', g('dS'), g('dr'), g('rP'), g('SP'), g('ou') >> 1, g('ou') & 1)
        return bytes(self.p[k] for k in (MISC3000 if self.misc == 'eds3000' else ['Src1', 'Src2']))

    def set_section(self, sid, data):
        """Answers a DRANEREL text id: 0 accepted, else the reason (see TEXTS)."""
        if sid not in self.config_sids:
            return 3
        if len(data) != len(self.section(sid)):
            return 1
        if sid <= len(self.sp):
            on, off, lo, hi, mode, direction = struct.unpack('<IIhhBB', data)
            if not (0 <= lo <= hi <= 10000 and on <= 50000 and off <= 50000 and mode < 2 and direction < 2):
                return 2
            self.p.update({'dS%d' % sid: on, 'dr%d' % sid: off, 'rP%d' % sid: lo, 'SP%d' % sid: hi,
                           'ou%d' % sid: mode * 2 + direction})
        else:
            keys = MISC3000 if self.misc == 'eds3000' else ['Src1', 'Src2']
            limits = {'uni': len(self.channels[0][1]), 'Src1': 2, 'Src2': 2}
            if any(v >= limits.get(k, 256) for k, v in zip(keys, data)):
                return 2
            self.p.update(zip(keys, data))
        return 0

    def paraset_texts(self):
        """The parameter set texts an HPG 3000 keeps with a stored configuration (as CreateHpgParasetTexts)."""
        lower, upper, _, dec = self.ranges[0][1:5]
        texts = ['SP']
        for n in range(1, len(self.sp) + 1):
            g = lambda k: self.p['%s%d' % (k, n)]
            texts += ['SP%d' % n, '%.*f' % (dec, (g('SP') * (upper - lower) / 10000 + lower) / 1000),
                      'rP%d' % n, '%.*f' % (dec, (g('rP') * (upper - lower) / 10000 + lower) / 1000),
                      'dS%d' % n, '%g' % (g('dS') / 1000), 'dr%d' % n, '%g' % (g('dr') / 1000),
                      'ou%d' % n, OU[g('ou')]]
        return b''.join(seg(t) + b'\0' for t in texts + ['EF'])

    def handle(self, msg, p):
        if msg == 0:
            return self.ident.encode() + b'\r\n'
        if msg == 1:
            return b'\0\0\0'
        if msg == 2:
            return le('BBBBII', self.cls, 0, 0, 0, self.material, self.serial) + b'0001'
        if msg == 10:                                  # Text: u16 id, u8 language -> ASCII
            return TEXTS.get(struct.unpack_from('<H', p)[0], '').encode()
        if msg == 13:                                  # range record or config section bytes
            rng = [r for r in self.ranges if r[0] == p[0]]
            if rng:
                return le('iihb', *rng[0][1:5]) + rng[0][5].encode() + b'\0'
            return self.section(p[0]) if p[0] in self.config_sids else b''
        if msg == 14:
            return le('H', self.set_section(p[0], p[1:]))
        if msg == 90:
            return bytes(r[0] for r in self.ranges)
        if msg == 91:
            return Multipacket.read(self.texts_blob, p)
        if msg == 92:                                  # also [inferred] ReceiveHpgMeasuredValues: no payload ->
            return self.measured_values()             # the record MeasurementDataClass.ReadFromBuffer reads
        if msg == 93:                                  # (entry id, text id) pairs, 0 standard, 1 extended
            part = range(self.std_count) if p[0] == 0 else range(self.std_count, len(self.entries))
            return bytes(b for i in part for b in (i + 1, self.texts.index(self.entries[i][0])))
        if msg == 94:
            # also [inferred] ReceiveHpgMinMaxValues: u8 entry id of "Lo.<code>" / "Hi.<code>" -> type-2 item
            # (02 rangeIdx i32 value i32 offset u8 state) for MeasurementDataClass.ReadMin/MaxValueFromBuffer
            return self.item(p[0]) if 1 <= p[0] <= len(self.entries) else None
        if msg == 95:
            return bytes([self.change(p[0], p[1:])])
        if msg == 96:
            return le('IH', self.material, self.group) + bytes(self.config_sids)
        return None


# ---------------------------------------------------------------------------------------------------------------
class Hpg3000:
    """HPG 3000 in direct mode: keeps 4 parameter sets (info record, section data, texts)."""
    def __init__(self, args):
        self.cls, self.sets, self.selected, self.mp = args.hpg3000_class, [None] * 4, 0, Multipacket()
        if not args.empty_paraset:
            s = HpgSensor(args, args.device)
            self.sets[0] = dict(material=s.material, group=s.group, sids=s.config_sids,
                                data={i: s.section(i) for i in s.config_sids}, texts=s.paraset_texts())

    def handle(self, msg, p):
        if msg in (0, 1, 2):
            return {0: b'HPG3000 V02.00\r\n', 1: b'\0\0\0',
                    2: le('BBBBII', self.cls, 0, 0, 0, 909000, 4711) + b'0001'}[msg]
        ps = self.sets[self.selected]
        if msg == 100:
            # [inferred] ReceiveHpgParasetInformations: request u8 parasetNumber (selects the set the following
            # 101..105 use) -> u8 exists, u32 material, u16 group, n x u8 sectionId (HpgParasetClass.ReadFromBuffer)
            self.selected = p[0] if p and p[0] < len(self.sets) else 0
            ps = self.sets[self.selected] if p and p[0] < len(self.sets) else None
            return le('BIH', 0, 0, 0) if ps is None else le('BIH', 1, ps['material'], ps['group']) + bytes(ps['sids'])
        if msg == 101:
            # [inferred] TransmitHpgParasetInformations: request u8 parasetNumber (selects the set the following
            # 102..105 use), u8 exists, u32 material, u16 group, n x u8 sectionId (HpgParasetClass.WriteToBuffer)
            # into that set, which it empties -> u8 0 (accepted)
            self.selected = p[0] if p[0] < len(self.sets) else 0
            exists, material, group = struct.unpack_from('<BIH', p, 1)
            self.sets[self.selected] = dict(material=material, group=group, sids=list(p[8:]), data={},
                                            texts=b'') if exists else None
            return b'\0'
        if msg == 102:
            # [inferred] ReceiveHpgSectionData: request u8 sectionId -> the section's bytes (as message 13)
            return ps['data'].get(p[0], b'') if ps else b''
        if msg == 103:
            # [inferred] TransmitHpgSectionData: request u8 sectionId + bytes -> u16 result text id (as message 14):
            # 0 stored, 3 the section is not in the set's information record
            if not ps or p[0] not in ps['sids']:
                return le('H', 3)
            ps['data'][p[0]] = bytes(p[1:])
            return le('H', 0)
        if msg == 104:                                 # ReceiveHpgParaSetTexts: multipacket read of the texts
            return Multipacket.read(ps['texts'] if ps else b'', p)
        if msg == 105:                                 # TransmitHpgParaSetTexts: multipacket write
            ack, blob = self.mp.write(p)
            if blob is not None and ps:
                ps['texts'] = blob
            return ack
        return None


# ---------------------------------------------------------------------------------------------------------------
class Eds81x:
    """EDS 81x IO-Link device: ISDU parameters by (index, subindex)."""
    def __init__(self, args):
        self.material, self.wave = 921950, wave(args.pressure / 100.0, 0.004, 7.0)
        self.t0 = time.monotonic()
        self.page = bytes([0, 0x23, 0x23, 0x11, 0x11, 0x03, 0, 0x01, 0x5C, 0x03, 0x25, 0x6E, 0, 0, 0, 0])
        # SP1/SP2: u8 channel 1, u8 outFunc, i16BE SP, rSP, winHigh, winLow (0.1 bar), u16BE on/off delay (ms)
        self.sp = {0x40: struct.pack('>BBhhhhHH', 1, 0, 2250, 250, 2250, 250, 0, 0),
                   0x41: struct.pack('>BBhhhhHH', 1, 0, 2000, 500, 2000, 500, 0, 0)}
        self.events = b''                               # pending IO-Link events: u8 qualifier, u16BE code each

    def read(self, index, sub):
        """-> (status, data); status 0 ok, 4 no such parameter."""
        if index == 0:
            return (0, self.page) if sub == 0 else (0, self.page[sub - 1:sub]) if sub <= 16 else (4, b'')
        strings = {0x12: 'EDS 810-250', 0x13: 'Mn%d' % self.material, 0x15: 'Sn12345678', 0x17: '0102'}
        if index in strings:
            return 0, strings[index].encode() + b'\0'
        if index in self.sp:
            return 0, self.sp[index]
        if index == 0x60:                              # process value: pressure in 0.1 bar, big-endian
            return 0, struct.pack('>h', self.wave(time.monotonic() - self.t0) * 2500 // 10000)
        return 4, b''

    def write(self, index, sub, data):
        if index not in self.sp or sub != 0:
            return 4
        if len(data) != 14:
            return 3
        self.sp[index] = bytes(data)
        self.events += b'\x94\xff\x91'                  # DS_UPLOAD_REQ: the parameters changed (notification)
        return 0


class LorsaRoAsic:
    """EDS 4000 ASIC on the I2C bus: 80 EEPROM words and 24 RAM words (the working copy of words 0..23).
    Words travel big-endian (high byte first) in both directions. [inferred] EEPROM word jobs, through 227:
    ReceiveEepromWord(a): tx [0x78, a] (or 0x60|a, 0x70|a-16), then tx [] rx 2 -> hi, lo (as ReceiveRamWordJob);
    TransmitEepromWord(a, value): tx [0x38, a, hi, lo] (its callers pass the value byte-swapped, so the job sends
    that value's low byte first); ReceiveMaterialNumber: words 70 (high) and 71 (low)."""
    ADDRESS = 0xF0
    MATERIAL_HIGH, MATERIAL_LOW = 70, 71              # [inferred] ReceiveMaterialNumber reads these two words

    def __init__(self):
        ee = [0] * 80
        lower_raw, noise = 20, 2                      # 34 lower raw value, 76 noise optimisation
        for start, point in ((16, 1000), (13, 1600)):  # SP1 / SP2: point, hysteresis (0..2000), delays (8 ms)
            ee[start:start + 3] = [(point + lower_raw - noise) << 5, (80 - 2 * noise) << 5, 1 | 1 << 8]
        ee[19] = 0x000F                               # port control word: P1/P2 normally open and active
        ee[20] = ~sum(ee[:20]) & 0xFFFF               # CRC
        ee[34], ee[35], ee[36], ee[68] = lower_raw, 2020, 2, 0x0000   # unit code in the high byte, 0x50 = psi
        ee[self.MATERIAL_HIGH], ee[self.MATERIAL_LOW] = 921234 >> 16, 921234 & 0xFFFF
        ee[72], ee[73], ee[74], ee[75], ee[76], ee[78] = 250, 0, 10, 1, noise, 0
        self.ee, self.ram, self.pointer = ee, ee[:24], None

    def transfer(self, tx, rx_count):
        """Runs the I2C commands of src/MelriNo/ZbeP1Win/Jobs/LorsaRo/Commands.cs; -> (status, rx bytes); status 2 = NAK."""
        i = 0
        while i < len(tx):
            c = tx[i]
            i += 1
            arg = lambda n: tx[i:i + n] if len(tx) >= i + n else None
            if c == 0x10:                                              # StartCalibration
                pass
            elif 0x40 <= c <= 0x57:                                    # ReadRam0/1: latch RAM word
                self.pointer = ('ram', c & 0x0F if c < 0x50 else 16 + (c & 7))
            elif 0x60 <= c <= 0x77:                                    # ReadEeWord0/1: latch EEPROM word
                self.pointer = ('ee', c & 0x0F if c < 0x70 else 16 + (c & 7))
            elif c == 0x78 and arg(1) and arg(1)[0] < len(self.ee):    # ReadEeWord, address byte
                self.pointer, i = ('ee', tx[i]), i + 1
            elif 0xA0 <= c <= 0xB7 and arg(2):                         # WriteRam0/1: hi, lo
                self.ram[c & 0x0F if c < 0xB0 else 16 + (c & 7)], i = tx[i] << 8 | tx[i + 1], i + 2
            elif c in (0x28, 0x38) and arg(3) and tx[i] < len(self.ee):  # WriteEeReg/WriteEeWord: addr, hi, lo
                self.ee[tx[i]], i = tx[i + 1] << 8 | tx[i + 2], i + 3
            elif 0xC0 <= c <= 0xD7:                                    # CopyRam0/1: one RAM word to EEPROM
                a = c & 0x0F if c < 0xD0 else 16 + (c & 7)
                self.ee[a] = self.ram[a]
            elif c == 0xD8:                                            # CopyRam: all RAM words to EEPROM
                self.ee[:24] = self.ram
            else:
                return 2, b''
        out = bytearray()
        while len(out) < rx_count:                                     # words big-endian from the latched one
            if self.pointer is None:
                return 2, b''
            area, a = self.pointer
            words = self.ram if area == 'ram' else self.ee
            out += struct.pack('>H', words[a % len(words)])
            self.pointer = (area, a + 1)
        return 0, bytes(out[:rx_count])


# ---------------------------------------------------------------------------------------------------------------
class Adapter:
    """ZBE P1: answers its own messages and, in pass-through mode, hands the frames to the DRANEREL sensor."""
    def __init__(self, args):
        self.cls, self.kind = args.adapter_class, args.sensor
        self.sensor = HpgSensor(args, args.device) if args.sensor == 'hpg' else \
            Hpg3000(args) if args.sensor == 'hpg3000' else None
        self.iolink = Eds81x(args) if args.sensor == 'eds81x' else None
        self.asic = LorsaRoAsic() if args.sensor == 'eds4000' else None
        self.passthrough = args.passthrough
        self.mode = 2 if args.passthrough else 0      # 0 none, 1 IO-Link, 2 DRANEREL (ComModeEnum)
        self.wakeup = None                            # time of the first 'o' since the last reset
        self.isdu = None                              # pending IO-Link request: (time, index, sub, data or None)

    def handle(self, msg, p):
        if msg == 19:                                 # PassThrough: u8 port | 0x80 permanent -> u8 0 ok, 1 bad port
            port = p[0] & 0x7F if p else 0
            if port > 1:
                return b'\1'
            self.passthrough = port == 1
            return b'\0'
        if self.passthrough:
            return self.sensor.handle(msg, p) if self.sensor and self.mode == 2 else None
        if msg in (0, 1, 2):
            return {0: b'ZBE P1  V01.00\r\n', 1: b'\0\0\0',
                    2: le('BBBBII', self.cls, 0, 0, 0, 921000, 1001) + b'0001'}[msg]
        if msg == 110:
            # [inferred] ResetConnection 'n': no payload -> u8 0; switches the IO-Link and DRANEREL lines off
            self.mode, self.wakeup, self.isdu = 0, None, None
            return b'\0'
        if msg == 111:                                # ConnectIoLink 'o': empty while waking the device up,
            if self.mode == 2:                        # then 0 up, 1 other command running, 2 no IO-Link device
                return b'\1'
            self.wakeup = self.wakeup or time.monotonic()
            if time.monotonic() - self.wakeup < 0.2:
                return b''
            self.mode = 1 if self.iolink else 0
            return b'\0' if self.iolink else b'\2'
        if msg == 112:                                # ConnectDranerel 'p': 0 ok, 1 IO-Link still running
            if self.mode == 1:
                return b'\1'
            self.mode = 2
            return b'\0'
        if msg == 113:                                # ConnectionState 'q': b0-1 mode, b2 established
            return bytes([self.mode | (4 if self.mode else 0) | (0x80 if self.iolink and self.iolink.events else 0)])
        if msg == 121:
            return self.isdu_transfer(p)
        if msg == 123:                                # IO-Link events '{': u8 error code, the pending events
            return self.iolink_events()
        if msg == 227:
            return self.i2c_tunnel(p)
        return None

    def iolink_events(self):
        events, self.iolink.events = (self.iolink.events, b'') if self.iolink else (b'', b'')
        return b'\0' + events

    def isdu_transfer(self, p):
        """121 'y'. Read: u16 index, u8 sub -> empty; then empty requests (polls) -> empty while busy, else
        u8 status + data. [inferred] Write (TransmitEds81xSectionData, TransmitIoddRequest): u16 index, u8 sub,
        data... -> empty; polls -> u8 status. Status 0 ok, 1 device not connected, 3 size error, 4 rejected."""
        if p:
            index, sub = struct.unpack_from('<HB', p)
            self.isdu = (time.monotonic(), index, sub, bytes(p[3:]) if len(p) > 3 else None)
            return b''
        if self.isdu is None:
            return b'\4'
        started, index, sub, data = self.isdu
        if time.monotonic() - started < 0.05:
            return b''
        self.isdu = None
        if self.mode != 1 or not self.iolink:
            return b'\1'
        if data is not None:
            return bytes([self.iolink.write(index, sub, data)])
        status, value = self.iolink.read(index, sub)
        return bytes([status]) + value

    def i2c_tunnel(self, p):
        """[inferred] 227 TransferI2cTunnel: request u8 i2cAddress, u8 rxCount, u16 delayMs, tx bytes...
        -> u8 status (0 ok, 1 no device answers the address, 2 NAK or bad request), rx bytes (only on 0)."""
        if len(p) < 4:
            return b'\2'
        address, rx_count = p[0], p[1]
        if not self.asic or address != LorsaRoAsic.ADDRESS:
            return b'\1'
        status, rx = self.asic.transfer(bytes(p[4:]), rx_count)
        return bytes([status]) + rx


# ---------------------------------------------------------------------------------------------------------------
# Generic DRANEREL device (class 2, as DemoDialogClass connects to it directly, no adapter): channels, texts in two
# languages, sections and groups, test bench, internal values, tables, password, firmware memory, pass-through ports.
DRN_TEXTS = ({1: 'English,Deutsch', 100: 'Device settings', 101: 'Switch point 1', 102: 'Switch point 2',
              103: 'Display', 110: 'Switch point 1', 111: 'Switch point', 112: 'Reset point', 113: 'Function',
              114: 'Hysteresis', 115: 'Window', 116: 'Delay in ms', 117: 'Store', 120: 'Switch point 2',
              130: 'Display', 131: 'Tag', 132: 'Display on', 140: 'Reset point above switch point',
              141: 'No such function', 200: 'Switch points', 201: 'Display settings', 300: 'Pressure',
              301: 'Temperature', 400: 'Ready', 401: 'Test mode', 500: 'Wrong password', 501: 'Unknown command',
              502: 'Device is locked'},
             {1: 'English,Deutsch', 100: 'Geraeteeinstellungen', 111: 'Schaltpunkt', 112: 'Rueckschaltpunkt',
              200: 'Schaltpunkte', 300: 'Druck', 301: 'Temperatur', 400: 'Bereit', 500: 'Falsches Passwort'})
SP_ELEMENTS = [(111, 9, 1), (112, 9, 1), (113, 14, 2), (114, 15, 0), (115, 15, 0), (116, 10, 0), (117, 16, 0)]
DRN_SECTIONS = {0: [(100, 0, 0), (101, 1, 1), (102, 1, 2), (103, 1, 3)],   # (text id, element kind, info)
                1: [(110, 0, 0)] + SP_ELEMENTS, 2: [(120, 0, 0)] + SP_ELEMENTS,
                3: [(130, 0, 0), (131, 3, 12), (132, 13, 0), (117, 16, 0)]}
DRN_GROUPS = [(21, 200, [1, 2]), (22, 201, [3])]                      # (group id, text id, section ids)
DRN_TABLES = [('Linearization', [('Input', 6, 1), ('Output', 6, 1)],
               [(0, 0), (500, 498), (1000, 1003), (1500, 1499), (2000, 2001), (2500, 2500)]),
              ('Limits', [('Lower', 9, 0), ('Upper', 9, 0)], [(0, 2500)])]  # (name, (caption, type, dec), rows)
DRN_READ_VALUES = [('Temperature', 6, 1), ('OpHours', 10, 0), ('Supply', 9, 2)]
DRN_WRITE_VALUES = [('Offset', 6, 1), ('Filter', 8, 0)]


def crc16(data):
    """CRC-16 CCITT as Crc16Class computes it."""
    reg = 0xFFFF
    for b in data:
        reg ^= b << 8
        for _ in range(8):
            reg = ((reg << 1) ^ 0x1021) & 0xFFFF if reg & 0x8000 else (reg << 1) & 0xFFFF
    return reg


def column(caption, kind, dec):
    return caption.encode().ljust(14, b'\0') + bytes([kind, dec & 0xFF])


class DranerelDevice:
    """A DRANEREL device answering on the line itself. Pass-through port 1 leads to an HPG sensor (--device)."""
    PROCEDURE, PLATFORM = 1, 5

    def __init__(self, args):
        self.ident, self.t0 = b'DEMO-DRNV01.00\r\n', time.monotonic()
        self.pressure, self.minmax = wave(0.4, 0.01, 7.0), None
        self.data = {1: le('HHBI', 1000, 900, 0, 0), 2: le('HHBI', 2000, 1800, 0, 0), 3: b'PT-100'.ljust(12, b'\0') + b'\1'}
        self.tables = [b''.join(le('hh' if t[1][0][1] == 6 else 'HH', *r) for r in t[2]) for t in DRN_TABLES]
        self.table, self.mp = 0, Multipacket()
        self.offset, self.filter = 0, 4                      # internal write values
        self.test, self.out, self.panel, self.options = False, le('HB', 0, 0), b' ' * 8 + b'\0', le('BBH', 0, 0, 100)
        self.key, self.buttons = 0, 0
        self.password, self.locked, self.logged_in = '', False, False
        self.memory = bytes((i * 7 + 3) & 0xFF for i in range(1024))   # firmware segment 0
        self.fw_enabled, self.fw_upload = False, None
        self.port, self.sub, self.asic = 0, HpgSensor(args, args.device), LorsaRoAsic()
        self.address, self.records, self.record, self.directory = '+', self.recordings(), None, b''

    def now(self):
        return time.monotonic() - self.t0

    def values(self):                                         # pressure (0.1 bar, + offset), temperature (0.1 C)
        t = self.now()
        return [self.pressure(t) * 2500 // 10000 + self.offset, 235 + int(3 * math.sin(t / 5))]

    def state(self):
        return bytes([1 if self.test else 0]) + le('H', 0) + (b'#401' if self.test else b'#400') + b'\0' + le('I', 0)

    def writable(self):
        return not self.locked or self.logged_in

    def command(self, text):
        """17: password commands (PasswordModeEnumClass.Command) -> "OK", a refusal as "#text id"."""
        words = text.split()
        cmd, arg = (words[0] if words else ''), words[1:]
        if cmd == 'PwState':
            return 'Lock' if self.locked else 'Free'
        if cmd == 'Logoff':
            self.logged_in = False
            return 'OK'
        if cmd == 'Lock' and len(arg) == 1:
            self.password, self.locked, self.logged_in = arg[0], True, False
            return 'OK'
        if cmd in ('Logon', 'Free', 'NewPw') and arg and (not self.locked or arg[0] != self.password):
            return '#500'
        if cmd == 'Logon' and len(arg) == 1:
            self.logged_in = True
            return 'OK'
        if cmd == 'Free' and len(arg) == 1:
            self.locked = self.logged_in = False
            return 'OK'
        if cmd == 'NewPw' and len(arg) == 2:
            self.password = arg[1]
            return 'OK'
        return self.ident[:14].decode() if cmd == 'Version' else '#501'

    def set_section(self, sid, data):
        """14 -> u16 text id: 0 stored, else why not."""
        if sid not in self.data or len(data) != len(self.data[sid]):
            return 141
        if not self.writable():
            return 502
        if sid in (1, 2):
            sp, rp, function, _ = struct.unpack('<HHBI', data)
            if function > 1:
                return 141
            if rp > sp or sp > 2500:
                return 140
        self.data[sid] = bytes(data)
        return 0

    def test_bench(self, msg, p):
        if msg == 200:                                        # TestState: read, or write and echo
            if p:
                self.test = bool(p[0])
            return bytes([self.test])
        if msg == 201:                                        # IoGroupIds: IoGroup-7.xml, ConfigGroup-21-22.xml
            return le('HHH', 7, 21, 22)
        if msg == 204:                                        # inputs: pressure, analog and relays wired back
            analog, relays = struct.unpack('<HB', self.out)
            simulation = self.options[0] & 1                  # option flag: the pressure input follows the analog output
            return le('hHB', analog if simulation else self.values()[0], analog, relays)
        if msg == 202:
            return bytes([self.key, self.buttons])
        if msg in (203, 205, 206):                            # output panel, outputs, options
            size = {203: 9, 205: 3, 206: 4}[msg]
            if not self.test:
                return b'\1'
            if len(p) != size:
                return b'\2'
            if msg == 203:
                self.panel = bytes(p)
            elif msg == 205:
                self.out = bytes(p)
            else:
                self.options = bytes(p)
            return b'\0'
        if msg == 207:                                        # test functions
            if p[0] == 1:
                return b'Selftest OK'
            if p[0] == 2:
                self.key, self.buttons = 1, self.buttons | 1
                return b'\0'
            if p[0] == 3:
                return self.panel[:8].rstrip(b'\0 ') or b'-'
            if p[0] == 4:
                self.key, self.buttons = 0, 0
                return b'\0'
            return b'\1'
        return None

    def recordings(self):
        """Recordings in the device's memory: tag -> (name, number, start in s since 2000, header, data). Data: pressure
        samples (Int16, 0.1 bar) a second apart; the header starts with the size of the data."""
        records = {}
        for tag, number, start in ((3, 1, 789004800), (7, 2, 789008400)):
            data = b''.join(le('h', self.pressure(t) * 2500 // 10000) for t in range(60 * number))
            header = le('iHH', len(data), 1, 1000) + b'Pressure'.ljust(10, b'\0') + b'bar'.ljust(8, b'\0') + bytes(26)
            records[tag] = ('Pressure', number, start, header, data)
        return records

    def recording(self, msg, p):
        """4..8: directory, file request and download, delete."""
        if msg == 4:                                          # CreateDirectory -> u16 count; entries: i16 tag, i16 0,
            self.directory = b''.join(le('hh', tag, 0) + r[0].encode().ljust(32, b'\0') + le('iI', r[1], r[2])
                                      for tag, r in sorted(self.records.items()))    # name (32), i32 number, u32 start
            return le('H', len(self.records))
        if msg == 5:
            return Multipacket.read(self.directory, p)
        if msg == 6:                                          # RequestFile: i16 tag, i16 part (0 header, 1 data)
            tag, part = struct.unpack('<hh', p)               # -> u8 0 ok, 1 no such file
            if tag not in self.records or part not in (0, 1):
                return b'\1'
            self.record = self.records[tag][3 + part]
            return b'\0'
        if msg == 7:
            return Multipacket.read(self.record or b'', p)
        if msg == 8:                                          # DeleteFile: i16 tag -> u8 0 deleted, 1 no such file
            return b'\0' if self.records.pop(struct.unpack('<h', p)[0], None) else b'\1'
        return None

    def bus_address(self, p):
        """18 Busaddress: read, or u8 new address (printable, not '*') -> the address now held."""
        if p and 0x20 < p[0] < 0x7F and p[0] != RSP:
            self.address = chr(p[0])
        return self.address.encode()

    def firmware(self, msg, p):
        if msg == 220:                                        # FwuIdentify: u16 procedure, u16 platform
            return le('HH', self.PROCEDURE, self.PLATFORM)
        if msg == 221:
            self.fw_enabled = bytes(p) == ('Enable Update %d:%d' % (self.PROCEDURE, self.PLATFORM)).encode()
            return b'\0' if self.fw_enabled else b'\1'
        if msg == 222:                                        # FwuSelect: u16 area, u16 direction (1 upload), u32 size
            area, direction, size = struct.unpack('<HHI', p)
            if area != 0:
                return b'\1'
            if direction == 1 and not self.fw_enabled:
                return b'\2'
            self.fw_upload = size if direction == 1 else None
            return b'\0'
        if msg == 223:                                        # FwuDataToSlave: multipacket into the selected segment
            if self.fw_upload is None:
                return b'\1'
            ack, blob = self.mp.write(p)
            if blob is not None and len(blob) == self.fw_upload:
                self.memory, self.fw_upload = blob, None
            return ack
        if msg == 224:
            return Multipacket.read(self.memory, p)
        if msg == 225:
            ok = self.fw_enabled and bytes(p) == b'Activate Update'
            self.fw_enabled = False
            return b'\0' if ok else b'\1'
        if msg == 226:                                        # boot loader id, then validation tag + information
            return b'BOOTLDR V02.01\r\n' if p[0] == 0 else b'DRN1Platform %d' % self.PLATFORM
        return None

    def handle(self, msg, p):
        if msg == 19:                                         # PassThrough: port count, or u8 port | 0x80 permanent
            if not p:
                return b'\2'
            if p[0] & 0x7F > 2:
                return b'\1'
            self.port = p[0] & 0x7F
            return b'\0'
        if self.port:
            return self.sub.handle(msg, p) if self.port == 1 else None
        if msg == 0:
            return le('H', crc16(self.memory)) if p == b'\x63' else self.ident
        if msg == 1:
            return self.state()
        if msg == 2:                                          # signature, header, then 2 blocks per channel
            offset = struct.unpack('<H', p)[0]
            if offset == 0:
                return le('BBBBII', 2, 1, 0, 0, 923000, 20240001) + b'A001'
            if offset == 16:                                  # packet size, features low, channels, features high
                return bytes([0, 0xC7, 2, 0x11]) + le('III', 3, 3, 3)
            channels = [le('iihh', 0, 2500, 0, 2500) + b'Pressure'.ljust(10, b'\0') + b'bar'.ljust(8, b'\0') + b'\1\2',
                        le('iihh', -250, 1000, -250, 1000) + b'Temp'.ljust(10, b'\0') + b'C'.ljust(8, b'\0') + b'\1\2']
            blob = b''.join(channels)
            return blob[offset - 32:offset - 16] if 32 <= offset < 32 + len(blob) else b''
        if msg == 3:                                          # value, min, max per channel (Int16)
            v = self.values()
            if p[:1] == b'\1' or self.minmax is None:
                self.minmax = [(x, x) for x in v]
            self.minmax = [(min(a, x), max(b, x)) for (a, b), x in zip(self.minmax, v)]
            return b''.join(le('hhh', x, a, b) for x, (a, b) in zip(v, self.minmax))
        if 4 <= msg <= 8:
            return self.recording(msg, p)
        if msg == 18:
            return self.bus_address(p)
        if msg == 10:                                         # Text: u16 id, u8 language
            tid, lang = struct.unpack('<HB', p)
            return (DRN_TEXTS[lang % 2].get(tid) or DRN_TEXTS[0].get(tid, '')).encode() + b'\0'
        if msg == 11:                                         # SectionElements
            return b''.join(le('HBB', *e) for e in DRN_SECTIONS.get(p[0], []))
        if msg == 12:                                         # SectionOptions: hidden bits, read-only bits
            return bytes(2 * ((len(DRN_SECTIONS[p[0]]) - 1) // 8 + 1)) if p[0] in DRN_SECTIONS else b''
        if msg == 13:
            return self.data.get(p[0], b'')
        if msg == 14:
            return le('H', self.set_section(p[0], bytes(p[1:])))
        if msg == 15:                                         # ExtendedFeatures page 0
            return b'he:fwu,ctb=300'
        if msg == 16:                                         # GroupLists: count, then u16 id, u16 text, sections
            return bytes([len(DRN_GROUPS)]) if not p else le('HH', *DRN_GROUPS[p[0]][:2]) + bytes(DRN_GROUPS[p[0]][2])
        if msg == 17:
            return self.command(bytes(p).decode('latin-1')).encode()
        if 200 <= msg <= 207:
            return self.test_bench(msg, p)
        if msg == 208:                                        # InternalValues: table 0 read / 1 write, kind 0 info
            table, kind = p[0], p[1]
            infos = DRN_READ_VALUES if table == 0 else DRN_WRITE_VALUES
            if kind == 0:
                return bytes([len(infos)]) + b''.join(column(*i) for i in infos)
            if table == 1 and len(p) > 2:
                if len(p) != 5:
                    return b'\2'
                self.offset, self.filter = struct.unpack('<hB', p[2:])
                return b'\0'
            if table == 0:
                return le('hIH', self.values()[1], 1234 + int(self.now() / 3600), 2410)
            return le('hB', self.offset, self.filter)
        if msg == 210:                                        # InternalTableInfos: names, or the columns of one
            if not p:
                return ';'.join(t[0] for t in DRN_TABLES).encode()
            if p[0] >= len(DRN_TABLES):
                return b''
            self.table = p[0]
            return b''.join(column(*c) for c in DRN_TABLES[p[0]][1])
        if msg == 211:
            return Multipacket.read(self.tables[self.table], p)
        if msg == 212:
            ack, blob = self.mp.write(p)
            if blob is not None and len(blob) % 4 == 0 and self.writable():
                self.tables[self.table] = blob
            return ack
        if 220 <= msg <= 226:
            return self.firmware(msg, p)
        if msg == 227:
            return Adapter.i2c_tunnel(self, p)
        return None


# ---------------------------------------------------------------------------------------------------------------
def frame(msg, payload):
    assert len(payload) <= 249
    body = bytes([len(payload) + 2, RSP, msg]) + payload
    return b'\2' + body + bytes([~sum(body) & 0xFF, 3])


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('sensor', choices=['hpg', 'hpg3000', 'eds81x', 'eds4000', 'none', 'dranerel'])
    ap.add_argument('--port', default='/tmp/ttyZBE', help='path of the symlink to the pty (default /tmp/ttyZBE)')
    ap.add_argument('--device', choices=sorted(DEVICES), default='eds3000',
                    help='the HPG sensor (hpg), or the device in the HPG 3000 parameter set 0 (hpg3000)')
    ap.add_argument('--material', type=int, help='material number of the HPG sensor instead of the device\'s')
    ap.add_argument('--group', type=int, help='group id of the HPG sensor instead of the device\'s')
    ap.add_argument('--pressure', type=float, default=1.2, help='pressure level in %% of the span (CALi: <= 5)')
    ap.add_argument('--adapter-class', type=int, default=4, help='DeviceClassEnum.HpgAdapter (4)')
    ap.add_argument('--hpg-class', type=int, default=3, help='DeviceClassEnum.HpgConfigurableDevice (3)')
    ap.add_argument('--hpg3000-class', type=int, default=5, help='DeviceClassEnum.Hpg3000 (5)')
    ap.add_argument('--passthrough', action='store_true', help='start in pass-through (for SpecialConnect)')
    ap.add_argument('--empty-paraset', action='store_true', help='hpg3000: no parameter set stored')
    ap.add_argument('--no-adapter', action='store_true', help='the line is open but nothing answers')
    ap.add_argument('--echo', action='store_true', help='echo each request before answering (half-duplex line)')
    ap.add_argument('--log', help='trace file: each request and response in hex')
    args = ap.parse_args()

    adapter = DranerelDevice(args) if args.sensor == 'dranerel' else Adapter(args)
    master, slave = pty.openpty()
    tty.setraw(slave)                                 # keep the slave open: no EIO when the program closes
    if os.path.lexists(args.port):
        os.remove(args.port)
    os.symlink(os.ttyname(slave), args.port)
    log = open(args.log, 'w', buffering=1) if args.log else None
    trace = lambda tag, data: log and log.write('%s.%03d %s %s\n' % (
        time.strftime('%H:%M:%S'), time.time() * 1000 % 1000, tag, data.hex(' ') if data else '(none)'))
    print('zbe_p1_sim: %s on %s -> %s' % (args.sensor, args.port, os.ttyname(slave)), flush=True)

    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    buf = bytearray()
    try:
        while True:
            ready = select.select([master], [], [], 0.2)[0]
            if ready:
                buf += os.read(master, 4096)
            elif buf:
                del buf[0]                            # an incomplete frame went stale: resynchronise
            while buf:
                start = buf.find(2)
                if start < 0:
                    buf.clear()
                    break
                del buf[:start]
                if len(buf) < 2 or len(buf) < buf[1] + 4:
                    break
                n = buf[1] + 4
                if buf[1] < 2 or buf[n - 1] != 3 or sum(buf[1:n - 1]) & 0xFF != 0xFF:
                    del buf[0]
                    continue
                request = bytes(buf[:n])
                del buf[:n]
                trace('rx', request)
                try:
                    answer = None if args.no_adapter else adapter.handle(request[3], request[4:-2])
                except (IndexError, struct.error):     # payload too short for the message: no answer
                    answer = None
                out = (request if args.echo else b'') + (frame(request[3], answer) if answer is not None else b'')
                trace('tx', frame(request[3], answer) if answer is not None else None)
                if out:
                    os.write(master, out)
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.islink(args.port):
            os.remove(args.port)


if __name__ == '__main__':
    main()
