/*
 * Stand-in for Windows, for running on Linux: the periodic thread behind the stand-ins for
 * winmm's multimedia timers and kernel32's timer queues (see winmm.c and kernel32.c).
 *
 * A ticker calls fire() after due milliseconds, then every period milliseconds (once only when
 * period is 0), on a thread of its own, until it is stopped.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

struct ticker {
    pthread_t thread;
    pthread_mutex_t lock;
    pthread_cond_t wake;
    int stop, finished, detached;
    unsigned due, period;
    void (*fire)(struct ticker *);
    void *proc, *user;
    unsigned id;
    struct ticker *next;
};

static void ticker_add_ms(struct timespec *t, unsigned ms)
{
    t->tv_sec += ms / 1000;
    t->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (t->tv_nsec >= 1000000000L) {
        t->tv_sec++;
        t->tv_nsec -= 1000000000L;
    }
}

static void *ticker_run(void *arg)
{
    struct ticker *t = arg;
    struct timespec deadline;
    int detached;

    clock_gettime(CLOCK_MONOTONIC, &deadline);
    ticker_add_ms(&deadline, t->due);
    pthread_mutex_lock(&t->lock);
    for (;;) {
        while (!t->stop && pthread_cond_timedwait(&t->wake, &t->lock, &deadline) == 0)
            ;
        if (t->stop)
            break;
        /* the callback runs with no lock held: it may stop this very ticker */
        pthread_mutex_unlock(&t->lock);
        t->fire(t);
        pthread_mutex_lock(&t->lock);
        if (!t->period)
            break;
        ticker_add_ms(&deadline, t->period);
    }
    t->finished = 1;
    detached = t->detached;
    pthread_mutex_unlock(&t->lock);
    if (detached)
        free(t);
    return NULL;
}

/* Returns the started ticker, or NULL when no thread could be made. */
static struct ticker *ticker_start(unsigned due, unsigned period, void (*fire)(struct ticker *),
                                   void *proc, void *user, unsigned id)
{
    struct ticker *t = calloc(1, sizeof *t);
    pthread_condattr_t attr;

    if (!t)
        return NULL;
    t->due = due;
    t->period = period;
    t->fire = fire;
    t->proc = proc;
    t->user = user;
    t->id = id;
    pthread_mutex_init(&t->lock, NULL);
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&t->wake, &attr);
    pthread_condattr_destroy(&attr);
    if (pthread_create(&t->thread, NULL, ticker_run, t)) {
        free(t);
        return NULL;
    }
    return t;
}

/* Stops a ticker; with wait, returns only once a running callback has ended. */
static void ticker_stop(struct ticker *t, int wait)
{
    int finished;

    pthread_mutex_lock(&t->lock);
    t->stop = 1;
    pthread_cond_signal(&t->wake);
    if (wait && !pthread_equal(pthread_self(), t->thread)) {
        pthread_mutex_unlock(&t->lock);
        pthread_join(t->thread, NULL);
        free(t);
        return;
    }
    finished = t->finished;
    t->detached = 1;
    pthread_mutex_unlock(&t->lock);
    pthread_detach(t->thread);
    if (finished)
        free(t);
}
