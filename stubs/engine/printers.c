/* Stands in for the printers ("modelers") that spdqdll.dll and admindll.dll talk to over the
 * network, and for the printer-type knowledge of insight.dll. Each simulated printer is a
 * directory <ENGINE_PRINTERS or $TMPDIR/engine-printers>/<printer name>/ holding
 *   printer  - its state, one "key value" Tcl pair a line (type, ip, modelerStatus, ...)
 *   queue    - the queued jobs, one Tcl list a line: jobid jobName owner submitTime
 *   jobs/    - the .cmb file of each job (<jobid>.cmb)
 *   history  - the job log, one tab-separated line a finished job
 * A printer exists when its directory exists; keys it lacks take their defaults from its type.
 * With "autoStart 1" an idle printer starts its first queued job when asked for its status, and
 * a building job finishes after its estimated build time divided by "speed". */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <dirent.h>
#include <unistd.h>
#include <sys/stat.h>

/* the internal types of modeler.setup, their names as 014's Modeler table shows them, classes
 * (P D H U S T V=VT2 Q=QM), build limit x y z, purge-tower tab height width gutter, pack gutters
 * x y (inches), model and support materials, and the CMB version the controller takes */
static const PrinterType types[] = {
    {"dimension", "Dimension/BST/BST 768", "PD", {8, 8, 12}, {0, 0, 0}, {0.1, 0.1}, "ABS", "SR20", 8, 0},
    {"schooner", "Dimension SST/SST 768", "PD", {8, 8, 12}, {0, 0, 0}, {0.1, 0.1}, "ABS", "SR20", 8, 0},
    {"mariner", "Prodigy", "P", {8, 8, 12}, {0, 0, 0}, {0.1, 0.1}, "ABS", "SR20", 8, 0},
    {"spinnaker", "Prodigy Plus", "P", {8, 8, 12}, {0, 0, 0}, {0.1, 0.1}, "ABS", "SR20", 8, 0},
    {"oahu", "Dimension BST 1200", "PDH", {10, 10, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"kona", "Dimension SST 1200", "PDH", {10, 10, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"bst1230", "Dimension BST 1200es", "PDH", {10, 10, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus PLA", "SR30", 9, 2},
    {"sst1230", "Dimension SST 1200es", "PDH", {10, 10, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus PLA", "SR30", 9, 2},
    {"lanai", "Dimension Elite", "PDH", {8, 8, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"hana", "uPrint", "PDHU", {8, 6, 6}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"paia", "uPrint Plus", "PDHU", {8, 8, 6}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"kaila", "uPrint SE", "PDHU", {8, 6, 6}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"molokai", "uPrint SE Plus", "PDHU", {8, 8, 6}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"lahaina", "HP Designjet 3D", "PDHU", {8, 6, 6}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"kapalua", "HP Designjet Color 3D", "PDHU", {8, 8, 6}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"kapaa", "Fortus 250mc", "PH", {10, 10, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"200mc", "Fortus 200mc", "PH", {8, 8, 12}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "SR30", 9, 2},
    {"solo", "Mojo", "S", {5, 5, 5}, {0, 0, 0}, {0.1, 0.1}, "ABSplus", "QSR", 9, 2},
    {"vt2s", "Fortus 400mc Small", "TV", {14, 10, 10}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC PC-ABS ULT9085", "SR30 PC_S", 9, 2},
    {"vt2l", "Fortus 400mc Large", "TV", {16, 14, 16}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC PC-ABS ULT9085", "SR30 PC_S", 9, 2},
    {"mc360", "Fortus 360mc Small", "TV", {14, 10, 10}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC PC-ABS", "SR30 PC_S", 9, 2},
    {"mc360l", "Fortus 360mc Large", "TV", {16, 14, 16}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC PC-ABS", "SR30 PC_S", 9, 2},
    {"waikiki", "Fortus 450mc", "T", {16, 14, 16}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 ASA PC ULT9085", "SR30 PC_S", 9, 2},
    {"kahuku", "Fortus 380mc", "T", {14, 12, 12}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 ASA PC", "SR30 PC_S", 9, 2},
    {"kula", "Fortus 380mc Carbon Fiber Edition", "T", {14, 12, 12}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 ASA", "SR30", 9, 2},
    {"fox", "FDM Titan", "T", {16, 14, 16}, {0, 0, 0}, {0.2, 0.2}, "ABS PC", "PC_S", 8, 9},
    {"titanti", "FDM TitanTI", "T", {16, 14, 16}, {0, 0, 0}, {0.2, 0.2}, "ABS PC ULT9085", "PC_S", 8, 9},
    {"lffs", "Fortus 900mc", "T", {36, 24, 36}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC ULT9085", "SR30 PC_S", 9, 2},
    {"mercury", "Fortus 900mc sq", "T", {36, 36, 36}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC ULT9085", "SR30 PC_S", 9, 2},
    {"f900", "Brisavia F900", "T", {36, 24, 36}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 PC ULT9085", "SR30 PC_S", 9, 2},
    {"caesara", "FDM Vantage i", "T", {14, 10, 14}, {0, 0, 0}, {0.2, 0.2}, "ABS PC", "PC_S", 8, 9},
    {"caesarx", "FDM Vantage X", "T", {16, 14, 16}, {0, 0, 0}, {0.2, 0.2}, "ABS PC", "PC_S", 8, 9},
    {"caesarb", "FDM Vantage S", "T", {14, 10, 14}, {0, 0, 0}, {0.2, 0.2}, "ABS PC", "PC_S", 8, 9},
    {"caesarc", "FDM Vantage SE", "T", {14, 10, 14}, {0, 0, 0}, {0.2, 0.2}, "ABS PC", "PC_S", 8, 9},
    {"quantum", "FDM Maxum/Quantum", "TQ", {23.6, 19.7, 23.6}, {0, 0, 0}, {0.2, 0.2}, "P401 P501", "WSS", 8, 9},
    {"tarpon1", "Brisavia Tarpon1", "T", {16, 14, 16}, {0.5, 1.5, 0.25}, {0.2, 0.2}, "ABS-M30 ASA", "SR30", 9, 2},
    {NULL, NULL, NULL, {0, 0, 0}, {0, 0, 0}, {0, 0}, NULL, NULL, 0, 0}
};

const PrinterType *printer_types(void) { return types; }

static int strcmp_p(const char **a, const char **b) { return strcmp(*a, *b); }

const PrinterType *printer_type(const char *type)
{
    for (const PrinterType *t = types; type && t->type; t++)
        if (!strcmp(t->type, type)) return t;
    return NULL;
}

int type_has_class(const char *type, char cls)
{
    const PrinterType *t = printer_type(type);
    return t && strchr(t->classes, cls) != NULL;
}

const char *printers_dir(void)
{
    static char dir[1024];
    const char *e = getenv("ENGINE_PRINTERS"), *t = getenv("TMPDIR");
    if (e && *e) snprintf(dir, sizeof dir, "%s", e);
    else snprintf(dir, sizeof dir, "%s/engine-printers", t && *t ? t : "/tmp");
    return dir;
}

int printer_by_name(const char *name, char *dir, size_t n)
{
    struct stat st;
    if (!name || !*name || strchr(name, '/') || !strcmp(name, "..")) return 0;
    snprintf(dir, n, "%s/%s", printers_dir(), name);
    return stat(dir, &st) == 0 && S_ISDIR(st.st_mode);
}

/* the printer at ip; "prefer" (a name) wins when several printers share the address */
int printer_by_ip(const char *ip, const char *prefer, char *dir, size_t n, char *name, size_t nn)
{
    char d[4096];
    int found = 0;
    if (prefer && printer_by_name(prefer, d, sizeof d)) {
        char *pip = printer_get(d, "ip");
        found = !strcmp(pip, ip);
        free(pip);
        if (found) { snprintf(dir, n, "%s", d); snprintf(name, nn, "%s", prefer); return 1; }
    }
    DIR *dd = opendir(printers_dir());
    struct dirent *e;
    while (dd && !found && (e = readdir(dd))) {
        if (e->d_name[0] == '.' || !printer_by_name(e->d_name, d, sizeof d)) continue;
        char *pip = printer_get(d, "ip");
        if (!strcmp(pip, ip)) {
            found = 1;
            snprintf(dir, n, "%s", d);
            snprintf(name, nn, "%s", e->d_name);
        }
        free(pip);
    }
    if (dd) closedir(dd);
    return found;
}

static char *path_of(const char *dir, const char *file, char *buf, size_t n)
{
    snprintf(buf, n, "%s/%s", dir, file);
    return buf;
}

/* the start of a printer's UPnP device name (UDN), which names its type (018 pvtTypeFromUDN);
 * a type with none found here gives its own name, which the program doesn't know */
static const char *udn_prefix(const char *type)
{
    static const char *map[] = {
        "dimension", "bst768", "schooner", "sst768", "spinnaker", "pp768", "oahu", "bst1200",
        "kona", "sst1200", "bst1230", "bst1200es", "sst1230", "sst1200es", "kapaa", "telnedex1",
        "waikiki", "telnedex2", "mercury", "telnedex3", "solo", "solo", "lahaina", "is1",
        "kapalua", "is2", "hana", "uprint", "paia", "uprint2", "kaila", "uprint3", "molokai", "uprint4",
        "lanai", "elite", "200mc", "200mc", "titanti", "titanti", "lffs", "900mc", "f900", "f900",
        "mc360", "360mcs", "mc360l", "360mcl", "kahuku", "telnedex4", "vt2l", "400mcl", "vt2s", "400mcs",
        "kula", "telnedex7", "tarpon1", "telnedexF1", NULL
    };
    for (int i = 0; map[i]; i += 2)
        if (!strcmp(map[i], type)) return map[i + 1];
    return type;
}

/* the names of the simulated printers (the directories), sorted; returns the count */
int printer_names(char ***names)
{
    DIR *dd = opendir(printers_dir());
    struct dirent *e;
    char d[4096];
    int n = 0;
    *names = malloc(sizeof(char *));
    while (dd && (e = readdir(dd))) {
        if (e->d_name[0] == '.' || !printer_by_name(e->d_name, d, sizeof d)) continue;
        *names = realloc(*names, (n + 2) * sizeof(char *));
        (*names)[n++] = strdup(e->d_name);
    }
    if (dd) closedir(dd);
    (*names)[n] = NULL;
    qsort(*names, n, sizeof(char *), (int (*)(const void *, const void *))strcmp_p);
    return n;
}

/* defaults of keys a printer file leaves out */
static void printer_default(const char *dir, const char *key, Str *out)
{
    char *type = strcmp(key, "type") ? printer_get(dir, "type") : strdup("hana");
    const PrinterType *t = printer_type(type);
    char **m;
    int n;
    if (!strcmp(key, "type")) str_puts(out, type);
    else if (!strcmp(key, "ip")) str_puts(out, "127.0.0.1");
    else if (!strcmp(key, "modelerStatus")) str_puts(out, "Idle");
    else if (!strcmp(key, "modelMaterial") || !strcmp(key, "supportMaterial")) {
        n = list_split(t ? (key[0] == 'm' ? t->modelMatls : t->supportMatls) : "", &m);
        str_puts(out, n ? m[0] : "");
        argv_free(n, m);
    }
    else if (!strcmp(key, "modelTip") || !strcmp(key, "supportTip")) str_puts(out, "T12");
    else if (!strcmp(key, "modelRemaining") || !strcmp(key, "supportRemaining")) str_puts(out, "56.3");
    else if (!strcmp(key, "controllerVersion")) { if (t) str_printf(out, "%d.%d", t->cmbMajor, t->cmbMinor); }
    else if (!strcmp(key, "serialNumber")) {
        const char *b = strrchr(dir, '/');
        unsigned h = 5381;
        for (b = b ? b + 1 : dir; *b; b++) h = h * 33 + (unsigned char)*b;
        str_printf(out, "%c%07u", !t ? 'P' : strchr(t->classes, 'S') ? 'J' : strchr(t->classes, 'Q') ? 'Q'
                                  : strchr(t->classes, 'T') ? 'T' : 'P', h % 10000000);
    }
    else if (!strcmp(key, "udn")) {                 /* <the type's UPnP prefix>D<serial number> */
        char *sn = printer_get(dir, "serialNumber");
        str_printf(out, "%sD%s", udn_prefix(type), sn);
        free(sn);
    }
    else if (!strcmp(key, "speed")) str_puts(out, "1");
    else if (!strcmp(key, "timeOffset") || !strcmp(key, "autoStart")) str_puts(out, "0");
    else if (!strcmp(key, "usesTimeZone") || !strcmp(key, "xmlMaterialLicensing")) str_puts(out, "false");
    else if (strstr(key, "Odometer")) str_puts(out, "0");
    free(type);
}

char *printer_get(const char *dir, const char *key)
{
    char p[4096];
    char *text = read_text(path_of(dir, "printer", p, sizeof p));
    Str out = {0};
    str_puts(&out, "");
    int found = 0;
    for (char *line = text ? strtok(text, "\n") : NULL; line && !found; line = strtok(NULL, "\n")) {
        char **kv;
        int n = list_split(line, &kv);
        if (n >= 2 && !strcmp(kv[0], key)) { str_puts(&out, kv[1]); found = 1; }
        argv_free(n, kv);
    }
    free(text);
    if (!found) printer_default(dir, key, &out);
    return out.s;
}

void printer_set(const char *dir, const char *key, const char *val)
{
    char p[4096];
    char *text = read_text(path_of(dir, "printer", p, sizeof p));
    Str out = {0};
    str_puts(&out, "");
    for (char *line = text ? strtok(text, "\n") : NULL; line; line = strtok(NULL, "\n")) {
        char **kv;
        int n = list_split(line, &kv);
        if (n >= 2 && strcmp(kv[0], key)) { str_puts(&out, line); str_puts(&out, "\n"); }
        argv_free(n, kv);
    }
    Str l = {0};
    str_list_elem(&l, key);
    str_list_elem(&l, val);
    str_printf(&out, "%s\n", str_c(&l));
    write_text(p, str_c(&out));
    str_free(&l);
    str_free(&out);
    free(text);
}

/* ---- queue ---- */

int queue_read(const char *dir, char ***lines)
{
    char p[4096];
    char *text = read_text(path_of(dir, "queue", p, sizeof p));
    int n = 0;
    *lines = malloc(sizeof(char *));
    for (char *line = text ? strtok(text, "\n") : NULL; line; line = strtok(NULL, "\n")) {
        *lines = realloc(*lines, (n + 2) * sizeof(char *));
        (*lines)[n++] = strdup(line);
    }
    (*lines)[n] = NULL;
    free(text);
    return n;
}

void queue_write(const char *dir, char **lines, int n)
{
    char p[4096];
    Str out = {0};
    str_puts(&out, "");
    for (int i = 0; i < n; i++) if (lines[i]) str_printf(&out, "%s\n", lines[i]);
    write_text(path_of(dir, "queue", p, sizeof p), str_c(&out));
    str_free(&out);
}

/* the next job id, unique over all printers */
static int next_job_id(void)
{
    char p[4096];
    snprintf(p, sizeof p, "%s/.lastJobId", printers_dir());
    char *t = read_text(p);
    int id = (t ? atoi(t) : 0) + 1;
    free(t);
    char buf[32];
    snprintf(buf, sizeof buf, "%d\n", id);
    write_text(p, buf);
    return id;
}

/* adds a copy of cmb to the printer's queue; returns the job id, or -1 */
int queue_add(const char *dir, const char *cmb, const char *jobName, const char *owner)
{
    char p[4096], j[4096];
    snprintf(j, sizeof j, "%s/jobs", dir);
    ensure_dir(j);
    int id = next_job_id();
    snprintf(p, sizeof p, "%s/%d.cmb", j, id);
    if (copy_file(cmb, p)) return -1;
    char **lines;
    int n = queue_read(dir, &lines);
    Str l = {0};
    str_printf(&l, "%d", id);
    str_list_elem(&l, jobName);
    str_list_elem(&l, owner);
    str_printf(&l, " %ld", (long)time(NULL));
    lines = realloc(lines, (n + 2) * sizeof(char *));
    lines[n++] = l.s;
    queue_write(dir, lines, n);
    argv_free(n, lines);
    return id;
}

/* ---- status ---- */

static void job_section(const char *dir, const char *entry, Str *out)
{
    char **f;
    int n = list_split(entry, &f);
    if (n >= 4) {
        char cmb[4096];
        snprintf(cmb, sizeof cmb, "%s/jobs/%s.cmb", dir, f[0]);
        str_puts(out, "jobid");
        str_list_elem(out, f[0]);
        str_puts(out, " jobName");
        str_list_elem(out, f[1]);
        str_puts(out, " owner");
        str_list_elem(out, f[2]);
        str_printf(out, " submitTime %s", f[3]);
        for (int i = 4; i + 1 < n; i += 2) {          /* startTime, endTime, completionStatus */
            str_printf(out, " %s", f[i]);
            str_list_elem(out, f[i + 1]);
        }
        cmb_job_fields(cmb, out);
    }
    argv_free(n, f);
}

/* moves the simulated printer on: starts and finishes jobs as its clock says */
static void printer_advance(const char *dir)
{
    char *status = printer_get(dir, "modelerStatus"), *cur = printer_get(dir, "currentJob");
    long now = (long)time(NULL);
    if (!strcmp(status, "Building") && *cur) {
        char **f;
        int n = list_split(cur, &f);
        Str fields = {0};
        char cmb[4096];
        snprintf(cmb, sizeof cmb, "%s/jobs/%s.cmb", dir, n ? f[0] : "0");
        cmb_job_fields(cmb, &fields);
        char **kv;
        int m = list_split(str_c(&fields), &kv);
        double est = 0, speed, part = 0, sup = 0;
        for (int i = 0; i + 1 < m; i += 2) {
            if (!strcmp(kv[i], "estimatedBuildTime")) est = atof(kv[i + 1]);
            if (!strcmp(kv[i], "partTotalMatl")) part = atof(kv[i + 1]);
            if (!strcmp(kv[i], "supportTotalMatl")) sup = atof(kv[i + 1]);
        }
        char *sp = printer_get(dir, "speed");
        speed = atof(sp) > 0 ? atof(sp) : 1;
        free(sp);
        long start = n > 5 ? atol(f[5]) : now;
        if (now - start >= est / speed) {
            char buf[64], hist[4096], p[4096];
            char *mr = printer_get(dir, "modelRemaining"), *sr = printer_get(dir, "supportRemaining");
            snprintf(buf, sizeof buf, "%.4f", atof(mr) - part > 0 ? atof(mr) - part : 0);
            printer_set(dir, "modelRemaining", buf);
            snprintf(buf, sizeof buf, "%.4f", atof(sr) - sup > 0 ? atof(sr) - sup : 0);
            printer_set(dir, "supportRemaining", buf);
            free(mr); free(sr);
            Str prev = {0};
            str_puts(&prev, cur);
            str_printf(&prev, " endTime %ld completionStatus Completed", now);
            printer_set(dir, "previousJob", str_c(&prev));
            printer_set(dir, "currentJob", "");
            printer_set(dir, "modelerStatus", "Idle");
            struct tm tm;
            time_t t = now;
            strftime(buf, sizeof buf, "%Y-%m-%d %H:%M:%S", localtime_r(&t, &tm));
            snprintf(hist, sizeof hist, "%s\t%s\t%s\t%s\tCompleted\t%ld\tJobReport_%s.sjr\n",
                     buf, n > 0 ? f[0] : "", n > 1 ? f[1] : "", n > 2 ? f[2] : "", now - start, n > 0 ? f[0] : "");
            FILE *h = fopen(path_of(dir, "history", p, sizeof p), "a");
            if (h) { fputs(hist, h); fclose(h); }
            str_free(&prev);
        }
        argv_free(m, kv);
        str_free(&fields);
        argv_free(n, f);
    }
    free(status);
    status = printer_get(dir, "modelerStatus");
    char *autoStart = printer_get(dir, "autoStart");
    char **lines;
    int n = queue_read(dir, &lines);
    if (!strcmp(status, "Idle") && atoi(autoStart) && n > 0) {
        Str job = {0};
        str_printf(&job, "%s startTime %ld", lines[0], now);
        printer_set(dir, "currentJob", str_c(&job));
        printer_set(dir, "modelerStatus", "Building");
        queue_write(dir, lines + 1, n - 1);
        str_free(&job);
    }
    argv_free(n, lines);
    free(autoStart);
    free(status);
    free(cur);
}

static void kv(Str *out, const char *dir, const char *outKey, const char *key)
{
    char *v = printer_get(dir, key);
    str_printf(out, "    %s", outKey);
    str_list_elem(out, v);
    str_puts(out, "\n");
    free(v);
}

/* the raw status text: set machineStatus(<section>) { key value ... }; */
void printer_status_text(const char *dir, const char *name, Str *out)
{
    printer_advance(dir);
    char *type = printer_get(dir, "type"), *status = printer_get(dir, "modelerStatus");
    char *cur = printer_get(dir, "currentJob"), *prev = printer_get(dir, "previousJob");
    char *off = printer_get(dir, "timeOffset");
    long now = (long)time(NULL) + atol(off);
    free(off);
    char **q;
    int nq = queue_read(dir, &q);

    str_puts(out, "set machineStatus(general) {\n    modelerName");
    str_list_elem(out, name);
    str_puts(out, "\n");
    kv(out, dir, "modelerType", "type");
    kv(out, dir, "modelerStatus", "modelerStatus");
    kv(out, dir, "controllerVersion", "controllerVersion");
    kv(out, dir, "partTip", "modelTip");
    kv(out, dir, "supportTip", "supportTip");
    kv(out, dir, "modelerExplanation", "modelerExplanation");
    kv(out, dir, "explanationType", "explanationType");
    kv(out, dir, "modelMaterial", "modelMaterial");
    kv(out, dir, "supportMaterial", "supportMaterial");
    kv(out, dir, "xmlMaterialLicensing", "xmlMaterialLicensing");
    int building = !strcmp(status, "Building");
    str_printf(out, "    serverTime %ld\n    queueLength %d\n", now, nq);
    str_printf(out, "    envelopeSetTemp %d\n    envelopeCurrentTemp %d\n", 75, building ? 75 : 30);
    str_printf(out, "    partSetTemp %d\n    partCurrentTemp %d\n", 300, building ? 300 : 40);
    str_printf(out, "    supportSetTemp %d\n    supportCurrentTemp %d\n};\n", 300, building ? 300 : 40);

    str_puts(out, "set machineStatus(cassette) {\n");
    for (int bay = 0; bay < 2; bay++) {
        Str c = {0};
        char *m = printer_get(dir, bay ? "supportMaterial" : "modelMaterial");
        char *r = printer_get(dir, bay ? "supportRemaining" : "modelRemaining");
        char *sn = printer_get(dir, "serialNumber");
        str_printf(&c, "spool %d type %s name", bay, bay ? "support" : "model");
        str_list_elem(&c, m);
        str_printf(&c, " status {%s} initialMatl 56.3 remainingMatl %s serialNumber %s%d mfgLot 1 mfgDate %ld _1stUsageDate %ld",
                   atof(r) > 0 ? "LOADED" : "NOT LOADED", r, sn, bay, now - 86400 * 30, now - 86400);
        str_printf(out, "    {%s}\n", str_c(&c));
        str_free(&c); free(m); free(r); free(sn);
    }
    str_puts(out, "};\n");

    str_puts(out, "set machineStatus(currentJob) {\n    ");
    job_section(dir, cur, out);
    if (building) {
        char **f;
        int n = list_split(cur, &f);
        long start = n > 5 ? atol(f[5]) : now, built = (long)time(NULL) - start;
        Str job = {0};
        char cmb[4096];
        snprintf(cmb, sizeof cmb, "%s/jobs/%s.cmb", dir, n ? f[0] : "0");
        cmb_job_fields(cmb, &job);
        char **kv;
        int m = list_split(str_c(&job), &kv);
        double est = 0, layers = 0;
        for (int i = 0; i + 1 < m; i += 2) {
            if (!strcmp(kv[i], "estimatedBuildTime")) est = atof(kv[i + 1]);
            if (!strcmp(kv[i], "totalLayers")) layers = atof(kv[i + 1]);
        }
        char *sp = printer_get(dir, "speed");
        double speed = atof(sp) > 0 ? atof(sp) : 1, done = est > 0 ? built * speed / est : 1;
        str_printf(out, " buildTime %ld currentLayer %d timeRemaining %ld", built,
                   (int)(layers * (done < 1 ? done : 1)), (long)(est / speed - built > 0 ? est / speed - built : 0));
        free(sp);
        argv_free(m, kv);
        str_free(&job);
        argv_free(n, f);
    }
    str_puts(out, "\n};\nset machineStatus(previousJob) {\n    ");
    job_section(dir, prev, out);
    str_puts(out, "\n};\nset machineStatus(queue) {\n");
    for (int i = 0; i < nq; i++) {
        Str j = {0};
        job_section(dir, q[i], &j);
        str_printf(out, "    {%s}\n", str_c(&j));
        str_free(&j);
    }
    str_printf(out, "};\nset machineStatus(%s) {\n", type_has_class(type, 'S') ? "solo" : "mariner");
    kv(out, dir, "productSerialNumber", "serialNumber");
    kv(out, dir, "productVersion", "controllerVersion");
    kv(out, dir, "internalState", "internalState");
    kv(out, dir, "homeState", "homeState");
    kv(out, dir, "runTimeOdometer", "runTimeOdometer");
    kv(out, dir, "buildTimeOdometer", "buildTimeOdometer");
    kv(out, dir, "tipTimeOdometer", "tipTimeOdometer");
    kv(out, dir, "modelTipOdometer", "modelTipOdometer");
    kv(out, dir, "supportTipOdometer", "supportTipOdometer");
    const PrinterType *t = printer_type(type);
    str_puts(out, "    materials");
    str_list_elem(out, t ? t->modelMatls : "");
    str_puts(out, "\n};\n");
    argv_free(nq, q);
    free(type); free(status); free(cur); free(prev);
}
