/* Stand-in for Utilities.dll, the native channel-coding library that CBeacon calls
 * (ChannelCoding_*); the real tables cannot be had.
 * A channel string is [band][type][address]: band "LM" (LMF), "M" (MF) or "H" (HF); type II, IR,
 * CI, CR, CIS or CRS; address one to six decimal digits and nothing after. The channel number is
 * address / 100, the layout of the MON: command (IR100..IR1500 are channels 1..15, IR1700..IR3100
 * channels 17..31, CI0 and CI1600 the channel-mode slots).
 * The channel value returned packs band * 10000000 + type * 1000000 + address, so any channel is
 * above zero and 0 means "not a channel". Bands as passed in: 1 MF, 2 LMF, 3 HF; 0 (None) takes the
 * band the string names in front, MF when it names none.
 * Frequencies in Hz, fitted to the channel lists of the HPT tank tests (II1701 33.25 kHz ...
 * II2701 38.25 kHz, IR1801 20.5 kHz ... IR3001 32.5 kHz, LMII1701 14 kHz ... LMII2701 19 kHz):
 * MF initiator (II, CI, CIS) 24750 + 500 n, MF responder (IR, CR, CRS) 2500 + 1000 n,
 * LMF either side 5500 + 500 n. HF has no known table: 0. */
#include <string.h>

enum { BAND_MF = 1, BAND_LMF = 2, BAND_HF = 3 };
enum { T_II = 1, T_IR, T_CI, T_CR, T_CIS, T_CRS };

static const struct { const char *name; int type; } s_types[] = {
    { "CIS", T_CIS }, { "CRS", T_CRS }, { "CI", T_CI }, { "CR", T_CR }, { "II", T_II }, { "IR", T_IR }
};

int ChannelCoding_ParseChannelToEnum(const char *pch);

int ChannelCoding_ParseChannelToEnumWithoutBand(const char *pch, int band)
{
    if (pch && band == 0)
        return pch[0] && strchr("LMH", pch[0]) ? ChannelCoding_ParseChannelToEnum(pch) : ChannelCoding_ParseChannelToEnumWithoutBand(pch, BAND_MF);
    if (!pch || band < BAND_MF || band > BAND_HF)
        return 0;
    for (unsigned i = 0; i < sizeof s_types / sizeof s_types[0]; i++) {
        size_t len = strlen(s_types[i].name);
        if (strncmp(pch, s_types[i].name, len) == 0) {
            const char *p = pch + len;
            int address = 0, digits = 0;
            for (; *p >= '0' && *p <= '9' && digits < 7; p++, digits++)
                address = address * 10 + (*p - '0');
            if (*p || digits == 0 || digits > 6)
                return 0;
            return band * 10000000 + s_types[i].type * 1000000 + address;
        }
    }
    return 0;
}

int ChannelCoding_ParseChannelToEnum(const char *pch)
{
    if (!pch)
        return 0;
    if (strncmp(pch, "LM", 2) == 0)
        return ChannelCoding_ParseChannelToEnumWithoutBand(pch + 2, BAND_LMF);
    if (pch[0] == 'M')
        return ChannelCoding_ParseChannelToEnumWithoutBand(pch + 1, BAND_MF);
    if (pch[0] == 'H')
        return ChannelCoding_ParseChannelToEnumWithoutBand(pch + 1, BAND_HF);
    return 0;
}

int ChannelCoding_ReturnFrequencyFromEnum(int eChan)
{
    int band = eChan / 10000000, type = eChan / 1000000 % 10, n = eChan % 1000000 / 100;
    int initiator = type == T_II || type == T_CI || type == T_CIS;
    if (eChan <= 0 || type < T_II || type > T_CRS)
        return 0;
    switch (band) {
    case BAND_MF:  return initiator ? 24750 + 500 * n : 2500 + 1000 * n;
    case BAND_LMF: return 5500 + 500 * n;
    default:       return 0;
    }
}
