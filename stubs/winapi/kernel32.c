/*
 * Stand-in for the kernel32.dll calls the display core makes on Linux (built as libkernel32.so):
 * LoadLibraryW/GetProcAddress/FreeLibrary load only the display stand-ins "gdi32.dll" and "user32.dll" and the GPU
 * driver stand-in "atiadlxx.dll" (from the folder of this library); other vendor driver DLLs (nvapi64.dll, ...) are absent. No device file
 * exists: CreateFileW fails, DeviceIoControl and CloseHandle too. Not Windows code.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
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
