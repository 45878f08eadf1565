/* Stands in for the Tcl command layer shared by the native engines (insight.dll, spdqdll.dll,
 * admindll.dll): the text commands the program sends ("set name ?value?", "setVar",
 * "setGlobal", "[file join ...]", "tempFilename", braces, quotes, $var and [command]
 * substitution) are parsed and run here against each engine's own variables and commands. */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <ctype.h>
#include <errno.h>
#include <unistd.h>
#include <dirent.h>
#include <sys/stat.h>
#include <time.h>

void str_add(Str *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        b->cap = (b->n + n + 1) * 2;
        b->s = realloc(b->s, b->cap);
    }
    memcpy(b->s + b->n, s, n);
    b->n += n;
    b->s[b->n] = 0;
}
void str_puts(Str *b, const char *s) { str_add(b, s, strlen(s)); }
void str_printf(Str *b, const char *fmt, ...)
{
    char tmp[1024];
    va_list ap;
    va_start(ap, fmt);
    int n = vsnprintf(tmp, sizeof tmp, fmt, ap);
    va_end(ap);
    if (n < (int)sizeof tmp) { str_add(b, tmp, n); return; }
    char *big = malloc(n + 1);
    va_start(ap, fmt);
    vsnprintf(big, n + 1, fmt, ap);
    va_end(ap);
    str_add(b, big, n);
    free(big);
}
void str_clear(Str *b) { b->n = 0; if (b->s) b->s[0] = 0; }
void str_free(Str *b) { free(b->s); b->s = NULL; b->n = b->cap = 0; }
const char *str_c(Str *b) { return b->s ? b->s : ""; }
void str_list_elem(Str *b, const char *v)
{
    if (b->n) str_puts(b, " ");
    int plain = *v != 0;
    for (const char *p = v; *p; p++)
        if (isspace((unsigned char)*p) || strchr("{}\"[]$\\;", *p)) plain = 0;
    if (plain) { str_puts(b, v); return; }
    str_puts(b, "{"); str_puts(b, v); str_puts(b, "}");
}

char *u16_to_utf8(const wchar16 *w)
{
    Str b = {0};
    str_puts(&b, "");
    for (; w && *w; w++) {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
        char o[4]; int n;
        if (c < 0x80) { o[0] = c; n = 1; }
        else if (c < 0x800) { o[0] = 0xC0 | c >> 6; o[1] = 0x80 | (c & 63); n = 2; }
        else if (c < 0x10000) { o[0] = 0xE0 | c >> 12; o[1] = 0x80 | (c >> 6 & 63); o[2] = 0x80 | (c & 63); n = 3; }
        else { o[0] = 0xF0 | c >> 18; o[1] = 0x80 | (c >> 12 & 63); o[2] = 0x80 | (c >> 6 & 63); o[3] = 0x80 | (c & 63); n = 4; }
        str_add(&b, o, n);
    }
    return b.s;
}

void utf8_to_u16(const char *s, wchar16 *out, int cap)
{
    int i = 0;
    if (!out || cap <= 0) return;
    while (s && *s && i < cap - 1) {
        const unsigned char *p = (const unsigned char *)s;
        uint32_t c; int n;
        if (*p < 0x80) { c = *p; n = 1; }
        else if ((*p & 0xE0) == 0xC0 && p[1]) { c = (*p & 31) << 6 | (p[1] & 63); n = 2; }
        else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) { c = (*p & 15) << 12 | (p[1] & 63) << 6 | (p[2] & 63); n = 3; }
        else if ((*p & 0xF8) == 0xF0 && p[1] && p[2] && p[3]) { c = (*p & 7) << 18 | (p[1] & 63) << 12 | (p[2] & 63) << 6 | (p[3] & 63); n = 4; }
        else { c = '?'; n = 1; }
        s += n;
        if (c >= 0x10000) {
            if (i + 2 > cap - 1) break;
            c -= 0x10000;
            out[i++] = 0xD800 + (c >> 10);
            out[i++] = 0xDC00 + (c & 0x3FF);
        } else out[i++] = c;
    }
    out[i] = 0;
}

/* ---- variables ---- */

static const char *bare(const char *name) { while (*name == ':') name++; return name; }

const char *var_get(Interp *in, const char *name)
{
    name = bare(name);
    for (int i = 0; i < in->nvars; i++)
        if (!strcmp(in->vars[i].name, name)) return in->vars[i].val;
    return NULL;
}

void var_set(Interp *in, const char *name, const char *val)
{
    name = bare(name);
    for (int i = 0; i < in->nvars; i++)
        if (!strcmp(in->vars[i].name, name)) {
            free(in->vars[i].val);
            in->vars[i].val = strdup(val);
            goto told;
        }
    if (in->nvars == in->cap) {
        in->cap = in->cap ? in->cap * 2 : 32;
        in->vars = realloc(in->vars, in->cap * sizeof(Var));
    }
    in->vars[in->nvars].name = strdup(name);
    in->vars[in->nvars++].val = strdup(val);
told:
    if (in->setvar) in->setvar(in, name);
}

double var_num(Interp *in, const char *name, double dflt)
{
    Str t = {0};
    const char *v = var_get(in, name);
    if (!v && in->getvar && in->getvar(in, bare(name), &t)) v = str_c(&t);
    char *end;
    double d = v ? strtod(v, &end) : dflt;
    if (v && end == v) d = dflt;
    str_free(&t);
    return d;
}

/* reads a variable: stored, computed, or "" when it has no value */
static void var_read(Interp *in, const char *name, Str *out)
{
    const char *v = var_get(in, name);
    if (v) str_puts(out, v);
    else if (in->getvar) in->getvar(in, bare(name), out);
}

/* ---- parsing ---- */

static int subst_cmd(Interp *in, const char **pp, Str *out);

static int backslash(const char **pp, Str *out)
{
    const char *p = *pp + 1;
    char c = *p ? *p++ : '\\';
    switch (c) {
    case 'n': c = '\n'; break;
    case 't': c = '\t'; break;
    case 'r': c = '\r'; break;
    }
    str_add(out, &c, 1);
    *pp = p;
    return 0;
}

static void subst_var(Interp *in, const char **pp, Str *out)
{
    const char *p = *pp + 1;
    Str name = {0};
    if (*p == '{') {
        const char *e = strchr(p, '}');
        if (!e) e = p + strlen(p);
        str_add(&name, p + 1, e - p - 1);
        p = *e ? e + 1 : e;
    } else {
        for (;;) {
            if (isalnum((unsigned char)*p) || *p == '_') str_add(&name, p++, 1);
            else if (p[0] == ':' && p[1] == ':') { str_add(&name, p, 2); p += 2; }
            else break;
        }
    }
    if (!name.n) str_puts(out, "$");
    else var_read(in, name.s, out);
    str_free(&name);
    *pp = p;
}

/* reads one word at *pp; returns 0 none left, 1 word read, -1 error (message in out) */
static int next_word(Interp *in, const char **pp, Str *out)
{
    const char *p = *pp;
    while (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n') p++;
    if (!*p) { *pp = p; return 0; }
    if (*p == '{') {
        int depth = 1;
        const char *s = ++p;
        while (*p && depth) {
            if (*p == '\\' && p[1]) p++;
            else if (*p == '{') depth++;
            else if (*p == '}') depth--;
            p++;
        }
        if (depth) { str_puts(out, "missing close-brace"); return -1; }
        str_add(out, s, p - 1 - s);
        *pp = p;
        return 1;
    }
    int quoted = *p == '"';
    if (quoted) p++;
    while (*p) {
        if (quoted ? *p == '"' : (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n')) break;
        if (*p == '\\') backslash(&p, out);
        else if (*p == '$' && in) subst_var(in, &p, out);
        else if (*p == '[' && in) { if (subst_cmd(in, &p, out)) return -1; }
        else str_add(out, p++, 1);
    }
    if (quoted) {
        if (*p != '"') { str_puts(out, "missing \""); return -1; }
        p++;
    }
    *pp = p;
    return 1;
}

static int subst_cmd(Interp *in, const char **pp, Str *out)
{
    const char *p = *pp + 1, *s = p;
    int depth = 1;
    while (*p && depth) {
        if (*p == '\\' && p[1]) p++;
        else if (*p == '[') depth++;
        else if (*p == ']') depth--;
        p++;
    }
    if (depth) { str_clear(out); str_puts(out, "missing close-bracket"); return 1; }
    char *inner = strndup(s, p - 1 - s);
    Str r = {0};
    int rc = eval(in, inner, &r);
    free(inner);
    if (rc) { str_clear(out); str_puts(out, str_c(&r)); }
    else str_puts(out, str_c(&r));
    str_free(&r);
    *pp = p;
    return rc;
}

static int split(Interp *in, const char *s, char ***argv, Str *err)
{
    int argc = 0, cap = 8, rc;
    char **av = malloc(cap * sizeof(char *));
    for (;;) {
        Str w = {0};
        str_puts(&w, "");
        rc = next_word(in, &s, &w);
        if (rc <= 0) {
            if (rc < 0 && err) { str_clear(err); str_puts(err, w.s); }
            str_free(&w);
            break;
        }
        if (argc + 1 == cap) av = realloc(av, (cap *= 2) * sizeof(char *));
        av[argc++] = w.s;
    }
    av[argc] = NULL;
    *argv = av;
    if (rc < 0) { argv_free(argc, av); *argv = NULL; return -1; }
    return argc;
}

int list_split(const char *s, char ***argv)
{
    int n = split(NULL, s ? s : "", argv, NULL);
    if (n < 0) { *argv = calloc(1, sizeof(char *)); n = 0; }
    return n;
}

void argv_free(int argc, char **argv)
{
    for (int i = 0; i < argc; i++) free(argv[i]);
    free(argv);
}

/* ---- files ---- */

/* The program builds Windows paths (dir\part.cmb); on this machine a backslash is "/". Every file
 * the engines open, write, test or remove goes through host_path. */
char *host_path(const char *path, char *buf, size_t n)
{
    snprintf(buf, n, "%s", path ? path : "");
    for (char *p = buf; *p; p++) if (*p == '\\') *p = '/';
    return buf;
}
FILE *host_fopen(const char *path, const char *mode) { char b[4096]; return fopen(host_path(path, b, sizeof b), mode); }
int host_access(const char *path, int mode) { char b[4096]; return access(host_path(path, b, sizeof b), mode); }
int host_unlink(const char *path) { char b[4096]; return unlink(host_path(path, b, sizeof b)); }

const char *temp_dir(void)
{
    static char dir[1024];
    if (!dir[0]) {
        const char *e = getenv("ENGINE_TEMP_DIR"), *t = getenv("TMPDIR");
        if (e && *e) snprintf(dir, sizeof dir, "%s", e);
        else snprintf(dir, sizeof dir, "%s/engine-temp", t && *t ? t : "/tmp");
        ensure_dir(dir);
    }
    return dir;
}

int ensure_dir(const char *path)
{
    char tmp[4096];
    host_path(path, tmp, sizeof tmp);
    for (char *p = tmp + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(tmp, 0777); *p = '/'; }
    return mkdir(tmp, 0777) == 0 || errno == EEXIST ? 0 : -1;
}

int copy_file(const char *from, const char *to)
{
    FILE *in = host_fopen(from, "rb"), *out;
    if (!in) return -1;
    if (!(out = host_fopen(to, "wb"))) { fclose(in); return -1; }
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    return fclose(out) ? -1 : 0;
}

int write_text(const char *path, const char *text)
{
    FILE *f = host_fopen(path, "wb");
    if (!f) return -1;
    fputs(text, f);
    return fclose(f) ? -1 : 0;
}

char *read_text(const char *path)
{
    FILE *f = host_fopen(path, "rb");
    if (!f) return NULL;
    Str b = {0};
    char buf[8192];
    size_t n;
    str_puts(&b, "");
    while ((n = fread(buf, 1, sizeof buf, f)) > 0) str_add(&b, buf, n);
    fclose(f);
    return b.s;
}

/* ---- commands every engine has ---- */

static int c_set(Interp *in, int argc, char **argv, Str *res)
{
    if (argc < 2 || argc > 3) { str_puts(res, "wrong # args: should be \"set varName ?newValue?\""); return 1; }
    if (argc == 3) var_set(in, argv[1], argv[2]);
    var_read(in, argv[1], res);
    return 0;
}

static int c_file(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    if (argc >= 3 && !strcmp(argv[1], "join")) {
        for (int i = 2; i < argc; i++) {
            if (argv[i][0] == '/') str_clear(res);
            else if (res->n && res->s[res->n - 1] != '/') str_puts(res, "/");
            str_puts(res, argv[i]);
        }
        return 0;
    }
    if (argc == 3 && !strcmp(argv[1], "exists")) {
        str_puts(res, host_access(argv[2], F_OK) == 0 ? "1" : "0");
        return 0;
    }
    str_printf(res, "bad option \"%s\": must be join or exists", argc > 1 ? argv[1] : "");
    return 1;
}

/* tempFilename path ?create?: a name not yet used, beside path; "create" makes the empty file */
static int c_tempFilename(Interp *in, int argc, char **argv, Str *res)
{
    if (argc < 2) { str_puts(res, "wrong # args: should be \"tempFilename path ?create?\""); return 1; }
    char dir[4096];
    host_path(argv[1], dir, sizeof dir);
    char *slash = strrchr(dir, '/');
    if (slash) { *slash = 0; ensure_dir(dir); }
    const char *dot = strrchr(argv[1], '.');
    if (dot && strchr(dot, '/')) dot = NULL;
    str_puts(res, argv[1]);
    for (int i = 1; host_access(str_c(res), F_OK) == 0; i++) {
        str_clear(res);
        str_add(res, argv[1], dot ? (size_t)(dot - argv[1]) : strlen(argv[1]));
        str_printf(res, "-%d%s", i, dot ? dot : "");
    }
    if (argc > 2 && !strcmp(argv[2], "create")) write_text(str_c(res), "");
    Str list = {0};
    const char *old = var_get(in, "engineTempFiles");
    str_puts(&list, old ? old : "");
    str_list_elem(&list, str_c(res));
    var_set(in, "engineTempFiles", str_c(&list));
    str_free(&list);
    return 0;
}

/* removes the files handed out by tempFilename; cleanupTempDir also empties the temp dir */
static int c_cleanup(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)res;
    char **files;
    int n = list_split(var_get(in, "engineTempFiles"), &files);
    for (int i = 0; i < n; i++) host_unlink(files[i]);
    argv_free(n, files);
    var_set(in, "engineTempFiles", "");
    if (!strcmp(argv[0], "cleanupTempDir")) {
        DIR *d = opendir(temp_dir());
        struct dirent *e;
        char path[4096];
        while (d && (e = readdir(d))) {
            if (e->d_name[0] == '.') continue;
            snprintf(path, sizeof path, "%s/%s", temp_dir(), e->d_name);
            unlink(path);
        }
        if (d) closedir(d);
    }
    return 0;
}

static int c_interrupt(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)res;
    in->interrupt = strcmp(argv[0], "resetInterrupt") != 0;
    return 0;
}

static const Cmd common[] = {
    {"set", c_set}, {"setVar", c_set}, {"setGlobal", c_set}, {"file", c_file},
    {"tempFilename", c_tempFilename}, {"cleanupTempFiles", c_cleanup}, {"cleanupTempDir", c_cleanup},
    {"resetInterrupt", c_interrupt}, {"interruptShow", c_interrupt}, {"interruptSpdq", c_interrupt},
    {"interruptAdmin", c_interrupt}, {NULL, NULL}
};

int eval(Interp *in, const char *script, Str *res)
{
    char **argv;
    str_puts(res, "");
    int argc = split(in, script, &argv, res);
    if (argc < 0) return 1;
    if (argc == 0) { free(argv); return 0; }
    /* "setVar" and "setGlobal" answer nothing; "set" answers the value */
    CmdFn fn = NULL;
    for (const Cmd *c = in->cmds; c && c->name && !fn; c++) if (!strcmp(c->name, argv[0])) fn = c->fn;
    for (const Cmd *c = common; c->name && !fn; c++) if (!strcmp(c->name, argv[0])) fn = c->fn;
    int rc;
    if (!fn) { str_printf(res, "invalid command name \"%s\"", argv[0]); rc = 1; }
    else {
        rc = fn(in, argc, argv, res);
        if (!rc && argc == 3 && (!strcmp(argv[0], "setVar") || !strcmp(argv[0], "setGlobal"))) str_clear(res);
    }
    argv_free(argc, argv);
    return rc;
}

void interp_init(Interp *in, const Cmd *cmds)
{
    if (in->ready) return;
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&in->mu, &a);
    in->cmds = cmds;
    in->ready = 1;
    var_set(in, "tempFileDir", temp_dir());
}

void interp_lock(Interp *in) { pthread_mutex_lock(&in->mu); }
void interp_unlock(Interp *in) { pthread_mutex_unlock(&in->mu); }

void run_cmd(Interp *in, const wchar16 *cmd, wchar16 *reply, int len)
{
    char *c = u16_to_utf8(cmd);
    Str res = {0};
    interp_lock(in);
    eval(in, c, &res);
    interp_unlock(in);
    utf8_to_u16(str_c(&res), reply, len);
    if (getenv("ENGINE_TRACE")) fprintf(stderr, "engine: %s -> %s\n", c, str_c(&res));
    str_free(&res);
    free(c);
}

void get_string(Interp *in, const wchar16 *name, wchar16 *out, int len)
{
    char *n = u16_to_utf8(name);
    Str res = {0};
    interp_lock(in);
    var_read(in, n, &res);
    interp_unlock(in);
    utf8_to_u16(str_c(&res), out, len);
    str_free(&res);
    free(n);
}

/* each progress report takes ENGINE_STEP_MS milliseconds (default 0), so that the long steps
 * last long enough for an interrupt to land during them */
void progress(Interp *in, int percent, const char *msg)
{
    const char *step = getenv("ENGINE_STEP_MS");
    int ms = step ? atoi(step) : 0;
    if (in->progress) {
        wchar16 w[512];
        utf8_to_u16(msg, w, 512);
        in->progress(percent, w);
    }
    if (ms > 0) {
        struct timespec t = {ms / 1000, (long)(ms % 1000) * 1000000L};
        while (nanosleep(&t, &t) && errno == EINTR) {}
    }
}

int interrupted(Interp *in)
{
    if (in->interrupted && in->interrupted()) in->interrupt = 1;
    return in->interrupt;
}
