/* Stands in for insight.dll, the slicing and preview engine: it opens an STL (ASCII or binary)
 * and keeps its facets, path, units, scale and rotation, and counts what the STL report shows
 * (unique vertices and edges, free edges, degenerate facets); slices, adds supports and plans a toolpath by
 * measuring the part (layers from its height, volume from its facets); saves the result as a
 * .cmb file (a text header, see README) that getCmbInfo reads back; answers the printer-type
 * questions (isModeler*ClassChar, "$modelerType:buildLimit", the default tower ...) from the type
 * table; and calls the progress, message and STL-size callbacks. The 3D view commands are
 * accepted and draw nothing. */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <unistd.h>

static Interp I;
static struct {
    float *v;                /* vertices, 3 floats each, 3 per facet, in STL units */
    size_t nv;
    int open, slices, supports, toolpath, layers;
    char path[4096];
    double partVol, supVol, timeEst;
    Str log;                 /* the job log: what was done to the open part */
    /* the mesh checks, made when the part is read: unique vertices and edges, edges of one
     * facet only, facets of three distinct but collinear vertices (bad) and facets with a vertex
     * repeated (very bad) */
    long uniqueVertices, uniqueEdges, freeEdges, badFacets, veryBadFacets;
} M;
static void (*stlSizeCb)(float x, float y, float z);   /* the size in inches */
static void (*messageCb)(int type, const wchar16 *msg);  /* type: 0 info, 1 warning, 2 error */

/* keeps the message as lastMessage and shows it through the message callback */
static void message(Interp *in, int type, const char *msg)
{
    var_set(in, "lastMessage", msg);
    if (!messageCb || !*msg) return;
    wchar16 w[512];
    utf8_to_u16(msg, w, 512);
    messageCb(type, w);
}

/* ---- the part ---- */

static double units_factor(void)    /* STL units to inches, before scaling */
{
    const char *u = var_get(&I, "stlUnits");
    return u && !strcmp(u, "mm") ? 1 / 25.4 : u && !strcmp(u, "cm") ? 1 / 2.54 : 1;
}

static double unit_factor(void)     /* STL units to inches */
{
    double s = var_num(&I, "stlScale", 1);
    return units_factor() * (s > 0 ? s : 1);
}

static void bbox_raw(double lo[3], double hi[3])
{
    for (int k = 0; k < 3; k++) { lo[k] = M.nv ? 1e300 : 0; hi[k] = M.nv ? -1e300 : 0; }
    for (size_t i = 0; i < M.nv; i++)
        for (int k = 0; k < 3; k++) {
            double c = M.v[i * 3 + k];
            if (c < lo[k]) lo[k] = c;
            if (c > hi[k]) hi[k] = c;
        }
}

static void size_in_f(double d[3], double f)
{
    double lo[3], hi[3];
    bbox_raw(lo, hi);
    for (int k = 0; k < 3; k++) d[k] = (hi[k] - lo[k]) * f;
}

static void size_in(double d[3]) { size_in_f(d, unit_factor()); }    /* the part's size in inches */

static double volume_in(void)         /* enclosed volume from the facets, cubic inches */
{
    double v = 0, f = unit_factor();
    for (size_t i = 0; i + 2 < M.nv; i += 3) {
        const float *a = M.v + i * 3, *b = a + 3, *c = a + 6;
        v += a[0] * (b[1] * c[2] - b[2] * c[1]) - a[1] * (b[0] * c[2] - b[2] * c[0]) + a[2] * (b[0] * c[1] - b[1] * c[0]);
    }
    return fabs(v / 6) * f * f * f;
}

static void tell_size(void)
{
    if (!stlSizeCb || !M.open) return;
    double d[3];
    size_in(d);
    stlSizeCb((float)d[0], (float)d[1], (float)d[2]);
}

static int cmp_vertex(const void *a, const void *b)
{
    const float *p = M.v + *(const size_t *)a * 3, *q = M.v + *(const size_t *)b * 3;
    for (int k = 0; k < 3; k++) if (p[k] != q[k]) return p[k] < q[k] ? -1 : 1;
    return 0;
}

static int cmp_u64(const void *a, const void *b)
{
    uint64_t x = *(const uint64_t *)a, y = *(const uint64_t *)b;
    return x < y ? -1 : x > y;
}

/* the mesh checks of the part just read: vertices equal in all three coordinates are one */
static void check_mesh(void)
{
    size_t nf = M.nv / 3, *order = malloc((M.nv + 1) * sizeof(size_t));
    uint32_t *id = malloc((M.nv + 1) * sizeof(uint32_t));
    uint64_t *edges = malloc((nf * 3 + 1) * sizeof(uint64_t));
    size_t ne = 0;
    M.uniqueVertices = M.uniqueEdges = M.freeEdges = M.badFacets = M.veryBadFacets = 0;
    for (size_t i = 0; i < M.nv; i++) order[i] = i;
    qsort(order, M.nv, sizeof(size_t), cmp_vertex);
    for (size_t i = 0; i < M.nv; i++) {
        if (i == 0 || cmp_vertex(&order[i - 1], &order[i])) M.uniqueVertices++;
        id[order[i]] = (uint32_t)(M.uniqueVertices - 1);
    }
    for (size_t f = 0; f < nf; f++) {
        uint32_t *t = id + f * 3;
        if (t[0] == t[1] || t[1] == t[2] || t[2] == t[0]) M.veryBadFacets++;
        else {
            const float *a = M.v + f * 9, *b = a + 3, *c = a + 6;
            double u[3], w[3], x[3], len = 0;
            for (int k = 0; k < 3; k++) { u[k] = b[k] - a[k]; w[k] = c[k] - a[k]; }
            x[0] = u[1] * w[2] - u[2] * w[1]; x[1] = u[2] * w[0] - u[0] * w[2]; x[2] = u[0] * w[1] - u[1] * w[0];
            for (int k = 0; k < 3; k++) len += fabs(u[k]) + fabs(w[k]);
            if (fabs(x[0]) + fabs(x[1]) + fabs(x[2]) <= 1e-9 * len * len) M.badFacets++;
        }
        for (int k = 0; k < 3; k++) {
            uint32_t p = t[k], q = t[(k + 1) % 3];
            if (p != q) edges[ne++] = p < q ? (uint64_t)p << 32 | q : (uint64_t)q << 32 | p;
        }
    }
    qsort(edges, ne, sizeof(uint64_t), cmp_u64);
    for (size_t i = 0, j; i < ne; i = j) {
        for (j = i; j < ne && edges[j] == edges[i]; j++) ;
        M.uniqueEdges++;
        if (j - i == 1) M.freeEdges++;      /* an edge of one facet only: the mesh is open there */
    }
    free(order);
    free(id);
    free(edges);
}

static int read_stl(const char *path, Str *err)
{
    FILE *f = host_fopen(path, "rb");
    if (!f) { str_printf(err, "Generic error: unable to open %s", path); return 1; }
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char head[84];
    uint32_t n = 0;
    size_t got = fread(head, 1, 84, f);
    if (got == 84) memcpy(&n, head + 80, 4);
    free(M.v);
    M.v = NULL;
    M.nv = 0;
    if (got == 84 && size == 84 + 50L * n && n > 0) {          /* binary */
        M.v = malloc(n * 9 * sizeof(float));
        unsigned char rec[50];
        for (uint32_t i = 0; i < n && fread(rec, 1, 50, f) == 50; i++) {
            memcpy(M.v + M.nv * 3, rec + 12, 36);
            M.nv += 3;
        }
    } else {                                                   /* ASCII: the vertex lines */
        char line[1024];
        size_t cap = 0;
        fseek(f, 0, SEEK_SET);
        while (fgets(line, sizeof line, f)) {
            float x, y, z;
            if (sscanf(line, " vertex %f %f %f", &x, &y, &z) != 3) continue;
            if (M.nv == cap) M.v = realloc(M.v, (cap = cap ? cap * 2 : 1024) * 3 * sizeof(float));
            M.v[M.nv * 3] = x; M.v[M.nv * 3 + 1] = y; M.v[M.nv * 3 + 2] = z;
            M.nv++;
        }
    }
    fclose(f);
    if (M.nv < 3) { str_printf(err, "Generic error: %s holds no facets", path); return 1; }
    check_mesh();
    return 0;
}

/* ---- the printer type ---- */

static const PrinterType *cur_type(void) { return printer_type(var_get(&I, "modelerType")); }

static int type_prop(const char *type, const char *prop, Str *out)
{
    const PrinterType *t = printer_type(type);
    if (!t) return 0;
    if (!strcmp(prop, "buildLimit") || !strcmp(prop, "envelope"))
        str_printf(out, "%g %g %g", t->limit[0], t->limit[1], t->limit[2]);
    else if (!strcmp(prop, "buildLimitSmall"))
        str_printf(out, "%g %g %g", t->limit[0] / 2, t->limit[1] / 2, t->limit[2]);
    else if (!strcmp(prop, "tabHeight")) str_printf(out, "%g", t->tab[0]);
    else if (!strcmp(prop, "tabWidth")) str_printf(out, "%g", t->tab[1]);
    else if (!strcmp(prop, "tabGutter")) str_printf(out, "%g", t->tab[2]);
    else if (!strcmp(prop, "packGutterX")) str_printf(out, "%g", t->gutter[0]);
    else if (!strcmp(prop, "packGutterY")) str_printf(out, "%g", t->gutter[1]);
    else if (!strcmp(prop, "timeEstFactor")) str_puts(out, "1.0");
    else return 0;
    return 1;
}

static int getvar(Interp *in, const char *name, Str *out)
{
    (void)in;
    const char *colon = strchr(name, ':');
    if (colon) {
        char type[128];
        snprintf(type, sizeof type, "%.*s", (int)(colon - name), name);
        return type_prop(type, colon + 1, out);
    }
    if (!strcmp(name, "stlIsOpen")) { str_puts(out, M.open ? "true" : "false"); return 1; }
    if (!strcmp(name, "estimatedTime")) { str_printf(out, "%.0f", M.timeEst); return 1; }
    if (!strcmp(name, "mainMatlVolume")) { str_printf(out, "%.6f", M.partVol); return 1; }
    if (!strcmp(name, "altMatlVolume")) { str_printf(out, "%.6f", M.supVol); return 1; }
    if (!strcmp(name, "userName")) { str_puts(out, getenv("USER") ? getenv("USER") : ""); return 1; }
    if (!strcmp(name, "modelSize")) {      /* "small": likely inches read as mm; "large": the reverse */
        const PrinterType *t = cur_type();
        const char *u = var_get(&I, "stlUnits");
        double d[3];
        size_in(d);
        if (!M.open) return 1;
        if (u && !strcmp(u, "mm") && d[0] < 0.25 && d[1] < 0.25 && d[2] < 0.25) str_puts(out, "small");
        else if (t && (!u || strcmp(u, "mm")) && (d[0] > t->limit[0] || d[1] > t->limit[1] || d[2] > t->limit[2]))
            str_puts(out, "large");
        else str_puts(out, "ok");
        return 1;
    }
    if (!strcmp(name, "originalStlSize") || !strcmp(name, "stlSize")) {     /* inches, before / after stlScale */
        double d[3];
        if (name[0] == 'o') size_in_f(d, units_factor());
        else size_in(d);
        str_printf(out, "%g %g %g", d[0], d[1], d[2]);
        return 1;
    }
    if (!strcmp(name, "stlPath")) { str_puts(out, M.path); return 1; }
    /* the checks not made here (flipped normals, open islands, self intersections) answer 0 */
    static const char *checks[] = {"stlFacetCount", "stlUniqueVertices", "stlUniqueEdges", "stlFreeEdges",
                                   "stlBadFacets", "stlVeryBadFacets", "stlFlipNormal", "stlOpenIsle", "stlSelfIntersect"};
    long counts[] = {M.open ? (long)(M.nv / 3) : 0, M.uniqueVertices, M.uniqueEdges, M.freeEdges, M.badFacets,
                     M.veryBadFacets, 0, 0, 0};
    for (size_t i = 0; i < sizeof checks / sizeof checks[0]; i++)
        if (!strcmp(name, checks[i])) { str_printf(out, "%ld", counts[i]); return 1; }
    if (!strcmp(name, "stlMemory")) { str_printf(out, "%zu", M.open ? M.nv * 3 * sizeof(float) : 0); return 1; }   /* bytes */
    return 0;
}

static void setvar(Interp *in, const char *name)
{
    (void)in;
    if (!strcmp(name, "stlUnits") || !strcmp(name, "stlScale")) tell_size();
}

/* ---- commands ---- */

static int need_part(Str *res)
{
    if (M.open) return 0;
    str_puts(res, "Generic error: no STL file is open");
    message(&I, 2, str_c(res));
    var_set(&I, "progressResult", "error");
    return 1;
}

static void reset_part(void)
{
    M.open = M.slices = M.supports = M.toolpath = M.layers = 0;
    M.partVol = M.supVol = M.timeEst = 0;
    M.uniqueVertices = M.uniqueEdges = M.freeEdges = M.badFacets = M.veryBadFacets = 0;
    M.path[0] = 0;
    str_clear(&M.log);
}

static void logf_(const char *what)
{
    char t[32];
    time_t now = time(NULL);
    struct tm tm;
    strftime(t, sizeof t, "%Y-%m-%d %H:%M:%S", localtime_r(&now, &tm));
    str_printf(&M.log, "%s\t%s\n", t, what);
}

static int c_fileOpenJob(Interp *in, int argc, char **argv, Str *res)
{
    if (argc < 2) { str_puts(res, "wrong # args: should be \"fileOpenJob path\""); return 1; }
    progress(in, 0, "Reading STL file");
    reset_part();
    if (read_stl(argv[1], res)) {
        message(in, 2, str_c(res));
        var_set(in, "progressResult", "error");
        return 1;
    }
    M.open = 1;
    host_path(argv[1], M.path, sizeof M.path);
    logf_(argv[1]);
    var_set(in, "lastMessage", "");
    progress(in, 100, "Reading STL file");
    tell_size();
    return 0;
}

static int c_fileCloseJob(Interp *in, int argc, char **argv, Str *res)
{
    (void)in; (void)argc; (void)argv;
    reset_part();
    free(M.v);
    M.v = NULL;
    M.nv = 0;
    if (res) str_puts(res, "true");
    return 0;
}

/* writes the part, as it now stands, as a binary STL */
static int c_fileSaveAsJob(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    const char *path = argc > 1 ? argv[1] : "";
    for (int i = 1; i + 1 < argc; i++) if (!strcmp(argv[i], "-path")) path = argv[i + 1];   /* writeStlFile ... -path {file} */
    if (need_part(res)) return 1;
    FILE *f = *path ? host_fopen(path, "wb") : NULL;
    if (!f) { str_printf(res, "Generic error: unable to write %s", path); return 1; }
    unsigned char head[80] = "binary STL";
    uint32_t n = M.nv / 3;
    fwrite(head, 1, 80, f);
    fwrite(&n, 4, 1, f);
    for (uint32_t i = 0; i < n; i++) {
        float rec[12] = {0};
        uint16_t attr = 0;
        memcpy(rec + 3, M.v + i * 9, 36);
        fwrite(rec, 4, 12, f);
        fwrite(&attr, 2, 1, f);
    }
    fclose(f);
    return 0;
}

static int c_rotateSTL(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    if (argc < 3 || strlen(argv[1]) != 2) { str_puts(res, "wrong # args: should be \"rotateSTL +X|+Y|+Z degrees\""); return 1; }
    if (need_part(res)) return 1;
    int axis = argv[1][1] - 'X';
    if (axis < 0 || axis > 2) { str_printf(res, "bad axis \"%s\"", argv[1]); return 1; }
    double a = atof(argv[2]) * M_PI / 180 * (argv[1][0] == '-' ? -1 : 1), c = cos(a), s = sin(a);
    int i1 = (axis + 1) % 3, i2 = (axis + 2) % 3;
    for (size_t i = 0; i < M.nv; i++) {
        float *p = M.v + i * 3;
        double u = p[i1], w = p[i2];
        p[i1] = u * c - w * s;
        p[i2] = u * s + w * c;
    }
    M.slices = M.supports = M.toolpath = 0;
    Str l = {0};
    str_printf(&l, "rotate %s %s", argv[1], argv[2]);
    logf_(str_c(&l));
    str_free(&l);
    tell_size();
    return 0;
}

static int c_StlFitsInEnvelope(Interp *in, int argc, char **argv, Str *res)
{
    (void)in; (void)argc; (void)argv;
    const PrinterType *t = cur_type();
    double d[3];
    if (need_part(res)) return 1;
    size_in(d);
    for (int k = 0; k < 3 && t; k++)
        if (d[k] > t->limit[k]) { str_printf(res, "STL too large in %c", 'X' + k); return 0; }
    str_puts(res, "STL fits in envelope");
    return 0;
}

/* runs one long step with progress; "what" takes the height reached (inches) when it holds %g;
 * 1 when the user interrupted it */
static int long_step(Interp *in, const char *what, double height)
{
    char msg[128];
    in->interrupt = 0;
    for (int p = 0; p <= 100; p += 20) {
        snprintf(msg, sizeof msg, what, height * p / 100);
        progress(in, p, msg);
        if (interrupted(in)) {
            var_set(in, "progressResult", "cancel");
            message(in, 1, "Interrupted by user");
            return 1;
        }
    }
    var_set(in, "progressResult", "ok");
    var_set(in, "lastMessage", "");
    logf_(msg);
    return 0;
}

static int c_doSlice(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    double d[3], h = var_num(in, "sliceHeight", 0.01);
    if (need_part(res)) { str_clear(res); str_puts(res, "false"); return 0; }
    if (h <= 0) h = 0.01;
    size_in(d);
    if (long_step(in, "Slicing at@l%.4f@", d[2])) { str_puts(res, "false"); return 0; }
    M.layers = (int)ceil(d[2] / h - 1e-9);
    M.slices = M.layers > 0;
    str_puts(res, M.slices ? "true" : "false");
    return 0;
}

static int c_doSupports(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    double d[3];
    if (!M.slices) { str_puts(res, "false"); var_set(in, "progressResult", "error"); return 0; }
    size_in(d);
    if (long_step(in, "Supports at@l%.4f@", d[2])) { str_puts(res, "false"); return 0; }
    /* the base under the footprint, four layers deep */
    M.supVol = d[0] * d[1] * 4 * var_num(in, "sliceHeight", 0.01);
    M.supports = 1;
    str_puts(res, "true");
    return 0;
}

static int c_doToolpath(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    if (!M.slices) { str_puts(res, "false"); var_set(in, "progressResult", "error"); return 0; }
    if (long_step(in, "Create toolpaths", 0)) { str_puts(res, "false"); return 0; }
    M.partVol = volume_in();
    /* about one cubic inch an hour, and six seconds a layer */
    M.timeEst = ((M.partVol + M.supVol) * 3600 + M.layers * 6) * var_num(in, "timeEstFactor", 1);
    M.toolpath = 1;
    str_puts(res, "true");
    return 0;
}

static int c_delete(Interp *in, int argc, char **argv, Str *res)
{
    (void)in; (void)res;
    if (!strcmp(argv[0], "showCmd") && (argc < 2 || strcmp(argv[1], "DL"))) return 0;
    if (!strcmp(argv[0], "deleteSlices") || !strcmp(argv[0], "showCmd")) M.slices = M.supports = M.toolpath = 0;
    if (!strcmp(argv[0], "removeSupports")) { M.supports = 0; M.supVol = 0; M.toolpath = 0; }
    if (!strcmp(argv[0], "deleteToolpath")) M.toolpath = 0;
    return 0;
}

static int c_exists(Interp *in, int argc, char **argv, Str *res)
{
    (void)in; (void)argc;
    int v = argv[0][0] == 's' && argv[0][1] == 'l' ? M.slices : argv[0][1] == 'u' ? M.supports : M.toolpath;
    str_puts(res, v ? "true" : "false");
    return 0;
}

/* ---- .cmb files ---- */

static void kvs(Str *b, const char *k, const char *v)
{
    str_puts(b, k);
    str_puts(b, " {");
    str_puts(b, v ? v : "");
    str_puts(b, "}\n");
}

static void guid(char *out)
{
    unsigned char r[16] = {0};
    FILE *f = fopen("/dev/urandom", "rb");
    if (f) { if (fread(r, 1, 16, f) != 16) r[0] = (unsigned char)time(NULL); fclose(f); }
    sprintf(out, "%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x",
            r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9], r[10], r[11], r[12], r[13], r[14], r[15]);
}

static const char *v_or(const char *name, const char *dflt)
{
    const char *v = var_get(&I, name);
    return v && *v ? v : dflt;
}

static void first_of(const char *list, char *out, size_t n)
{
    char **m;
    int c = list_split(list, &m);
    snprintf(out, n, "%s", c ? m[0] : "");
    argv_free(c, m);
}

/* writes a .cmb for a part of size d (inches) placed at the envelope centre */
static int write_cmb(const char *path, const double d[3], int layers, double sliceH, double partVol,
                     double supVol, double timeEst, int towerType, const char *packString)
{
    const PrinterType *t = cur_type();
    char buf[256], mm[64], sm[64];
    Str b = {0};
    first_of(t ? t->modelMatls : "", mm, sizeof mm);
    first_of(t ? t->supportMatls : "", sm, sizeof sm);
    double x0 = t ? (t->limit[0] - d[0]) / 2 : 0, y0 = t ? (t->limit[1] - d[1]) / 2 : 0;
    str_printf(&b, "# CMB header written by the engine stand-in\nmajorVersion %d\nminorVersion %d\n",
               t ? t->cmbMajor : 9, t ? t->cmbMinor : 2);
    kvs(&b, "packString", packString);
    kvs(&b, "comment", v_or("cmbComment", ""));
    kvs(&b, "machineType", v_or("modelerType", ""));
    kvs(&b, "partMaterial", v_or("modelMaterial", mm));
    kvs(&b, "partTip", v_or("partTip", "T12"));
    kvs(&b, "partTipLabel", v_or("partTip", "T12"));
    kvs(&b, "supportMaterial", v_or("supportMaterial", sm));
    kvs(&b, "supportTip", v_or("supportTip", "T12"));
    kvs(&b, "supportTipLabel", v_or("supportTip", "T12"));
    kvs(&b, "buildVersion", "engine stand-in 1.0");
    kvs(&b, "buildMode", v_or("buildMode", "normal"));
    kvs(&b, "partBuildStyle", v_or("partBuildStyle", "solid"));
    guid(buf);
    kvs(&b, "guid", buf);
    kvs(&b, "color", v_or("color", ""));
    kvs(&b, "userName", getenv("USER") ? getenv("USER") : "");
    kvs(&b, "ctrlrVersion", "");
    kvs(&b, "mdlrSerialNum", "");
    str_printf(&b, "sliceHeight %.6f\nslicerType 0\nconfidential 0\ncmbLock 0\nhasVarWidth 0\n", sliceH);
    str_printf(&b, "timeEstimate %.1f\npartVolume %.6f\nsupportVolume %.6f\ntowerType %d\nnumLayers %d\n",
               timeEst, partVol, supVol, towerType, layers);
    str_printf(&b, "boundingBox {%.6f %.6f 0 %.6f %.6f %.6f}\n", x0, y0, x0 + d[0], y0 + d[1], d[2]);
    str_printf(&b, "contour {%.6f %.6f %.6f %.6f %.6f %.6f %.6f %.6f}\n",
               x0, y0, x0 + d[0], y0, x0 + d[0], y0 + d[1], x0, y0 + d[1]);
    str_puts(&b, "xShrink 1\nyShrink 1\nzShrink 1\nxShift 0\nyShift 0\nzShift 0\n");
    int rc = write_text(path, str_c(&b));
    str_free(&b);
    return rc;
}

static int c_saveToolpathFile(Interp *in, int argc, char **argv, Str *res)
{
    double d[3];
    if (argc < 2) { str_puts(res, "wrong # args: should be \"saveToolpathFile path\""); return 1; }
    if (!M.toolpath) {
        str_puts(res, "Generic error: no toolpath to save");
        message(in, 2, str_c(res));
        var_set(in, "progressResult", "error");
        return 1;
    }
    progress(in, 0, "Writing toolpath file");
    size_in(d);
    if (write_cmb(argv[1], d, M.layers, var_num(in, "sliceHeight", 0.01), M.partVol, M.supVol, M.timeEst, 0, "0001")) {
        str_printf(res, "Generic error: unable to write %s", argv[1]);
        message(in, 2, str_c(res));
        var_set(in, "progressResult", "error");
        return 1;
    }
    logf_(argv[1]);
    progress(in, 100, "Writing toolpath file");
    var_set(in, "progressResult", "ok");
    return 0;
}

static int c_fileCopyJobLog(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    if (need_part(res)) return 1;
    const char *base = strrchr(M.path, '/');
    char path[4096];
    snprintf(path, sizeof path, "%s/%s.log", argc > 1 ? argv[1] : ".", base ? base + 1 : M.path);
    if (write_text(path, str_c(&M.log))) { str_printf(res, "Generic error: unable to write %s", path); return 1; }
    return 0;
}

static int c_varDisplayValue(Interp *in, int argc, char **argv, Str *res)
{
    const char *v = argc > 1 ? var_get(in, argv[1]) : NULL;
    const PrinterType *t = argc > 1 && !strcmp(argv[1], "modelerType") ? printer_type(v) : NULL;
    str_puts(res, t ? t->display : v ? v : "");
    return 0;
}

static int c_confirmModelerSetup(Interp *in, int argc, char **argv, Str *res)
{
    (void)argc; (void)argv;
    if (!cur_type()) { str_printf(res, "Unknown modeler type \"%s\"", v_or("modelerType", "")); return 0; }
    var_set(in, "lastMessage", "");
    str_puts(res, "ok");
    return 0;
}

/* fdmccReadDEFFile type modelMaterial modelTip supportMaterial supportTip sliceHeight */
static int c_fdmccReadDEFFile(Interp *in, int argc, char **argv, Str *res)
{
    static const char *names[] = {"modelerType", "modelMaterial", "partTip", "supportMaterial", "supportTip", "sliceHeight"};
    (void)res;
    for (int i = 1; i < argc && i <= 6; i++) var_set(in, names[i - 1], argv[i]);
    return 0;
}

static int c_sacTowerType(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    const PrinterType *t = printer_type(argc > 1 ? argv[1] : "");
    str_puts(res, t && t->tab[0] > 0 ? "Purge" : "Sacrificial");
    return 0;
}

/* isPurgePartRequired type modelMaterial supportMaterial tip: "true" when the type builds a purge
 * tower beside every pack (the types with a tower tab), "false" otherwise */
static int c_isPurgePartRequired(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    const PrinterType *t = printer_type(argc > 1 ? argv[1] : "");
    str_puts(res, t && t->tab[0] > 0 ? "true" : "false");
    return 0;
}

/* sacTowerHeightDefault type modelMaterial supportMaterial partBuildStyle tip: the tower a pack
 * gets by default: "Full Height" for a purge tower (it purges the tip at every layer), "Support
 * Top" for the other T-class types (a sacrificial tower up to the last support layer), "None" */
static int c_sacTowerHeightDefault(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    const PrinterType *t = printer_type(argc > 1 ? argv[1] : "");
    str_puts(res, !t ? "None" : t->tab[0] > 0 ? "Full Height" : strchr(t->classes, 'T') ? "Support Top" : "None");
    return 0;
}

/* vardata var -modes|-default: the choices of a setting as "value label" pairs, or its default */
static const char *modes[][3] = {       /* variable, default, choices */
    {"partInteriorStyle", "solid", "solid Solid sparse Sparse semisparse {Semi sparse} doublesparse {Double sparse} wide {Wide}"},
    {"supportType", "basic", "basic Basic sparse Sparse convex Convex surround Surround breakaway Breakaway minimal Minimal smart Smart"},
    {"sliceHeight", "0.0100", "0.0070 0.0070 0.0100 0.0100 0.0130 0.0130"}};

/* the printer types the Telnedex programs know (insightMain -interop lists only these) */
static const char *interopTypes = "kaia kai hana kaila paia molokai lanai kapalua mala maui 200mc quantum "
                                  "caesara caesarb caesarc caesarx lornedorreplicator kiyo lahaina";

static int c_vardata(Interp *in, int argc, char **argv, Str *res)
{
    if (argc < 3) { str_puts(res, "wrong # args: should be \"vardata var -modes|-default\""); return 1; }
    int defaults = !strcmp(argv[2], "-default");
    if (!strcmp(argv[1], "modelerType")) {
        if (defaults) { str_puts(res, v_or("modelerType", "")); return 0; }
        char **only;
        int n = var_get(in, "interop") ? list_split(interopTypes, &only) : 0;
        for (const PrinterType *t = printer_types(); t->type; t++) {
            int listed = !var_get(in, "interop");
            for (int i = 0; i < n; i++) listed |= !strcmp(only[i], t->type);
            if (!listed) continue;
            str_list_elem(res, t->type);
            str_list_elem(res, t->display);
        }
        if (var_get(in, "interop")) argv_free(n, only);
        return 0;
    }
    for (size_t i = 0; i < sizeof modes / sizeof modes[0]; i++)
        if (!strcmp(argv[1], modes[i][0])) { str_puts(res, modes[i][defaults ? 1 : 2]); return 0; }
    if (defaults) { const char *v = var_get(in, argv[1]); str_puts(res, v ? v : ""); return 0; }
    str_printf(res, "no modes for \"%s\"", argv[1]);
    return 1;
}

/* getPossibleValuesList var length: the values alone */
static int c_getPossibleValuesList(Interp *in, int argc, char **argv, Str *res)
{
    (void)in;
    for (size_t i = 0; argc > 1 && i < sizeof modes / sizeof modes[0]; i++) {
        if (strcmp(argv[1], modes[i][0])) continue;
        char **m;
        int n = list_split(modes[i][2], &m);
        for (int j = 0; j < n; j += 2) str_list_elem(res, m[j]);
        argv_free(n, m);
        return 0;
    }
    str_printf(res, "no values for \"%s\"", argc > 1 ? argv[1] : "");
    return 1;
}

static int c_none(Interp *in, int argc, char **argv, Str *res) { (void)in; (void)argc; (void)argv; (void)res; return 0; }

static const Cmd cmds[] = {
    {"vardata", c_vardata}, {"getPossibleValuesList", c_getPossibleValuesList},
    {"fileOpenJob", c_fileOpenJob}, {"fileCloseJob", c_fileCloseJob}, {"fileDefaultJob", c_fileCloseJob},
    {"fileSaveAsJob", c_fileSaveAsJob}, {"writeStlFile", c_fileSaveAsJob}, {"rotateSTL", c_rotateSTL},
    {"StlFitsInEnvelope", c_StlFitsInEnvelope}, {"doSlice", c_doSlice}, {"doSupports", c_doSupports},
    {"doToolpath", c_doToolpath}, {"deleteSlices", c_delete}, {"removeSupports", c_delete},
    {"deleteToolpath", c_delete}, {"showCmd", c_delete}, {"slicesExist", c_exists},
    {"supportsExist", c_exists}, {"toolpathsExist", c_exists}, {"saveToolpathFile", c_saveToolpathFile},
    {"fileCopyJobLog", c_fileCopyJobLog}, {"varDisplayValue", c_varDisplayValue},
    {"confirmModelerSetup", c_confirmModelerSetup}, {"fdmccReadDEFFile", c_fdmccReadDEFFile},
    {"sacTowerType", c_sacTowerType}, {"isPurgePartRequired", c_isPurgePartRequired},
    {"sacTowerHeightDefault", c_sacTowerHeightDefault}, {"cleanupScratchFiles", c_none}, {"view", c_none},
    {"viewCustomFit", c_none}, {"updateSupportTypes", c_none}, {NULL, NULL}
};

static Interp *ins(void)
{
    if (!I.ready) {
        static const char *seed[][2] = {
            {"displayUnits", "inches"}, {"stlUnits", "inches"}, {"defaultStlUnits", "inches"},
            {"stlScale", "1"}, {"sliceHeight", "0.0100"}, {"progressResult", "ok"}, {"lastMessage", ""},
            {"modelerType", "hana"}, {"shadeToolpath", "false"}, {"viewSTL", "true"},
            {"showToolpath", "true"}, {"showContours", "true"}, {"viewTheseLayers", "all"},
            {"autoCenterToolpath", "true"}, {"supportOnEveryLayerOfPurgeTower", "false"},
            {"partInteriorStyle", "solid"}, {"supportType", "basic"}};
        interp_init(&I, cmds);
        for (size_t i = 0; i < sizeof seed / sizeof seed[0]; i++) var_set(&I, seed[i][0], seed[i][1]);
        if (getenv("ENGINE_MODELER_TYPE")) var_set(&I, "modelerType", getenv("ENGINE_MODELER_TYPE"));
        I.getvar = getvar;
        I.setvar = setvar;
    }
    return &I;
}

/* ---- exports ---- */

EXPORT int insightMain(int argc, wchar16 **argv)
{
    interp_lock(ins());
    for (int i = 0; i < argc && argv && argv[i]; i++) {
        char *a = u16_to_utf8(argv[i]);
        if (!strcmp(a, "-interop")) var_set(&I, "interop", "1");
        free(a);
    }
    interp_unlock(&I);
    return 0;
}
EXPORT int insightExit(void) { interp_lock(ins()); c_fileCloseJob(&I, 0, NULL, NULL); interp_unlock(&I); return 0; }
EXPORT void doInsightCmd(const wchar16 *cmd, wchar16 *reply, int len) { run_cmd(ins(), cmd, reply, len); }
EXPORT void getInsightString(const wchar16 *name, wchar16 *out, int len) { get_string(ins(), name, out, len); }
EXPORT void SetInsightProgressCallback(void (*fp)(int, const wchar16 *)) { ins()->progress = fp; }
EXPORT void SetStlSizeCallback(void (*fp)(float, float, float)) { ins(); stlSizeCb = fp; }
EXPORT void SetInsightMessageCallback(void (*fp)(int, const wchar16 *)) { ins(); messageCb = fp; }

static int has(const wchar16 *type, char cls)
{
    char *t = u16_to_utf8(type);
    int r = type_has_class(t, cls);
    free(t);
    return r;
}
EXPORT int isModelerDClassChar(const wchar16 *t) { return has(t, 'D'); }
EXPORT int isModelerPClassChar(const wchar16 *t) { return has(t, 'P'); }
EXPORT int isModelerHClassChar(const wchar16 *t) { return has(t, 'H'); }
EXPORT int isModelerSClassChar(const wchar16 *t) { return has(t, 'S'); }
EXPORT int isModelerTClassChar(const wchar16 *t) { return has(t, 'T'); }
EXPORT int isModelerQMClassChar(const wchar16 *t) { return has(t, 'Q'); }
EXPORT int isModelerUPrintClassChar(const wchar16 *t) { return has(t, 'U'); }
EXPORT int isModelerVT2ClassChar(const wchar16 *t) { return has(t, 'V'); }
EXPORT int isModelerTNotVT2ClassChar(const wchar16 *t) { return has(t, 'T') && !has(t, 'V'); }
EXPORT int isModelerPNotHClassChar(const wchar16 *t) { return has(t, 'P') && !has(t, 'H'); }
EXPORT int isModelerHorizontalClassChar(const wchar16 *t) { return has(t, 'Z'); }   /* no type builds sideways here */
EXPORT int modelerUsesPurgeTowerTabChar(const wchar16 *type)
{
    char *t = u16_to_utf8(type);
    const PrinterType *p = printer_type(t);
    free(t);
    return p && p->tab[0] > 0;
}
EXPORT int cmbVersionSupportsLockingChar(int major, int minor) { (void)minor; return major >= 9; }

/* ---- reading a .cmb back ---- */

typedef struct { char **kv; int n; } Cmb;

static int cmb_read(const char *path, Cmb *c)
{
    char *text = read_text(path);
    c->kv = NULL;
    c->n = 0;
    if (!text) return -1;
    for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
        char **a;
        int n = line[0] == '#' ? 0 : list_split(line, &a);
        if (n >= 2) {
            c->kv = realloc(c->kv, (c->n + 2) * sizeof(char *));
            c->kv[c->n++] = strdup(a[0]);
            c->kv[c->n++] = strdup(a[1]);
        }
        if (line[0] != '#') argv_free(n, a);
    }
    free(text);
    return c->n ? 0 : -2;
}
static const char *cget(Cmb *c, const char *k)
{
    for (int i = 0; i + 1 < c->n; i += 2) if (!strcmp(c->kv[i], k)) return c->kv[i + 1];
    return "";
}
static void cput(Cmb *c, const char *k, wchar16 *out, int cap) { if (out) utf8_to_u16(cget(c, k), out, cap); }
static double cnum(Cmb *c, const char *k) { return atof(cget(c, k)); }

/* the keys of a queued job, as the printer's status shows them */
void cmb_job_fields(const char *cmbPath, Str *out)
{
    Cmb c;
    if (cmb_read(cmbPath, &c)) return;
    static const char *map[][2] = {
        {"partMatlName", "partMaterial"}, {"supportMatlName", "supportMaterial"}, {"partTip", "partTip"},
        {"supportTip", "supportTip"}, {"partTotalMatl", "partVolume"}, {"supportTotalMatl", "supportVolume"},
        {"estimatedBuildTime", "timeEstimate"}, {"pack", "packString"}, {"comment", "comment"},
        {"totalLayers", "numLayers"}};
    for (size_t i = 0; i < sizeof map / sizeof map[0]; i++) {
        str_printf(out, " %s", map[i][0]);
        str_list_elem(out, cget(&c, map[i][1]));
    }
    char **bb;
    int n = list_split(cget(&c, "boundingBox"), &bb);
    static const char *bk[] = {"partMinX", "partMinY", "partMinZ", "partMaxX", "partMaxY", "partMaxZ"};
    for (int i = 0; i < 6 && i < n; i++) str_printf(out, " %s %s", bk[i], bb[i]);
    argv_free(n, bb);
    argv_free(c.n, c.kv);
}

static void *bstr(const char *s)
{
    size_t n = strlen(s) + 1;
    wchar16 *w = malloc(n * 2);
    utf8_to_u16(s, w, n);
    uint32_t bytes = 0;
    while (w[bytes / 2]) bytes += 2;
    char *b = malloc(4 + bytes + 2);
    memcpy(b, &bytes, 4);
    memcpy(b + 4, w, bytes + 2);
    free(w);
    return b + 4;
}

typedef struct {
    double sliceHeight, timeEstimate, partVolume, supportVolume, shrink[3], shift[3];
    int slicerType, major, minor, confidential, cmbLock, hasVarWidth, towerType, numContour, numPts, numLayers, err;
    int *counts;
    float *pts;
} CmbNums;

static void cmb_nums(Cmb *c, int err, double *bbox, CmbNums *o)
{
    memset(o, 0, sizeof *o);
    o->err = err;
    o->shrink[0] = o->shrink[1] = o->shrink[2] = 1;
    o->counts = malloc(sizeof(int));
    o->pts = malloc(sizeof(float));
    if (err) return;
    o->sliceHeight = cnum(c, "sliceHeight");
    o->slicerType = (int)cnum(c, "slicerType");
    o->major = (int)cnum(c, "majorVersion");
    o->minor = (int)cnum(c, "minorVersion");
    o->confidential = (int)cnum(c, "confidential");
    o->cmbLock = (int)cnum(c, "cmbLock");
    o->hasVarWidth = (int)cnum(c, "hasVarWidth");
    o->timeEstimate = cnum(c, "timeEstimate");
    o->partVolume = cnum(c, "partVolume");
    o->supportVolume = cnum(c, "supportVolume");
    o->towerType = (int)cnum(c, "towerType");
    o->numLayers = (int)cnum(c, "numLayers");
    static const char *sk[] = {"xShrink", "yShrink", "zShrink", "xShift", "yShift", "zShift"};
    for (int i = 0; i < 3; i++) { o->shrink[i] = cnum(c, sk[i]); o->shift[i] = cnum(c, sk[i + 3]); }
    char **a;
    int n = list_split(cget(c, "boundingBox"), &a);
    for (int i = 0; i < 6 && bbox; i++) bbox[i] = i < n ? atof(a[i]) : 0;
    argv_free(n, a);
    for (int i = 0; i + 1 < c->n; i += 2) {
        if (strcmp(c->kv[i], "contour")) continue;
        n = list_split(c->kv[i + 1], &a);
        o->counts = realloc(o->counts, (o->numContour + 1) * sizeof(int));
        o->counts[o->numContour++] = n / 2;
        o->pts = realloc(o->pts, (o->numPts + n / 2 + 1) * 2 * sizeof(float));
        for (int j = 0; j + 1 < n; j += 2) {
            o->pts[o->numPts * 2] = atof(a[j]);
            o->pts[o->numPts * 2 + 1] = atof(a[j + 1]);
            o->numPts++;
        }
        argv_free(n, a);
    }
}

/* the form OBDAVIA's CmbHeader and the pack engine call: bools as 4-byte ints, labels as buffers
 * (buffers of 100 characters, the comment 500) */
EXPORT void getCmbInfo(const wchar16 *path, void **packString, wchar16 *comment, wchar16 *machineType,
    wchar16 *partMaterial, wchar16 *partTip, wchar16 *supportMaterial, wchar16 *supportTip,
    wchar16 *buildVersion, wchar16 *buildMode, wchar16 *partBuildStyle, wchar16 *guidOut,
    double *sliceHeight, int *slicerType, int *majorVersion, int *minorVersion, int *confidential,
    int *cmbLock, int *hasVarWidth, wchar16 *userName, wchar16 *ctrlrVersion, wchar16 *mdlrSerialNum,
    double *timeEstimate, double *partVolume, double *supportVolume, int *towerType, double *boundingBox,
    int *numContour, int **contourCounts, int *numPts, float **contourPts, int *numLayers, wchar16 *color,
    double *xShrink, double *yShrink, double *zShrink, double *xShift, double *yShift, double *zShift,
    wchar16 *partTipLabel, wchar16 *supportTipLabel, int *errCode)
{
    char *p = u16_to_utf8(path);
    Cmb c;
    CmbNums o;
    int err = cmb_read(p, &c);
    free(p);
    cmb_nums(&c, err, boundingBox, &o);
    *packString = bstr(err ? "" : cget(&c, "packString"));
    cput(&c, "comment", comment, 500);
    cput(&c, "machineType", machineType, 100); cput(&c, "partMaterial", partMaterial, 100);
    cput(&c, "partTip", partTip, 100); cput(&c, "supportMaterial", supportMaterial, 100);
    cput(&c, "supportTip", supportTip, 100); cput(&c, "buildVersion", buildVersion, 100);
    cput(&c, "buildMode", buildMode, 100); cput(&c, "partBuildStyle", partBuildStyle, 100);
    cput(&c, "guid", guidOut, 100); cput(&c, "userName", userName, 100);
    cput(&c, "ctrlrVersion", ctrlrVersion, 100); cput(&c, "mdlrSerialNum", mdlrSerialNum, 100);
    cput(&c, "color", color, 100); cput(&c, "partTipLabel", partTipLabel, 100);
    cput(&c, "supportTipLabel", supportTipLabel, 100);
    *sliceHeight = o.sliceHeight; *slicerType = o.slicerType; *majorVersion = o.major; *minorVersion = o.minor;
    *confidential = o.confidential; *cmbLock = o.cmbLock; *hasVarWidth = o.hasVarWidth;
    *timeEstimate = o.timeEstimate; *partVolume = o.partVolume; *supportVolume = o.supportVolume;
    *towerType = o.towerType; *numContour = o.numContour; *contourCounts = o.counts; *numPts = o.numPts;
    *contourPts = o.pts; *numLayers = o.numLayers;
    *xShrink = o.shrink[0]; *yShrink = o.shrink[1]; *zShrink = o.shrink[2];
    *xShift = o.shift[0]; *yShift = o.shift[1]; *zShift = o.shift[2];
    *errCode = o.err;
    if (!err) argv_free(c.n, c.kv);
}

/* the form 023's InsightInterop declares (no slicerType; hasVarWidth near the end); reached there
 * through a dllmap entry, see README */
EXPORT void getCmbInfoTelnedex(const wchar16 *path, void **packString, wchar16 *comment, wchar16 *machineType,
    wchar16 *partMaterial, wchar16 *partTip, wchar16 *supportMaterial, wchar16 *supportTip,
    wchar16 *buildVersion, wchar16 *buildMode, wchar16 *partBuildStyle, wchar16 *guidOut,
    double *sliceHeight, int *majorVersion, int *minorVersion, int *confidential, int *cmbLock,
    wchar16 *userName, wchar16 *ctrlrVersion, wchar16 *mdlrSerialNum, double *timeEstimate,
    double *partVolume, double *supportVolume, int *towerType, double *boundingBox, int *numContour,
    int **contourCounts, int *numPts, float **contourPts, int *numLayers, wchar16 *color,
    double *xShrink, double *yShrink, double *zShrink, double *xShift, double *yShift, double *zShift,
    wchar16 *partTipLabel, wchar16 *supportTipLabel, int *hasVarWidth, int *errCode)
{
    int slicerType;
    getCmbInfo(path, packString, comment, machineType, partMaterial, partTip, supportMaterial, supportTip,
               buildVersion, buildMode, partBuildStyle, guidOut, sliceHeight, &slicerType, majorVersion,
               minorVersion, confidential, cmbLock, hasVarWidth, userName, ctrlrVersion, mdlrSerialNum,
               timeEstimate, partVolume, supportVolume, towerType, boundingBox, numContour, contourCounts,
               numPts, contourPts, numLayers, color, xShrink, yShrink, zShrink, xShift, yShift, zShift, partTipLabel,
               supportTipLabel, errCode);
}

/* writes the sacrificial (or purge) tower of a pack whose first part is cmbPath */
EXPORT void makeSacrificeCMB(const wchar16 *cmbPath, int numLayers, int timeCalcMethod, double sliceHeight,
    double zFirstLayer, double zSecondLayer, double zShrink, double firstLayerBeadArea, wchar16 *sacPart,
    int sacPartLength, int towerType, int towerHeight, int shiftEveryChangeLevel, int supportOnEveryLayer)
{
    (void)timeCalcMethod; (void)zFirstLayer; (void)zShrink; (void)towerHeight; (void)shiftEveryChangeLevel;
    (void)supportOnEveryLayer;
    char *p = u16_to_utf8(cmbPath);
    Cmb c;
    Str path = {0}, cmd = {0};
    interp_lock(ins());
    int err = cmb_read(p, &c);
    static const char *keep[] = {"modelerType", "modelMaterial", "supportMaterial"};
    char *saved[3];
    for (int i = 0; i < 3; i++) saved[i] = strdup(v_or(keep[i], ""));
    if (!err) {
        var_set(&I, "modelerType", cget(&c, "machineType"));
        var_set(&I, "modelMaterial", cget(&c, "partMaterial"));
        var_set(&I, "supportMaterial", cget(&c, "supportMaterial"));
    }
    const PrinterType *t = cur_type();
    double side = t && t->tab[1] > 0 ? t->tab[1] : 0.5;
    double d[3] = {side, side, numLayers > 2 ? (numLayers - 2) * sliceHeight + zSecondLayer : sliceHeight};
    double vol = d[0] * d[1] * d[2];
    str_printf(&cmd, "tempFilename [file join $::tempFileDir sacrificeTower.cmb]");
    eval(&I, str_c(&cmd), &path);
    write_cmb(str_c(&path), d, numLayers, sliceHeight, vol, firstLayerBeadArea * sliceHeight,
              vol * 3600 + numLayers * 6, towerType, "");
    for (int i = 0; i < 3; i++) { var_set(&I, keep[i], saved[i]); free(saved[i]); }
    interp_unlock(&I);
    utf8_to_u16(str_c(&path), sacPart, sacPartLength);
    if (!err) argv_free(c.n, c.kv);
    free(p);
    str_free(&path);
    str_free(&cmd);
}
