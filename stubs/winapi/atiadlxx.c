/*
 * Stand-in for the GPU driver's display library atiadlxx.dll (ADL) on Linux, built as libatiadlxx.so and
 * loaded through the kernel32 stand-in's LoadLibraryW/GetProcAddress, as DisplayDeviceAMD loads the real one.
 * Only the calls the display core's AMD back-end makes on the Color paths: adapters, displays, the current
 * display maps, colour caps and values, and the gamma ramp (Regamma). It answers from the same monitor data
 * file as the display API stand-in (winapi_stub.c) and keeps the ramp it is given in the same state file (the
 * "gamma" line of the display's source, which GetDeviceGammaRamp reads too). Off unless the data file has the
 * line "gpu amd": without it ADL_Main_Control_Create fails, as without the driver. Not AMD code.
 */
#include <stdint.h>
#include <string.h>
#include <stdio.h>
#include "winapi_stub.h"

#define ADL_OK                 0
#define ADL_ERR               -1
#define ADL_ERR_NOT_INIT      -2
#define ADL_ERR_INVALID_PARAM -3
#define ADL_MAX_PATH         256
#define ADL_GAMMA_RAMP_SIZE  256
#define ADL_USE_GAMMA_RAMP   (1 << 4)

/* colour types and the panel's ranges (those of the program's editor): current (= default until set), default,
   min, max, step */
static const struct { int type, def, min, max, step; } colors[] = {
    {1 << 0, 0, -60, 100, 1},      /* brightness */
    {1 << 1, 50, 40, 100, 1},      /* contrast */
    {1 << 2, 0, -100, 100, 1},     /* saturation */
    {1 << 3, 0, 0, 360, 1},        /* hue */
};

typedef struct {
    int iSize, iAdapterIndex;
    char strUDID[ADL_MAX_PATH];
    int iBusNumber, iDeviceNumber, iFunctionNumber, iVendorID;
    char strAdapterName[ADL_MAX_PATH], strDisplayName[ADL_MAX_PATH];
    int iPresent, iExist;
    char strDriverPath[ADL_MAX_PATH], strDriverPathExt[ADL_MAX_PATH], strPNPString[ADL_MAX_PATH];
    int iOSDisplayIndex;
} AdapterInfo;

typedef struct { int iDisplayLogicalIndex, iDisplayPhysicalIndex, iDisplayLogicalAdapterIndex, iDisplayPhysicalAdapterIndex; } ADLDisplayID;

typedef struct {
    ADLDisplayID displayID;
    int iDisplayControllerIndex;
    char strDisplayName[ADL_MAX_PATH], strDisplayManufacturerName[ADL_MAX_PATH];
    int iDisplayType, iDisplayOutputType, iDisplayConnector, iDisplayInfoMask, iDisplayInfoValue;
} ADLDisplayInfo;

typedef struct {
    int iAdapterIndex;
    ADLDisplayID displayID;
    int iXPos, iYPos, iXRes, iYRes, iColourDepth;
    float fRefreshRate;
    int iOrientation, iModeFlag, iModeMask, iModeValue;
} ADLMode;

typedef struct { int iDisplayMapIndex; ADLMode displayMode; int iNumDisplayTarget, iFirstDisplayTargetArrayIndex, iDisplayMapMask, iDisplayMapValue; } ADLDisplayMap;
typedef struct { ADLDisplayID displayID; int iDisplayMapIndex, iDisplayTargetMask, iDisplayTargetValue; } ADLDisplayTarget;
typedef struct { int Feature; uint16_t gamma[ADL_GAMMA_RAMP_SIZE * 3]; int coefficients[12]; } ADLRegamma;

typedef void *(*ADL_Main_Memory_Alloc)(int);
static ADL_Main_Memory_Alloc alloc_cb;
static int creates;                  /* ADL_Main_Control_Create calls not yet destroyed (one per back-end instance) */

/* the data file, with the driver on; ADL_ERR_NOT_INIT before ADL_Main_Control_Create */
static int load(stub_world *w)
{
    if (!alloc_cb) return ADL_ERR_NOT_INIT;
    if (stub_load(w) || strcmp(w->gpu, "amd")) return ADL_ERR;
    return ADL_OK;
}

/* a display is a target of the data file: logical index = its number there, adapter = its adapter */
static int display(const stub_world *w, int adapter, int index)
{
    return (index >= 0 && index < w->nt && w->t[index].ad == adapter && w->t[index].connected) ? index : -1;
}

static ADLDisplayID display_id(const stub_world *w, int i)
{
    return (ADLDisplayID){i, i, w->t[i].ad, w->t[i].ad};
}

/* ADL connector type (ADLDisplayInfo.iDisplayConnector) of the data file's connector; 0 for a built-in panel */
static int connector(int32_t tech)
{
    switch (tech) {
    case 0: return 1;     /* VGA */
    case 4: return 2;     /* DVI-D */
    case 5: return 10;    /* HDMI */
    case 1: return 12;    /* S-Video */
    case 2: return 13;    /* composite */
    case 3: return 14;    /* component */
    case 10: return 15;   /* DisplayPort */
    default: return 0;
    }
}

EXPORT int ADL_Main_Control_Create(ADL_Main_Memory_Alloc callback, int iEnumConnectedAdapters)
{
    stub_world w;
    (void)iEnumConnectedAdapters;
    if (!callback) return ADL_ERR_INVALID_PARAM;
    ADL_Main_Memory_Alloc previous = alloc_cb;
    alloc_cb = callback;
    if (load(&w) != ADL_OK) {
        alloc_cb = previous;
        return ADL_ERR;
    }
    creates++;
    return ADL_OK;
}

EXPORT int ADL_Main_Control_Destroy(void)
{
    if (creates > 0 && --creates == 0) alloc_cb = NULL;
    return ADL_OK;
}

EXPORT int ADL_Adapter_NumberOfAdapters_Get(int *lpNumAdapters)
{
    stub_world w;
    int r;
    if (!lpNumAdapters) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    *lpNumAdapters = w.nad;
    return ADL_OK;
}

EXPORT int ADL_Adapter_AdapterInfo_Get(AdapterInfo *lpInfo, int iInputSize)
{
    stub_world w;
    int r;
    if (!lpInfo) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    if (iInputSize < w.nad * (int)sizeof(AdapterInfo)) return ADL_ERR_INVALID_PARAM;
    memset(lpInfo, 0, (size_t)w.nad * sizeof(AdapterInfo));
    for (int a = 0; a < w.nad; a++) {
        AdapterInfo *p = &lpInfo[a];
        p->iSize = sizeof(AdapterInfo);
        p->iAdapterIndex = a;
        p->iVendorID = 0x1002;
        p->iPresent = p->iExist = 1;
        p->iOSDisplayIndex = w.ad[a].first;
        snprintf(p->strAdapterName, sizeof p->strAdapterName, "%s", w.ad[a].name);
        snprintf(p->strPNPString, sizeof p->strPNPString, "%s", w.ad[a].path);
        stub_gdi_name(p->strDisplayName, w.ad[a].first);
    }
    return ADL_OK;
}

EXPORT int ADL_Display_DisplayInfo_Get(int iAdapterIndex, int *lpNumDisplays, ADLDisplayInfo **lppInfo, int iForceDetect)
{
    stub_world w;
    int r, n = 0;
    (void)iForceDetect;
    if (!lpNumDisplays || !lppInfo) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    if (iAdapterIndex < 0 || iAdapterIndex >= w.nad) return ADL_ERR_INVALID_PARAM;
    ADLDisplayInfo *info = alloc_cb((int)sizeof(ADLDisplayInfo) * (w.nt ? w.nt : 1));
    if (!info) return ADL_ERR;
    for (int i = 0; i < w.nt; i++) {
        const stub_target *t = &w.t[i];
        if (t->ad != iAdapterIndex) continue;
        ADLDisplayInfo *d = &info[n++];
        memset(d, 0, sizeof *d);
        d->displayID = display_id(&w, i);
        d->iDisplayControllerIndex = w.ts[i].active ? w.ts[i].src - w.ad[t->ad].first : -1;
        snprintf(d->strDisplayName, sizeof d->strDisplayName, "%s", t->pnp);
        snprintf(d->strDisplayManufacturerName, sizeof d->strDisplayManufacturerName, "%.3s", t->pnp);
        d->iDisplayType = t->internal ? 2 : 0;       /* built-in panel / monitor */
        d->iDisplayOutputType = d->iDisplayConnector = connector(t->tech);
        d->iDisplayInfoMask = 3;
        d->iDisplayInfoValue = (t->connected ? 1 : 0) | (w.ts[i].active ? 2 : 0);
    }
    *lpNumDisplays = n;
    *lppInfo = info;
    return ADL_OK;
}

/* one map per active source (the desktop of \\.\DISPLAYn), its active targets as the map's targets */
EXPORT int ADL_Display_DisplayMapConfig_Get(int iAdapterIndex, int *lpNumDisplayMap, ADLDisplayMap **lppDisplayMap,
                                            int *lpNumDisplayTarget, ADLDisplayTarget **lppDisplayTarget, int iOptions)
{
    static const int depth[] = {0, 8, 16, 24, 32, 32};
    stub_world w;
    int r, nm = 0, nt = 0;
    (void)iOptions;
    if (!lpNumDisplayMap || !lppDisplayMap || !lpNumDisplayTarget || !lppDisplayTarget) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    if (iAdapterIndex < -1 || iAdapterIndex >= w.nad) return ADL_ERR_INVALID_PARAM;
    ADLDisplayMap *maps = alloc_cb((int)sizeof(ADLDisplayMap) * w.nsrc);
    ADLDisplayTarget *targets = alloc_cb((int)sizeof(ADLDisplayTarget) * (w.nt ? w.nt : 1));
    if (!maps || !targets) return ADL_ERR;
    for (int g = 0; g < w.nsrc; g++) {
        int first = stub_first_target(&w, g);
        if (first < 0 || (iAdapterIndex >= 0 && w.t[first].ad != iAdapterIndex)) continue;
        const stub_sstate *ss = &w.ss[g];
        ADLDisplayMap *m = &maps[nm];
        memset(m, 0, sizeof *m);
        m->iDisplayMapIndex = nm;
        m->displayMode.iAdapterIndex = w.t[first].ad;
        m->displayMode.displayID = display_id(&w, first);
        m->displayMode.iXPos = ss->x;
        m->displayMode.iYPos = ss->y;
        m->displayMode.iXRes = (int)ss->w;
        m->displayMode.iYRes = (int)ss->h;
        m->displayMode.iColourDepth = depth[ss->fmt <= 5 ? ss->fmt : 0];
        m->displayMode.fRefreshRate = (float)w.ts[first].hz;
        m->displayMode.iOrientation = ((int)w.ts[first].rot - 1) * 90;
        m->iFirstDisplayTargetArrayIndex = nt;
        for (int i = 0; i < w.nt; i++) {
            if (!w.ts[i].active || w.ts[i].src != g) continue;
            memset(&targets[nt], 0, sizeof targets[nt]);
            targets[nt].displayID = display_id(&w, i);
            targets[nt].iDisplayMapIndex = nm;
            nt++;
            m->iNumDisplayTarget++;
        }
        nm++;
    }
    *lpNumDisplayMap = nm;
    *lppDisplayMap = maps;
    *lpNumDisplayTarget = nt;
    *lppDisplayTarget = targets;
    return ADL_OK;
}

EXPORT int ADL_Display_ColorCaps_Get(int iAdapterIndex, int iDisplayIndex, int *lpCaps, int *lpValids)
{
    stub_world w;
    int r, caps = 0;
    if (!lpCaps || !lpValids) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    if (display(&w, iAdapterIndex, iDisplayIndex) < 0) return ADL_ERR_INVALID_PARAM;
    for (size_t k = 0; k < sizeof colors / sizeof colors[0]; k++) caps |= colors[k].type;
    *lpCaps = *lpValids = caps;
    return ADL_OK;
}

EXPORT int ADL_Display_Color_Get(int iAdapterIndex, int iDisplayIndex, int iColorType, int *lpCurrent, int *lpDefault,
                                 int *lpMin, int *lpMax, int *lpStep)
{
    stub_world w;
    int r;
    if (!lpCurrent || !lpDefault || !lpMin || !lpMax || !lpStep) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    if (display(&w, iAdapterIndex, iDisplayIndex) < 0) return ADL_ERR_INVALID_PARAM;
    for (size_t k = 0; k < sizeof colors / sizeof colors[0]; k++) {
        if (colors[k].type != iColorType) continue;
        *lpCurrent = *lpDefault = colors[k].def;
        *lpMin = colors[k].min;
        *lpMax = colors[k].max;
        *lpStep = colors[k].step;
        return ADL_OK;
    }
    return ADL_ERR_INVALID_PARAM;
}

/* the ramp goes to the source that shows the display (an inactive display has none) */
EXPORT int ADL_Display_Regamma_Set(int iAdapterIndex, int iDisplayIndex, const ADLRegamma *lpRegamma)
{
    stub_world w;
    int r, i;
    if (!lpRegamma) return ADL_ERR_INVALID_PARAM;
    if ((r = load(&w)) != ADL_OK) return r;
    if ((i = display(&w, iAdapterIndex, iDisplayIndex)) < 0 || !w.ts[i].active || !(lpRegamma->Feature & ADL_USE_GAMMA_RAMP))
        return ADL_ERR_INVALID_PARAM;
    memcpy(w.ss[w.ts[i].src].ramp, lpRegamma->gamma, sizeof w.ss[0].ramp);
    w.ss[w.ts[i].src].gamma = 1;
    return stub_save(&w) ? ADL_ERR : ADL_OK;
}
