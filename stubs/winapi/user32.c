/*
 * Stand-in for user32.dll's display calls on Linux (built as libuser32.so): the display-configuration API
 * (GetDisplayConfigBufferSizes, QueryDisplayConfig, SetDisplayConfig, DisplayConfigGetDeviceInfo) and the GDI
 * display-settings calls (EnumDisplayDevicesW, EnumDisplaySettingsExW, ChangeDisplaySettingsExW), with the
 * wingdi.h / winuser.h layouts. It serves the monitors of the data file and the state file (winapi_stub.c).
 * SystemParametersInfoW (mouse speed, non-client metrics) and GetDC (the screen DC for gdi32's GetDeviceCaps) serve the user's system parameters
 * kept in the same state file (its dpi line is the DPI the session started with).
 * It also registers and posts window messages (RegisterWindowMessageW, PostMessageW) into a message log (below).
 * Not Windows code.
 */
#include <dlfcn.h>
#include <errno.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include "winapi_stub.h"

typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct { uint32_t Numerator, Denominator; } DISPLAYCONFIG_RATIONAL;
typedef struct { uint32_t cx, cy; } DISPLAYCONFIG_2DREGION;
typedef struct { int32_t x, y; } POINTL;

typedef struct {
    LUID adapterId; uint32_t id, modeInfoIdx, statusFlags;
} DISPLAYCONFIG_PATH_SOURCE_INFO;

typedef struct {
    LUID adapterId; uint32_t id, modeInfoIdx;
    int32_t outputTechnology; uint32_t rotation, scaling;
    DISPLAYCONFIG_RATIONAL refreshRate;
    uint32_t scanLineOrdering; int32_t targetAvailable; uint32_t statusFlags;
} DISPLAYCONFIG_PATH_TARGET_INFO;

typedef struct {
    DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
    DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
    uint32_t flags;
} DISPLAYCONFIG_PATH_INFO;

typedef struct {
    uint64_t pixelRate;
    DISPLAYCONFIG_RATIONAL hSyncFreq, vSyncFreq;
    DISPLAYCONFIG_2DREGION activeSize, totalSize;
    uint32_t videoStandard, scanLineOrdering;
} DISPLAYCONFIG_VIDEO_SIGNAL_INFO;

typedef struct { uint32_t width, height, pixelFormat; POINTL position; } DISPLAYCONFIG_SOURCE_MODE;

typedef struct {
    uint32_t infoType, id; LUID adapterId;
    union {
        DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetMode;
        DISPLAYCONFIG_SOURCE_MODE sourceMode;
        uint8_t desktopImageInfo[40];
    };
} DISPLAYCONFIG_MODE_INFO;

typedef struct { uint32_t type, size; LUID adapterId; uint32_t id; } DISPLAYCONFIG_DEVICE_INFO_HEADER;

typedef struct { DISPLAYCONFIG_DEVICE_INFO_HEADER header; WCHAR viewGdiDeviceName[32]; } DISPLAYCONFIG_SOURCE_DEVICE_NAME;

typedef struct {
    DISPLAYCONFIG_DEVICE_INFO_HEADER header;
    uint32_t flags; int32_t outputTechnology;
    uint16_t edidManufactureId, edidProductCodeId; uint32_t connectorInstance;
    WCHAR monitorFriendlyDeviceName[64], monitorDevicePath[128];
} DISPLAYCONFIG_TARGET_DEVICE_NAME;

typedef struct {
    DISPLAYCONFIG_DEVICE_INFO_HEADER header;
    uint32_t width, height;
    DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetMode;
} DISPLAYCONFIG_TARGET_PREFERRED_MODE;

typedef struct { DISPLAYCONFIG_DEVICE_INFO_HEADER header; WCHAR adapterDevicePath[128]; } DISPLAYCONFIG_ADAPTER_NAME;
typedef struct { DISPLAYCONFIG_DEVICE_INFO_HEADER header; int32_t baseOutputTechnology; } DISPLAYCONFIG_TARGET_BASE_TYPE;

typedef struct {
    uint32_t cb; WCHAR DeviceName[32], DeviceString[128]; uint32_t StateFlags; WCHAR DeviceID[128], DeviceKey[128];
} DISPLAY_DEVICEW;

typedef struct {
    WCHAR dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    uint32_t dmFields;
    POINTL dmPosition; uint32_t dmDisplayOrientation, dmDisplayFixedOutput;
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    WCHAR dmFormName[32];
    uint16_t dmLogPixels;
    uint32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    uint32_t dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DEVMODEW;

_Static_assert(sizeof(DISPLAYCONFIG_PATH_INFO) == 72, "DISPLAYCONFIG_PATH_INFO");
_Static_assert(sizeof(DISPLAYCONFIG_MODE_INFO) == 64, "DISPLAYCONFIG_MODE_INFO");
_Static_assert(sizeof(DISPLAYCONFIG_TARGET_DEVICE_NAME) == 420, "DISPLAYCONFIG_TARGET_DEVICE_NAME");
_Static_assert(sizeof(DISPLAYCONFIG_TARGET_PREFERRED_MODE) == 80, "DISPLAYCONFIG_TARGET_PREFERRED_MODE");
_Static_assert(sizeof(DISPLAY_DEVICEW) == 840, "DISPLAY_DEVICEW");
_Static_assert(sizeof(DEVMODEW) == 220, "DEVMODEW");

#define QDC_ALL_PATHS          0x1
#define QDC_ONLY_ACTIVE_PATHS  0x2
#define QDC_DATABASE_CURRENT   0x4
#define SDC_TOPOLOGY_SUPPLIED  0x10
#define SDC_USE_DATABASE_CURRENT 0xF
#define SDC_USE_SUPPLIED_DISPLAY_CONFIG 0x20
#define SDC_VALIDATE           0x40
#define SDC_APPLY              0x80
#define SDC_SAVE_TO_DATABASE   0x200
#define PATH_ACTIVE            0x1
#define MODE_IDX_INVALID       0xFFFFFFFFu
#define MODE_SOURCE            1
#define MODE_TARGET            2

#define DM_POSITION            0x00000020
#define DM_DISPLAYORIENTATION  0x00000080
#define DM_BITSPERPEL          0x00040000
#define DM_PELSWIDTH           0x00080000
#define DM_PELSHEIGHT          0x00100000
#define DM_DISPLAYFLAGS        0x00200000
#define DM_DISPLAYFREQUENCY    0x00400000
#define ENUM_CURRENT_SETTINGS  0xFFFFFFFFu
#define ENUM_REGISTRY_SETTINGS 0xFFFFFFFEu
#define CDS_TEST               0x00000002
#define CDS_SET_PRIMARY        0x00000010
#define CDS_NORESET            0x10000000
#define DISP_CHANGE_SUCCESSFUL 0
#define DISP_CHANGE_FAILED     (-1)
#define DISP_CHANGE_BADMODE    (-2)
#define DISP_CHANGE_BADPARAM   (-5)
#define EDD_GET_DEVICE_INTERFACE_NAME 0x1
#define MONITOR_INTERFACE "{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}"
#define MONITOR_CLASS     "{4d36e96e-e325-11ce-bfc1-08002be10318}"

static long done(long ret)
{
    errno = 0;
    return ret;
}

static int fail(int bool_ret, int err)
{
    errno = err;
    return bool_ret;
}

static int adapter_by_luid(const stub_world *w, LUID id)
{
    for (int a = 0; a < w->nad; a++)
        if (w->ad[a].luid_lo == id.LowPart && w->ad[a].luid_hi == id.HighPart) return a;
    return -1;
}

static LUID luid_of(const stub_world *w, int a)
{
    return (LUID){w->ad[a].luid_lo, w->ad[a].luid_hi};
}

static int adapter_of(const stub_world *w, int gs)
{
    for (int a = 0; a < w->nad; a++)
        if (gs >= w->ad[a].first && gs < w->ad[a].first + w->ad[a].nsrc) return a;
    return -1;
}

static void signal_info(DISPLAYCONFIG_VIDEO_SIGNAL_INFO *si, const stub_mode *m)
{
    uint64_t pr;
    uint32_t ht, vt;
    stub_timing(m, &pr, &ht, &vt);
    si->pixelRate = pr;
    si->hSyncFreq = (DISPLAYCONFIG_RATIONAL){(uint32_t)pr, ht};
    si->vSyncFreq = (DISPLAYCONFIG_RATIONAL){(uint32_t)pr, ht * vt};
    si->activeSize = (DISPLAYCONFIG_2DREGION){m->w, m->h};
    si->totalSize = (DISPLAYCONFIG_2DREGION){ht, vt};
    si->videoStandard = 255;
    si->scanLineOrdering = 1;
}

static uint32_t rounded_hz(DISPLAYCONFIG_RATIONAL r)
{
    return r.Numerator && r.Denominator ? (uint32_t)(((uint64_t)r.Numerator * 2 / r.Denominator + 1) / 2) : 0;
}

static int query_kind(uint32_t flags)
{
    uint32_t k = flags & 7;
    return (k == QDC_ALL_PATHS || k == QDC_ONLY_ACTIVE_PATHS || k == QDC_DATABASE_CURRENT) ? (int)k : 0;
}

/* the paths QueryDisplayConfig lists: active ones by source, then (QDC_ALL_PATHS) every other source x target */
static int list_paths(const stub_world *w, int kind, int *tgt, int *src)
{
    int n = 0;
    for (int g = 0; g < w->nsrc; g++)
        for (int i = 0; i < w->nt; i++)
            if (w->ts[i].active && w->ts[i].src == g) { tgt[n] = i; src[n++] = g; }
    if (kind != QDC_ALL_PATHS) return n;
    for (int i = 0; i < w->nt; i++) {
        const stub_adapter *a = &w->ad[w->t[i].ad];
        for (int g = a->first; g < a->first + a->nsrc; g++)
            if (!(w->ts[i].active && w->ts[i].src == g)) { tgt[n] = i; src[n++] = g; }
    }
    return n;
}

static int count_modes(const stub_world *w)
{
    int n = 0;
    for (int g = 0; g < w->nsrc; g++) n += stub_src_active(w, g);
    for (int i = 0; i < w->nt; i++) n += w->ts[i].active;
    return n;
}

EXPORT long GetDisplayConfigBufferSizes(uint32_t flags, uint32_t *numPathArrayElements, uint32_t *numModeInfoArrayElements)
{
    stub_world w;
    int kind = query_kind(flags), tgt[MAX_TARGETS * MAX_SOURCES], src[MAX_TARGETS * MAX_SOURCES], ret;
    if (!kind || !numPathArrayElements || !numModeInfoArrayElements) return done(ERROR_INVALID_PARAMETER);
    if ((ret = stub_load(&w))) return done(ret);
    *numPathArrayElements = (uint32_t)list_paths(&w, kind, tgt, src);
    *numModeInfoArrayElements = (uint32_t)count_modes(&w);
    return done(ERROR_SUCCESS);
}

EXPORT long QueryDisplayConfig(uint32_t flags, uint32_t *numPathArrayElements, DISPLAYCONFIG_PATH_INFO *pathArray,
                               uint32_t *numModeInfoArrayElements, DISPLAYCONFIG_MODE_INFO *modeInfoArray,
                               uint32_t *currentTopologyId)
{
    stub_world w;
    int kind = query_kind(flags), tgt[MAX_TARGETS * MAX_SOURCES], src[MAX_TARGETS * MAX_SOURCES], np, nm = 0, ret;
    uint32_t srcidx[MAX_SOURCES];
    if (!kind || !numPathArrayElements || !pathArray || !numModeInfoArrayElements || !modeInfoArray ||
        (kind == QDC_DATABASE_CURRENT) != (currentTopologyId != NULL))
        return done(ERROR_INVALID_PARAMETER);
    if ((ret = stub_load(&w))) return done(ret);
    np = list_paths(&w, kind, tgt, src);
    if ((uint32_t)np > *numPathArrayElements || (uint32_t)count_modes(&w) > *numModeInfoArrayElements)
        return done(ERROR_INSUFFICIENT_BUFFER);
    memset(pathArray, 0, sizeof *pathArray * np);
    for (int g = 0; g < w.nsrc; g++) srcidx[g] = MODE_IDX_INVALID;
    for (int p = 0; p < np; p++) {
        const stub_target *t = &w.t[tgt[p]];
        const stub_tstate *ts = &w.ts[tgt[p]];
        DISPLAYCONFIG_PATH_INFO *pi = &pathArray[p];
        int a = t->ad, g = src[p], active = ts->active && ts->src == g;
        pi->sourceInfo.adapterId = luid_of(&w, a);
        pi->sourceInfo.id = (uint32_t)(g - w.ad[a].first);
        pi->sourceInfo.modeInfoIdx = MODE_IDX_INVALID;
        pi->sourceInfo.statusFlags = stub_src_active(&w, g) ? 1 : 0;
        pi->targetInfo.adapterId = luid_of(&w, a);
        pi->targetInfo.id = t->id;
        pi->targetInfo.modeInfoIdx = MODE_IDX_INVALID;
        pi->targetInfo.outputTechnology = t->tech;
        pi->targetInfo.rotation = 1;
        pi->targetInfo.scaling = 1;
        pi->targetInfo.targetAvailable = t->connected;
        pi->targetInfo.statusFlags = ts->active ? 1 : 0;
        if (!active) continue;
        DISPLAYCONFIG_MODE_INFO *mi;
        if (srcidx[g] == MODE_IDX_INVALID) {
            mi = &modeInfoArray[srcidx[g] = (uint32_t)nm++];
            memset(mi, 0, sizeof *mi);
            mi->infoType = MODE_SOURCE;
            mi->id = pi->sourceInfo.id;
            mi->adapterId = luid_of(&w, a);
            mi->sourceMode = (DISPLAYCONFIG_SOURCE_MODE){w.ss[g].w, w.ss[g].h, w.ss[g].fmt, {w.ss[g].x, w.ss[g].y}};
        }
        pi->sourceInfo.modeInfoIdx = srcidx[g];
        mi = &modeInfoArray[nm];
        memset(mi, 0, sizeof *mi);
        mi->infoType = MODE_TARGET;
        mi->id = t->id;
        mi->adapterId = luid_of(&w, a);
        signal_info(&mi->targetMode, &(stub_mode){ts->tw, ts->th, ts->hz});
        pi->targetInfo.modeInfoIdx = (uint32_t)nm++;
        pi->targetInfo.rotation = ts->rot;
        pi->targetInfo.scaling = ts->scaling;
        pi->targetInfo.refreshRate = mi->targetMode.vSyncFreq;
        pi->targetInfo.scanLineOrdering = 1;
        pi->flags = PATH_ACTIVE;
    }
    *numPathArrayElements = (uint32_t)np;
    *numModeInfoArrayElements = (uint32_t)nm;
    if (currentTopologyId) *currentTopologyId = (uint32_t)stub_topology_id(&w);
    return done(ERROR_SUCCESS);
}

/* whether every monitor on source g can show a w x h desktop */
static int source_fits(const stub_world *w, int g, uint32_t sw, uint32_t sh)
{
    for (int i = 0; i < w->nt; i++) {
        const stub_tstate *ts = &w->ts[i];
        if (ts->active && ts->src == g && stub_find_mode(&w->t[i], ts->rot % 2 ? sw : sh, ts->rot % 2 ? sh : sw, 0) < 0)
            return 0;
    }
    return 1;
}

/*
 * Picks what a supplied configuration leaves open, as SDC_ALLOW_CHANGES lets Windows do: a source that drives the
 * same monitors as before keeps its mode and place; another takes its first monitor's preferred mode (for a clone:
 * the largest mode all show) and goes to 0,0, or right of the others when 0,0 is taken.
 */
static void fill_open_modes(stub_world *w, const stub_world *old, const int *srcset, const int *tgtset)
{
    int placed[MAX_SOURCES] = {0};
    for (int g = 0; g < w->nsrc; g++) {
        int i0 = stub_first_target(w, g), same = 1;
        stub_sstate *ss = &w->ss[g];
        if (i0 < 0 || (placed[g] = srcset[g])) continue;
        for (int i = 0; i < w->nt; i++)
            if ((w->ts[i].active && w->ts[i].src == g) != (old->ts[i].active && old->ts[i].src == g)) same = 0;
        const stub_target *t = &w->t[i0];
        const stub_mode *m = &t->modes[t->pref >= 0 ? t->pref : 0];
        if (same && source_fits(w, g, old->ss[g].w, old->ss[g].h)) {
            ss->w = old->ss[g].w; ss->h = old->ss[g].h;
        } else {
            if (!source_fits(w, g, m->w, m->h))
                for (int k = 0; k < t->nmodes; k++)
                    if (source_fits(w, g, t->modes[k].w, t->modes[k].h) &&
                        (!source_fits(w, g, m->w, m->h) || t->modes[k].w * t->modes[k].h > m->w * m->h))
                        m = &t->modes[k];
            ss->w = m->w; ss->h = m->h;
        }
        ss->fmt = same ? old->ss[g].fmt : 4;
        if ((placed[g] = same)) { ss->x = old->ss[g].x; ss->y = old->ss[g].y; }
    }
    for (int g = 0; g < w->nsrc; g++) {
        int32_t right = 0, primary = 0;
        if (placed[g] || stub_first_target(w, g) < 0) continue;
        for (int h = 0; h < w->nsrc; h++) {
            if (!placed[h] || stub_first_target(w, h) < 0) continue;
            if (w->ss[h].x == 0 && w->ss[h].y == 0) primary = 1;
            if (w->ss[h].x + (int32_t)w->ss[h].w > right) right = w->ss[h].x + (int32_t)w->ss[h].w;
        }
        w->ss[g].x = primary ? right : 0;
        w->ss[g].y = 0;
        placed[g] = 1;
    }
    for (int i = 0; i < w->nt; i++) {
        stub_tstate *ts = &w->ts[i];
        const stub_sstate *ss = &w->ss[ts->src];
        uint32_t sw = (ts->rot % 2) ? ss->w : ss->h, sh = (ts->rot % 2) ? ss->h : ss->w;
        int m;
        if (!ts->active || tgtset[i]) continue;
        if (ts->hz && (m = stub_find_mode(&w->t[i], sw, sh, ts->hz)) >= 0) ;
        else if ((m = stub_best_mode(&w->t[i], sw, sh)) < 0) m = w->t[i].pref >= 0 ? w->t[i].pref : 0;
        ts->tw = w->t[i].modes[m].w; ts->th = w->t[i].modes[m].h; ts->hz = w->t[i].modes[m].hz;
    }
}

EXPORT long SetDisplayConfig(uint32_t numPathArrayElements, DISPLAYCONFIG_PATH_INFO *pathArray,
                             uint32_t numModeInfoArrayElements, DISPLAYCONFIG_MODE_INFO *modeInfoArray, uint32_t flags)
{
    stub_world w, cand;
    uint32_t topo = flags & 0xF;
    int supplied = (flags & (SDC_USE_SUPPLIED_DISPLAY_CONFIG | SDC_TOPOLOGY_SUPPLIED)) != 0, ret;
    int srcset[MAX_SOURCES] = {0}, tgtset[MAX_TARGETS] = {0};

    if (!(flags & SDC_VALIDATE) == !(flags & SDC_APPLY) ||
        ((flags & SDC_SAVE_TO_DATABASE) && !(flags & SDC_USE_SUPPLIED_DISPLAY_CONFIG)))
        return done(ERROR_INVALID_PARAMETER);
    if ((topo != 0) == supplied || (topo && topo != 1 && topo != 2 && topo != 4 && topo != 8 && topo != SDC_USE_DATABASE_CURRENT))
        return done(ERROR_INVALID_PARAMETER);
    if (topo && (numPathArrayElements || pathArray || numModeInfoArrayElements || modeInfoArray))
        return done(ERROR_INVALID_PARAMETER);
    if (supplied && (!numPathArrayElements || !pathArray || (numModeInfoArrayElements && !modeInfoArray) ||
                     ((flags & SDC_TOPOLOGY_SUPPLIED) && modeInfoArray)))
        return done(ERROR_INVALID_PARAMETER);
    if ((ret = stub_load(&w))) return done(ret);
    cand = w;
    if (topo == SDC_USE_DATABASE_CURRENT) {
        return done(ERROR_SUCCESS);
    } else if (topo) {
        if ((ret = stub_apply_topology(&cand, topo))) return done(ret);
    } else {
        for (int i = 0; i < cand.nt; i++) cand.ts[i].active = 0;
        for (int g = 0; g < cand.nsrc; g++) cand.ss[g].pend = 0;
        for (uint32_t p = 0; p < numPathArrayElements; p++) {
            const DISPLAYCONFIG_PATH_INFO *pi = &pathArray[p];
            int a = adapter_by_luid(&cand, pi->sourceInfo.adapterId), i = -1, g;
            if (!(pi->flags & PATH_ACTIVE)) continue;
            if (a < 0 || adapter_by_luid(&cand, pi->targetInfo.adapterId) != a || pi->sourceInfo.id >= (uint32_t)cand.ad[a].nsrc)
                return done(ERROR_INVALID_PARAMETER);
            for (int k = 0; k < cand.nt; k++)
                if (cand.t[k].ad == a && cand.t[k].id == pi->targetInfo.id) i = k;
            if (i < 0 || !cand.t[i].connected || cand.ts[i].active) return done(ERROR_INVALID_PARAMETER);
            g = cand.ad[a].first + (int)pi->sourceInfo.id;
            cand.ts[i] = (stub_tstate){1, g, pi->targetInfo.rotation ? pi->targetInfo.rotation : 1,
                                       pi->targetInfo.scaling ? pi->targetInfo.scaling : 1, 0, 0,
                                       rounded_hz(pi->targetInfo.refreshRate)};
            if (flags & SDC_TOPOLOGY_SUPPLIED) continue;
            uint32_t si = pi->sourceInfo.modeInfoIdx, ti = pi->targetInfo.modeInfoIdx;
            if (si != MODE_IDX_INVALID) {
                const DISPLAYCONFIG_MODE_INFO *mi = &modeInfoArray[si];
                const DISPLAYCONFIG_SOURCE_MODE *sm = &mi->sourceMode;
                stub_sstate *ss = &cand.ss[g];
                if (si >= numModeInfoArrayElements || mi->infoType != MODE_SOURCE || mi->id != pi->sourceInfo.id ||
                    adapter_by_luid(&cand, mi->adapterId) != a)
                    return done(ERROR_INVALID_PARAMETER);
                if (srcset[g] && (ss->w != sm->width || ss->h != sm->height || ss->x != sm->position.x || ss->y != sm->position.y))
                    return done(ERROR_INVALID_PARAMETER);
                ss->w = sm->width; ss->h = sm->height; ss->fmt = sm->pixelFormat;
                ss->x = sm->position.x; ss->y = sm->position.y;
                srcset[g] = 1;
            }
            if (ti != MODE_IDX_INVALID) {
                const DISPLAYCONFIG_MODE_INFO *mi = &modeInfoArray[ti];
                uint32_t hz;
                if (ti >= numModeInfoArrayElements || mi->infoType != MODE_TARGET || mi->id != pi->targetInfo.id ||
                    adapter_by_luid(&cand, mi->adapterId) != a)
                    return done(ERROR_INVALID_PARAMETER);
                hz = rounded_hz(mi->targetMode.vSyncFreq);
                if (stub_find_mode(&cand.t[i], mi->targetMode.activeSize.cx, mi->targetMode.activeSize.cy, hz) < 0)
                    return done(ERROR_INVALID_PARAMETER);
                cand.ts[i].tw = mi->targetMode.activeSize.cx;
                cand.ts[i].th = mi->targetMode.activeSize.cy;
                cand.ts[i].hz = hz ? hz : cand.t[i].modes[stub_best_mode(&cand.t[i], cand.ts[i].tw, cand.ts[i].th)].hz;
                tgtset[i] = 1;
            }
        }
        fill_open_modes(&cand, &w, srcset, tgtset);
        if ((ret = stub_validate(&cand))) return done(ret);
    }
    if (flags & SDC_VALIDATE) return done(ERROR_SUCCESS);
    return done(stub_save(&cand) ? ERROR_GEN_FAILURE : ERROR_SUCCESS);
}

static void edid_name(const stub_target *t, char *name, size_t n)
{
    name[0] = 0;
    for (int d = 54; d + 18 <= t->nedid && d < 126; d += 18) {
        const uint8_t *p = &t->edid[d];
        if (p[0] || p[1] || p[3] != 0xFC) continue;
        size_t k;
        for (k = 0; k < 13 && k < n - 1 && p[5 + k] != 0x0A; k++) name[k] = (char)p[5 + k];
        name[k] = 0;
        while (k > 0 && name[k - 1] == ' ') name[--k] = 0;
    }
}

static void monitor_path(const stub_target *t, char *buf, size_t n)
{
    snprintf(buf, n, "\\\\?\\DISPLAY#%s#%s#" MONITOR_INTERFACE, t->pnp, t->inst);
}

EXPORT long DisplayConfigGetDeviceInfo(DISPLAYCONFIG_DEVICE_INFO_HEADER *requestPacket)
{
    stub_world w;
    int a, i = -1, ret;
    char buf[512];
    if (!requestPacket) return done(ERROR_INVALID_PARAMETER);
    if ((ret = stub_load(&w))) return done(ret);
    if ((a = adapter_by_luid(&w, requestPacket->adapterId)) < 0) return done(ERROR_INVALID_PARAMETER);
    for (int k = 0; k < w.nt; k++)
        if (w.t[k].ad == a && w.t[k].id == requestPacket->id) i = k;
    switch (requestPacket->type) {
    case 1: { /* GET_SOURCE_NAME */
        DISPLAYCONFIG_SOURCE_DEVICE_NAME *r = (void *)requestPacket;
        if (r->header.size < sizeof *r || r->header.id >= (uint32_t)w.ad[a].nsrc) return done(ERROR_INVALID_PARAMETER);
        stub_gdi_name(buf, w.ad[a].first + (int)r->header.id);
        stub_wcopy(r->viewGdiDeviceName, 32, buf);
        return done(ERROR_SUCCESS);
    }
    case 2: { /* GET_TARGET_NAME */
        DISPLAYCONFIG_TARGET_DEVICE_NAME *r = (void *)requestPacket;
        if (r->header.size < sizeof *r || i < 0) return done(ERROR_INVALID_PARAMETER);
        const stub_target *t = &w.t[i];
        memset((char *)r + sizeof r->header, 0, sizeof *r - sizeof r->header);
        r->outputTechnology = t->tech;
        for (int k = 0; k < i; k++) r->connectorInstance += (w.t[k].ad == a && w.t[k].tech == t->tech);
        r->connectorInstance++;
        if (!t->connected) return done(ERROR_SUCCESS);
        if (t->nedid >= 128) {
            edid_name(t, buf, sizeof buf);
            r->flags = (buf[0] ? 1 : 0) | 4;   /* friendlyNameFromEdid, edidIdsValid */
            r->edidManufactureId = (uint16_t)(t->edid[8] | t->edid[9] << 8);
            r->edidProductCodeId = (uint16_t)(t->edid[10] | t->edid[11] << 8);
            stub_wcopy(r->monitorFriendlyDeviceName, 64, buf);
        }
        monitor_path(t, buf, sizeof buf);
        stub_wcopy(r->monitorDevicePath, 128, buf);
        return done(ERROR_SUCCESS);
    }
    case 3: { /* GET_TARGET_PREFERRED_MODE */
        DISPLAYCONFIG_TARGET_PREFERRED_MODE *r = (void *)requestPacket;
        if (r->header.size < sizeof *r || i < 0) return done(ERROR_INVALID_PARAMETER);
        if (!w.t[i].connected || w.t[i].pref < 0) return done(ERROR_GEN_FAILURE);
        r->width = w.t[i].modes[w.t[i].pref].w;
        r->height = w.t[i].modes[w.t[i].pref].h;
        signal_info(&r->targetMode, &w.t[i].modes[w.t[i].pref]);
        return done(ERROR_SUCCESS);
    }
    case 4: { /* GET_ADAPTER_NAME */
        DISPLAYCONFIG_ADAPTER_NAME *r = (void *)requestPacket;
        if (r->header.size < sizeof *r) return done(ERROR_INVALID_PARAMETER);
        stub_wcopy(r->adapterDevicePath, 128, w.ad[a].path);
        return done(ERROR_SUCCESS);
    }
    case 6: { /* GET_TARGET_BASE_TYPE */
        DISPLAYCONFIG_TARGET_BASE_TYPE *r = (void *)requestPacket;
        if (r->header.size < sizeof *r || i < 0) return done(ERROR_INVALID_PARAMETER);
        r->baseOutputTechnology = w.t[i].tech;
        return done(ERROR_SUCCESS);
    }
    }
    return done(ERROR_NOT_SUPPORTED);
}

/* ---- GDI display settings ---- */

static int source_by_name(const stub_world *w, const WCHAR *name)
{
    char buf[32];
    if (!name) return stub_primary(w);
    for (int g = 0; g < w->nsrc; g++) {
        stub_gdi_name(buf, g);
        if (stub_wmatch(name, buf)) return g;
    }
    return -1;
}

EXPORT int EnumDisplayDevicesW(const WCHAR *lpDevice, uint32_t iDevNum, DISPLAY_DEVICEW *lpDisplayDevice, uint32_t dwFlags)
{
    stub_world w;
    char buf[512];
    int g, n = 0;
    if (!lpDisplayDevice || lpDisplayDevice->cb < 424 || stub_load(&w)) return fail(0, ERROR_INVALID_PARAMETER);
    uint32_t cb = lpDisplayDevice->cb;
    memset((char *)lpDisplayDevice + 4, 0, (cb < sizeof *lpDisplayDevice ? cb : sizeof *lpDisplayDevice) - 4);
    if (!lpDevice) { /* display adapters: one per source */
        if (iDevNum >= (uint32_t)w.nsrc) return fail(0, 0);
        g = (int)iDevNum;
        stub_gdi_name(buf, g);
        stub_wcopy(lpDisplayDevice->DeviceName, 32, buf);
        stub_wcopy(lpDisplayDevice->DeviceString, 128, w.ad[adapter_of(&w, g)].name);
        lpDisplayDevice->StateFlags = (stub_src_active(&w, g) ? 1 : 0) | (stub_primary(&w) == g ? 4 : 0);
        if (cb >= sizeof *lpDisplayDevice) {
            /* hardware id: \\?\PCI#VEN_..&REV_..#instance#{guid} -> PCI\VEN_..&REV_.. */
            const char *p = w.ad[adapter_of(&w, g)].path;
            int k = 0, hashes = 0;
            if (!strncmp(p, "\\\\?\\", 4)) p += 4;
            for (; *p && k < (int)sizeof buf - 1 && (*p != '#' || ++hashes < 2); p++) buf[k++] = *p == '#' ? '\\' : *p;
            buf[k] = 0;
            stub_wcopy(lpDisplayDevice->DeviceID, 128, buf);
            snprintf(buf, sizeof buf, "\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Video\\{%08X-0000-0000-0000-%012X}\\%04d",
                     w.ad[adapter_of(&w, g)].luid_lo, adapter_of(&w, g), g - w.ad[adapter_of(&w, g)].first);
            stub_wcopy(lpDisplayDevice->DeviceKey, 128, buf);
        }
        return done(1);
    }
    if ((g = source_by_name(&w, lpDevice)) < 0) return fail(0, 0);
    for (int i = 0; i < w.nt; i++) { /* the monitors on that source */
        const stub_target *t = &w.t[i];
        if (!w.ts[i].active || w.ts[i].src != g || (uint32_t)n++ != iDevNum) continue;
        stub_gdi_name(buf, g);
        snprintf(buf + strlen(buf), sizeof buf - strlen(buf), "\\Monitor%u", iDevNum);
        stub_wcopy(lpDisplayDevice->DeviceName, 32, buf);
        edid_name(t, buf, sizeof buf);
        stub_wcopy(lpDisplayDevice->DeviceString, 128, buf[0] ? buf : "Generic PnP Monitor");
        lpDisplayDevice->StateFlags = 1 | 2;   /* DISPLAY_DEVICE_ACTIVE | DISPLAY_DEVICE_ATTACHED */
        if (cb >= sizeof *lpDisplayDevice) {
            if (dwFlags & EDD_GET_DEVICE_INTERFACE_NAME) monitor_path(t, buf, sizeof buf);
            else snprintf(buf, sizeof buf, "MONITOR\\%s\\" MONITOR_CLASS "\\%04d", t->pnp, i);
            stub_wcopy(lpDisplayDevice->DeviceID, 128, buf);
            snprintf(buf, sizeof buf, "\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Class\\" MONITOR_CLASS "\\%04d", i);
            stub_wcopy(lpDisplayDevice->DeviceKey, 128, buf);
        }
        return done(1);
    }
    return fail(0, 0);
}

static int bpp_of(uint32_t fmt) { return fmt == 1 ? 8 : fmt == 2 ? 16 : fmt == 3 ? 24 : 32; }

/* the modes every monitor on a source can show */
static int common_mode(const stub_world *w, int g, uint32_t k, stub_mode *out)
{
    int i0 = stub_pick_target(w, g);
    uint32_t n = 0;
    if (i0 < 0) return 0;
    for (int m = 0; m < w->t[i0].nmodes; m++) {
        const stub_mode *c = &w->t[i0].modes[m];
        int ok = 1;
        for (int i = 0; i < w->nt; i++)
            if (w->ts[i].active && w->ts[i].src == g && stub_find_mode(&w->t[i], c->w, c->h, c->hz) < 0) ok = 0;
        if (ok && n++ == k) { *out = *c; return 1; }
    }
    return 0;
}

EXPORT int EnumDisplaySettingsExW(const WCHAR *lpszDeviceName, uint32_t iModeNum, DEVMODEW *lpDevMode, uint32_t dwFlags)
{
    stub_world w;
    int g;
    (void)dwFlags;
    uint16_t size = lpDevMode ? lpDevMode->dmSize : 0;
    if (size < offsetof(DEVMODEW, dmICMMethod) || stub_load(&w) || (g = source_by_name(&w, lpszDeviceName)) < 0)
        return fail(0, ERROR_INVALID_PARAMETER);
    if (size > sizeof *lpDevMode) size = sizeof *lpDevMode;
    memset((char *)lpDevMode + 64, 0, size - 64u);   /* only as far as the caller's dmSize */
    lpDevMode->dmSize = size;
    lpDevMode->dmSpecVersion = 0x0401;
    lpDevMode->dmFields = DM_BITSPERPEL | DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFLAGS | DM_DISPLAYFREQUENCY;
    if (iModeNum == ENUM_CURRENT_SETTINGS || iModeNum == ENUM_REGISTRY_SETTINGS) {
        const stub_sstate *ss = &w.ss[g];
        int i = stub_first_target(&w, g);
        lpDevMode->dmFields |= DM_POSITION | DM_DISPLAYORIENTATION;
        if (iModeNum == ENUM_REGISTRY_SETTINGS && ss->pend && !ss->pdetach) {
            lpDevMode->dmPelsWidth = ss->pw; lpDevMode->dmPelsHeight = ss->ph;
            lpDevMode->dmPosition = (POINTL){ss->px, ss->py};
            lpDevMode->dmDisplayOrientation = ss->prot - 1;
            lpDevMode->dmDisplayFrequency = ss->phz; lpDevMode->dmBitsPerPel = ss->pbpp;
            return done(1);
        }
        if (i < 0) return fail(0, 0);
        lpDevMode->dmPelsWidth = ss->w; lpDevMode->dmPelsHeight = ss->h;
        lpDevMode->dmPosition = (POINTL){ss->x, ss->y};
        lpDevMode->dmDisplayOrientation = w.ts[i].rot - 1;
        lpDevMode->dmDisplayFrequency = w.ts[i].hz;
        lpDevMode->dmBitsPerPel = (uint32_t)bpp_of(ss->fmt);
        return done(1);
    }
    stub_mode m;
    if (!common_mode(&w, g, iModeNum, &m)) return fail(0, 0);
    lpDevMode->dmPelsWidth = m.w; lpDevMode->dmPelsHeight = m.h;
    lpDevMode->dmDisplayFrequency = m.hz; lpDevMode->dmBitsPerPel = 32;
    return done(1);
}

/* applies the settings recorded with CDS_NORESET; returns a DISP_CHANGE_ code */
static long apply_pending(stub_world *w, int test)
{
    for (int g = 0; g < w->nsrc; g++) {
        stub_sstate *ss = &w->ss[g];
        int i0;
        if (!ss->pend) continue;
        ss->pend = 0;
        if (ss->pdetach) {
            for (int i = 0; i < w->nt; i++)
                if (w->ts[i].src == g) w->ts[i].active = 0;
            continue;
        }
        if ((i0 = stub_pick_target(w, g)) < 0) return DISP_CHANGE_FAILED;
        if (!w->ts[i0].active) w->ts[i0] = (stub_tstate){1, g, 1, 1, 0, 0, 0};
        ss->w = ss->pw; ss->h = ss->ph; ss->x = ss->px; ss->y = ss->py;
        ss->fmt = ss->pbpp == 8 ? 1 : ss->pbpp == 16 ? 2 : ss->pbpp == 24 ? 3 : 4;
        for (int i = 0; i < w->nt; i++) {
            stub_tstate *ts = &w->ts[i];
            uint32_t sw, sh;
            int m;
            if (!ts->active || ts->src != g) continue;
            ts->rot = ss->prot;
            sw = (ts->rot % 2) ? ss->w : ss->h;
            sh = (ts->rot % 2) ? ss->h : ss->w;
            if ((m = stub_find_mode(&w->t[i], sw, sh, ss->phz > 1 ? ss->phz : 0)) < 0) return DISP_CHANGE_BADMODE;
            ts->tw = sw; ts->th = sh; ts->hz = w->t[i].modes[m].hz;
        }
    }
    if (stub_validate(w)) return DISP_CHANGE_FAILED;
    if (!test && stub_save(w)) return DISP_CHANGE_FAILED;
    return DISP_CHANGE_SUCCESSFUL;
}

EXPORT long ChangeDisplaySettingsExW(const WCHAR *lpszDeviceName, DEVMODEW *lpDevMode, void *hwnd, uint32_t dwflags, void *lParam)
{
    stub_world w;
    int g, i;
    if (hwnd || lParam || stub_load(&w)) return done(DISP_CHANGE_BADPARAM);
    if (!lpDevMode) { /* apply what the registry (CDS_NORESET) holds */
        long r = apply_pending(&w, dwflags & CDS_TEST);
        return done(r);
    }
    if ((g = source_by_name(&w, lpszDeviceName)) < 0 || (i = stub_pick_target(&w, g)) < 0) return done(DISP_CHANGE_BADPARAM);
    stub_sstate *ss = &w.ss[g];
    const uint32_t f = lpDevMode->dmFields;
    int active = stub_src_active(&w, g);
    const stub_mode *pref = &w.t[i].modes[w.t[i].pref >= 0 ? w.t[i].pref : 0];
    uint32_t pw = active ? ss->w : pref->w, ph = active ? ss->h : pref->h;
    int32_t px = active ? ss->x : 0, py = active ? ss->y : 0;
    uint32_t prot = active ? w.ts[i].rot : 1, phz = active ? w.ts[i].hz : 0, pbpp = active ? (uint32_t)bpp_of(ss->fmt) : 32;
    if (f & DM_PELSWIDTH) pw = lpDevMode->dmPelsWidth;
    if (f & DM_PELSHEIGHT) ph = lpDevMode->dmPelsHeight;
    if (f & DM_POSITION) { px = lpDevMode->dmPosition.x; py = lpDevMode->dmPosition.y; }
    if (f & DM_DISPLAYORIENTATION) prot = lpDevMode->dmDisplayOrientation + 1;
    if (f & DM_DISPLAYFREQUENCY) phz = lpDevMode->dmDisplayFrequency;
    if (f & DM_BITSPERPEL) pbpp = lpDevMode->dmBitsPerPel;
    if (dwflags & CDS_SET_PRIMARY) { px = 0; py = 0; }
    if (pw == 0 && ph == 0) {
        ss->pend = ss->pdetach = 1;
    } else {
        /* the mode must be one that every monitor on this source supports */
        uint32_t sw = (prot % 2) ? pw : ph, sh = (prot % 2) ? ph : pw;
        if (prot < 1 || prot > 4 || (pbpp != 8 && pbpp != 16 && pbpp != 24 && pbpp != 32)) return done(DISP_CHANGE_BADMODE);
        for (int k = 0; k < w.nt; k++)
            if (((w.ts[k].active && w.ts[k].src == g) || k == i) && stub_find_mode(&w.t[k], sw, sh, phz > 1 ? phz : 0) < 0)
                return done(DISP_CHANGE_BADMODE);
        ss->pend = 1; ss->pdetach = 0;
        ss->pw = pw; ss->ph = ph; ss->px = px; ss->py = py; ss->prot = prot; ss->phz = phz; ss->pbpp = pbpp;
    }
    if (dwflags & CDS_NORESET) {
        if (dwflags & CDS_TEST) return done(DISP_CHANGE_SUCCESSFUL);
        return done(stub_save(&w) ? DISP_CHANGE_FAILED : DISP_CHANGE_SUCCESSFUL);
    }
    return done(apply_pending(&w, dwflags & CDS_TEST));
}

/* SystemParametersInfoW: the mouse speed and the non-client metrics, kept in the state file */
#define SPI_GETNONCLIENTMETRICS 0x0029
#define SPI_SETNONCLIENTMETRICS 0x002A
#define SPI_GETMOUSESPEED       0x0070
#define SPI_SETMOUSESPEED       0x0071

typedef struct {
    int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    WCHAR lfFaceName[32];
} LOGFONTW;

typedef struct {
    uint32_t cbSize;
    int32_t iBorderWidth, iScrollWidth, iScrollHeight, iCaptionWidth, iCaptionHeight;
    LOGFONTW lfCaptionFont;
    int32_t iSmCaptionWidth, iSmCaptionHeight;
    LOGFONTW lfSmCaptionFont;
    int32_t iMenuWidth, iMenuHeight;
    LOGFONTW lfMenuFont, lfStatusFont, lfMessageFont;
    int32_t iPaddedBorderWidth;
} NONCLIENTMETRICSW;

static int32_t *ncm_metric(NONCLIENTMETRICSW *n, int k)
{
    int32_t *m[STUB_NMETRICS] = {&n->iBorderWidth, &n->iScrollWidth, &n->iScrollHeight, &n->iCaptionWidth, &n->iCaptionHeight,
                                 &n->iSmCaptionWidth, &n->iSmCaptionHeight, &n->iMenuWidth, &n->iMenuHeight, &n->iPaddedBorderWidth};
    return m[k];
}

static LOGFONTW *ncm_font(NONCLIENTMETRICSW *n, int k)
{
    LOGFONTW *f[STUB_NFONTS] = {&n->lfCaptionFont, &n->lfSmCaptionFont, &n->lfMenuFont, &n->lfStatusFont, &n->lfMessageFont};
    return f[k];
}

EXPORT int SystemParametersInfoW(uint32_t uiAction, uint32_t uiParam, void *pvParam, uint32_t fWinIni)
{
    stub_world w;
    NONCLIENTMETRICSW *n = pvParam;
    /* without iPaddedBorderWidth (before Vista) the structure is 4 bytes shorter */
    int ncm_ok = (uiAction == SPI_GETNONCLIENTMETRICS || uiAction == SPI_SETNONCLIENTMETRICS) && n &&
                 (n->cbSize == sizeof *n || n->cbSize == sizeof *n - 4) && uiParam == n->cbSize;
    (void)fWinIni;
    if (stub_load(&w)) return fail(0, ERROR_GEN_FAILURE);
    switch (uiAction) {
    case SPI_GETMOUSESPEED:
        if (!pvParam) return fail(0, ERROR_INVALID_PARAMETER);
        *(int32_t *)pvParam = w.sp.mousespeed;
        return (int)done(1);
    case SPI_SETMOUSESPEED:
        if ((intptr_t)pvParam < 1 || (intptr_t)pvParam > 20) return fail(0, ERROR_INVALID_PARAMETER);
        w.sp.mousespeed = (int)(intptr_t)pvParam;
        break;
    case SPI_GETNONCLIENTMETRICS:
        if (!ncm_ok) return fail(0, ERROR_INVALID_PARAMETER);
        for (int k = 0; k < STUB_NMETRICS; k++)
            if (k < STUB_NMETRICS - 1 || n->cbSize == sizeof *n) *ncm_metric(n, k) = w.sp.metrics[k];
        for (int k = 0; k < STUB_NFONTS; k++) {
            LOGFONTW *lf = ncm_font(n, k);
            memset(lf, 0, sizeof *lf);
            lf->lfHeight = w.sp.font[k].height;
            lf->lfWeight = w.sp.font[k].weight;
            lf->lfCharSet = 1;   /* DEFAULT_CHARSET */
            stub_wcopy(lf->lfFaceName, 32, w.sp.font[k].face);
        }
        return (int)done(1);
    case SPI_SETNONCLIENTMETRICS:
        if (!ncm_ok) return fail(0, ERROR_INVALID_PARAMETER);
        for (int k = 0; k < STUB_NMETRICS; k++) {
            int v = (k < STUB_NMETRICS - 1 || n->cbSize == sizeof *n) ? *ncm_metric(n, k) : w.sp.metrics[k];
            if (v < 0 || (k != 0 && k != STUB_NMETRICS - 1 && v == 0)) return fail(0, ERROR_INVALID_PARAMETER);
            w.sp.metrics[k] = v;
        }
        for (int k = 0; k < STUB_NFONTS; k++) {
            LOGFONTW *lf = ncm_font(n, k);
            int i;
            w.sp.font[k].height = lf->lfHeight;
            w.sp.font[k].weight = lf->lfWeight;
            for (i = 0; i < 31 && lf->lfFaceName[i]; i++) w.sp.font[k].face[i] = lf->lfFaceName[i] < 128 ? (char)lf->lfFaceName[i] : '?';
            w.sp.font[k].face[i] = 0;
        }
        break;
    default:
        return fail(0, ERROR_INVALID_PARAMETER);
    }
    return stub_save(&w) ? fail(0, ERROR_GEN_FAILURE) : (int)done(1);
}

/* the screen DC (hWnd NULL): the primary display's DC of the gdi32 stand-in, whose GetDeviceCaps gives the DPI */
EXPORT void *GetDC(void *hWnd)
{
    stub_world w;
    int g;
    if (hWnd || stub_load(&w) || (g = stub_primary(&w)) < 0) return (void *)(uintptr_t)fail(0, ERROR_INVALID_PARAMETER);
    return (void *)(uintptr_t)done(HDC_BASE + g + 1);
}

EXPORT int ReleaseDC(void *hWnd, void *hDC)
{
    (void)hWnd;
    return (uintptr_t)hDC > HDC_BASE ? (int)done(1) : fail(0, ERROR_INVALID_PARAMETER);
}

/*
 * Window messages: RegisterWindowMessageW and PostMessageW. No window exists here. The message log (the file named by
 * SOLVIMEX_MESSAGE_LOG, default: the data file's name + ".messages") holds the registered names, so that a name gets
 * the same number (0xC000-0xFFFF, case-insensitive, in order of first registration) in every process, and each
 * message posted to HWND_BROADCAST:
 *   register <number> <name>
 *   post HWND_BROADCAST <name, or the number of an unregistered message> <number> wParam=<hex> lParam=<hex>
 */
#define HWND_BROADCAST              ((void *)0xFFFF)
#define MAXINTATOM                  0xC000u
#define ERROR_NOT_ENOUGH_MEMORY     8
#define ERROR_INVALID_WINDOW_HANDLE 1400

/* opens the message log for reading and appending, locked against the other processes; NULL if it cannot */
static FILE *open_message_log(void)
{
    char path[4096];
    const char *e = getenv("SOLVIMEX_MESSAGE_LOG");
    FILE *f;
    if (e && *e) {
        snprintf(path, sizeof path, "%s", e);
    } else {
        stub_data_file(path, sizeof path - 10);
        strcat(path, ".messages");
    }
    if (!(f = fopen(path, "a+"))) return NULL;
    flock(fileno(f), LOCK_EX);
    if (fseek(f, 0, SEEK_END) == 0 && ftell(f) == 0)
        fprintf(f, "# window messages of the user32 stand-in (stubs/winapi): registered names, posts to HWND_BROADCAST\n");
    return f;
}

static void close_message_log(FILE *f)
{
    fflush(f);
    flock(fileno(f), LOCK_UN);
    fclose(f);
}

/* the number registered for name, or with name empty the name registered for msg (0 if none); count: names registered */
static uint32_t find_message(FILE *f, char *name, size_t n, uint32_t msg, uint32_t *count)
{
    char line[1024], reg[800];
    uint32_t num, k = 0, found = 0;
    rewind(f);
    while (!found && fgets(line, sizeof line, f)) {
        if (sscanf(line, "register %x %799[^\n]", &num, reg) != 2) continue;
        k++;
        if (*name ? !strcasecmp(reg, name) : num == msg) found = num;
    }
    if (found && !*name) snprintf(name, n, "%s", reg);
    if (count) *count = k;
    fseek(f, 0, SEEK_END);
    return found;
}

EXPORT uint32_t RegisterWindowMessageW(const WCHAR *lpString)
{
    char name[800];
    size_t o = 0, k;
    uint32_t num, count;
    FILE *f;
    for (k = 0; lpString && lpString[k]; k++) { /* the name in UTF-8, at most 255 characters as an atom */
        WCHAR c = lpString[k];
        if (k == 255) return fail(0, ERROR_INVALID_PARAMETER);
        if (c < 0x80) {
            name[o++] = (char)c;
        } else if (c < 0x800) {
            name[o++] = (char)(0xC0 | c >> 6); name[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            name[o++] = (char)(0xE0 | c >> 12); name[o++] = (char)(0x80 | (c >> 6 & 0x3F)); name[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    name[o] = 0;
    if (!o) return fail(0, ERROR_INVALID_PARAMETER);
    if (!(f = open_message_log())) return fail(0, ERROR_GEN_FAILURE);
    if (!(num = find_message(f, name, sizeof name, 0, &count)) && count <= 0xFFFF - MAXINTATOM) {
        num = MAXINTATOM + count;
        fprintf(f, "register 0x%04X %s\n", num, name);
    }
    close_message_log(f);
    return num ? (uint32_t)done(num) : (uint32_t)fail(0, ERROR_NOT_ENOUGH_MEMORY);
}

EXPORT int PostMessageW(void *hWnd, uint32_t Msg, uintptr_t wParam, intptr_t lParam)
{
    char name[800] = "";
    FILE *f;
    if (hWnd != HWND_BROADCAST) return fail(0, ERROR_INVALID_WINDOW_HANDLE);
    if (!(f = open_message_log())) return fail(0, ERROR_GEN_FAILURE);
    if (Msg < MAXINTATOM || !find_message(f, name, sizeof name, Msg, NULL)) snprintf(name, sizeof name, "0x%04X", Msg);
    fprintf(f, "post HWND_BROADCAST %s 0x%04X wParam=0x%lX lParam=0x%lX\n", name, Msg, (unsigned long)wParam, (unsigned long)lParam);
    close_message_log(f);
    return (int)done(1);
}

/*
 * SetWindowPos for the windows of Mono's WinForms on X11, whose HWND is an X window id: moves and sizes the
 * top-level X window that holds it on the display named by DISPLAY, and restacks it (HWND_TOP/HWND_TOPMOST: on top;
 * another window: just below that one's top-level window). SWP_SHOWWINDOW is left to the toolkit's own Show, which
 * keeps its Visible in step. libX11 is loaded when first needed; an X error (no such window) fails the call as
 * Windows does for a bad handle.
 */

#define SWP_NOSIZE   0x0001
#define SWP_NOMOVE   0x0002
#define SWP_NOZORDER 0x0004

typedef struct { int x, y, width, height, border_width; unsigned long sibling; int stack_mode; } XWindowChanges;
#define CWX (1 << 0)
#define CWY (1 << 1)
#define CWWidth (1 << 2)
#define CWHeight (1 << 3)
#define CWSibling (1 << 5)
#define CWStackMode (1 << 6)
#define Above 0
#define Below 1

static void *x11;
static int x_failed;
static int x_error(void *dpy, void *ev) { (void)dpy; (void)ev; x_failed = 1; return 0; }

/* the child of the root window that holds w (w itself for a top-level window) */
static unsigned long x_toplevel(void *dpy, unsigned long w)
{
    int (*query)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *) = dlsym(x11, "XQueryTree");
    int (*xfree)(void *) = dlsym(x11, "XFree");
    unsigned long root, parent, *children;
    unsigned int n;
    while (!x_failed && query(dpy, w, &root, &parent, &children, &n)) {
        if (children) xfree(children);
        if (parent == root) break;
        w = parent;
    }
    return w;
}

EXPORT int SetWindowPos(void *hWnd, void *hWndInsertAfter, int X, int Y, int cx, int cy, uint32_t uFlags)
{
    void *(*open_display)(const char *), *(*set_handler)(void *), *old, *dpy;
    int (*configure)(void *, unsigned long, unsigned int, XWindowChanges *), (*sync)(void *, int), (*close_display)(void *);
    XWindowChanges c = { X, Y, cx > 0 ? cx : 1, cy > 0 ? cy : 1, 0, 0, Below };
    unsigned int mask = 0;
    if (!x11 && !(x11 = dlopen("libX11.so.6", RTLD_NOW))) return fail(0, ERROR_MOD_NOT_FOUND);
    open_display = dlsym(x11, "XOpenDisplay"); configure = dlsym(x11, "XConfigureWindow");
    sync = dlsym(x11, "XSync"); close_display = dlsym(x11, "XCloseDisplay"); set_handler = dlsym(x11, "XSetErrorHandler");
    if (!hWnd) return fail(0, ERROR_INVALID_WINDOW_HANDLE);
    if (!(dpy = open_display(NULL))) return fail(0, ERROR_GEN_FAILURE);
    if (!(uFlags & SWP_NOMOVE)) mask |= CWX | CWY;
    if (!(uFlags & SWP_NOSIZE)) mask |= CWWidth | CWHeight;
    if (!(uFlags & SWP_NOZORDER)) {
        mask |= CWStackMode;
        if ((intptr_t)hWndInsertAfter == 0 || (intptr_t)hWndInsertAfter == -1) c.stack_mode = Above;  /* HWND_TOP, HWND_TOPMOST */
        else if ((intptr_t)hWndInsertAfter < 0) mask &= ~CWStackMode;                                  /* HWND_BOTTOM, NOTOPMOST */
        else mask |= CWSibling;
    }
    x_failed = 0;
    old = set_handler((void *)x_error);
    if (mask & CWSibling) c.sibling = x_toplevel(dpy, (unsigned long)(uintptr_t)hWndInsertAfter);
    configure(dpy, x_toplevel(dpy, (unsigned long)(uintptr_t)hWnd), mask, &c);
    sync(dpy, 0);
    set_handler(old);
    close_display(dpy);
    return x_failed ? fail(0, ERROR_INVALID_WINDOW_HANDLE) : (int)done(1);
}
