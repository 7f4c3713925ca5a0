/* Stand-in for FirmwareImport.dll, the unit firmware's USBL position code built for the desktop
 * (USBLv2_* and USBLv3_*), which cannot be had. It computes a plain phase-only position:
 * - Array geometry: n (x, y) pairs in metres, one per element; a null or all-zero geometry puts
 *   the elements evenly on a circle of the given radius, element 0 on the x axis.
 * - Element phases and calibrations in radians; the calibration is subtracted from the phase. A
 *   wave from direction cosines (l, m) gives element i the phase k (l x_i + m y_i) + c, k = 2 pi f / sos.
 * - (l, m) is found by a beam search over the unit disk (l^2 + m^2 <= lmSquaredLimit in v3), which
 *   settles the 2 pi ambiguities, then refined. kx, ky are given in cycles per metre, (l, m) / lambda,
 *   as the unit's SP: replies give KX and KY (times the wavelength they are direction cosines).
 * - qbsum is the sum of the squared phase residuals (rad^2), So2 = qbsum / (used - 3), and the
 *   2 x 2 variance-covariance matrix of (kx, ky) is So2 times the inverse of the normal matrix.
 * - Elements flagged non-zero in DoNotUse are left out. The return value is the number of
 *   elements used (below 3: no position). v2 takes the speed of sound as 1500 m/s. The SNR spec
 *   and the times of arrival are not used. */
#include <math.h>
#include <stdint.h>
#include <string.h>

#define MAXE 32
#define SOS_V2 1500.0

static uint16_t s_mask[MAXE];

static void layout(const float *geom, float radius, int n, double *x, double *y)
{
    int given = 0;
    for (int i = 0; geom && i < 2 * n; i++)
        given |= geom[i] != 0.0f;
    for (int i = 0; i < n; i++) {
        x[i] = given ? geom[2 * i] : radius * cos(2 * M_PI * i / n);
        y[i] = given ? geom[2 * i + 1] : radius * sin(2 * M_PI * i / n);
    }
}

static double beam(const double *ph, const double *x, const double *y, const int *use, int n, double k, double l, double m, double *arg)
{
    double re = 0, im = 0;
    for (int i = 0; i < n; i++)
        if (use[i]) {
            double a = ph[i] - k * (l * x[i] + m * y[i]);
            re += cos(a);
            im += sin(a);
        }
    if (arg)
        *arg = atan2(im, re);
    return re * re + im * im;
}

static uint16_t solve(const float *phase, const float *cal, const float *geom, int n, float radius, double freq, double sos,
                      const uint16_t *skip, double lmLimit, float *kx, float *ky, float *qbsum, float *so2, float *cov)
{
    double x[MAXE], y[MAXE], ph[MAXE], k, best = -1, bl = 0, bm = 0, c, q = 0, sxx = 0, syy = 0, sxy = 0, mx = 0, my = 0;
    int use[MAXE], used = 0;
    if (n < 1 || n > MAXE || freq <= 0 || sos <= 0)
        return 0;
    layout(geom, radius, n, x, y);
    for (int i = 0; i < n; i++) {
        use[i] = !(skip && skip[i]);
        ph[i] = phase[i] - (cal ? cal[i] : 0.0f);
        used += use[i];
    }
    if (used < 3)
        return 0;
    k = 2 * M_PI * freq / sos;
    if (lmLimit <= 0)
        lmLimit = 1.0;
    for (int pass = 0; pass < 3; pass++) {
        double step = 0.01 / pow(10, pass), span = pass ? 10 * step : 1.0, l0 = bl, m0 = bm;
        for (double l = l0 - span; l <= l0 + span + 1e-12; l += step)
            for (double m = m0 - span; m <= m0 + span + 1e-12; m += step) {
                double p;
                if (l * l + m * m > lmLimit)
                    continue;
                p = beam(ph, x, y, use, n, k, l, m, 0);
                if (p > best) { best = p; bl = l; bm = m; }
            }
    }
    beam(ph, x, y, use, n, k, bl, bm, &c);
    for (int i = 0; i < n; i++)
        if (use[i]) {
            double r = remainder(ph[i] - k * (bl * x[i] + bm * y[i]) - c, 2 * M_PI);
            q += r * r;
            mx += x[i] / used;
            my += y[i] / used;
        }
    for (int i = 0; i < n; i++)
        if (use[i]) {
            sxx += (x[i] - mx) * (x[i] - mx);
            syy += (y[i] - my) * (y[i] - my);
            sxy += (x[i] - mx) * (y[i] - my);
        }
    double lambda = sos / freq, s2 = used > 3 ? q / (used - 3) : 0.0;
    double det = sxx * syy - sxy * sxy, f = s2 / (k * k * lambda * lambda);
    if (kx) *kx = (float)(bl / lambda);
    if (ky) *ky = (float)(bm / lambda);
    if (qbsum) *qbsum = (float)q;
    if (so2) *so2 = (float)s2;
    if (cov && det > 0) {
        cov[0] = (float)(f * syy / det);
        cov[1] = cov[2] = (float)(-f * sxy / det);
        cov[3] = (float)(f * sxx / det);
    }
    return (uint16_t)used;
}

void USBLv2_InitDistance(float *geom, float radius, uint16_t n, uint16_t *doNotUse)
{
    (void)geom; (void)radius;
    for (int i = 0; i < MAXE; i++)
        s_mask[i] = doNotUse && i < n ? doNotUse[i] : 0;
}

void USBLv3_InitDistance(float *geom, float radius, uint16_t n, uint16_t *doNotUse)
{
    USBLv2_InitDistance(geom, radius, n, doNotUse);
}

uint16_t USBLv2_ComputePosition(float *phase, float *cal, float *geom, float *kx, float *ky, float *qbsum, uint16_t n,
                                float specSNRdB, float *so2, float freq, float radius, float *cov)
{
    (void)specSNRdB;
    return solve(phase, cal, geom, n, radius, freq, SOS_V2, s_mask, 1.0, kx, ky, qbsum, so2, cov);
}

uint16_t USBLv2_ComputePositionCALROTIA(float *phase, float *toa, float *cal, float *geom, float *kx, float *ky, float *qbsum,
                                        uint16_t n, float specSNRdB, float *so2, float freq, float radius, float *cov, uint16_t *doNotUse)
{
    (void)toa; (void)specSNRdB;
    return solve(phase, cal, geom, n, radius, freq, SOS_V2, doNotUse, 1.0, kx, ky, qbsum, so2, cov);
}

uint16_t USBLv3_ComputePosition(float *phase, float *cal, float *geom, float *kx, float *ky, float *qbsum, uint16_t n,
                                float specSNRdB, float freq, float radius, float *cov, uint16_t *doNotUse,
                                int16_t *ambiguityChosen, int16_t *iterations, float sos, float lmSquaredLimit)
{
    (void)specSNRdB;
    if (ambiguityChosen) *ambiguityChosen = 0;
    if (iterations) *iterations = 3;
    return solve(phase, cal, geom, n, radius, freq, sos, doNotUse, lmSquaredLimit, kx, ky, qbsum, 0, cov);
}

/* SNR (dB) at which the angle error of a circular array reaches the given accuracy:
 * var(l) = 2 / (SNR n k^2 r^2), sound at 1500 m/s. */
float USBLv2_SNRLimitsForGivenAccuracy(float accuracyMilliRadians, float freq, float radius, uint16_t n)
{
    double k = 2 * M_PI * freq / SOS_V2, s = accuracyMilliRadians / 1000.0;
    if (n == 0 || k * radius * s <= 0)
        return 0.0f;
    return (float)(10 * log10(2.0 / (n * k * k * radius * radius * s * s)));
}

/* Number of 2 pi ambiguity combinations over the used elements: each element beyond the first can
 * wrap m = floor(2 r / lambda) times either way. */
uint16_t USBLV3_ComputeExhuastiveAmbiguityList(float radius, float freq, float sos, float elements, uint16_t *doNotUse)
{
    int n = (int)elements, used = 0;
    double total = 1, m;
    if (sos <= 0 || n < 1 || n > MAXE)
        return 0;
    for (int i = 0; i < n; i++)
        used += !(doNotUse && doNotUse[i]);
    m = floor(2 * radius * freq / sos);
    for (int i = 1; i < used; i++)
        total *= 2 * m + 1;
    return (uint16_t)(total > 65535 ? 65535 : total);
}
