/* Stand-in for PTPDLL.dll, the native PTP (IEEE 1588) client that Ixmebex.Time.PTPClient calls.
 * No PTP master is reached, so PTP is never established. While started, it reports once a second
 * the offset of the workstation's own counter clock (the monotonic clock counted from the wall
 * clock at Init, in seconds since 1970) from the wall clock, packed as whole seconds in the upper
 * 32 bits and nanoseconds in the lower 32. */
#include <pthread.h>
#include <stdint.h>
#include <time.h>
#include <unistd.h>

typedef void (*PTPUpdated)(int64_t offset);

static PTPUpdated s_callback;
static int64_t s_refNs, s_lastOffset;
static volatile int s_running;
static pthread_t s_thread;

static int64_t ns(clockid_t c) { struct timespec t; clock_gettime(c, &t); return (int64_t)t.tv_sec * 1000000000LL + t.tv_nsec; }

static int64_t measure(void) {
    int64_t d = ns(CLOCK_MONOTONIC) + s_refNs - ns(CLOCK_REALTIME);
    int64_t sec = d >= 0 ? d / 1000000000LL : -((-d + 999999999LL) / 1000000000LL);
    return (int64_t)((uint64_t)sec << 32) | (uint32_t)(d - sec * 1000000000LL);
}

/* Each update is handed over on a short-lived thread: a thread that calls into managed code stays
 * known to the runtime until it ends, and Mono waits for such threads before the process exits. */
static void *deliver(void *arg) {
    (void)arg;
    if (s_callback) s_callback(s_lastOffset);
    return 0;
}

static void *run(void *arg) {
    (void)arg;
    while (s_running) {
        pthread_t worker;
        s_lastOffset = measure();
        if (pthread_create(&worker, 0, deliver, 0) == 0) pthread_join(worker, 0);
        for (int i = 0; i < 10 && s_running; i++) usleep(100000);
    }
    return 0;
}

int Init(void) { s_refNs = ns(CLOCK_REALTIME) - ns(CLOCK_MONOTONIC); return 1; }
int Start(const char *hostAddress) {
    (void)hostAddress;
    if (s_running) return 1;
    s_running = 1;
    return pthread_create(&s_thread, 0, run, 0) == 0;
}
int Stop(void) {
    if (!s_running) return 1;
    s_running = 0;
    return pthread_join(s_thread, 0) == 0;
}
int64_t GetPTPOffset(void) { return s_lastOffset; }
int GetClockStratum(int *clockStratum) { *clockStratum = 0; return 0; }
int IsPTPEstablished(void) { return 0; }
void RegisterForUpdates(PTPUpdated callback) { s_callback = callback; }
