/*
 * Stand-in for winmm.dll's MIDI and multimedia timer calls, for running on Linux (built as
 * libWinmm.so). Not Windows and no device: it offers two loopback ports, output n wired to
 * input n like a cable, with the structures and codes that Midi.Net's NativeMethods declares.
 *
 * When MIDI_STANDIN_INPUT names a file, input 0 plays that file's bytes as a raw MIDI byte
 * stream after midiInStart. Callbacks are never made while the stand-in holds its lock, since
 * the callbacks call back into it.
 */
#include "ticker.h"
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define PORTS 2

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_ALLOCATED 4
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_BADERRNUM 9
#define MMSYSERR_INVALPARAM 11
#define MIDIERR_UNPREPARED 64
#define MIDIERR_STILLPLAYING 65
#define TIMERR_NOCANDO 97

#define CALLBACK_TYPEMASK 0x70000
#define CALLBACK_FUNCTION 0x30000
#define MIM_DATA 0x3C3
#define MIM_LONGDATA 0x3C4
#define MOM_DONE 0x3C9

#define MHDR_DONE 1
#define MHDR_PREPARED 2
#define MHDR_INQUEUE 4

#define MOD_MIDIPORT 1
#define MIDICAPS_VOLUME 1
#define TIME_PERIODIC 1
#define PERIOD_MIN 1
#define PERIOD_MAX 1000000

typedef struct midihdr {
    unsigned char *lpData;
    uint32_t dwBufferLength;
    uint32_t dwBytesRecorded;
    uintptr_t dwUser;
    uint32_t dwFlags;
    struct midihdr *lpNext;
    uintptr_t reserved;
    uint32_t dwOffset;
    uintptr_t dwReserved[8];
} MIDIHDR;

/* What MIDIINCAPS and MIDIOUTCAPS begin with. */
typedef struct {
    uint16_t wMid, wPid;
    uint32_t vDriverVersion;
    char szPname[32];
} CAPSHEAD;

typedef struct {
    CAPSHEAD head;
    uint32_t dwSupport;
} MIDIINCAPS;

typedef struct {
    CAPSHEAD head;
    uint16_t wTechnology, wVoices, wNotes, wChannelMask;
    uint32_t dwSupport;
} MIDIOUTCAPS;

typedef struct {
    uint32_t wPeriodMin, wPeriodMax;
} TIMECAPS;

typedef void (*MidiProc)(void *handle, int msg, void *instance, uintptr_t param1, uintptr_t param2);
typedef void (*TimeProc)(unsigned id, unsigned msg, void *user, uintptr_t dw1, uintptr_t dw2);

struct port {
    int open, started;
    MidiProc proc;
    void *instance;
    MIDIHDR *queue;
    uint32_t volume;
    struct timespec start;
    unsigned generation;
};

static struct port ins[PORTS], outs[PORTS] = { [0].volume = 0xFFFFFFFF, [1].volume = 0xFFFFFFFF };
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static struct port *find(struct port *set, void *handle)
{
    for (int i = 0; i < PORTS; i++)
        if (handle == &set[i] && set[i].open)
            return &set[i];
    return NULL;
}

static uintptr_t elapsed_ms(const struct port *p)
{
    struct timespec now;

    clock_gettime(CLOCK_MONOTONIC, &now);
    return (uintptr_t)((now.tv_sec - p->start.tv_sec) * 1000 + (now.tv_nsec - p->start.tv_nsec) / 1000000);
}

static int listening(const struct port *in, unsigned generation)
{
    return in->open && in->started && in->generation == generation;
}

/* Hands a packed short message to an input, if it is still recording for that generation. */
static void deliver_short(struct port *in, unsigned generation, uint32_t message)
{
    MidiProc proc = NULL;
    void *instance = NULL;
    uintptr_t time = 0;

    pthread_mutex_lock(&lock);
    if (listening(in, generation)) {
        proc = in->proc;
        instance = in->instance;
        time = elapsed_ms(in);
    }
    pthread_mutex_unlock(&lock);
    if (proc)
        proc(in, MIM_DATA, instance, message, time);
}

/*
 * Copies bytes into an input's queued buffers, returning each filled one as MIM_LONGDATA. With
 * wait, it waits for a buffer when none is queued; without, the rest is dropped.
 */
static void deliver_long(struct port *in, unsigned generation, const unsigned char *data, size_t length, int wait)
{
    while (length > 0) {
        MidiProc proc;
        void *instance;
        uintptr_t time;
        MIDIHDR *header;
        size_t count;

        pthread_mutex_lock(&lock);
        while (wait && listening(in, generation) && !in->queue) {
            pthread_mutex_unlock(&lock);
            usleep(1000);
            pthread_mutex_lock(&lock);
        }
        header = listening(in, generation) ? in->queue : NULL;
        if (!header) {
            pthread_mutex_unlock(&lock);
            return;
        }
        in->queue = header->lpNext;
        header->lpNext = NULL;
        count = length < header->dwBufferLength ? length : header->dwBufferLength;
        memcpy(header->lpData, data, count);
        header->dwBytesRecorded = (uint32_t)count;
        header->dwFlags = (header->dwFlags & ~MHDR_INQUEUE) | MHDR_DONE;
        proc = in->proc;
        instance = in->instance;
        time = elapsed_ms(in);
        pthread_mutex_unlock(&lock);
        if (proc)
            proc(in, MIM_LONGDATA, instance, (uintptr_t)header, time);
        data += count;
        length -= count;
    }
}

/* The number of data bytes after a status byte. */
static int data_bytes(int status)
{
    if (status < 0xF0)
        return (status & 0xE0) == 0xC0 ? 1 : 2;
    if (status == 0xF1 || status == 0xF3)
        return 1;
    return status == 0xF2 ? 2 : 0;
}

struct player {
    struct port *in;
    unsigned generation;
    char path[4096];
};

/* Plays the MIDI_STANDIN_INPUT file into input 0, from a thread of its own. */
static void *play(void *arg)
{
    struct player *player = arg;
    unsigned char *bytes = NULL;
    long size = 0;
    FILE *file = fopen(player->path, "rb");

    if (file) {
        fseek(file, 0, SEEK_END);
        size = ftell(file);
        fseek(file, 0, SEEK_SET);
        bytes = malloc(size > 0 ? (size_t)size : 1);
        size = bytes ? (long)fread(bytes, 1, (size_t)size, file) : 0;
        fclose(file);
    }
    /* a short pause, so the recording input has queued its buffers */
    usleep(200000);
    for (long i = 0, running = 0; i < size;) {
        int status = bytes[i];

        if (status == 0xF0) {
            long end = i;

            while (end < size && bytes[end] != 0xF7)
                end++;
            end = end < size ? end + 1 : size;
            deliver_long(player->in, player->generation, bytes + i, (size_t)(end - i), 1);
            i = end;
            continue;
        }
        if (status < 0x80) {
            /* running status: a data byte repeats the last channel status */
            if (!running) {
                i++;
                continue;
            }
            status = (int)running;
        } else {
            running = status < 0xF0 ? status : running;
            i++;
        }
        uint32_t message = (uint32_t)status;

        for (int n = 0; n < data_bytes(status) && i < size && bytes[i] < 0x80; n++, i++)
            message |= (uint32_t)bytes[i] << (8 * (n + 1));
        deliver_short(player->in, player->generation, message);
    }
    free(bytes);
    free(player);
    return NULL;
}

static int prepare(struct port *set, void *handle, MIDIHDR *header)
{
    int result = MMSYSERR_INVALHANDLE;

    pthread_mutex_lock(&lock);
    if (find(set, handle)) {
        header->dwFlags |= MHDR_PREPARED;
        result = MMSYSERR_NOERROR;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

static int unprepare(struct port *set, void *handle, MIDIHDR *header)
{
    int result = MMSYSERR_INVALHANDLE;

    pthread_mutex_lock(&lock);
    if (find(set, handle)) {
        result = header->dwFlags & MHDR_INQUEUE ? MIDIERR_STILLPLAYING : MMSYSERR_NOERROR;
        if (result == MMSYSERR_NOERROR)
            header->dwFlags &= ~MHDR_PREPARED;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

static int open_port(struct port *set, void **handle, int id, MidiProc proc, void *instance, int flags)
{
    int result = MMSYSERR_NOERROR;

    *handle = NULL;
    pthread_mutex_lock(&lock);
    if (id < 0 || id >= PORTS)
        result = MMSYSERR_BADDEVICEID;
    else if (set[id].open)
        result = MMSYSERR_ALLOCATED;
    else {
        set[id].open = 1;
        set[id].proc = (flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION ? proc : NULL;
        set[id].instance = instance;
        *handle = &set[id];
    }
    pthread_mutex_unlock(&lock);
    return result;
}

static int error_text(int error, char *text, int length)
{
    static const struct {
        int code;
        const char *text;
    } texts[] = {
        { MMSYSERR_NOERROR, "The stand-in reports no error." },
        { MMSYSERR_BADDEVICEID, "The stand-in has no port with that device id." },
        { MMSYSERR_ALLOCATED, "The stand-in port is already open." },
        { MMSYSERR_INVALHANDLE, "The handle is not that of an open stand-in port." },
        { MMSYSERR_INVALPARAM, "The stand-in was given an invalid parameter." },
        { MIDIERR_UNPREPARED, "The header has not been prepared." },
        { MIDIERR_STILLPLAYING, "The stand-in port still holds buffers." },
    };

    for (size_t i = 0; i < sizeof texts / sizeof texts[0]; i++)
        if (texts[i].code == error) {
            if (!text || length <= 0)
                return MMSYSERR_INVALPARAM;
            snprintf(text, (size_t)length, "%s", texts[i].text);
            return MMSYSERR_NOERROR;
        }
    return MMSYSERR_BADERRNUM;
}

int midiInGetNumDevs(void)
{
    return PORTS;
}

int midiOutGetNumDevs(void)
{
    return PORTS;
}

/* Clears a capability structure of the given size and fills in its head. */
static int fill_caps(int id, CAPSHEAD *head, int size, int needed)
{
    if (id < 0 || id >= PORTS)
        return MMSYSERR_BADDEVICEID;
    if (!head || size < needed)
        return MMSYSERR_INVALPARAM;
    memset(head, 0, (size_t)needed);
    head->wMid = 0x7D;
    head->wPid = (uint16_t)(id + 1);
    head->vDriverVersion = 0x0100;
    snprintf(head->szPname, sizeof head->szPname, "Stand-in Loopback %d", id);
    return MMSYSERR_NOERROR;
}

int midiInGetDevCaps(int id, MIDIINCAPS *caps, int size)
{
    return fill_caps(id, &caps->head, size, sizeof *caps);
}

int midiOutGetDevCaps(int id, MIDIOUTCAPS *caps, int size)
{
    int result = fill_caps(id, &caps->head, size, sizeof *caps);

    if (result == MMSYSERR_NOERROR) {
        caps->wTechnology = MOD_MIDIPORT;
        caps->wChannelMask = 0xFFFF;
        caps->dwSupport = MIDICAPS_VOLUME;
    }
    return result;
}

int midiInOpen(void **handle, int id, MidiProc proc, void *instance, int flags)
{
    return open_port(ins, handle, id, proc, instance, flags);
}

int midiOutOpen(void **handle, int id, MidiProc proc, void *instance, int flags)
{
    return open_port(outs, handle, id, proc, instance, flags);
}

int midiInStart(void *handle)
{
    struct port *in;
    struct player *player = NULL;
    const char *path = getenv("MIDI_STANDIN_INPUT");

    pthread_mutex_lock(&lock);
    in = find(ins, handle);
    if (in && !in->started) {
        in->started = 1;
        in->generation++;
        clock_gettime(CLOCK_MONOTONIC, &in->start);
        if (in == &ins[0] && path && *path && (player = calloc(1, sizeof *player))) {
            player->in = in;
            player->generation = in->generation;
            snprintf(player->path, sizeof player->path, "%s", path);
        }
    }
    pthread_mutex_unlock(&lock);
    if (player) {
        pthread_t thread;

        if (pthread_create(&thread, NULL, play, player) == 0)
            pthread_detach(thread);
        else
            free(player);
    }
    return in ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

/* Stops the input and returns every queued buffer, empty, before it returns. */
int midiInReset(void *handle)
{
    struct port *in;
    MIDIHDR *header = NULL, *next;
    MidiProc proc = NULL;
    void *instance = NULL;
    uintptr_t time = 0;

    pthread_mutex_lock(&lock);
    in = find(ins, handle);
    if (in) {
        time = in->started ? elapsed_ms(in) : 0;
        in->started = 0;
        in->generation++;
        header = in->queue;
        in->queue = NULL;
        proc = in->proc;
        instance = in->instance;
        for (next = header; next; next = next->lpNext) {
            next->dwBytesRecorded = 0;
            next->dwFlags = (next->dwFlags & ~MHDR_INQUEUE) | MHDR_DONE;
        }
    }
    pthread_mutex_unlock(&lock);
    for (; header; header = next) {
        next = header->lpNext;
        header->lpNext = NULL;
        if (proc)
            proc(in, MIM_LONGDATA, instance, (uintptr_t)header, time);
    }
    return in ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

int midiInClose(void *handle)
{
    struct port *in;
    int result = MMSYSERR_INVALHANDLE;

    pthread_mutex_lock(&lock);
    in = find(ins, handle);
    if (in && in->queue)
        result = MIDIERR_STILLPLAYING;
    else if (in) {
        in->open = in->started = 0;
        in->generation++;
        result = MMSYSERR_NOERROR;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int midiInPrepareHeader(void *handle, MIDIHDR *header, int size)
{
    (void)size;
    return prepare(ins, handle, header);
}

int midiInUnprepareHeader(void *handle, MIDIHDR *header, int size)
{
    (void)size;
    return unprepare(ins, handle, header);
}

int midiInAddBuffer(void *handle, MIDIHDR *header, int size)
{
    struct port *in;
    MIDIHDR **tail;
    int result = MMSYSERR_INVALHANDLE;

    (void)size;
    pthread_mutex_lock(&lock);
    in = find(ins, handle);
    if (in && !(header->dwFlags & MHDR_PREPARED))
        result = MIDIERR_UNPREPARED;
    else if (in) {
        header->dwFlags = (header->dwFlags & ~MHDR_DONE) | MHDR_INQUEUE;
        header->dwBytesRecorded = 0;
        header->lpNext = NULL;
        for (tail = &in->queue; *tail; tail = &(*tail)->lpNext)
            ;
        *tail = header;
        result = MMSYSERR_NOERROR;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int midiInGetErrorText(int error, char *text, int length)
{
    return error_text(error, text, length);
}

int midiOutGetErrorText(int error, char *text, int length)
{
    return error_text(error, text, length);
}

int midiOutClose(void *handle)
{
    struct port *out;

    pthread_mutex_lock(&lock);
    out = find(outs, handle);
    if (out)
        out->open = 0;
    pthread_mutex_unlock(&lock);
    return out ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

/* Long messages are passed on before midiOutLongMsg returns, so no header is ever held here. */
int midiOutReset(void *handle)
{
    struct port *out;

    pthread_mutex_lock(&lock);
    out = find(outs, handle);
    pthread_mutex_unlock(&lock);
    return out ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

int midiOutShortMsg(void *handle, uint32_t message)
{
    struct port *out, *in = NULL;
    unsigned generation = 0;

    pthread_mutex_lock(&lock);
    out = find(outs, handle);
    if (out) {
        in = &ins[out - outs];
        generation = in->generation;
    }
    pthread_mutex_unlock(&lock);
    if (!out)
        return MMSYSERR_INVALHANDLE;
    deliver_short(in, generation, message);
    return MMSYSERR_NOERROR;
}

int midiOutLongMsg(void *handle, MIDIHDR *header, int size)
{
    struct port *out, *in = NULL;
    unsigned generation = 0;
    MidiProc proc = NULL;
    void *instance = NULL;
    int result = MMSYSERR_INVALHANDLE;

    (void)size;
    pthread_mutex_lock(&lock);
    out = find(outs, handle);
    if (out && !(header->dwFlags & MHDR_PREPARED))
        result = MIDIERR_UNPREPARED;
    else if (out) {
        in = &ins[out - outs];
        generation = in->generation;
        proc = out->proc;
        instance = out->instance;
        result = MMSYSERR_NOERROR;
    }
    pthread_mutex_unlock(&lock);
    if (result != MMSYSERR_NOERROR)
        return result;
    deliver_long(in, generation, header->lpData, header->dwBufferLength, 0);
    header->dwFlags |= MHDR_DONE;
    if (proc)
        proc(out, MOM_DONE, instance, (uintptr_t)header, 0);
    return MMSYSERR_NOERROR;
}

int midiOutPrepareHeader(void *handle, MIDIHDR *header, int size)
{
    (void)size;
    return prepare(outs, handle, header);
}

int midiOutUnprepareHeader(void *handle, MIDIHDR *header, int size)
{
    (void)size;
    return unprepare(outs, handle, header);
}

int midiOutGetVolume(void *handle, uint32_t *volume)
{
    struct port *out;

    pthread_mutex_lock(&lock);
    out = find(outs, handle);
    if (out)
        *volume = out->volume;
    pthread_mutex_unlock(&lock);
    return out ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

int midiOutSetVolume(void *handle, uint32_t volume)
{
    struct port *out;

    pthread_mutex_lock(&lock);
    out = find(outs, handle);
    if (out)
        out->volume = volume;
    pthread_mutex_unlock(&lock);
    return out ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE;
}

static struct ticker *timers;
static unsigned last_timer_id;

int timeGetDevCaps(TIMECAPS *caps, int size)
{
    if (!caps || size < (int)sizeof *caps)
        return TIMERR_NOCANDO;
    caps->wPeriodMin = PERIOD_MIN;
    caps->wPeriodMax = PERIOD_MAX;
    return MMSYSERR_NOERROR;
}

int timeBeginPeriod(int period)
{
    return period >= PERIOD_MIN && period <= PERIOD_MAX ? MMSYSERR_NOERROR : TIMERR_NOCANDO;
}

int timeEndPeriod(int period)
{
    return timeBeginPeriod(period);
}

static void fire(struct ticker *t)
{
    ((TimeProc)t->proc)(t->id, 0, t->user, 0, 0);
}

/* Returns the new timer's id, or 0 when it cannot be made. */
int timeSetEvent(int delay, int resolution, TimeProc proc, void *user, int flags)
{
    struct ticker *t;

    (void)resolution;
    if (!proc || delay < PERIOD_MIN || delay > PERIOD_MAX)
        return 0;
    pthread_mutex_lock(&lock);
    if (!++last_timer_id)
        last_timer_id++;
    t = ticker_start((unsigned)delay, flags & TIME_PERIODIC ? (unsigned)delay : 0, fire, (void *)proc, user,
                     last_timer_id);
    if (t) {
        t->next = timers;
        timers = t;
    }
    pthread_mutex_unlock(&lock);
    return t ? (int)t->id : 0;
}

/* Stops a timer, waiting for a running callback to end; an unknown id fails. */
int timeKillEvent(int id)
{
    struct ticker **p, *t;

    pthread_mutex_lock(&lock);
    for (p = &timers; *p && (*p)->id != (unsigned)id; p = &(*p)->next)
        ;
    t = *p;
    if (t)
        *p = t->next;
    pthread_mutex_unlock(&lock);
    if (!t)
        return MMSYSERR_INVALPARAM;
    ticker_stop(t, 1);
    return MMSYSERR_NOERROR;
}
