/*
 * Stand-in for the Windows display API (user32, gdi32) on Linux: reads the monitors from the data file,
 * keeps the applied configuration in the state file, and checks a configuration the way Windows does
 * (connected targets, supported modes, no overlapping sources, one primary at 0,0). Not Windows code.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include "winapi_stub.h"

static const struct { const char *name; int32_t tech; } connectors[] = {
    {"other", -1}, {"hd15", 0}, {"svideo", 1}, {"composite", 2}, {"component", 3}, {"dvi", 4}, {"hdmi", 5},
    {"lvds", 6}, {"djpn", 8}, {"sdi", 9}, {"dp", 10}, {"dp-embedded", 11}, {"udi", 12}, {"udi-embedded", 13},
    {"sdtv", 14}, {"miracast", 15}, {"indirect", 16}, {"internal", TECH_INTERNAL},
};

static void data_file(char *buf, size_t n)
{
    const char *e = getenv("SOLVIMEX_DISPLAY_STUB");
    Dl_info info;
    if (e && *e) {
        snprintf(buf, n, "%s", e);
    } else if (dladdr((void *)data_file, &info) && info.dli_fname) {
        snprintf(buf, n, "%s", info.dli_fname);
        char *slash = strrchr(buf, '/');
        snprintf(slash ? slash + 1 : buf, n - (slash ? (size_t)(slash + 1 - buf) : 0), "displays.txt");
    } else {
        snprintf(buf, n, "displays.txt");
    }
}

void stub_data_file(char *buf, size_t n)
{
    data_file(buf, n);
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static int parse_data(stub_world *w, FILE *f)
{
    char line[2048];
    stub_adapter *a = NULL;
    stub_target *t = NULL;
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line), key[32];
        int off = 0;
        if (!*s || *s == '#' || sscanf(s, "%31s %n", key, &off) < 1) continue;
        char *rest = s + off;
        if (!strcmp(key, "adapter")) {
            if (w->nad == MAX_ADAPTERS) return -1;
            a = &w->ad[w->nad++];
            if (sscanf(rest, "%x %d %d %259s", &a->luid_lo, &a->luid_hi, &a->nsrc, a->path) != 4) return -1;
            if (a->nsrc < 1 || w->nsrc + a->nsrc > MAX_SOURCES) return -1;
            a->first = w->nsrc;
            w->nsrc += a->nsrc;
        } else if (!strcmp(key, "adapter-name") && a) {
            snprintf(a->name, sizeof a->name, "%s", rest);
        } else if (!strcmp(key, "target") && a) {
            char conn[32], kind[32], state[32];
            size_t k;
            if (w->nt == MAX_TARGETS) return -1;
            t = &w->t[w->nt++];
            t->ad = (int)(a - w->ad);
            if (sscanf(rest, "%u %31s %31s %31s", &t->id, conn, kind, state) != 4) return -1;
            for (k = 0; k < sizeof connectors / sizeof connectors[0]; k++)
                if (!strcasecmp(conn, connectors[k].name)) break;
            if (k == sizeof connectors / sizeof connectors[0]) return -1;
            t->tech = connectors[k].tech;
            t->internal = !strcasecmp(kind, "internal");
            t->connected = !strcasecmp(state, "connected");
            t->pref = -1;
        } else if (!strcmp(key, "pnp") && t) {
            if (sscanf(rest, "%31s %95s", t->pnp, t->inst) != 2) return -1;
        } else if (!strcmp(key, "edid") && t) {
            unsigned b;
            int n;
            while (sscanf(rest, "%2x%n", &b, &n) == 1 && t->nedid < (int)sizeof t->edid) {
                t->edid[t->nedid++] = (uint8_t)b;
                rest += n;
                while (isspace((unsigned char)*rest)) rest++;
            }
        } else if (!strcmp(key, "mode") && t) {
            char flag[32] = "";
            stub_mode *m;
            if (t->nmodes == MAX_MODES) return -1;
            m = &t->modes[t->nmodes];
            if (sscanf(rest, "%u %u %u %31s", &m->w, &m->h, &m->hz, flag) < 3) return -1;
            if (!strcmp(flag, "preferred")) t->pref = t->nmodes;
            t->nmodes++;
        } else if (!strcmp(key, "default")) {
            snprintf(w->deftopo, sizeof w->deftopo, "%s", rest);
        } else if (!strcmp(key, "gpu")) {
            snprintf(w->gpu, sizeof w->gpu, "%s", rest);
        } else {
            return -1;
        }
    }
    return w->nad > 0 ? 0 : -1;
}

static int target_by_id(const stub_world *w, int ad, uint32_t id)
{
    for (int i = 0; i < w->nt; i++)
        if (w->t[i].ad == ad && w->t[i].id == id) return i;
    return -1;
}

static int adapter_of_source(const stub_world *w, int gs)
{
    for (int a = 0; a < w->nad; a++)
        if (gs >= w->ad[a].first && gs < w->ad[a].first + w->ad[a].nsrc) return a;
    return -1;
}

static const char *font_names[STUB_NFONTS] = {"caption", "smcaption", "menu", "status", "message"};

/* the system parameters before anything is set: Windows' defaults at 96 DPI */
static void default_params(stub_params *sp)
{
    static const int metrics[STUB_NMETRICS] = {1, 17, 17, 22, 22, 22, 22, 19, 19, 4};
    sp->dpi = 96;
    sp->mousespeed = 10;
    memcpy(sp->metrics, metrics, sizeof metrics);
    for (int k = 0; k < STUB_NFONTS; k++) sp->font[k] = (stub_font){-12, 400, "Segoe UI"};
}

static int parse_params(stub_params *sp, char *s)
{
    int *m = sp->metrics, off = 0;
    char name[16];
    stub_font ft;
    if (sscanf(s, "dpi %d", &sp->dpi) == 1 || sscanf(s, "mousespeed %d", &sp->mousespeed) == 1) return 1;
    if (sscanf(s, "metrics %d %d %d %d %d %d %d %d %d %d", m, m + 1, m + 2, m + 3, m + 4, m + 5, m + 6, m + 7, m + 8, m + 9) == 10)
        return 1;
    if (sscanf(s, "font %15s %d %d %n", name, &ft.height, &ft.weight, &off) == 3 && off)
        for (int k = 0; k < STUB_NFONTS; k++)
            if (!strcmp(name, font_names[k])) {
                snprintf(ft.face, sizeof ft.face, "%s", s + off);
                sp->font[k] = ft;
                return 1;
            }
    return 0;
}

static void save_params(const stub_params *sp, FILE *f)
{
    const int *m = sp->metrics;
    fprintf(f, "dpi %d\nmousespeed %d\n", sp->dpi, sp->mousespeed);
    fprintf(f, "metrics %d %d %d %d %d %d %d %d %d %d\n", m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9]);
    for (int k = 0; k < STUB_NFONTS; k++)
        fprintf(f, "font %s %d %d %s\n", font_names[k], sp->font[k].height, sp->font[k].weight, sp->font[k].face);
}

static void parse_state(stub_world *w, FILE *f)
{
    char line[4096];
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line);
        if (parse_params(&w->sp, s)) continue;
        uint32_t id, rot, sc, tw, th, hz, sw, sh, fmt, bpp;
        int n, x, y, off, i;
        if (sscanf(s, "path %u %d %u %u %ux%u@%u", &id, &n, &rot, &sc, &tw, &th, &hz) == 7) {
            if (n < 1 || n > w->nsrc || (i = target_by_id(w, adapter_of_source(w, n - 1), id)) < 0) continue;
            w->ts[i] = (stub_tstate){1, n - 1, rot, sc, tw, th, hz};
        } else if (sscanf(s, "source %d %ux%u %d,%d %u", &n, &sw, &sh, &x, &y, &fmt) == 6 && n >= 1 && n <= w->nsrc) {
            stub_sstate *ss = &w->ss[n - 1];
            ss->w = sw; ss->h = sh; ss->x = x; ss->y = y; ss->fmt = fmt;
        } else if (sscanf(s, "gamma %d %n", &n, &off) == 1 && n >= 1 && n <= w->nsrc) {
            stub_sstate *ss = &w->ss[n - 1];
            unsigned v;
            for (i = 0; i < 768 && sscanf(s + off + i * 4, "%4x", &v) == 1; i++) ss->ramp[i] = (uint16_t)v;
            ss->gamma = (i == 768);
        } else if (sscanf(s, "pending %d %n", &n, &off) == 1 && n >= 1 && n <= w->nsrc) {
            stub_sstate *ss = &w->ss[n - 1];
            if (!strcmp(s + off, "detach")) {
                ss->pend = ss->pdetach = 1;
            } else if (sscanf(s + off, "%ux%u %d,%d %u %u %u", &sw, &sh, &x, &y, &rot, &hz, &bpp) == 7) {
                ss->pend = 1; ss->pdetach = 0;
                ss->pw = sw; ss->ph = sh; ss->px = x; ss->py = y; ss->prot = rot; ss->phz = hz; ss->pbpp = bpp;
            }
        }
    }
}

int stub_load(stub_world *w)
{
    char path[4000];
    const char *st = getenv("SOLVIMEX_DISPLAY_STATE");
    FILE *f;
    int ret;

    memset(w, 0, sizeof *w);
    default_params(&w->sp);
    data_file(path, sizeof path);
    if (!(f = fopen(path, "r"))) return ERROR_GEN_FAILURE;
    ret = parse_data(w, f);
    fclose(f);
    if (ret) return ERROR_GEN_FAILURE;
    if (st && *st) snprintf(w->statefile, sizeof w->statefile, "%s", st);
    else snprintf(w->statefile, sizeof w->statefile, "%s.state", path);

    if ((f = fopen(w->statefile, "r"))) {
        parse_state(w, f);
        fclose(f);
        return ERROR_SUCCESS;
    }
    /* first use: the data file's default configuration */
    if (!strcmp(w->deftopo, "extend")) ret = stub_apply_topology(w, 4);
    else if (!strcmp(w->deftopo, "clone")) ret = stub_apply_topology(w, 2);
    else if (!strcmp(w->deftopo, "external")) ret = stub_apply_topology(w, 8);
    else ret = stub_apply_topology(w, 1);
    if (ret) return ERROR_GEN_FAILURE;
    return stub_save(w) ? ERROR_GEN_FAILURE : ERROR_SUCCESS;
}

int stub_save(const stub_world *w)
{
    char tmp[4200];
    FILE *f;
    snprintf(tmp, sizeof tmp, "%s.tmp", w->statefile);
    if (!(f = fopen(tmp, "w"))) return -1;
    fprintf(f, "# applied display configuration of the display stand-in (stubs/winapi)\n");
    save_params(&w->sp, f);
    for (int gs = 0; gs < w->nsrc; gs++) {
        const stub_sstate *ss = &w->ss[gs];
        if (stub_src_active(w, gs))
            fprintf(f, "source %d %ux%u %d,%d %u\n", gs + 1, ss->w, ss->h, ss->x, ss->y, ss->fmt);
        for (int i = 0; i < w->nt; i++)
            if (w->ts[i].active && w->ts[i].src == gs)
                fprintf(f, "path %u %d %u %u %ux%u@%u\n", w->t[i].id, gs + 1, w->ts[i].rot, w->ts[i].scaling,
                        w->ts[i].tw, w->ts[i].th, w->ts[i].hz);
        if (ss->pend && ss->pdetach)
            fprintf(f, "pending %d detach\n", gs + 1);
        else if (ss->pend)
            fprintf(f, "pending %d %ux%u %d,%d %u %u %u\n", gs + 1, ss->pw, ss->ph, ss->px, ss->py, ss->prot, ss->phz, ss->pbpp);
        if (ss->gamma) {
            fprintf(f, "gamma %d ", gs + 1);
            for (int i = 0; i < 768; i++) fprintf(f, "%04x", ss->ramp[i]);
            fputc('\n', f);
        }
    }
    if (fclose(f)) return -1;
    return rename(tmp, w->statefile);
}

int stub_src_active(const stub_world *w, int gs)
{
    return stub_first_target(w, gs) >= 0;
}

int stub_first_target(const stub_world *w, int gs)
{
    for (int i = 0; i < w->nt; i++)
        if (w->ts[i].active && w->ts[i].src == gs) return i;
    return -1;
}

/* the monitor that \\.\DISPLAYn drives, or would drive when attached */
int stub_pick_target(const stub_world *w, int gs)
{
    int i = stub_first_target(w, gs), a = adapter_of_source(w, gs), k = 0;
    if (i >= 0 || a < 0) return i;
    for (i = 0; i < w->nt; i++) {
        if (w->t[i].ad != a) continue;
        if (k++ == gs - w->ad[a].first && w->t[i].connected && !w->ts[i].active) return i;
    }
    for (i = 0; i < w->nt; i++)
        if (w->t[i].ad == a && w->t[i].connected && !w->ts[i].active) return i;
    return -1;
}

int stub_find_mode(const stub_target *t, uint32_t w, uint32_t h, uint32_t hz)
{
    if (!hz) return stub_best_mode(t, w, h);
    for (int i = 0; i < t->nmodes; i++)
        if (t->modes[i].w == w && t->modes[i].h == h && t->modes[i].hz == hz) return i;
    return -1;
}

int stub_best_mode(const stub_target *t, uint32_t w, uint32_t h)
{
    int best = -1;
    if (t->pref >= 0 && t->modes[t->pref].w == w && t->modes[t->pref].h == h) return t->pref;
    for (int i = 0; i < t->nmodes; i++)
        if (t->modes[i].w == w && t->modes[i].h == h && (best < 0 || t->modes[i].hz > t->modes[best].hz)) best = i;
    return best;
}

/* reduced-blanking timing; the EDID detailed timings in the data file use the same */
void stub_timing(const stub_mode *m, uint64_t *pixel_rate, uint32_t *htotal, uint32_t *vtotal)
{
    *htotal = m->w + 160;
    *vtotal = m->h + 3 + m->h / 30;
    *pixel_rate = ((uint64_t)*htotal * *vtotal * m->hz + 9999) / 10000 * 10000;
}

int stub_validate(const stub_world *w)
{
    int nact = 0, primaries = 0;
    for (int i = 0; i < w->nt; i++) {
        const stub_tstate *ts = &w->ts[i];
        const stub_sstate *ss;
        uint32_t sw, sh;
        if (!ts->active) continue;
        if (!w->t[i].connected || ts->src < 0 || ts->src >= w->nsrc || adapter_of_source(w, ts->src) != w->t[i].ad)
            return ERROR_INVALID_PARAMETER;
        if (ts->rot < 1 || ts->rot > 4) return ERROR_INVALID_PARAMETER;
        ss = &w->ss[ts->src];
        sw = (ts->rot % 2) ? ss->w : ss->h;
        sh = (ts->rot % 2) ? ss->h : ss->w;
        if (stub_find_mode(&w->t[i], sw, sh, 0) < 0 || stub_find_mode(&w->t[i], ts->tw, ts->th, ts->hz) < 0)
            return ERROR_INVALID_PARAMETER;
        nact++;
    }
    if (!nact) return ERROR_INVALID_PARAMETER;
    for (int g = 0; g < w->nsrc; g++) {
        const stub_sstate *a = &w->ss[g];
        if (!stub_src_active(w, g)) continue;
        if (a->fmt < 1 || a->fmt > 5) return ERROR_INVALID_PARAMETER;
        if (a->x == 0 && a->y == 0) primaries++;
        for (int h = g + 1; h < w->nsrc; h++) {
            const stub_sstate *b = &w->ss[h];
            if (stub_src_active(w, h) && a->x < b->x + (int32_t)b->w && b->x < a->x + (int32_t)a->w &&
                a->y < b->y + (int32_t)b->h && b->y < a->y + (int32_t)a->h)
                return ERROR_INVALID_PARAMETER;
        }
    }
    return primaries == 1 ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

static void activate(stub_world *w, int ti, int gs, const stub_mode *m, int32_t x)
{
    w->ts[ti] = (stub_tstate){1, gs, 1, 1, m->w, m->h, m->hz};
    w->ss[gs].w = m->w; w->ss[gs].h = m->h; w->ss[gs].x = x; w->ss[gs].y = 0; w->ss[gs].fmt = 4;
}

/* SDC_TOPOLOGY_INTERNAL (1), CLONE (2), EXTEND (4), EXTERNAL (8) */
int stub_apply_topology(stub_world *w, uint32_t topology)
{
    int in = -1, ex = -1;
    for (int i = 0; i < w->nt; i++) {
        w->ts[i].active = 0;
        if (!w->t[i].connected || w->t[i].pref < 0) continue;
        if (w->t[i].internal && in < 0) in = i;
        if (!w->t[i].internal && ex < 0) ex = i;
    }
    for (int g = 0; g < w->nsrc; g++) w->ss[g].pend = 0;
    if (topology == 1 || topology == 8) {
        int i = topology == 1 ? in : ex;
        if (i < 0) return ERROR_BAD_CONFIGURATION;
        activate(w, i, w->ad[w->t[i].ad].first, &w->t[i].modes[w->t[i].pref], 0);
    } else if (topology == 2) {
        const stub_mode *m = NULL;
        if (in < 0 || ex < 0 || w->t[in].ad != w->t[ex].ad) return ERROR_BAD_CONFIGURATION;
        /* the panel's preferred mode when the monitor has it, else the largest mode both have */
        if (stub_best_mode(&w->t[ex], w->t[in].modes[w->t[in].pref].w, w->t[in].modes[w->t[in].pref].h) >= 0)
            m = &w->t[in].modes[w->t[in].pref];
        else
            for (int k = 0; k < w->t[in].nmodes; k++) {
                const stub_mode *c = &w->t[in].modes[k];
                if (stub_best_mode(&w->t[ex], c->w, c->h) >= 0 && (!m || c->w * c->h > m->w * m->h)) m = c;
            }
        if (!m) return ERROR_BAD_CONFIGURATION;
        int g = w->ad[w->t[in].ad].first;
        activate(w, in, g, &w->t[in].modes[stub_best_mode(&w->t[in], m->w, m->h)], 0);
        activate(w, ex, g, &w->t[ex].modes[stub_best_mode(&w->t[ex], m->w, m->h)], 0);
    } else if (topology == 4) {
        int gi, ge;
        if (in < 0 || ex < 0) return ERROR_BAD_CONFIGURATION;
        gi = w->ad[w->t[in].ad].first;
        ge = w->ad[w->t[ex].ad].first + (w->t[ex].ad == w->t[in].ad);
        if (adapter_of_source(w, ge) != w->t[ex].ad) return ERROR_BAD_CONFIGURATION;
        activate(w, in, gi, &w->t[in].modes[w->t[in].pref], 0);
        activate(w, ex, ge, &w->t[ex].modes[w->t[ex].pref], (int32_t)w->t[in].modes[w->t[in].pref].w);
    } else {
        return ERROR_INVALID_PARAMETER;
    }
    return stub_validate(w);
}

/* DISPLAYCONFIG_TOPOLOGY_ID of the applied configuration */
int stub_topology_id(const stub_world *w)
{
    int sources = 0, targets = 0, internal = 0;
    for (int g = 0; g < w->nsrc; g++) sources += stub_src_active(w, g);
    for (int i = 0; i < w->nt; i++)
        if (w->ts[i].active) { targets++; internal = w->t[i].internal; }
    if (sources > 1) return 4;
    if (targets > 1) return 2;
    return internal ? 1 : 8;
}

int stub_primary(const stub_world *w)
{
    for (int g = 0; g < w->nsrc; g++)
        if (stub_src_active(w, g) && w->ss[g].x == 0 && w->ss[g].y == 0) return g;
    return -1;
}

void stub_wcopy(WCHAR *dst, int n, const char *src)
{
    int i;
    for (i = 0; i < n - 1 && src[i]; i++) dst[i] = (unsigned char)src[i];
    dst[i] = 0;
}

int stub_wmatch(const WCHAR *a, const char *b)
{
    for (; *a && *b; a++, b++)
        if (*a > 127 || tolower(*a) != tolower((unsigned char)*b)) return 0;
    return *a == 0 && *b == 0;
}

void stub_gdi_name(char *buf, int gs)
{
    sprintf(buf, "\\\\.\\DISPLAY%d", gs + 1);
}
