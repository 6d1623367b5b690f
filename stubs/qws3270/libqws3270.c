/*
 * Stand-in for the Windows host (see ../../README.md): WinHLLAPI of the emulator's whllapi.dll,
 * and the kernel32 and user32 functions that TorroTo.Emulation's Interop declares, over the
 * shared blocks of the sessions that qws3270p runs. The connection and the session options
 * belong to the calling process.
 */
#include "qws3270.h"
#include <stdio.h>
#include <stdlib.h>
#include <ctype.h>
#include <strings.h>
#include <sys/stat.h>

typedef uint16_t WORD;

static char conn;
static int eab, ipause, srchfrom, srchbkwd, waitmode = 'T';
static char notify_letter;
static uint32_t notify_count;

static const struct { const char *word; int *option; int value; } keywords[] = {
    {"EAB", &eab, 1}, {"NOEAB", &eab, 0}, {"IPAUSE", &ipause, 1}, {"FPAUSE", &ipause, 0},
    {"TWAIT", &waitmode, 'T'}, {"LWAIT", &waitmode, 'L'}, {"NWAIT", &waitmode, 'N'},
    {"SRCHALL", &srchfrom, 0}, {"SRCHFROM", &srchfrom, 1},
    {"SRCHFRWD", &srchbkwd, 0}, {"SRCHBKWD", &srchbkwd, 1},
    {"STRLEN"}, {"STREOT"}, {"NOATTRB"}, {"ATTRB"}, {"NOQUIET"}, {"QUIET"}, {"AUTORESET"},
    {"NORESET"}, {"TROFF"}, {"TRON"}, {"XLATE"}, {"NOXLATE"}, {"CONLOG"}, {"CONPHYS"},
    {"OLDOIA"}, {"NEWOIA"}, {"NOCFGSIZE"}, {"CFGSIZE"}, {"DISPLAY"}, {"NODISPLAY"},
    {"WRITE_SUPER"}, {"WRITE_WRITE"}, {"WRITE_READ"}, {"WRITE_NONE"}, {"SUPER_WRITE"},
    {"READ_WRITE"}, {"RETRY"}, {"NORETRY"}, {"NOKEY"}, {"EOT=*"}, {"TIMEOUT=*"}, {"ESC=*"},
    {"KEY$*"},
};

static qws_index *open_index(void)
{
    return qws_map(QWS_INDEX, sizeof(qws_index), 1);
}

static void close_index(qws_index *ix)
{
    if (ix)
        munmap(ix, sizeof *ix);
}

/* Whether session i (0 for A) runs: it has a window and its process is alive. */
static int running(int i)
{
    qws_index *ix = i >= 0 && i < 26 ? open_index() : NULL;
    int alive = ix && ix->WindowHandle[i] && qws_alive(ix->pid[i]);
    close_index(ix);
    return alive;
}

/* The block of a running session, or NULL. */
static qws_session *open_session(int letter)
{
    char name[16];
    int i = toupper(letter) - 'A';
    if (!running(i))
        return NULL;
    qws_shm_name(name, 'A' + i);
    return qws_map(name, sizeof(qws_session), 1);
}

static void close_session(qws_session *s)
{
    if (s)
        munmap(s, sizeof *s);
}

/* The host answers an AID key half a second after it: the keyboard unlocks, the screen updates. */
static void settle(qws_session *s)
{
    if (s->locked && qws_now_ms() >= s->answer_at) {
        if (s->clearing) {
            memset(s->text, ' ', sizeof s->text);
            memset(s->attr, 0, sizeof s->attr);
            s->cursor = 1;
            s->clearing = 0;
        }
        s->locked = 0;
        s->updates++;
    }
}

static int nps(qws_session *s)
{
    return s->ROWS * s->LINELEN;
}

static int wrap(qws_session *s, int p)
{
    int n = nps(s);
    return ((p - 1) % n + n) % n + 1;
}

/* The attribute position of the field holding p; 0 on an unformatted screen. */
static int field_of(qws_session *s, int p)
{
    for (int k = 0; k < nps(s); k++)
        if (s->attr[wrap(s, p - k)])
            return wrap(s, p - k);
    return 0;
}

/* The positions of the field whose attribute is at a. */
static int field_len(qws_session *s, int a)
{
    int len = 0;
    while (len < nps(s) && !s->attr[wrap(s, a + 1 + len)])
        len++;
    return len;
}

static int writable(qws_session *s, int p)
{
    int a = field_of(s, p);
    return !s->attr[p] && (!a || s->attr[a] == 'U');
}

/* The first position of the next (step 1) or previous (step -1) unprotected field; 0 if none. */
static int input_field(qws_session *s, int p, int step)
{
    for (int k = 1; k <= nps(s); k++) {
        int q = wrap(s, p + step * k);
        if (!s->attr[q] && s->attr[wrap(s, q - 1)] == 'U')
            return q;
    }
    return 0;
}

/* The attribute position of the field that FindFieldPos and FindFieldLength select; 0 if none. */
static int select_field(qws_session *s, const unsigned char *d, int p)
{
    int a0 = field_of(s, p), step = d[0] == 'N' ? 1 : d[0] == 'P' ? -1 : 0;
    if (!a0 || !step)
        return d[0] == ' ' || d[0] == 'T' ? a0 : 0;
    for (int k = 1; k < nps(s); k++) {
        int q = wrap(s, a0 + step * k);
        if (q == a0)
            break;
        if (s->attr[q] && (d[1] == ' ' || d[1] == s->attr[q]))
            return q;
    }
    return 0;
}

/* The index of text d in buf, searched by the session options from index from; -1 if absent. */
static int find(const char *buf, int n, const unsigned char *d, int len, int from)
{
    int step = srchbkwd ? -1 : 1, i = srchfrom ? from : srchbkwd ? n - len : 0;
    if (srchbkwd && i > n - len)
        i = n - len;
    for (; len > 0 && i >= 0 && i + len <= n; i += step)
        if (!memcmp(buf + i, d, len))
            return i;
    return -1;
}

static WORD send_key(qws_session *s, const unsigned char *d, int len)
{
    for (int i = 0; i < len; i++) {
        int c = d[i], q;
        settle(s);
        if (s->locked)
            return 4;
        if (c == '@') {
            c = i + 1 < len ? d[++i] : 0;
            if (c == 'T' || c == 'B' || c == '0') {
                q = input_field(s, c == '0' ? nps(s) : s->cursor, c == 'B' ? -1 : 1);
                s->cursor = q ? q : c == '0' ? 1 : s->cursor;
                continue;
            }
            if (c == 'R') {
                s->inhibited = 0;
                continue;
            }
            if (c == 'E' || c == 'C' || (c >= '1' && c <= '9') || (c >= 'a' && c <= 'o')) {
                s->locked = 1;
                s->clearing = c == 'C';
                s->answer_at = qws_now_ms() + 500;
                continue;
            }
            if (c != '@')
                return 20;
        }
        if (s->inhibited || !writable(s, s->cursor)) {
            s->inhibited = 1;
            return 5;
        }
        s->text[s->cursor] = c;
        s->updates++;
        q = wrap(s, s->cursor + 1);
        s->cursor = s->attr[q] && input_field(s, s->cursor, 1) ? input_field(s, s->cursor, 1) : q;
    }
    return 0;
}

static void copy_out(qws_session *s, unsigned char *d, int p, int count)
{
    for (int k = 0; k < count; k++) {
        if (eab) {
            d[2 * k] = s->text[p + k];
            d[2 * k + 1] = 0;
        } else
            d[k] = s->text[p + k];
    }
}

static WORD set_parms(const unsigned char *d, int len)
{
    char buf[1024], *save;
    int n = 0;
    for (int i = 0; i < len && n < (int)sizeof buf - 1; i++)
        if (d[i])
            buf[n++] = d[i];
    buf[n] = 0;
    for (int apply = 0; apply < 2; apply++) {
        char copy[1024];
        strcpy(copy, buf);
        for (char *w = strtok_r(copy, " ,", &save); w; w = strtok_r(NULL, " ,", &save)) {
            size_t k = 0, count = sizeof keywords / sizeof keywords[0];
            for (; k < count; k++) {
                const char *kw = keywords[k].word;
                size_t kl = strlen(kw);
                if (kw[kl - 1] == '*' ? !strncasecmp(w, kw, kl - 1) : !strcasecmp(w, kw))
                    break;
            }
            if (k == count)
                return 2;
            if (apply && keywords[k].option)
                *keywords[k].option = keywords[k].value;
        }
    }
    return 0;
}

static WORD query_sessions(unsigned char *d, WORD *len)
{
    qws_session *list[26];
    char letters[26];
    int count = 0;
    for (int i = 0; i < 26; i++)
        if ((list[count] = open_session('A' + i)))
            letters[count++] = 'A' + i;
    WORD rc = 0;
    if (*len < count * 12) {
        *len = count * 12;
        rc = 2;
    } else
        *len = count;
    for (int k = 0; k < count; k++) {
        qws_session *s = list[k];
        if (!rc) {
            int size = nps(s);
            d[k * 12] = letters[k];
            memcpy(d + k * 12 + 1, s->name, 8);
            d[k * 12 + 9] = 'H';
            d[k * 12 + 10] = size & 0xFF;
            d[k * 12 + 11] = size >> 8;
        }
        close_session(s);
    }
    return rc;
}

/* "pcfile [x:]hostfile [(options]": host files live in QWS3270_HOST_DIR. */
static WORD transfer(const unsigned char *d, int len, int send)
{
    char cmd[1024], pc[512], host[512], path[1200];
    snprintf(cmd, sizeof cmd, "%.*s", len, (const char *)d);
    if (sscanf(cmd, "%511s %511s", pc, host) < 2 || host[0] == '(')
        return 2;
    const char *h = isalpha((unsigned char)host[0]) && host[1] == ':' ? host + 2 : host;
    const char *dir = getenv("QWS3270_HOST_DIR");
    char tmp[600];
    if (!dir || !*dir) {
        snprintf(tmp, sizeof tmp, "%s/qws3270-host", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp");
        dir = tmp;
    }
    if (!*h)
        return 2;
    mkdir(dir, 0777);
    snprintf(path, sizeof path, "%s/%s", dir, h);
    FILE *in = fopen(send ? pc : path, "rb");
    if (!in)
        return 302;
    FILE *out = fopen(send ? path : pc, "wb");
    if (!out) {
        fclose(in);
        return 305;
    }
    char buf[4096];
    size_t got;
    while ((got = fread(buf, 1, sizeof buf, in)) > 0)
        fwrite(buf, 1, got, out);
    fclose(in);
    fclose(out);
    return 3;
}

static void put32(unsigned char *d, int32_t v)
{
    for (int k = 0; k < 4; k++)
        d[k] = (uint32_t)v >> (8 * k);
}

static int word(const unsigned char *d)
{
    return d[0] | d[1] << 8;
}

static WORD window_status(qws_session *s, int i, unsigned char *d)
{
    qws_index *ix = open_index();
    int status = word(d + 2);
    WORD rc = 0;
    if (!ix)
        return 1;
    if (d[1] == 1) {
        if (status & WS_SIZE) {
            s->cx = word(d + 8);
            s->cy = word(d + 10);
        }
        if (status & WS_MOVE) {
            s->x = word(d + 4);
            s->y = word(d + 6);
        }
        if (status & WS_ZORDER)
            s->order = word(d + 12) | word(d + 14) << 16;
        if (status & (WS_SHOW | WS_HIDE))
            s->visible = (status & WS_SHOW) != 0;
        if (status & WS_ACTIVATE)
            ix->foreground = QWS_FRAME(i);
        if (status & (WS_MINIMIZE | WS_MAXIMIZE | WS_RESTORE))
            s->sizing = status & (WS_MINIMIZE | WS_MAXIMIZE | WS_RESTORE);
    } else if (d[1] == 2) {
        status = (s->visible ? WS_SHOW : WS_HIDE) | s->sizing |
                 (ix->foreground == QWS_FRAME(i) ? WS_ACTIVATE : 0);
        int values[] = {status, s->x, s->y, s->cx, s->cy};
        for (int k = 0; k < 5; k++) {
            d[2 + 2 * k] = values[k] & 0xFF;
            d[3 + 2 * k] = values[k] >> 8 & 0xFF;
        }
        put32(d + 12, s->order);
    } else
        rc = 2;
    close_index(ix);
    return rc;
}

void WinHLLAPI(WORD *func, unsigned char *d, WORD *len, WORD *pos)
{
    qws_session *s = conn ? open_session(conn) : NULL, *w = NULL;
    int p = *pos, n = s ? nps(s) : 0, a = 0, k;
    WORD rc = 0;
    if (s)
        settle(s);
    /* Calls on the connected session: 1 without one, 7 for a position off its screen (the
       calls that take none, and SearchPS with SRCHALL, ignore it). */
    if ((*func >= 3 && *func <= 8) || *func == 14 || *func == 15 || (*func >= 30 && *func <= 40))
        rc = !s ? 1 : (*func == 6 && !srchfrom) || *func <= 5 || *func == 7 || (p >= 1 && p <= n) ? 0 : 7;
    /* Window services name their session in data[0]. */
    if (*func == 23 || *func == 101 || *func == 103 || *func == 104 || *func == 106)
        rc = (w = open_session(d[0])) ? 0 : 1;
    if (!rc) switch (*func) {
    case 1:
        w = open_session(d[0]);
        conn = w ? toupper(d[0]) : conn;
        rc = w ? 0 : 1;
        break;
    case 2:
        rc = conn ? 0 : 1;
        conn = 0;
        break;
    case 3:
        rc = send_key(s, d, *len);
        break;
    case 4:
        while (waitmode != 'N' && s->locked) {
            usleep(10000);
            settle(s);
        }
        rc = s->locked ? 4 : s->inhibited ? 5 : 0;
        break;
    case 5:
        copy_out(s, d, 1, n);
        break;
    case 6:
        k = find(s->text + 1, n, d, *len, p - 1);
        rc = k < 0 ? 24 : 0;
        *len = k < 0 ? *len : k + 1;
        break;
    case 7:
        *len = s->cursor;
        break;
    case 8:
        rc = p + *len - 1 > n ? 7 : 0;
        if (!rc)
            copy_out(s, d, p, *len);
        break;
    case 9:
        rc = set_parms(d, *len);
        break;
    case 10:
        rc = query_sessions(d, len);
        break;
    case 14:
        a = field_of(s, p);
        rc = a ? 0 : 24;
        *len = !a ? *len : s->attr[a] == 'U' ? 0xC0 : 0xE0;
        break;
    case 15:
        if ((rc = p + *len - 1 > n ? 7 : 0))
            break;
        for (k = 0; k < *len && writable(s, p + k); k++)
            s->text[p + k] = d[k];
        rc = k < *len ? 5 : 0;
        s->updates += k > 0;
        break;
    case 18:
        for (int64_t end = qws_now_ms() + 500 * (int64_t)*len; qws_now_ms() < end; usleep(10000)) {
            qws_session *ns = ipause && notify_letter ? open_session(notify_letter) : NULL;
            if (ns)
                settle(ns);
            rc = ns && ns->updates != notify_count ? 26 : 0;
            close_session(ns);
            if (rc)
                break;
        }
        break;
    case 23:
        settle(w);
        notify_letter = toupper(d[0]);
        notify_count = w->updates;
        break;
    case 25:
        notify_letter = 0;
        break;
    case 30:
    case 33:
    case 34: {
        char field[QWS_MAXPS];
        a = field_of(s, p);
        int flen = a ? field_len(s, a) : 0, at = a ? wrap(s, p - a) - 1 : 0;
        for (k = 0; k < flen; k++)
            field[k] = s->text[wrap(s, a + 1 + k)];
        if (!a)
            rc = 24;
        else if (*func == 30) {
            k = find(field, flen, d, *len, p == a ? 0 : at);
            rc = k < 0 ? 24 : 0;
            *len = k < 0 ? *len : wrap(s, a + 1 + k);
        } else if (*func == 34) {
            memcpy(d, field, flen < *len ? flen : *len);
            rc = flen > *len ? 6 : 0;
        } else if (s->attr[a] == 'P' || p == a)
            rc = 5;
        else {
            for (k = 0; k < *len && at + k < flen; k++)
                s->text[wrap(s, p + k)] = d[k];
            s->updates += k > 0;
            rc = k < *len ? 6 : 0;
        }
        break;
    }
    case 31:
    case 32:
        a = select_field(s, d, p);
        k = a ? field_len(s, a) : 0;
        rc = !a ? 24 : !k ? 28 : 0;
        *len = rc ? *len : *func == 31 ? wrap(s, a + 1) : k;
        break;
    case 40:
        s->cursor = p;
        break;
    case 90:
    case 91:
        rc = transfer(d, *len, *func == 90);
        break;
    case 101:
    case 102:
        break;
    case 103:
        put32(d + 1, w->x);
        put32(d + 5, w->y + w->cy);
        put32(d + 9, w->x + w->cx);
        put32(d + 13, w->y);
        break;
    case 104:
        rc = window_status(w, toupper(d[0]) - 'A', d);
        break;
    case 106:
        if (d[1] == 1)
            snprintf(w->title, sizeof w->title, "%.*s", *len > 2 ? *len - 2 : 0, (const char *)d + 2);
        else
            w->title[0] = 0;
        break;
    default:
        rc = 301;
    }
    close_session(w);
    close_session(s);
    *pos = rc;
}

/* kernel32: named file mappings on POSIX shared memory; a handle is the descriptor plus one. */
static struct { void *view; size_t size; } views[16];

void *OpenFileMappingA(uint32_t access, int inherit, const char *name)
{
    char shm[300];
    (void)access, (void)inherit;
    snprintf(shm, sizeof shm, "/%s", name);
    int fd = shm_open(shm, O_RDONLY, 0);
    return fd < 0 ? NULL : (void *)(intptr_t)(fd + 1);
}

void *MapViewOfFile(void *handle, uint32_t access, uint32_t high, uint32_t low, size_t size)
{
    (void)access, (void)high, (void)low;
    for (int k = 0; k < 16; k++)
        if (!views[k].view) {
            void *view = mmap(NULL, size, PROT_READ, MAP_SHARED, (int)(intptr_t)handle - 1, 0);
            if (view == MAP_FAILED)
                return NULL;
            views[k].view = view;
            views[k].size = size;
            return view;
        }
    return NULL;
}

int UnmapViewOfFile(void *view)
{
    for (int k = 0; k < 16; k++)
        if (view && views[k].view == view) {
            munmap(view, views[k].size);
            views[k].view = NULL;
            return 1;
        }
    return 0;
}

int CloseHandle(void *handle)
{
    return close((int)(intptr_t)handle - 1) == 0;
}

/* user32: a frame window (QWS3270X) and its screen child (ChildClass) for each session. */
static int window_of(intptr_t handle, int *child)
{
    intptr_t d = handle - QWS_FRAME(0);
    int i = d / 0x100;
    if (d < 0 || d % 0x100 > 1 || i > 25)
        return -1;
    *child = d % 0x100;
    return running(i) ? i : -1;
}

intptr_t GetForegroundWindow(void)
{
    int child;
    qws_index *ix = open_index();
    intptr_t frame = ix ? ix->foreground : 0;
    close_index(ix);
    return frame && window_of(frame, &child) >= 0 ? frame : 0;
}

int GetClassNameA(intptr_t handle, char *name, int size)
{
    int child;
    if (window_of(handle, &child) < 0 || size <= 0)
        return 0;
    snprintf(name, size, "%s", child ? "ChildClass" : "QWS3270X");
    return strlen(name);
}

intptr_t GetWindow(intptr_t handle, uint32_t command)
{
    int child, i = window_of(handle, &child);
    return i >= 0 && !child && command == 5 ? QWS_CHILD(i) : 0;
}

int IsWindowVisible(intptr_t handle)
{
    int child, i = window_of(handle, &child);
    qws_session *s = i >= 0 ? open_session('A' + i) : NULL;
    int visible = s && s->visible;
    close_session(s);
    return visible;
}

int PostMessageA(intptr_t handle, uint32_t message, uintptr_t wparam, intptr_t lparam)
{
    int child, i = window_of(handle, &child);
    qws_session *s = i >= 0 && !child ? open_session('A' + i) : NULL;
    (void)lparam;
    if (s && message == 0x0111 && wparam == 1022)
        s->closing = 1;
    close_session(s);
    return s != NULL;
}
