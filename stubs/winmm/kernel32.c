/*
 * Stand-in for kernel32.dll's timer-queue calls, for running on Linux (built as libKernel32.so).
 * Not Windows: it does what GalsaVio's TimerQueueTimer asks of a timer queue, on POSIX threads.
 *
 * A completion event of INVALID_HANDLE_VALUE (-1) waits for a running callback and NULL does not,
 * as in Win32; any other value fails, as the stand-in has no event objects.
 */
#include "ticker.h"

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)

typedef void (*WaitOrTimerCallback)(void *parameter, int timerOrWaitFired);

struct queue {
    pthread_mutex_t lock;
    struct ticker *timers;
};

static void fire(struct ticker *t)
{
    ((WaitOrTimerCallback)t->proc)(t->user, 1);
}

void *CreateTimerQueue(void)
{
    struct queue *q = calloc(1, sizeof *q);

    if (q)
        pthread_mutex_init(&q->lock, NULL);
    return q;
}

int CreateTimerQueueTimer(void **newTimer, struct queue *q, WaitOrTimerCallback callback,
                          void *parameter, unsigned dueTime, unsigned period, unsigned flags)
{
    struct ticker *t;

    (void)flags;
    *newTimer = NULL;
    if (!q || !callback)
        return 0;
    pthread_mutex_lock(&q->lock);
    t = ticker_start(dueTime, period, fire, (void *)callback, parameter, 0);
    if (t) {
        t->next = q->timers;
        q->timers = t;
    }
    pthread_mutex_unlock(&q->lock);
    *newTimer = t;
    return t != NULL;
}

int DeleteTimerQueueTimer(struct queue *q, struct ticker *timer, void *completionEvent)
{
    struct ticker **p;
    int found;

    if (!q || (completionEvent && completionEvent != INVALID_HANDLE_VALUE))
        return 0;
    pthread_mutex_lock(&q->lock);
    for (p = &q->timers; *p && *p != timer; p = &(*p)->next)
        ;
    found = *p != NULL;
    if (found)
        *p = timer->next;
    pthread_mutex_unlock(&q->lock);
    /* stopped with no lock held, as the callback may be the caller */
    if (found)
        ticker_stop(timer, completionEvent == INVALID_HANDLE_VALUE);
    return found;
}

int DeleteTimerQueueEx(struct queue *q, void *completionEvent)
{
    struct ticker *t, *next;

    if (!q || (completionEvent && completionEvent != INVALID_HANDLE_VALUE))
        return 0;
    pthread_mutex_lock(&q->lock);
    t = q->timers;
    q->timers = NULL;
    pthread_mutex_unlock(&q->lock);
    for (; t; t = next) {
        next = t->next;
        ticker_stop(t, completionEvent == INVALID_HANDLE_VALUE);
    }
    pthread_mutex_destroy(&q->lock);
    free(q);
    return 1;
}
