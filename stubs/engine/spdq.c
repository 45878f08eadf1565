/* Stands in for spdqdll.dll, printer communication and the print queue: it answers for the
 * simulated printers of printers.c (status file, job log, job report, camera image), adds sent
 * .cmb files to a printer's queue, deletes and reorders queued jobs, locks modeler.setup, and
 * keeps the pack-grid settings the pack screen sends. Printers that don't exist answer -1 or
 * "Unable to establish connection ...". */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <fcntl.h>
#include <unistd.h>

static Interp S;
static Interp *spdq(void);

static int no_printer(Str *res, const char *who)
{
    str_printf(res, "Unable to establish connection with %s", who);
    return 0;
}

static int c_adminCreateLock(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc;
    char path[4096];
    const char *dir = var_get(in, "ModelerSetupPath");
    snprintf(path, sizeof path, "%s/modeler.setup.lock", dir && *dir ? dir : printers_dir());
    ensure_dir(dir && *dir ? dir : printers_dir());
    if (!strcmp(argv[0], "adminDeleteLock")) { unlink(path); return 0; }
    int fd = open(path, O_CREAT | O_EXCL | O_WRONLY, 0666);
    if (fd < 0) { str_puts(res, "-1"); return 0; }
    close(fd);
    str_puts(res, "0");
    return 0;
}

static int c_listModelMaterialTypes(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    const PrinterType *t = printer_type(argc > 1 ? argv[1] : "");
    str_puts(res, t ? t->modelMatls : "");
    return 0;
}

/* the pack grid: SetGutter g, SetEnvelopeSize w h, AddCmb {path} {id}, MoveCmb id dx dy */
static int c_pack(Interp *in, int argc, char **argv, Str *res)
{
    char key[160];
    if (!strcmp(argv[0], "SetGutter") && argc > 1) var_set(in, "packGutter", argv[1]);
    else if (!strcmp(argv[0], "SetEnvelopeSize") && argc > 2) {
        str_printf(res, "%s %s", argv[1], argv[2]);
        var_set(in, "packEnvelope", str_c(res));
        str_clear(res);
    } else if (!strcmp(argv[0], "AddCmb") && argc > 2) {
        snprintf(key, sizeof key, "packPart:%s", argv[2]);
        var_set(in, key, argv[1]);
        snprintf(key, sizeof key, "packOffset:%s", argv[2]);
        var_set(in, key, "0 0");
    } else if (!strcmp(argv[0], "MoveCmb") && argc > 3) {
        snprintf(key, sizeof key, "packOffset:%s", argv[1]);
        char **o;
        int n = list_split(var_get(in, key), &o);
        str_printf(res, "%g %g", (n > 0 ? atof(o[0]) : 0) + atof(argv[2]), (n > 1 ? atof(o[1]) : 0) + atof(argv[3]));
        var_set(in, key, str_c(res));
        argv_free(n, o);
    } else { str_printf(res, "wrong # args for %s", argv[0]); return 1; }
    return 0;
}

static int find_ip(Interp *in, const char *ip, char *dir, char *name)
{
    return printer_by_ip(ip, var_get(in, "currentModeler"), dir, 4096, name, 256);
}

static int write_status(const char *dir, const char *name, const char *file, const char *extra)
{
    Str t = {0};
    str_puts(&t, extra ? extra : "");
    printer_status_text(dir, name, &t);
    int rc = write_text(file, str_c(&t));
    str_free(&t);
    return rc;
}

static int c_makeConnection(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], name[256];
    if (argc < 2 || !find_ip(in, argv[1], dir, name)) return no_printer(res, argc > 1 ? argv[1] : "");
    return 0;
}

/* getStatus ip {file}: the status text, led by the printer's configuration line */
static int c_getStatus(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], name[256];
    if (argc < 3 || !find_ip(in, argv[1], dir, name)) return no_printer(res, argc > 1 ? argv[1] : "");
    char *type = printer_get(dir, "type"), *sn = printer_get(dir, "serialNumber");
    Str head = {0};
    str_printf(&head, "-modelerType {%s}\n-productSerialNumber {%s}\n", type, sn);
    free(sn);
    if (write_status(dir, name, argv[2], str_c(&head))) str_printf(res, "Unable to write %s", argv[2]);
    str_free(&head);
    free(type);
    return 0;
}

static int c_saveXmlStatus(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096];
    const char *name = var_get(in, "currentModeler");
    if (!name || !printer_by_name(name, dir, sizeof dir)) return no_printer(res, name ? name : "");
    if (argc < 2 || write_status(dir, name, argv[1], NULL)) str_printf(res, "Unable to write %s", argc > 1 ? argv[1] : "");
    return 0;
}

static void xml_text(Str *b, const char *tag, const char *v)
{
    str_printf(b, "<%s>", tag);
    for (; *v; v++) {
        if (*v == '<') str_puts(b, "&lt;");
        else if (*v == '>') str_puts(b, "&gt;");
        else if (*v == '&') str_puts(b, "&amp;");
        else str_add(b, v, 1);
    }
    str_printf(b, "</%s>", tag);
}

/* the history lines: time, jobid, job name, owner, status, buildTime (s), report name; named as
 * PrinterServices reads them (JobName, ReportName; its grid maps jobName, matched regardless of case) */
static const char *hist_cols[] = {"endTime", "jobid", "JobName", "owner", "status", "buildTime", "ReportName"};

/* raldeza_saveXmlJobLog {file}: the current printer's history as <Jobs><Job>...</Job></Jobs> */
static int c_saveXmlJobLog(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], p[4096];
    const char *name = var_get(in, "currentModeler");
    if (!name || !printer_by_name(name, dir, sizeof dir)) return no_printer(res, name ? name : "");
    snprintf(p, sizeof p, "%s/history", dir);
    char *hist = read_text(p);
    Str x = {0};
    str_puts(&x, "<?xml version=\"1.0\" standalone=\"yes\"?>\n<Jobs>\n");
    for (char *line = hist ? strtok(hist, "\n") : NULL; line; line = strtok(NULL, "\n")) {
        str_puts(&x, "  <Job>");
        char *f = line;
        for (int i = 0; i < 7; i++) {
            char *tab = f ? strchr(f, '\t') : NULL;
            if (tab) *tab = 0;
            xml_text(&x, hist_cols[i], f ? f : "");
            f = tab ? tab + 1 : NULL;
        }
        str_puts(&x, "</Job>\n");
    }
    str_puts(&x, "</Jobs>\n");
    if (argc < 2 || write_text(argv[1], str_c(&x))) str_printf(res, "Unable to write %s", argc > 1 ? argv[1] : "");
    str_free(&x);
    free(hist);
    return 0;
}

static int send_cmb(Interp *in, const char *dir, const char *cmb, const char *job, const char *owner, int (*fp)(float))
{
    if (host_access(cmb, R_OK)) return -5;
    for (int p = 0; p <= 100; p += 50) {
        if (fp) fp((float)p);
        progress(in, p, "Sending job");
        if (interrupted(in)) return -3;
    }
    return queue_add(dir, cmb, job, owner) < 0 ? -5 : 0;
}

/* sendFileCMB ip {file} {owner} {packName}; failures answer "error: ..." */
static int c_sendFileCMB(Interp *in, int argc, char **argv, Str *res)
{
    char dir[4096], name[256];
    if (argc < 5 || !find_ip(in, argv[1], dir, name)) {
        str_puts(res, "error: ");
        return no_printer(res, argc > 1 ? argv[1] : "");
    }
    if (send_cmb(in, dir, argv[2], argv[4], argv[3], NULL)) str_printf(res, "error: unable to send %s", argv[2]);
    return 0;
}

/* getDeviceList: the UDNs of the printers found on the network (here: the simulated ones),
 * comma-separated */
static int c_getDeviceList(Interp *in, int argc, char **argv, Str *res)
{
    (void)in; (void)argc; (void)argv;
    char **names, dir[4096];
    int n = printer_names(&names);
    for (int i = 0; i < n; i++) {
        printer_by_name(names[i], dir, sizeof dir);
        char *udn = printer_get(dir, "udn");
        str_printf(res, "%s%s", i ? "," : "", udn);
        free(udn);
    }
    argv_free(n, names);
    return 0;
}

/* getDeviceInfo {udn}: "ip type serialNumber" of the printer found with that UDN; "" for none */
static int c_getDeviceInfo(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    char **names, dir[4096];
    int n = printer_names(&names);
    for (int i = 0; i < n && argc > 1; i++) {
        printer_by_name(names[i], dir, sizeof dir);
        char *udn = printer_get(dir, "udn");
        if (!strcmp(udn, argv[1])) {
            char *ip = printer_get(dir, "ip"), *type = printer_get(dir, "type"), *sn = printer_get(dir, "serialNumber");
            str_printf(res, "%s %s %s", ip, type, sn);
            free(ip); free(type); free(sn);
            i = n;
        }
        free(udn);
    }
    argv_free(n, names);
    return 0;
}

static int c_none(Interp *in, int argc, char **argv, Str *res) { (void)in; (void)argc; (void)argv; (void)res; return 0; }

static const Cmd cmds[] = {
    {"adminCreateLock", c_adminCreateLock}, {"adminDeleteLock", c_adminCreateLock},
    {"listModelMaterialTypes", c_listModelMaterialTypes}, {"SetGutter", c_pack}, {"SetEnvelopeSize", c_pack},
    {"AddCmb", c_pack}, {"MoveCmb", c_pack}, {"makeConnection", c_makeConnection},
    {"establishConnection", c_none}, {"getStatus", c_getStatus}, {"raldeza_saveXmlStatus", c_saveXmlStatus},
    {"raldeza_saveXmlJobLog", c_saveXmlJobLog}, {"sendFileCMB", c_sendFileCMB},
    {"setPingTimeout", c_none}, {"currentModelerChanged", c_none},
    {"getDeviceList", c_getDeviceList}, {"getDeviceInfo", c_getDeviceInfo}, {NULL, NULL}
};

static Interp *spdq(void)
{
    if (!S.ready) {
        interp_init(&S, cmds);
        var_set(&S, "displayUnits", "inches");
        var_set(&S, "currentModeler", "");
    }
    return &S;
}

EXPORT int spdqMain(int argc, char **argv) { (void)argc; (void)argv; spdq(); return 0; }
EXPORT int spdqExit(void) { spdq(); return 0; }
EXPORT void doSpdqCmd(const wchar16 *cmd, wchar16 *reply, int len) { run_cmd(spdq(), cmd, reply, len); }
EXPORT void getSpdqString(const wchar16 *name, wchar16 *out, int len) { get_string(spdq(), name, out, len); }
EXPORT void SetSpdqProgressCallback(void (*fp)(int, const wchar16 *)) { spdq()->progress = fp; }
EXPORT int SetSpdqInterruptedCallback(int (*fp)(void)) { spdq()->interrupted = fp; return 0; }
EXPORT void StopUPnP(void) {}                       /* no printer discovery runs here */
EXPORT void DeleteUPnPCriticalSection(void) {}

/* the printer named, when it exists; every Client* call answers -1 otherwise */
static int named(const wchar16 *wname, char *dir, char **name)
{
    *name = u16_to_utf8(wname);
    return printer_by_name(*name, dir, 4096);
}

EXPORT int ClientGetStatusFile(const wchar16 *wname, const wchar16 *ip, int timeoutMS, const wchar16 *wfile)
{
    (void)timeoutMS;
    char dir[4096], *name, *file = u16_to_utf8(wfile), *sip = u16_to_utf8(ip), nm[256];
    int rc = -1;
    interp_lock(spdq());
    if (named(wname, dir, &name)) rc = write_status(dir, name, file, NULL) ? -5 : 0;
    /* a printer checked by its address alone (name = address) answers at that address */
    else if (!strcmp(name, sip) && find_ip(&S, sip, dir, nm)) rc = write_status(dir, nm, file, NULL) ? -5 : 0;
    interp_unlock(&S);
    free(name); free(file); free(sip);
    return rc;
}

EXPORT int ClientGetJobLogFile(const wchar16 *wname, const wchar16 *ip, int timeoutMS, const wchar16 *wfile)
{
    (void)ip; (void)timeoutMS;
    char dir[4096], p[4096], *name, *file = u16_to_utf8(wfile);
    int rc = -1;
    if (named(wname, dir, &name)) {
        snprintf(p, sizeof p, "%s/history", dir);
        char *h = read_text(p);
        rc = write_text(file, h ? h : "") ? -5 : 0;
        free(h);
    }
    free(name); free(file);
    return rc;
}

/* the report of a finished job, asked for by its report name (JobReport_<jobid>.sjr) */
EXPORT int ClientGetJobReportFile(const wchar16 *wname, const wchar16 *ip, int timeoutMS, const wchar16 *wreport, const wchar16 *wfile)
{
    (void)ip; (void)timeoutMS;
    char dir[4096], p[4096], *name = NULL, *report = u16_to_utf8(wreport), *file = u16_to_utf8(wfile);
    int rc = -1;
    if (strlen(report) > 255) rc = -9;
    else if (named(wname, dir, &name)) {
        rc = strstr(report, ".sjr") ? -5 : -7;
        snprintf(p, sizeof p, "%s/history", dir);
        char *h = read_text(p);
        for (char *line = h && rc == -5 ? strtok(h, "\n") : NULL; line; line = strtok(NULL, "\n")) {
            const char *last = strrchr(line, '\t');
            if (!last || strcmp(last + 1, report)) continue;
            Str x = {0};
            str_puts(&x, "<?xml version=\"1.0\" standalone=\"yes\"?>\n<JobReport>");
            char *f = line;
            for (int i = 0; i < 7 && f; i++) {
                char *tab = strchr(f, '\t');
                if (tab) *tab = 0;
                xml_text(&x, hist_cols[i], f);
                f = tab ? tab + 1 : NULL;
            }
            str_puts(&x, "</JobReport>\n");
            rc = write_text(file, str_c(&x)) ? -5 : 0;
            str_free(&x);
            break;
        }
        free(h);
    } else name = NULL;
    free(name); free(report); free(file);
    return rc;
}

/* a picture of the build chamber: a grey 160x120 bitmap, brighter while the printer builds */
EXPORT int ClientGetCameraImageFile(const wchar16 *wname, const wchar16 *ip, int timeoutMS, const wchar16 *wfile)
{
    (void)ip; (void)timeoutMS;
    char dir[4096], *name, *file = u16_to_utf8(wfile);
    int rc = -1;
    if (named(wname, dir, &name)) {
        char *st = printer_get(dir, "modelerStatus");
        int w = 160, h = 120, base = strcmp(st, "Building") ? 60 : 140;
        uint32_t size = 54 + w * h * 3;
        unsigned char hd[54] = {'B', 'M'};
        memcpy(hd + 2, &size, 4);
        hd[10] = 54; hd[14] = 40; hd[26] = 1; hd[28] = 24;
        memcpy(hd + 18, &w, 4);
        memcpy(hd + 22, &h, 4);
        FILE *f = host_fopen(file, "wb");
        if (f) {
            fwrite(hd, 1, 54, f);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) {
                    unsigned char px = (unsigned char)(base + y / 4);
                    fputc(px, f); fputc(px, f); fputc(px, f);
                }
            rc = fclose(f) ? -5 : 0;
        } else rc = -5;
        free(st);
    }
    free(name); free(file);
    return rc;
}

EXPORT int ClientSendCMBFile(const wchar16 *wname, const wchar16 *ip, int port, int timeoutMS, const wchar16 *wcmb,
                             const wchar16 *wjob, const wchar16 *wowner, const wchar16 *compatibleVersion, int (*fp)(float))
{
    (void)ip; (void)port; (void)timeoutMS; (void)compatibleVersion;
    char dir[4096], *name, *cmb = u16_to_utf8(wcmb), *job = u16_to_utf8(wjob), *owner = u16_to_utf8(wowner);
    int rc = -1;
    interp_lock(spdq());
    if (named(wname, dir, &name)) rc = send_cmb(&S, dir, cmb, job, owner, fp);
    interp_unlock(&S);
    free(name); free(cmb); free(job); free(owner);
    return rc;
}

/* finds jobID in the queue of a printer at ip; returns its index or a negative code */
static int find_job(const wchar16 *wip, int jobID, char *dir, char ***lines, int *n)
{
    char name[256], *ip = u16_to_utf8(wip);
    int found = printer_by_ip(ip, var_get(spdq(), "currentModeler"), dir, 4096, name, sizeof name);
    free(ip);
    *n = 0;
    *lines = NULL;
    if (!found) return -1;
    *n = queue_read(dir, lines);
    for (int i = 0; i < *n; i++) if (atoi((*lines)[i]) == jobID) return i;
    return -4;
}

EXPORT int ClientQueueDeleteItem(const wchar16 *ip, const wchar16 *owner, int jobID, int modCount)
{
    (void)owner; (void)modCount;
    char dir[4096], p[4096], **lines;
    int n;
    interp_lock(spdq());
    int i = find_job(ip, jobID, dir, &lines, &n);
    if (i >= 0) {
        free(lines[i]);
        memmove(lines + i, lines + i + 1, (n - i) * sizeof(char *));
        queue_write(dir, lines, --n);
        snprintf(p, sizeof p, "%s/jobs/%d.cmb", dir, jobID);
        unlink(p);
    }
    if (lines) argv_free(n, lines);
    interp_unlock(&S);
    return i >= 0 ? 0 : i;
}

EXPORT int ClientQueueReorderItem(const wchar16 *ip, const wchar16 *owner, int jobID, int newIndex, int modCount)
{
    (void)owner; (void)modCount;
    char dir[4096], **lines;
    int n;
    interp_lock(spdq());
    int i = find_job(ip, jobID, dir, &lines, &n);
    if (i >= 0) {
        char *job = lines[i];
        if (newIndex < 0) newIndex = 0;
        if (newIndex >= n) newIndex = n - 1;
        memmove(lines + i, lines + i + 1, (n - i - 1) * sizeof(char *));
        memmove(lines + newIndex + 1, lines + newIndex, (n - 1 - newIndex) * sizeof(char *));
        lines[newIndex] = job;
        queue_write(dir, lines, n);
    }
    if (lines) argv_free(n, lines);
    interp_unlock(&S);
    return i >= 0 ? 0 : i;
}

/* writes a copy of a .cmb marked with an older version, when it is newer than that */
EXPORT int DowngradeCMB(const wchar16 *win, const wchar16 *wout, int major, int minor)
{
    char *in = u16_to_utf8(win), *out = u16_to_utf8(wout), *text = read_text(in);
    int rc = -5;
    if (text && strstr(text, "majorVersion")) {
        Str b = {0};
        int maj = 0, min = 0;
        char *mj = strstr(text, "\nmajorVersion "), *mn = strstr(text, "\nminorVersion ");
        if (mj) maj = atoi(mj + 14);
        if (mn) min = atoi(mn + 14);
        int newer = maj > major || (maj == major && min > minor);
        for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
            if (newer && !strncmp(line, "majorVersion ", 13)) str_printf(&b, "majorVersion %d\n", major);
            else if (newer && !strncmp(line, "minorVersion ", 13)) str_printf(&b, "minorVersion %d\n", minor);
            else str_printf(&b, "%s\n", line);
        }
        rc = write_text(out, str_c(&b)) ? -5 : 0;
        str_free(&b);
    }
    free(text); free(in); free(out);
    return rc;
}
