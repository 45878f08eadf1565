/* Stands in for the Windows entry points the program calls: opengl32.dll (wglCreateContext,
 * wglMakeCurrent, wglDeleteContext, glGetString), gdi32.dll (ChoosePixelFormat, SetPixelFormat), user32.dll (GetDC, GetForegroundWindow, SetActiveWindow,
 * SwitchToThisWindow, MessageBeep, SystemParametersInfo), kernel32.dll (Sleep,
 * WaitForSingleObject, TerminateThread, CloseHandle, GetTempFileName, GetShortPathName) and
 * UxTheme.dll (IsThemeActive). There is no Windows desktop or OpenGL context under Mono here:
 * drawing calls succeed and draw nothing; the file and timing calls do their real work. */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include <time.h>

static void *foreground;

EXPORT void *GetDC(void *hwnd) { return hwnd; }               /* the window stands for its DC */
/* the pixel format asked for is format 1 of every device context; the GL context is a token */
EXPORT int ChoosePixelFormat(void *hdc, const void *pfd) { (void)hdc; return pfd ? 1 : 0; }
EXPORT int SetPixelFormat(void *hdc, int format, const void *pfd) { (void)hdc; (void)pfd; return format > 0; }
static int glContext;
EXPORT void *wglCreateContext(void *hdc) { return hdc ? &glContext : NULL; }
EXPORT int wglMakeCurrent(void *hdc, void *hglrc) { (void)hdc; (void)hglrc; return 1; }
EXPORT int wglDeleteContext(void *hglrc) { (void)hglrc; return 1; }
EXPORT const unsigned char *glGetString(unsigned name)
{
    switch (name) {
    case 0x1F00: return (const unsigned char *)"engine stand-in";     /* GL_VENDOR */
    case 0x1F01: return (const unsigned char *)"no renderer";         /* GL_RENDERER */
    case 0x1F02: return (const unsigned char *)"1.1.0 stand-in";      /* GL_VERSION */
    default: return (const unsigned char *)"";
    }
}

EXPORT void *GetForegroundWindow(void) { return foreground; }
EXPORT void *SetActiveWindow(void *hwnd) { void *old = foreground; foreground = hwnd; return old; }
EXPORT void SwitchToThisWindow(void *hwnd, int unknown) { (void)unknown; foreground = hwnd; }
EXPORT int MessageBeep(int type) { (void)type; return 1; }
/* no window surface to move here: succeeds and moves nothing */
EXPORT int ScrollWindow(void *hwnd, int dx, int dy, const void *scroll, const void *clip)
{
    (void)hwnd; (void)dx; (void)dy; (void)scroll; (void)clip;
    return 1;
}
/* SPI_GETDROPSHADOW (0x1024) reads FALSE: no drop shadows; other queries are refused */
EXPORT int SystemParametersInfo(unsigned action, unsigned param, void *out, unsigned winIni)
{
    (void)param; (void)winIni;
    if (action != 0x1024 || !out) return 0;
    *(int *)out = 0;
    return 1;
}
EXPORT int SystemParametersInfoW(unsigned a, unsigned p, void *o, unsigned w) { return SystemParametersInfo(a, p, o, w); }
EXPORT int IsThemeActive(void) { return 0; }

EXPORT void Sleep(uint32_t ms)
{
    struct timespec t = {ms / 1000, (long)(ms % 1000) * 1000000L};
    while (nanosleep(&t, &t) && errno == EINTR) {}
}

/* no thread handles are handed out here: a wait on one fails (WAIT_FAILED) */
EXPORT uint32_t WaitForSingleObject(void *h, uint32_t ms) { (void)h; (void)ms; return 0xFFFFFFFFu; }
EXPORT int TerminateThread(void *h, uint32_t code) { (void)h; (void)code; return 0; }
EXPORT int CloseHandle(void *h) { return h != NULL; }

/* GetTempFileName: <path>\<first 3 of prefix><hex>.TMP, created empty; returns the number used */
EXPORT uint32_t GetTempFileNameW(const wchar16 *wpath, const wchar16 *wprefix, uint32_t unique, wchar16 *out)
{
    char *path = u16_to_utf8(wpath), *prefix = u16_to_utf8(wprefix), name[4096], unix_name[4096];
    uint32_t n = unique ? unique : ((uint32_t)time(NULL) ^ (uint32_t)getpid()) & 0xFFFF;
    size_t len = strlen(path);
    const char *sep = len && (path[len - 1] == '\\' || path[len - 1] == '/') ? "" : strchr(path, '\\') ? "\\" : "/";
    for (int tries = 0; tries < 65536; tries++, n = (n + 1) & 0xFFFF) {
        if (!n) continue;
        snprintf(name, sizeof name, "%s%s%.3s%X.TMP", path, sep, prefix, n);
        snprintf(unix_name, sizeof unix_name, "%s", name);
        for (char *p = unix_name; *p; p++) if (*p == '\\') *p = '/';
        if (unique) break;
        int fd = open(unix_name, O_CREAT | O_EXCL | O_WRONLY, 0666);
        if (fd >= 0) { close(fd); break; }
        if (errno != EEXIST) { n = 0; break; }
    }
    if (n) utf8_to_u16(name, out, 260);
    else errno = ENOENT;
    free(path);
    free(prefix);
    return n;
}
EXPORT uint32_t GetTempFileName(const wchar16 *p, const wchar16 *pre, uint32_t u, wchar16 *out) { return GetTempFileNameW(p, pre, u, out); }

/* no short (8.3) names on this file system: the long name is the short name; ANSI (UTF-8) form,
 * as ModelerUtils declares it without a CharSet */
EXPORT uint32_t GetShortPathName(const char *longPath, char *out, uint32_t cap)
{
    size_t n = strlen(longPath);
    if (access(longPath, F_OK) && strchr(longPath, '/')) return 0;
    if (n + 1 > cap) return (uint32_t)(n + 1);
    memcpy(out, longPath, n + 1);
    return (uint32_t)n;
}
EXPORT uint32_t GetShortPathNameA(const char *l, char *o, uint32_t c) { return GetShortPathName(l, o, c); }
