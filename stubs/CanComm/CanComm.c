/* Stands in for the native CAN card library "CanComm" that BRIRIREX/CANBus/CANBus.cs calls
 * (DllImport("CanComm"), built as libCanComm.so beside the exes). It simulates the dilatometer
 * module on node 28: a 0.5 s measurement cycle whose 48-byte records (0x6200.1-32, slot = cycle
 * mod 32) hold bridge imbalances and the thermometer resistance, a PDO 28/1 with the cycle count
 * about once a second through the rx callback, the emergency count 0x2003 (always 0), the mode
 * byte 0x6110.1 and plain storage for the objects the server writes. The device state is a
 * function of the clock, so the server and DilCapture, two processes, see the same module.
 * Clock: seconds since 1899-12-30 UTC, the instrument's epoch. */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

#define NODE 28
#define CYCLE 0.5                 /* seconds per module cycle */
#define ORIGIN 1704067200.0       /* module cycle 0: 2024-01-01 UTC (Unix time) */
#define EPOCH1899 2209161600.0    /* seconds from 1899-12-30 to 1970-01-01 */
#define MAXBOARD 4
#define QLEN 16

typedef void (*event_cb)(unsigned char queue_num, unsigned char canline);

#pragma pack(push, 2)
typedef struct { uint32_t module_time, cycle_count; double tap, coarse, fine, adc, th_res; } record;
#pragma pack(pop)

typedef struct { unsigned int cycle; double ts; } pdo;
static struct { int open; event_cb rx; pdo q[QLEN]; int head, count; } boards[MAXBOARD];

typedef struct { unsigned short idx, sub, len; unsigned char data[16]; } entry;
static entry dict[64] = { { 0x6130, 1, 1, { 2 } } };   /* acquisition mode: standard */
static int ndict = 1, operational = 1, nopen, running, in_cb;
static pthread_t thread;
static __thread int inside;   /* set on the thread that runs a callback */
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;

static double unix_now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    return t.tv_sec + t.tv_nsec * 1e-9;
}

double QD_TimeStamp(void) { return unix_now() + EPOCH1899; }

static long current_cycle(void) { return (long)floor((unix_now() - ORIGIN) / CYCLE); }

static double noise(unsigned int k, unsigned int salt)   /* repeatable, in [-1, 1) */
{
    uint32_t x = k * 2654435761u ^ salt * 40503u;
    x ^= x >> 15; x *= 2246822519u; x ^= x >> 13; x *= 3266489917u; x ^= x >> 16;
    return x / 2147483648.0 - 1.0;
}

/* Record of cycle k: the total imbalance drifts slowly (20 min period); the ratio transformer
 * tap takes steps of 1e-3, the coarse DAC steps of 1e-5 and the fine stage the rest. */
static void make_record(unsigned int k, record *r)
{
    double phase = 2 * M_PI * (k % 2400) / 2400.0;
    double total = 0.01 + 3e-4 * sin(phase);
    r->module_time = k * 500u;
    r->cycle_count = k;
    r->tap = floor(total * 1e3) / 1e3;
    r->coarse = floor((total - r->tap) * 1e5) / 1e5;
    r->fine = total - r->tap - r->coarse + 2e-9 * noise(k, 1);
    r->adc = 2e-8 * noise(k, 2);
    r->th_res = 100.0 + 2.0 * cos(phase) + 0.005 * noise(k, 3);
}

static entry *find(unsigned short idx, unsigned short sub)
{
    for (int i = 0; i < ndict; i++)
        if (dict[i].idx == idx && dict[i].sub == sub) return &dict[i];
    return 0;
}

static int valid(unsigned short h) { return h >= 1 && h <= MAXBOARD && boards[h - 1].open; }

static void *call_rx(void *cb)
{
    inside = 1;
    ((event_cb)cb)(0, 0);
    return 0;
}

static void *cycle_thread(void *arg)
{
    (void)arg;
    long k = current_cycle(), sent = k;
    pthread_mutex_lock(&mu);
    while (running) {
        double next = ORIGIN + (k + 1) * CYCLE;
        struct timespec at = { (time_t)next, (long)((next - floor(next)) * 1e9) };
        pthread_mutex_unlock(&mu);
        clock_nanosleep(CLOCK_REALTIME, TIMER_ABSTIME, &at, 0);
        pthread_mutex_lock(&mu);
        k = current_cycle();
        if (k == sent || k % 2 || !operational) continue;   /* the PDO goes out every second cycle */
        sent = k;
        for (int b = 0; b < MAXBOARD; b++) {
            if (!boards[b].open) continue;
            pdo *p = &boards[b].q[(boards[b].head + boards[b].count) % QLEN];
            p->cycle = (unsigned int)k;
            p->ts = QD_TimeStamp();
            if (boards[b].count < QLEN) boards[b].count++; else boards[b].head = (boards[b].head + 1) % QLEN;
            event_cb cb = boards[b].rx;
            if (!cb) continue;
            in_cb = 1;                          /* the callback may call back into this library */
            pthread_mutex_unlock(&mu);
            /* on a short-lived thread, so the managed runtime has no thread of ours to wait for at exit */
            pthread_t t;
            if (pthread_create(&t, 0, call_rx, (void *)cb) == 0) pthread_join(t, 0);
            pthread_mutex_lock(&mu);
            in_cb = 0;
            pthread_cond_broadcast(&cv);
        }
    }
    pthread_mutex_unlock(&mu);
    return 0;
}

short QD_InitBoard(unsigned short *h, unsigned short type, unsigned short base, unsigned char irq, unsigned char dl)
{
    (void)type; (void)base; (void)irq; (void)dl;
    pthread_mutex_lock(&mu);
    int b = 0;
    while (b < MAXBOARD && boards[b].open) b++;
    if (b == MAXBOARD) { pthread_mutex_unlock(&mu); return -37; }   /* device already in use */
    memset(&boards[b], 0, sizeof boards[b]);
    boards[b].open = 1;
    *h = (unsigned short)(b + 1);
    if (nopen++ == 0) { running = 1; pthread_create(&thread, 0, cycle_thread, 0); }
    pthread_mutex_unlock(&mu);
    return 0;
}

void QD_ReleaseBoard(unsigned short h)
{
    pthread_mutex_lock(&mu);
    if (!valid(h)) { pthread_mutex_unlock(&mu); return; }
    boards[h - 1].open = 0;
    boards[h - 1].rx = 0;
    int stop = --nopen == 0;
    if (stop) running = 0;
    pthread_mutex_unlock(&mu);
    if (stop && inside) pthread_detach(thread);
    else if (stop) pthread_join(thread, 0);
}

short QD_DefineCallbacks(unsigned short h, event_cb rx, event_cb emergency, event_cb net, event_cb sync)
{
    (void)emergency; (void)net; (void)sync;   /* this module raises no emergencies, net or sync events */
    pthread_mutex_lock(&mu);
    if (!valid(h)) { pthread_mutex_unlock(&mu); return -7; }
    boards[h - 1].rx = rx;
    while (in_cb && !inside) pthread_cond_wait(&cv, &mu);
    pthread_mutex_unlock(&mu);
    return 0;
}

short QD_ReadPDOEx(unsigned short h, unsigned char *node, unsigned char *pdonum, unsigned char *len, void *data, double *ts)
{
    pthread_mutex_lock(&mu);
    if (!valid(h)) { pthread_mutex_unlock(&mu); return -7; }
    if (boards[h - 1].count == 0) { pthread_mutex_unlock(&mu); return 9; }   /* queue is empty */
    pdo p = boards[h - 1].q[boards[h - 1].head];
    boards[h - 1].head = (boards[h - 1].head + 1) % QLEN;
    boards[h - 1].count--;
    pthread_mutex_unlock(&mu);
    *node = NODE;
    *pdonum = 1;
    *len = 4;
    memcpy(data, &p.cycle, 4);
    *ts = p.ts;
    return 0;
}

short QD_ReadSDOEx(unsigned short h, int node, unsigned char sdo, unsigned short idx, unsigned short sub,
                   unsigned short *len, void *data, unsigned int *conf, double *ts)
{
    (void)sdo;
    *ts = QD_TimeStamp();
    *conf = 0;
    if (!valid(h)) return -7;
    if (node != NODE) return 10;   /* nobody answers: SDO timeout */
    unsigned char *out = data;
    if (idx == 0x6200) {
        if (sub < 1 || sub > 32) { *conf = 0x06090011; return 4; }
        long cur = current_cycle();
        long k = cur - ((cur - sub) % 32 + 32) % 32;   /* latest cycle held in this slot */
        record r;
        make_record((unsigned int)k, &r);
        memcpy(out, &r, sizeof r);
        *len = sizeof r;
        *ts = ORIGIN + k * CYCLE + EPOCH1899;   /* the time the record was taken */
        return 0;
    }
    if (idx == 0x2003 && sub == 0) { out[0] = 0; *len = 1; return 0; }          /* emergency count */
    if (idx == 0x6222 && sub == 1) { out[0] = 1; *len = 1; return 0; }          /* probe plugged in */
    if (idx == 0x1009 && sub == 0) { strcpy((char *)out, "B1"); *len = 3; return 0; }   /* hardware version */
    if (idx == 0x6110 && sub == 1) idx = 0x6130;   /* feedback mode follows the acquisition mode */
    pthread_mutex_lock(&mu);
    entry *e = find(idx, sub);
    if (e) { memcpy(out, e->data, e->len); *len = e->len; }
    pthread_mutex_unlock(&mu);
    if (!e) { *len = 0; *conf = 0x06020000; return 4; }   /* object does not exist */
    return 0;
}

short QD_ReadSDO(unsigned short h, int node, unsigned char sdo, unsigned short idx, unsigned short sub,
                 unsigned short *len, void *data, unsigned int *conf)
{
    double ts;
    return QD_ReadSDOEx(h, node, sdo, idx, sub, len, data, conf, &ts);
}

short QD_WriteSDO(unsigned short h, int node, unsigned char sdo, unsigned short idx, unsigned short sub,
                  unsigned short len, void *data, unsigned int *conf)
{
    (void)sdo;
    *conf = 0;
    if (!valid(h)) return -7;
    if (node != NODE) return 10;
    if (idx == 0x6200 || idx == 0x2003 || idx == 0x6222 || idx == 0x1009 || idx == 0x6110) { *conf = 0x06010002; return 4; }
    if (len > sizeof dict[0].data) { *conf = 0x06070012; return 4; }
    pthread_mutex_lock(&mu);
    entry *e = find(idx, sub);
    if (!e && ndict < 64) { e = &dict[ndict++]; e->idx = idx; e->sub = sub; }
    if (e) { e->len = len; memcpy(e->data, data, len); }
    pthread_mutex_unlock(&mu);
    if (!e) { *conf = 0x05040005; return 4; }   /* out of memory */
    return 0;
}

short QD_SetOperational(unsigned short h, unsigned char node)
{
    if (!valid(h)) return -7;
    if (node != NODE) return 5;
    operational = 1;
    return 0;
}

short QD_SetPreOperational(unsigned short h, unsigned char node)
{
    if (!valid(h)) return -7;
    if (node != NODE) return 5;
    operational = 0;   /* no PDOs until operational again */
    return 0;
}

short QD_SearchNode(unsigned short h, unsigned char node)
{
    if (!valid(h)) return -7;
    return node == NODE ? 0 : 5;   /* node was not found */
}

short QD_GetEmergencyObj(unsigned short h, unsigned char *node, unsigned short *err, unsigned char *reg, void *data)
{
    (void)node; (void)err; (void)reg; (void)data;
    if (!valid(h)) return -7;
    return -6;   /* this module raises no emergencies: queue is empty */
}
