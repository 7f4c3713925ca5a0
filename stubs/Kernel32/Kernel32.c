/* Stand-in for the kernel32.dll calls of Ixmebex.Time.PTPClient on Linux/Mono: the performance
 * counter (the monotonic clock in nanoseconds) and the calling thread's priority (as its nice
 * value: Windows priority p is nice -p, so raising it needs the right to do so). */
#include <stdint.h>
#include <time.h>
#include <sys/resource.h>
#include <sys/syscall.h>
#include <unistd.h>

int QueryPerformanceCounter(int64_t *count) {
    struct timespec t;
    if (clock_gettime(CLOCK_MONOTONIC, &t) != 0) return 0;
    *count = (int64_t)t.tv_sec * 1000000000LL + t.tv_nsec;
    return 1;
}
int QueryPerformanceFrequency(int64_t *frequency) { *frequency = 1000000000LL; return 1; }
void *GetCurrentThread(void) { return (void *)(intptr_t)-2; } /* pseudo-handle: the calling thread */
int SetThreadPriority(void *thread, int priority) {
    (void)thread;
    int nice = priority > 20 ? -20 : priority < -19 ? 19 : -priority;
    return setpriority(PRIO_PROCESS, (id_t)syscall(SYS_gettid), nice) == 0;
}
int GetThreadPriority(void *thread) {
    (void)thread;
    return -getpriority(PRIO_PROCESS, (id_t)syscall(SYS_gettid));
}
