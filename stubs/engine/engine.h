/* Shared declarations of the engine stand-in: a small Tcl-like command interpreter that each
 * engine (insight.dll, spdqdll.dll, admindll.dll) answers its text commands with, string and
 * UTF-16 helpers, the printer-type table and the simulated printers kept on disk. */
#ifndef ENGINE_H
#define ENGINE_H
#include <stdint.h>
#include <stddef.h>
#include <pthread.h>

typedef uint16_t wchar16;               /* Mono marshals LPWStr as UTF-16 */
#define EXPORT __attribute__((visibility("default")))

typedef struct { char *s; size_t n, cap; } Str;
void str_add(Str *b, const char *s, size_t n);
void str_puts(Str *b, const char *s);
void str_printf(Str *b, const char *fmt, ...);
void str_clear(Str *b);
void str_free(Str *b);
const char *str_c(Str *b);              /* never NULL */
void str_list_elem(Str *b, const char *v); /* appends v as one Tcl list element (braced) */

char *u16_to_utf8(const wchar16 *w);    /* malloc'd; NULL in gives "" */
void utf8_to_u16(const char *s, wchar16 *out, int cap);

typedef struct Interp Interp;
typedef int (*CmdFn)(Interp *in, int argc, char **argv, Str *res);
typedef struct { const char *name; CmdFn fn; } Cmd;
typedef struct { char *name, *val; } Var;

struct Interp {
    const Cmd *cmds;
    Var *vars; int nvars, cap;
    /* computed variables: return 1 and fill out when name is one of them */
    int (*getvar)(Interp *in, const char *name, Str *out);
    void (*setvar)(Interp *in, const char *name);      /* told after a variable changes */
    pthread_mutex_t mu;
    void (*progress)(int percent, const wchar16 *msg);
    int (*interrupted)(void);
    volatile int interrupt;
    int ready;
};

void interp_init(Interp *in, const Cmd *cmds);
void interp_lock(Interp *in);
void interp_unlock(Interp *in);
int eval(Interp *in, const char *script, Str *res);    /* 0 ok, 1 error (message in res) */
void run_cmd(Interp *in, const wchar16 *cmd, wchar16 *reply, int len);
void get_string(Interp *in, const wchar16 *name, wchar16 *out, int len);
const char *var_get(Interp *in, const char *name);    /* stored value or NULL */
void var_set(Interp *in, const char *name, const char *val);
double var_num(Interp *in, const char *name, double dflt);
void progress(Interp *in, int percent, const char *msg);
int interrupted(Interp *in);

/* splits a Tcl list (no substitution) into a malloc'd argv; returns the count */
int list_split(const char *s, char ***argv);
void argv_free(int argc, char **argv);

const char *temp_dir(void);
/* files named by the program: its backslash separators are "/" here */
#include <stdio.h>
char *host_path(const char *path, char *buf, size_t n);
FILE *host_fopen(const char *path, const char *mode);
int host_access(const char *path, int mode);
int host_unlink(const char *path);
int ensure_dir(const char *path);
int copy_file(const char *from, const char *to);
int write_text(const char *path, const char *text);
char *read_text(const char *path);       /* malloc'd or NULL */

/* printer types (modeler.setup internal types) */
typedef struct {
    const char *type, *display, *classes;  /* classes: letters P D H U S T V Q */
    double limit[3], tab[3], gutter[2];     /* inches: build limit x y z, tab h w gutter, pack gutters */
    const char *modelMatls, *supportMatls;
    int cmbMajor, cmbMinor;
} PrinterType;
const PrinterType *printer_type(const char *type);
const PrinterType *printer_types(void);     /* the table, ended by a NULL type */
int type_has_class(const char *type, char cls);

/* the simulated printers: <ENGINE_PRINTERS or $TMPDIR/engine-printers>/<name>/ */
const char *printers_dir(void);
int printer_by_name(const char *name, char *dir, size_t n);  /* 1 when that printer exists */
int printer_names(char ***names);                          /* sorted; argv_free them */
int printer_by_ip(const char *ip, const char *prefer, char *dir, size_t n, char *name, size_t nn);
char *printer_get(const char *dir, const char *key);   /* malloc'd value, "" when unset */
void printer_set(const char *dir, const char *key, const char *val);
int queue_read(const char *dir, char ***lines);          /* lines of the queue file */
void queue_write(const char *dir, char **lines, int n);
int queue_add(const char *dir, const char *cmb, const char *jobName, const char *owner);
void printer_status_text(const char *dir, const char *name, Str *out);
void cmb_job_fields(const char *cmbPath, Str *out);      /* insight.c: a job's keys from its .cmb */
#endif
