/* Stands in for the native B-spline library SplineFit.dll that Interpolation/BSpline.cs loads
 * (through kernel32 LoadLibrary/GetProcAddress; built as libSplineFit.so beside the exes).
 * fnSetup fits a B-spline curve of the given degree with numControl control points to
 * numSamples points of `dimension` values each (stored point after point) by least squares:
 * open uniform knots on [0,1], sample i at parameter i/(numSamples-1). fnGetPosition gives the
 * curve point at t (beyond [0,1] the end pieces are continued); fnReleaseSpline frees it.
 * The callers' StdCall is the plain C convention on x86-64; their bool is a 4-byte int. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int dim, p, n; double *knot, *ctrl; } spline;

static spline **splines;
static unsigned int nsplines;

static int span(const spline *s, double t)
{
    int k = s->p;
    while (k < s->n - 1 && t >= s->knot[k + 1]) k++;
    return k;
}

/* The p+1 basis functions that are not zero on knot span k, at t (Cox-de Boor). */
static void basis(const spline *s, int k, double t, double *N)
{
    double left[32], right[32];
    N[0] = 1;
    for (int j = 1; j <= s->p; j++) {
        left[j] = t - s->knot[k + 1 - j];
        right[j] = s->knot[k + j] - t;
        double saved = 0;
        for (int r = 0; r < j; r++) {
            double tmp = N[r] / (right[r + 1] + left[j - r]);
            N[r] = saved + right[r + 1] * tmp;
            saved = left[j - r] * tmp;
        }
        N[j] = saved;
    }
}

int fnSetup(int dimension, int numSamples, const double *data, int degree, int numControl, unsigned int *id)
{
    if (dimension < 1 || degree < 1 || degree > 30 || numControl <= degree || numSamples < numControl) return 0;
    int n = numControl, p = degree, d = dimension;
    spline *s = calloc(1, sizeof *s);
    double *A = calloc((size_t)n * n, sizeof *A), *B = calloc((size_t)n * d, sizeof *B), N[32];
    s->dim = d; s->p = p; s->n = n;
    s->knot = malloc((n + p + 1) * sizeof(double));
    s->ctrl = B;
    for (int j = 0; j <= n + p; j++)
        s->knot[j] = j <= p ? 0 : j >= n ? 1 : (double)(j - p) / (n - p);
    for (int i = 0; i < numSamples; i++) {   /* normal equations: (N^T N) P = N^T D */
        double t = (double)i / (numSamples - 1);
        int k = span(s, t);
        basis(s, k, t, N);
        for (int a = 0; a <= p; a++) {
            for (int b = 0; b <= p; b++) A[(k - p + a) * n + k - p + b] += N[a] * N[b];
            for (int c = 0; c < d; c++) B[(k - p + a) * d + c] += N[a] * data[i * d + c];
        }
    }
    int ok = 1;   /* Gaussian elimination with partial pivoting */
    for (int c = 0; c < n && ok; c++) {
        int piv = c;
        for (int r = c + 1; r < n; r++) if (fabs(A[r * n + c]) > fabs(A[piv * n + c])) piv = r;
        if (fabs(A[piv * n + c]) < 1e-300) { ok = 0; break; }
        for (int j = 0; j < n; j++) { double x = A[c * n + j]; A[c * n + j] = A[piv * n + j]; A[piv * n + j] = x; }
        for (int j = 0; j < d; j++) { double x = B[c * d + j]; B[c * d + j] = B[piv * d + j]; B[piv * d + j] = x; }
        for (int r = c + 1; r < n; r++) {
            double f = A[r * n + c] / A[c * n + c];
            for (int j = c; j < n; j++) A[r * n + j] -= f * A[c * n + j];
            for (int j = 0; j < d; j++) B[r * d + j] -= f * B[c * d + j];
        }
    }
    for (int r = n - 1; r >= 0 && ok; r--)
        for (int j = 0; j < d; j++) {
            double v = B[r * d + j];
            for (int c = r + 1; c < n; c++) v -= A[r * n + c] * B[c * d + j];
            B[r * d + j] = v / A[r * n + r];
        }
    free(A);
    unsigned int h = 0;
    while (ok && h < nsplines && splines[h]) h++;
    if (ok && h == nsplines) {
        spline **more = realloc(splines, (nsplines + 16) * sizeof *more);
        if (more) { memset(more + nsplines, 0, 16 * sizeof *more); splines = more; nsplines += 16; }
        else ok = 0;
    }
    if (!ok) { free(s->knot); free(B); free(s); return 0; }
    splines[h] = s;
    *id = h + 1;
    return 1;
}

int fnGetPosition(unsigned int id, double t, double *position)
{
    if (id < 1 || id > nsplines || !splines[id - 1]) return 0;
    const spline *s = splines[id - 1];
    double N[32];
    int k = span(s, t);
    basis(s, k, t, N);
    for (int c = 0; c < s->dim; c++) {
        position[c] = 0;
        for (int a = 0; a <= s->p; a++) position[c] += N[a] * s->ctrl[(k - s->p + a) * s->dim + c];
    }
    return 1;
}

void fnReleaseSpline(unsigned int id)
{
    if (id < 1 || id > nsplines || !splines[id - 1]) return;
    free(splines[id - 1]->knot);
    free(splines[id - 1]->ctrl);
    free(splines[id - 1]);
    splines[id - 1] = 0;
}
