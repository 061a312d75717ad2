/*
 * Stand-in for gdi32.dll's display calls on Linux (built as libgdi32.so, reached through the <dllmap> in
 * Solvimex.Display.proxy.dll.config or through LoadLibrary/GetProcAddress): CreateDCW, DeleteDC,
 * GetDeviceGammaRamp, SetDeviceGammaRamp and GetDeviceCaps (the DPI). A display's gamma ramp (WORD[3][256], identity at first) is kept
 * in the state file (winapi_stub.c). Not Windows code.
 */
#include <errno.h>
#include <stdint.h>
#include <string.h>
#include "winapi_stub.h"

static int source_of_dc(const stub_world *w, void *hdc)
{
    uintptr_t v = (uintptr_t)hdc;
    if (v <= HDC_BASE || v > HDC_BASE + (uintptr_t)w->nsrc || !stub_src_active(w, (int)(v - HDC_BASE - 1))) return -1;
    return (int)(v - HDC_BASE - 1);
}

static int fail(int err)
{
    errno = err;
    return 0;
}

/* CreateDCW(L"DISPLAY", NULL, ...) is the whole desktop (the primary display); a \\.\DISPLAYn name is that display */
EXPORT void *CreateDCW(const WCHAR *pwszDriver, const WCHAR *pwszDevice, const WCHAR *pszPort, const void *pdm)
{
    stub_world w;
    char buf[32];
    const WCHAR *name = pwszDevice ? pwszDevice : pwszDriver;
    int g = -1;
    (void)pszPort; (void)pdm;
    if (!name || stub_load(&w)) return (void *)(uintptr_t)fail(ERROR_INVALID_PARAMETER);
    if (stub_wmatch(name, "DISPLAY")) g = stub_primary(&w);
    for (int k = 0; g < 0 && k < w.nsrc; k++) {
        stub_gdi_name(buf, k);
        if (stub_wmatch(name, buf) && stub_src_active(&w, k)) g = k;
    }
    if (g < 0) return (void *)(uintptr_t)fail(ERROR_INVALID_PARAMETER);
    errno = 0;
    return (void *)(uintptr_t)(HDC_BASE + (uintptr_t)g + 1);
}

EXPORT int DeleteDC(void *hdc)
{
    uintptr_t v = (uintptr_t)hdc;
    if (v <= HDC_BASE || v > HDC_BASE + MAX_SOURCES) return fail(ERROR_INVALID_HANDLE);
    errno = 0;
    return 1;
}

EXPORT int GetDeviceGammaRamp(void *hdc, void *lpRamp)
{
    stub_world w;
    int g;
    if (!lpRamp || stub_load(&w) || (g = source_of_dc(&w, hdc)) < 0) return fail(ERROR_INVALID_PARAMETER);
    uint16_t *ramp = lpRamp;
    for (int i = 0; i < 768; i++) ramp[i] = w.ss[g].gamma ? w.ss[g].ramp[i] : (uint16_t)((i % 256) * 257);
    errno = 0;
    return 1;
}

EXPORT int SetDeviceGammaRamp(void *hdc, void *lpRamp)
{
    stub_world w;
    int g;
    if (!lpRamp || stub_load(&w) || (g = source_of_dc(&w, hdc)) < 0) return fail(ERROR_INVALID_PARAMETER);
    memcpy(w.ss[g].ramp, lpRamp, sizeof w.ss[g].ramp);
    w.ss[g].gamma = 1;
    if (stub_save(&w)) return fail(ERROR_GEN_FAILURE);
    errno = 0;
    return 1;
}

/* LOGPIXELSX / LOGPIXELSY of a display DC: the DPI the session started with (the state file's dpi line) */
EXPORT int GetDeviceCaps(void *hdc, int index)
{
    stub_world w;
    if ((index != 88 && index != 90) || stub_load(&w) || source_of_dc(&w, hdc) < 0) return fail(ERROR_INVALID_PARAMETER);
    errno = 0;
    return w.sp.dpi;
}
