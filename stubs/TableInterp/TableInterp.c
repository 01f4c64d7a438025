/* Stands in for the native table-interpolation library "TableInterp" that
 * MELSADEX/TableInterpolation.cs calls (built as libTableInterp.so beside the exes). A table is
 * loaded from a .dat file ([Header] ... [Data], a column-header line, then comma-separated rows)
 * or from a plain table of numbers (comma, tab or space separated); columns 0 and 1, or the two
 * columns given, become x and y. Rows that do not hold both numbers are skipped, the points are
 * sorted by x, and y(x) and dy/dx(x) come from the straight segment around x, extended beyond
 * the ends. Numbers are read with a decimal point. File names arrive as UTF-16 (CharSet.Unicode); backslashes are taken as slashes. */
#define _GNU_SOURCE
#include <locale.h>
#include <math.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { double x, y; } point;
typedef struct { int used, n; point *p; } table;

static table *tables;
static int ntables;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;

int NewCalTable(void)
{
    pthread_mutex_lock(&mu);
    int h = 0;
    while (h < ntables && tables[h].used) h++;
    if (h == ntables) {
        table *t = realloc(tables, (ntables + 16) * sizeof *t);
        if (!t) { pthread_mutex_unlock(&mu); return -1; }
        memset(t + ntables, 0, 16 * sizeof *t);
        tables = t;
        ntables += 16;
    }
    tables[h].used = 1;
    pthread_mutex_unlock(&mu);
    return h;
}

int DeleteCalTable(int h)
{
    pthread_mutex_lock(&mu);
    int bad = h < 0 || h >= ntables || !tables[h].used;
    if (!bad) { free(tables[h].p); memset(&tables[h], 0, sizeof tables[h]); }
    pthread_mutex_unlock(&mu);
    return bad;
}

static int by_x(const void *a, const void *b)
{
    double d = ((const point *)a)->x - ((const point *)b)->x;
    return (d > 0) - (d < 0);
}

/* Field number col of a line, split at commas (or at runs of tabs and spaces in plain tables). */
static int field(const char *line, int col, int comma, double *v)
{
    const char *s = line;
    for (int i = 0; i < col; i++) {
        if (comma) { s = strchr(s, ','); if (!s) return 0; s++; }
        else { s += strspn(s, " \t"); s += strcspn(s, " \t"); }
    }
    static locale_t c_locale;   /* numbers are read with a dot, whatever the process locale */
    if (!c_locale) c_locale = newlocale(LC_ALL_MASK, "C", 0);
    char *end;
    *v = strtod_l(s, &end, c_locale);
    if (end == s || !isfinite(*v)) return 0;
    end += strspn(end, " \t\r\n");
    return *end == 0 || *end == ',' || !comma;
}

static int load(int h, const unsigned short *wname, int c1, int c2)
{
    char name[4096], line[8192];
    size_t o = 0;
    for (; *wname && o + 4 < sizeof name; wname++) {   /* UTF-16 to UTF-8 */
        unsigned int c = *wname;
        if (c >= 0xD800 && c < 0xDC00 && wname[1] >= 0xDC00 && wname[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++wname - 0xDC00);
        if (c == '\\') c = '/';
        if (c < 0x80) name[o++] = (char)c;
        else if (c < 0x800) { name[o++] = (char)(0xC0 | c >> 6); name[o++] = (char)(0x80 | (c & 63)); }
        else if (c < 0x10000) { name[o++] = (char)(0xE0 | c >> 12); name[o++] = (char)(0x80 | (c >> 6 & 63)); name[o++] = (char)(0x80 | (c & 63)); }
        else { name[o++] = (char)(0xF0 | c >> 18); name[o++] = (char)(0x80 | (c >> 12 & 63)); name[o++] = (char)(0x80 | (c >> 6 & 63)); name[o++] = (char)(0x80 | (c & 63)); }
    }
    name[o] = 0;
    FILE *f = fopen(name, "r");
    if (!f) return 1;
    point *p = 0;
    int n = 0, cap = 0, dat = 0, skip = 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!strcasecmp(line, "[Header]")) { dat = 1; continue; }
        if (dat && !strcasecmp(line, "[Data]")) { dat = 2; skip = 1; continue; }
        if (dat == 1 || !line[0]) continue;
        if (skip) { skip = 0; continue; }   /* the column-header line after [Data] */
        point q;
        int comma = dat || strchr(line, ',') != 0;
        if (!field(line, c1, comma, &q.x) || !field(line, c2, comma, &q.y)) continue;
        if (n == cap) {
            point *np = realloc(p, (cap = cap ? 2 * cap : 256) * sizeof *p);
            if (!np) break;
            p = np;
        }
        p[n++] = q;
    }
    fclose(f);
    qsort(p, n, sizeof *p, by_x);
    int m = 0;   /* a repeated x keeps its first point */
    for (int i = 0; i < n; i++)
        if (m == 0 || p[i].x > p[m - 1].x) p[m++] = p[i];
    pthread_mutex_lock(&mu);
    int bad = h < 0 || h >= ntables || !tables[h].used;
    if (!bad) { free(tables[h].p); tables[h].p = p; tables[h].n = m; }
    pthread_mutex_unlock(&mu);
    if (bad) free(p);
    return bad || m == 0;
}

int LoadCalTableFromFile(int h, const unsigned short *filename) { return load(h, filename, 0, 1); }

int LoadFilteredCalTableFromFile(int h, const unsigned short *filename, int c1, int c2)
{
    if (c1 < 0 || c2 < 0) return 1;
    return load(h, filename, c1, c2);
}

/* Finds the segment for x (the first or last one outside the table) and gives value and slope. */
static int lookup(int h, double x, double *y, double *slope)
{
    pthread_mutex_lock(&mu);
    int bad = h < 0 || h >= ntables || !tables[h].used || tables[h].n == 0;
    if (!bad) {
        const point *p = tables[h].p;
        int lo = 0, hi = tables[h].n - 1;
        if (hi == 0) { *y = p[0].y; *slope = 0; }
        else {
            while (hi - lo > 1) { int mid = (lo + hi) / 2; if (p[mid].x <= x) lo = mid; else hi = mid; }
            *slope = (p[hi].y - p[lo].y) / (p[hi].x - p[lo].x);
            *y = p[lo].y + (x - p[lo].x) * *slope;
        }
    }
    pthread_mutex_unlock(&mu);
    return bad;
}

int YofX(int h, double x, double *y)
{
    double slope;
    return lookup(h, x, y, &slope);
}

int DYdXofX(int h, double x, double *dydx)
{
    double y;
    return lookup(h, x, &y, dydx);
}
