/*
 * Stand-in for the kernel32.dll calls the display core makes on Linux (built as libkernel32.so):
 * LoadLibraryW/GetProcAddress/FreeLibrary load only the display stand-ins "gdi32.dll" and "user32.dll" and the GPU
 * driver stand-in "atiadlxx.dll" (from the folder of this library); other vendor driver DLLs (nvapi64.dll, ...) are
 * absent. No device file exists: CreateFileW fails, DeviceIoControl and CloseHandle too. It also holds the INI
 * profile calls of the ResolutionPlus plug-in (GetPrivateProfileStringW, WritePrivateProfileStringW), below.
 * Not Windows code.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include "winapi_stub.h"

static int is_name(const WCHAR *s, const char *base)
{
    char buf[64];
    size_t n = 0;
    for (; *s && n < sizeof buf - 1; s++) buf[n++] = *s < 128 ? (char)tolower(*s) : '?';
    buf[n] = 0;
    if (n > 4 && !strcmp(buf + n - 4, ".dll")) buf[n - 4] = 0;
    return !strcmp(buf, base);
}

EXPORT void *LoadLibraryW(const WCHAR *lpLibFileName)
{
    static const char *libs[] = {"gdi32", "user32", "atiadlxx"};
    char path[4096];
    Dl_info info;
    void *h;
    for (size_t k = 0; lpLibFileName && k < sizeof libs / sizeof libs[0]; k++) {
        if (!is_name(lpLibFileName, libs[k]) || !dladdr((void *)LoadLibraryW, &info)) continue;
        snprintf(path, sizeof path, "%s", info.dli_fname);
        char *slash = strrchr(path, '/');
        snprintf(slash ? slash + 1 : path, sizeof path - (size_t)(slash ? slash + 1 - path : 0), "lib%s.so", libs[k]);
        if ((h = dlopen(path, RTLD_NOW | RTLD_LOCAL))) {
            errno = 0;
            return h;
        }
    }
    errno = ERROR_MOD_NOT_FOUND;
    return NULL;
}

EXPORT void *GetProcAddress(void *hModule, const char *lpProcName)
{
    void *p = hModule && lpProcName ? dlsym(hModule, lpProcName) : NULL;
    errno = p ? 0 : ERROR_PROC_NOT_FOUND;
    return p;
}

EXPORT int FreeLibrary(void *hLibModule)
{
    if (!hLibModule || dlclose(hLibModule)) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    errno = 0;
    return 1;
}

EXPORT void *CreateFileW(const WCHAR *lpFileName, uint32_t dwDesiredAccess, uint32_t dwShareMode, void *lpSecurityAttributes,
                         uint32_t dwCreationDisposition, uint32_t dwFlagsAndAttributes, void *hTemplateFile)
{
    (void)lpFileName; (void)dwDesiredAccess; (void)dwShareMode; (void)lpSecurityAttributes;
    (void)dwCreationDisposition; (void)dwFlagsAndAttributes; (void)hTemplateFile;
    errno = ERROR_FILE_NOT_FOUND;
    return (void *)(intptr_t)-1;   /* INVALID_HANDLE_VALUE */
}

EXPORT int DeviceIoControl(void *hDevice, uint32_t dwIoControlCode, void *lpInBuffer, uint32_t nInBufferSize,
                           void *lpOutBuffer, uint32_t nOutBufferSize, uint32_t *lpBytesReturned, void *lpOverlapped)
{
    (void)hDevice; (void)dwIoControlCode; (void)lpInBuffer; (void)nInBufferSize;
    (void)lpOutBuffer; (void)nOutBufferSize; (void)lpBytesReturned; (void)lpOverlapped;
    errno = ERROR_INVALID_HANDLE;
    return 0;
}

EXPORT int CloseHandle(void *hObject)
{
    (void)hObject;
    errno = ERROR_INVALID_HANDLE;
    return 0;
}

/*
 * The INI profile calls of the ResolutionPlus plug-in (GetPrivateProfileStringW, WritePrivateProfileStringW): they read
 * and rewrite a real INI file as Windows does: [section] lines and key=value lines, names matched case-insensitively,
 * the blanks around names and values and one pair of quotes around a value dropped. The file is UTF-8; the strings
 * are UTF-16.
 */

typedef struct { char *p; size_t n, cap; } ini_buf;

static void ini_put(ini_buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        b->cap = (b->n + n + 1) * 2;
        b->p = realloc(b->p, b->cap);
    }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = 0;
}

static void ini_puts(ini_buf *b, const char *s) { ini_put(b, s, strlen(s)); }

static char *ini_utf8(const WCHAR *w)   /* malloc'd; NULL for NULL */
{
    ini_buf b = {0};
    if (!w) return NULL;
    ini_put(&b, "", 0);
    for (; *w; w++) {
        uint32_t c = *w;
        char u[4];
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
        if (c < 0x80) { u[0] = (char)c; ini_put(&b, u, 1); }
        else if (c < 0x800) { u[0] = (char)(0xC0 | c >> 6); u[1] = (char)(0x80 | (c & 63)); ini_put(&b, u, 2); }
        else if (c < 0x10000) { u[0] = (char)(0xE0 | c >> 12); u[1] = (char)(0x80 | (c >> 6 & 63)); u[2] = (char)(0x80 | (c & 63)); ini_put(&b, u, 3); }
        else { u[0] = (char)(0xF0 | c >> 18); u[1] = (char)(0x80 | (c >> 12 & 63)); u[2] = (char)(0x80 | (c >> 6 & 63)); u[3] = (char)(0x80 | (c & 63)); ini_put(&b, u, 4); }
    }
    return b.p;
}

static size_t ini_utf16(const char *s, size_t n, WCHAR *out)   /* out holds n units; returns the units written */
{
    size_t k = 0;
    for (size_t i = 0; i < n;) {
        uint32_t c = (unsigned char)s[i++];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more && i < n; more--) c = c << 6 | ((unsigned char)s[i++] & 63);
        if (c >= 0x10000) { out[k++] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10)); c = 0xDC00 + (c & 0x3FF); }
        out[k++] = (WCHAR)c;
    }
    return k;
}

static char *ini_trim(char *s, char *e)   /* trims [s, e) in place */
{
    while (s < e && isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) e--;
    *e = 0;
    return s;
}

static char *ini_read(const char *path)   /* malloc'd text, "" when the file is missing */
{
    ini_buf b = {0};
    char chunk[4096];
    size_t n;
    FILE *f = fopen(path, "rb");
    ini_put(&b, "", 0);
    if (f) {
        while ((n = fread(chunk, 1, sizeof chunk, f)) > 0) ini_put(&b, chunk, n);
        fclose(f);
    }
    return b.p;
}

/* Splits the next line off *text: returns its start (NUL-terminated, no line break) or NULL at the end. */
static char *ini_line(char **text)
{
    char *s = *text, *e;
    if (!*s) return NULL;
    e = s + strcspn(s, "\n");
    *text = *e ? e + 1 : e;
    *e = 0;
    if (e > s && e[-1] == '\r') e[-1] = 0;
    return s;
}

/* A "[name]" line gives its name; a "key=value" line its key and value; else both NULL. */
static void ini_parse(char *line, char **section, char **key, char **value)
{
    char *s = ini_trim(line, line + strlen(line)), *eq;
    *section = *key = *value = NULL;
    if (*s == '[' && strchr(s, ']')) *section = ini_trim(s + 1, strchr(s, ']'));
    else if (*s != ';' && (eq = strchr(s, '='))) {
        *value = ini_trim(eq + 1, eq + 1 + strlen(eq + 1));
        *key = ini_trim(s, eq);
        size_t n = strlen(*value);
        if (n >= 2 && ((*value)[0] == '"' || (*value)[0] == '\'') && (*value)[n - 1] == (*value)[0]) {
            (*value)[n - 1] = 0;
            ++*value;
        }
    }
}

EXPORT uint32_t GetPrivateProfileStringW(const WCHAR *lpAppName, const WCHAR *lpKeyName, const WCHAR *lpDefault,
                                         WCHAR *lpReturnedString, uint32_t nSize, const WCHAR *lpFileName)
{
    char *app = ini_utf8(lpAppName), *key = ini_utf8(lpKeyName), *path = ini_utf8(lpFileName);
    char *text = path ? ini_read(path) : NULL, *rest = text, *line, *sec, *k, *v;
    int list = !app || !key, in = 0, found = 0;
    ini_buf out = {0};
    ini_put(&out, "", 0);
    while (rest && (line = ini_line(&rest)) && !found) {
        ini_parse(line, &sec, &k, &v);
        if (sec) {
            in = app && !strcasecmp(sec, app);
            if (!app) ini_put(&out, sec, strlen(sec) + 1);
        } else if (in && k) {
            if (!key) ini_put(&out, k, strlen(k) + 1);
            else if (!strcasecmp(k, key)) { ini_puts(&out, v); found = 1; }
        }
    }
    if (!list && !found && lpDefault) {
        char *d = ini_utf8(lpDefault);
        ini_puts(&out, ini_trim(d, d + strlen(d)));
        free(d);
    }
    /* As Windows: a value cut to nSize - 1 characters, a list to nSize - 2 (each name and the list NUL-terminated). */
    WCHAR *w = malloc((out.n + 2) * sizeof(WCHAR));
    size_t n = ini_utf16(out.p, out.n, w), len = 0;
    if (lpReturnedString && nSize > 0) {
        if (!list) {
            len = n < nSize - 1 ? n : nSize - 1;
            memcpy(lpReturnedString, w, len * sizeof(WCHAR));
            lpReturnedString[len] = 0;
        } else if (n + 1 <= nSize) {
            len = n;
            memcpy(lpReturnedString, w, len * sizeof(WCHAR));
            lpReturnedString[len] = 0;   /* the list's closing NUL, left out of the count */
            if (len == 0 && nSize > 1) lpReturnedString[1] = 0;
        } else {
            len = nSize >= 2 ? nSize - 2 : 0;
            memcpy(lpReturnedString, w, len * sizeof(WCHAR));
            lpReturnedString[len] = 0;
            if (nSize >= 2) lpReturnedString[len + 1] = 0;
        }
    }
    errno = found || list ? 0 : ERROR_FILE_NOT_FOUND;
    free(w); free(out.p); free(text); free(app); free(key); free(path);
    return (uint32_t)len;
}

EXPORT int WritePrivateProfileStringW(const WCHAR *lpAppName, const WCHAR *lpKeyName, const WCHAR *lpString,
                                      const WCHAR *lpFileName)
{
    char *app = ini_utf8(lpAppName), *key = ini_utf8(lpKeyName), *val = ini_utf8(lpString), *path = ini_utf8(lpFileName);
    char *text, *rest, *line, *copy, *sec, *k, *v;
    int in = 0, seen = 0, done = !key || !val, blanks = 0, ok = 0;
    ini_buf out = {0};
    if (!app || !path) {
        errno = ERROR_INVALID_PARAMETER;
        goto end;
    }
    rest = text = ini_read(path);
    ini_put(&out, "", 0);
    for (;;) {
        line = ini_line(&rest);
        copy = line ? strdup(line) : NULL;
        if (copy) ini_parse(copy, &sec, &k, &v);
        if (!line || sec) {
            if (in && !done) {   /* a new key goes after the section's last line */
                ini_puts(&out, key); ini_puts(&out, "="); ini_puts(&out, val); ini_puts(&out, "\r\n");
                done = 1;
            }
            for (; blanks > 0; blanks--) ini_puts(&out, "\r\n");
            if (!line) break;
            in = !strcasecmp(sec, app);
            seen |= in;
            if (!(in && !key)) { ini_puts(&out, line); ini_puts(&out, "\r\n"); }   /* key NULL: the section goes */
        } else if (in && !key) {
        } else if (in && k && !strcasecmp(k, key)) {
            if (val && !done) { ini_puts(&out, k); ini_puts(&out, "="); ini_puts(&out, val); ini_puts(&out, "\r\n"); }
            done |= val != NULL;   /* val NULL: every line of the key goes */
        } else if (in && !*ini_trim(copy, copy + strlen(copy))) {
            blanks++;
        } else {
            for (; blanks > 0; blanks--) ini_puts(&out, "\r\n");
            ini_puts(&out, line); ini_puts(&out, "\r\n");
        }
        free(copy);
    }
    if (!seen && !done) {
        ini_puts(&out, "["); ini_puts(&out, app); ini_puts(&out, "]\r\n");
        ini_puts(&out, key); ini_puts(&out, "="); ini_puts(&out, val); ini_puts(&out, "\r\n");
    }
    free(text);
    FILE *f = fopen(path, "wb");
    if (f && fwrite(out.p, 1, out.n, f) == out.n) ok = 1;
    if (f && fclose(f)) ok = 0;
    errno = ok ? 0 : ERROR_FILE_NOT_FOUND;
end:
    free(out.p); free(app); free(key); free(val); free(path);
    return ok;
}
