/*
 * Stand-in for the Windows display API (user32, gdi32) on Linux: the monitors and the applied configuration.
 * Not Windows code. The monitors come from the data file named by SOLVIMEX_DISPLAY_STUB (default: displays.txt
 * beside the library); the applied configuration from its state file (SOLVIMEX_DISPLAY_STATE, default: the data
 * file's name + ".state"). Every call reads both; a change writes the state file.
 */
#ifndef WINAPI_STUB_H
#define WINAPI_STUB_H

#include <stddef.h>
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t WCHAR;

/* Win32 error codes (returned, or left in errno where Windows leaves them in GetLastError) */
#define ERROR_SUCCESS             0
#define ERROR_FILE_NOT_FOUND      2
#define ERROR_INVALID_HANDLE      6
#define ERROR_GEN_FAILURE         31
#define ERROR_NOT_SUPPORTED       50
#define ERROR_INVALID_PARAMETER   87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MOD_NOT_FOUND       126
#define ERROR_PROC_NOT_FOUND      127
#define ERROR_BAD_CONFIGURATION   1610

#define MAX_ADAPTERS 4
#define MAX_TARGETS  16
#define MAX_SOURCES  16
#define MAX_MODES    32

/* DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY values used as defaults */
#define TECH_INTERNAL ((int32_t)0x80000000)

typedef struct { uint32_t w, h, hz; } stub_mode;

typedef struct {
    uint32_t luid_lo; int32_t luid_hi;
    int nsrc, first;                 /* sources on this adapter; global index of its source 0 */
    char path[260], name[128];
} stub_adapter;

typedef struct {
    int ad; uint32_t id; int32_t tech; int internal, connected;
    char pnp[32], inst[96];
    uint8_t edid[256]; int nedid;
    stub_mode modes[MAX_MODES]; int nmodes, pref;
} stub_target;

typedef struct {                     /* applied path of one target */
    int active, src;                 /* src: global source index */
    uint32_t rot, scaling, tw, th, hz;
} stub_tstate;

typedef struct {                     /* one source (\\.\DISPLAYn) */
    uint32_t w, h, fmt; int32_t x, y;
    int gamma; uint16_t ramp[768];
    int pend, pdetach;               /* ChangeDisplaySettingsEx with CDS_NORESET, not yet applied */
    uint32_t pw, ph, prot, phz, pbpp; int32_t px, py;
} stub_sstate;

typedef struct { int32_t height, weight; char face[32]; } stub_font;

#define HDC_BASE 0x4DC00000u   /* a display DC of the gdi32 stand-in is HDC_BASE + source number */

/* the user's system parameters (SystemParametersInfoW, GetDC + GetDeviceCaps) */
#define STUB_NMETRICS 10     /* border, scroll w/h, caption w/h, small caption w/h, menu w/h, padded border */
#define STUB_NFONTS   5      /* caption, small caption, menu, status, message */
typedef struct {
    int dpi, mousespeed;
    int metrics[STUB_NMETRICS];
    stub_font font[STUB_NFONTS];
} stub_params;

typedef struct {
    stub_adapter ad[MAX_ADAPTERS]; int nad;
    stub_target t[MAX_TARGETS]; int nt;
    int nsrc;
    char deftopo[16];
    char gpu[16];                    /* "gpu amd": the GPU driver stand-in (atiadlxx.c) is on */
    stub_tstate ts[MAX_TARGETS];
    stub_sstate ss[MAX_SOURCES];
    stub_params sp;
    char statefile[4096];
} stub_world;

int stub_load(stub_world *w);
int stub_save(const stub_world *w);
int stub_src_active(const stub_world *w, int gs);
int stub_first_target(const stub_world *w, int gs);
int stub_pick_target(const stub_world *w, int gs);
int stub_find_mode(const stub_target *t, uint32_t w, uint32_t h, uint32_t hz);
int stub_best_mode(const stub_target *t, uint32_t w, uint32_t h);
void stub_timing(const stub_mode *m, uint64_t *pixel_rate, uint32_t *htotal, uint32_t *vtotal);
int stub_validate(const stub_world *w);
int stub_apply_topology(stub_world *w, uint32_t topology);
int stub_topology_id(const stub_world *w);
int stub_primary(const stub_world *w);

void stub_wcopy(WCHAR *dst, int n, const char *src);
int stub_wmatch(const WCHAR *a, const char *b);   /* case-insensitive */
void stub_gdi_name(char *buf, int gs);
void stub_data_file(char *buf, size_t n);          /* SOLVIMEX_DISPLAY_STUB, or displays.txt beside the library */

#endif
