/*
 * Stand-in for the Windows host of the 3270 emulator (see ../../README.md): the layouts of the
 * shared blocks that the emulator program (qws3270p) creates and that libqws3270.so, the
 * stand-in of whllapi.dll, kernel32 and user32, reads and changes.
 */
#ifndef QWS3270_H
#define QWS3270_H

#include <stdint.h>
#include <string.h>
#include <time.h>
#include <fcntl.h>
#include <unistd.h>
#include <signal.h>
#include <errno.h>
#include <sys/mman.h>
#include <sys/file.h>

#define QWS_MAXPS 16384
#define QWS_INDEX "/QwsHandleIdx"

/* Window handles: a frame and its screen child for each session letter. */
#define QWS_FRAME(i) ((intptr_t)0x10000 + 0x100 * (intptr_t)(i))
#define QWS_CHILD(i) (QWS_FRAME(i) + 1)

/* Window status bits (WinStat.cs). */
#define WS_SIZE 0x0001
#define WS_MOVE 0x0002
#define WS_ZORDER 0x0004
#define WS_SHOW 0x0008
#define WS_HIDE 0x0010
#define WS_ACTIVATE 0x0080
#define WS_MINIMIZE 0x0400
#define WS_MAXIMIZE 0x0800
#define WS_RESTORE 0x1000

/* QwsHandleIdx: Interop.QwsHandleIndex, then the stand-in's own data. */
typedef struct {
    intptr_t WindowHandle[26];
    int32_t pid[26];
    intptr_t foreground;
} qws_index;

/* QwsSharedMem<L>: Interop.QwsSharedMem, then the stand-in's own data. */
typedef struct {
    int32_t LINELEN;
    int32_t ROWS;
    int32_t pid;
    int32_t closing;
    char name[8];
    int32_t cursor;          /* 1-based position */
    int32_t inhibited;       /* input inhibited until @R */
    int32_t locked;          /* an AID key waits for the host's answer */
    int32_t clearing;        /* that key was Clear */
    int64_t answer_at;       /* when the host answers, in ms */
    uint32_t updates;
    int32_t visible, sizing, x, y, cx, cy, order;
    char title[256];
    unsigned char attr[QWS_MAXPS + 1];  /* 'P' or 'U' at an attribute position, else 0 */
    char text[QWS_MAXPS + 1];
} qws_session;

static inline int64_t qws_now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static inline void qws_shm_name(char *buf, char letter)
{
    memcpy(buf, "/QwsSharedMem", 13);
    buf[13] = letter;
    buf[14] = 0;
}

static inline int qws_alive(int32_t pid)
{
    return pid > 0 && (kill(pid, 0) == 0 || errno == EPERM);
}

/* Maps a block; NULL when it does not exist. */
static inline void *qws_map(const char *name, size_t size, int writable)
{
    int fd = shm_open(name, writable ? O_RDWR : O_RDONLY, 0);
    if (fd < 0)
        return NULL;
    void *p = mmap(NULL, size, writable ? PROT_READ | PROT_WRITE : PROT_READ, MAP_SHARED, fd, 0);
    close(fd);
    return p == MAP_FAILED ? NULL : p;
}

/* Takes (or drops, with fd) the lock that guards creating and removing blocks. */
static inline int qws_lock(void)
{
    int fd = open("/dev/shm", O_RDONLY);
    if (fd >= 0)
        flock(fd, LOCK_EX);
    return fd;
}

static inline void qws_unlock(int fd)
{
    if (fd >= 0)
        close(fd);
}

#endif
