/*
 * Stand-in for the Windows host (see ../../README.md): the emulator program that
 * Application.StartSession (-z<name>) and Start (-s<script>) launch. It reads the host's screen
 * from a file, creates the shared blocks of its session and keeps them until it is asked to
 * close (PostMessage), gets SIGTERM, or the program that started it ends.
 */
#include "qws3270.h"
#include <stdio.h>
#include <stdlib.h>
#include <ctype.h>

#ifndef QWS_DEFAULT_SCREEN
#define QWS_DEFAULT_SCREEN "stubs/qws3270/sample.screen"
#endif

static volatile sig_atomic_t stop;

static void on_term(int sig)
{
    (void)sig;
    stop = 1;
}

static int fail(const char *msg, const char *what)
{
    fprintf(stderr, "qws3270p: %s%s\n", msg, what);
    return 1;
}

static void long_name(char *dst, const char *src)
{
    memset(dst, ' ', 8);
    for (int i = 0; i < 8 && src[i]; i++)
        dst[i] = src[i];
}

/* The lines Hllapi.WriteScriptFile writes: the letter and the long name (from connect). */
static int read_script(const char *path, char *letter, char *name)
{
    char line[512];
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!strncmp(line, "hllapisessionid ", 16))
            *letter = toupper((unsigned char)line[16]);
        else if (!strncmp(line, "connect ", 8))
            long_name(name, line + 8);
    }
    fclose(f);
    return *letter >= 'A' && *letter <= 'Z';
}

/* One line a row; '|' and '[' mark the attribute of a protected and an unprotected field. */
static int load_screen(qws_session *s, const char *path)
{
    static char buf[QWS_MAXPS * 2];
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    size_t size = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    buf[size] = 0;
    int rows = 0, cols = 0;
    for (char *line = buf; *line; rows++) {
        int len = strcspn(line, "\n");
        int width = len > 0 && line[len - 1] == '\r' ? len - 1 : len;
        cols = width > cols ? width : cols;
        line += line[len] ? len + 1 : len;
    }
    if (rows == 0 || cols == 0 || rows * cols > QWS_MAXPS)
        return 0;
    s->ROWS = rows;
    s->LINELEN = cols;
    memset(s->text, ' ', sizeof s->text);
    char *line = buf;
    for (int r = 0; r < rows; r++) {
        int len = strcspn(line, "\n");
        for (int c = 0; c < len && line[c] != '\r'; c++) {
            int p = r * cols + c + 1;
            if (line[c] == '|' || line[c] == '[')
                s->attr[p] = line[c] == '|' ? 'P' : 'U';
            else
                s->text[p] = line[c];
        }
        line += line[len] ? len + 1 : len;
    }
    s->cursor = 1;
    for (int p = 1; p <= rows * cols; p++)
        if (s->attr[p] == 'U') {
            s->cursor = p % (rows * cols) + 1;
            break;
        }
    return 1;
}

/* Creates (or opens) a block of the given size, mapped for writing; NULL on failure. */
static void *create_block(const char *name, size_t size, int flags)
{
    int fd = shm_open(name, O_RDWR | O_CREAT | flags, 0666);
    void *p = MAP_FAILED;
    if (fd >= 0 && ftruncate(fd, size) == 0)
        p = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
    if (fd >= 0)
        close(fd);
    return p == MAP_FAILED ? NULL : p;
}

int main(int argc, char **argv)
{
    static qws_session screen;
    char cmd[1024] = "", letter = 0, name[8], shm[16];
    for (int i = 1; i < argc; i++)
        snprintf(cmd + strlen(cmd), sizeof cmd - strlen(cmd), "%s%s", i > 1 ? " " : "", argv[i]);
    long_name(name, "");
    if (!strncmp(cmd, "-s", 2)) {
        if (!read_script(cmd + 2, &letter, name))
            return fail("unreadable script ", cmd + 2);
    } else if (!strncmp(cmd, "-z", 2))
        long_name(name, cmd + 2);
    else
        return fail("usage: qws3270p -z<name> | -s<script>", "");
    const char *path = getenv("QWS3270_SCREEN");
    if (!path || !*path)
        path = QWS_DEFAULT_SCREEN;
    if (!load_screen(&screen, path))
        return fail("unreadable screen file ", path);

    int lock = qws_lock();
    qws_index *ix = create_block(QWS_INDEX, sizeof(qws_index), 0);
    if (!ix) {
        qws_unlock(lock);
        return fail("cannot create ", QWS_INDEX);
    }
    /* Sessions of processes that were killed are removed. */
    for (int i = 0; i < 26; i++)
        if (ix->WindowHandle[i] && !qws_alive(ix->pid[i])) {
            qws_shm_name(shm, 'A' + i);
            shm_unlink(shm);
            ix->WindowHandle[i] = 0;
        }
    if (letter && ix->WindowHandle[letter - 'A']) {
        qws_unlock(lock);
        return fail("session in use: ", (char[]){letter, 0});
    }
    for (int i = 0; !letter && i < 26; i++)
        if (!ix->WindowHandle[i])
            letter = 'A' + i;
    if (!letter) {
        qws_unlock(lock);
        return fail("no free session", "");
    }
    int i = letter - 'A';
    qws_shm_name(shm, letter);
    qws_session *s = create_block(shm, sizeof(qws_session), O_TRUNC);
    if (!s) {
        qws_unlock(lock);
        return fail("cannot create ", shm);
    }
    *s = screen;
    s->pid = getpid();
    memcpy(s->name, name, 8);
    s->visible = 1;
    s->sizing = WS_RESTORE;
    s->x = s->y = 20 * i;
    s->cx = 800;
    s->cy = 600;
    ix->pid[i] = getpid();
    ix->WindowHandle[i] = QWS_CHILD(i);
    ix->foreground = QWS_FRAME(i);
    qws_unlock(lock);

    signal(SIGTERM, on_term);
    signal(SIGINT, on_term);
    pid_t parent = getppid();
    while (!stop && !s->closing && getppid() == parent)
        usleep(50000);

    lock = qws_lock();
    ix->WindowHandle[i] = 0;
    ix->pid[i] = 0;
    if (ix->foreground == QWS_FRAME(i))
        ix->foreground = 0;
    shm_unlink(shm);
    int running = 0;
    for (int k = 0; k < 26; k++)
        running |= ix->WindowHandle[k] != 0;
    if (!running)
        shm_unlink(QWS_INDEX);
    qws_unlock(lock);
    return 0;
}
