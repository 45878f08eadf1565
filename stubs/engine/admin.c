/* Stands in for admindll.dll, printer administration: the state, internal state and serial
 * number of the current printer ("setVar currentModeler {name}"), its clock and time zone, its
 * admin password, its configuration file, history purge, and software / licence files sent to
 * it, all kept in the simulated printer of printers.c. Replies: "" for success, "Unable to
 * establish connection ..." when the printer can't be reached, other text for other failures. */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

static Interp A;

static int current(Interp *in, char *dir)
{
    const char *name = var_get(in, "currentModeler");
    return name && printer_by_name(name, dir, 4096);
}

static int no_printer(Interp *in, Str *res)
{
    const char *name = var_get(in, "currentModeler");
    str_printf(res, "Unable to establish connection with %s", name ? name : "");
    return 0;
}

static int getvar(Interp *in, const char *name, Str *out)
{
    char dir[4096];
    const char *key = !strcmp(name, "adminInternalState") ? "internalState"
                    : !strcmp(name, "usesTimeZone") ? "usesTimeZone"
                    : !strcmp(name, "adminRaldezaTimeData") ? "timeOffset" : NULL;
    if (!key) return 0;
    if (!current(in, dir)) return 1;
    char *v = printer_get(dir, key);
    if (strcmp(key, "timeOffset")) str_puts(out, v);
    else {                                   /* the printer's clock */
        char buf[64];
        time_t t = time(NULL) + atol(v);
        struct tm tm;
        strftime(buf, sizeof buf, "%Y-%m-%d %H:%M:%S", localtime_r(&t, &tm));
        str_puts(out, buf);
    }
    free(v);
    return 1;
}

static int c_getAdminModelerState(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    char dir[4096];
    if (!current(in, dir)) { str_puts(res, "Disconnected"); return 0; }
    char *s = printer_get(dir, "modelerStatus");
    str_puts(res, s);
    free(s);
    return 0;
}

static int c_getSerialNumber(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    char dir[4096];
    if (!current(in, dir)) return no_printer(in, res);
    char *s = printer_get(dir, "serialNumber");
    var_set(in, "serialNumber", s);
    free(s);
    return 0;
}

/* setAdminModelerTime h m s day month year ?zone? */
static int c_setTime(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], buf[32];
    if (argc < 7) { str_printf(res, "wrong # args: should be \"%s h m s day month year\"", argv[0]); return 0; }
    if (!current(in, dir)) return no_printer(in, res);
    struct tm tm = {0};
    tm.tm_hour = atoi(argv[1]); tm.tm_min = atoi(argv[2]); tm.tm_sec = atoi(argv[3]);
    tm.tm_mday = atoi(argv[4]); tm.tm_mon = atoi(argv[5]) - 1; tm.tm_year = atoi(argv[6]) - 1900;
    tm.tm_isdst = -1;
    time_t t = mktime(&tm);
    if (t == (time_t)-1 || tm.tm_mon < 0) { str_puts(res, "Invalid date"); return 0; }
    snprintf(buf, sizeof buf, "%ld", (long)(t - time(NULL)));
    printer_set(dir, "timeOffset", buf);
    if (argc > 7) printer_set(dir, "timeZone", argv[7]);
    return 0;
}

static int c_adminQueueReadyForUpgrade(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    char dir[4096], **q;
    if (!current(in, dir)) return no_printer(in, res);
    int n = queue_read(dir, &q);
    char *st = printer_get(dir, "modelerStatus");
    str_puts(res, n == 0 && strcmp(st, "Building") ? "true" : "false");
    argv_free(n, q);
    free(st);
    return 0;
}

static int c_sendScript(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], p[4096];
    if (!current(in, dir)) return no_printer(in, res);
    if (argc < 2 || strcmp(argv[1], "purge")) { str_printf(res, "Unknown script \"%s\"", argc > 1 ? argv[1] : ""); return 0; }
    snprintf(p, sizeof p, "%s/history", dir);
    write_text(p, "");
    return 0;
}

/* getConfigFiles {printer} {saveAs}: the printer's configuration written to saveAs */
static int c_getConfigFiles(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    char dir[4096], p[4096];
    if (argc < 3 || !printer_by_name(argv[1], dir, sizeof dir)) {
        str_printf(res, "Unable to establish connection with %s", argc > 1 ? argv[1] : "");
        return 0;
    }
    snprintf(p, sizeof p, "%s/printer", dir);
    char *text = read_text(p);
    if (write_text(argv[2], text ? text : "")) str_printf(res, "Unable to write %s", argv[2]);
    free(text);
    return 0;
}

/* sendFile ip {file} {user} software|license */
static int c_sendFile(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], name[256];
    if (argc < 5 || !printer_by_ip(argv[1], var_get(in, "currentModeler"), dir, sizeof dir, name, sizeof name)) {
        str_printf(res, "Unable to establish connection with %s", argc > 1 ? argv[1] : "");
        return 0;
    }
    if (host_access(argv[2], R_OK)) { str_printf(res, "Unable to read %s", argv[2]); return 0; }
    if (strcmp(argv[4], "software") && strcmp(argv[4], "license")) { str_printf(res, "Unknown file kind \"%s\"", argv[4]); return 0; }
    for (int p = 0; p <= 100; p += 50) {
        progress(in, p, "Sending file");
        if (interrupted(in)) { str_puts(res, "Interrupted"); return 0; }
    }
    char hp[4096];
    const char *base = strrchr(host_path(argv[2], hp, sizeof hp), '/');
    printer_set(dir, argv[4], base ? base + 1 : hp);
    return 0;
}

static int c_getAdminPassword(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    char dir[4096];
    if (!current(in, dir)) { str_puts(res, "Error: "); return no_printer(in, res); }
    char *pw = printer_get(dir, "adminPassword");
    str_puts(res, pw);
    free(pw);
    return 0;
}

/* sendCommand admin {newPassword} */
static int c_sendCommand(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096];
    if (!current(in, dir)) return no_printer(in, res);
    if (argc < 3 || strcmp(argv[1], "admin")) { str_printf(res, "Unknown command \"%s\"", argc > 1 ? argv[1] : ""); return 0; }
    printer_set(dir, "adminPassword", argv[2]);
    return 0;
}

static int c_none(Interp *in, int argc, char **argv, Str *res) { (void)in; (void)argc; (void)argv; (void)res; return 0; }

static const Cmd cmds[] = {
    {"getAdminModelerState", c_getAdminModelerState}, {"getSerialNumber", c_getSerialNumber},
    {"setAdminModelerTime", c_setTime}, {"setAdminModelerTimeWithZone", c_setTime},
    {"adminQueueReadyForUpgrade", c_adminQueueReadyForUpgrade}, {"sendScript", c_sendScript},
    {"getConfigFiles", c_getConfigFiles}, {"sendFile", c_sendFile}, {"getAdminPassword", c_getAdminPassword},
    {"sendCommand", c_sendCommand}, {"adminModelerChanged", c_none}, {"establishConnection", c_none},
    {NULL, NULL}
};

static Interp *admin(void)
{
    if (!A.ready) {
        interp_init(&A, cmds);
        var_set(&A, "displayUnits", "inches");
        var_set(&A, "currentModeler", "");
        var_set(&A, "defaultPW", "");
        A.getvar = getvar;
    }
    return &A;
}

EXPORT int adminMain(int argc, wchar16 **argv) { (void)argc; (void)argv; admin(); return 0; }
EXPORT void adminExit(void) { admin(); }
EXPORT void doAdminCmd(const wchar16 *cmd, wchar16 *reply, int len) { run_cmd(admin(), cmd, reply, len); }
EXPORT void getAdminString(const wchar16 *name, wchar16 *out, int len) { get_string(admin(), name, out, len); }
EXPORT void SetAdminProgressCallback(void (*fp)(int, const wchar16 *)) { admin()->progress = fp; }
EXPORT void SetAdminInterruptedCallback(int (*fp)(void)) { admin()->interrupted = fp; }
