/* Stand-in for the notification app's client DLL behind AppReceiver. A notification ("bubble")
   is written as a line "title: text" to the file named by OBROTRO_NOTIFY_FILE, or to stderr.
   With a file, the user answers it by writing "click" or "dismiss" into <file>.answer; the
   answer is passed to the notification's callback on a thread of its own. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*clicked_fn)(intptr_t hwnd, int clicked);

struct bubble { intptr_t hwnd; clicked_fn onclick; char answer[4096]; };

static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in && *in && n + 1 < size)
        out[n++] = (char)(*in++ & 0x7f);
    out[n] = 0;
}

int IsAppReceiverInstalled(void) { return 1; }

int RegisterAppMonitor(intptr_t hwnd, intptr_t reserved1, intptr_t reserved2, const uint16_t *app)
{
    return hwnd != 0;
}

void UnRegisterAppMonitor(void) { }

static void *wait_for_answer(void *arg)
{
    struct bubble *b = arg;
    for (;;) {
        FILE *f = fopen(b->answer, "r");
        if (f) {
            char word[16] = "";
            if (fgets(word, sizeof word, f) && word[0]) {
                fclose(f);
                unlink(b->answer);
                if (b->onclick)
                    b->onclick(b->hwnd, strncmp(word, "click", 5) == 0);
                free(b);
                return NULL;
            }
            fclose(f);
        }
        usleep(200000);
    }
}

void Bubble(intptr_t hwnd, const uint16_t *title, const uint16_t *text, clicked_fn onclick)
{
    char t[512], m[2048];
    const char *path = getenv("OBROTRO_NOTIFY_FILE");
    to_utf8(title, t, sizeof t);
    to_utf8(text, m, sizeof m);
    FILE *out = path ? fopen(path, "a") : stderr;
    if (!out)
        return;
    fprintf(out, "%s: %s\n", t, m);
    if (out != stderr) {
        fclose(out);
        struct bubble *b = calloc(1, sizeof *b);
        b->hwnd = hwnd;
        b->onclick = onclick;
        snprintf(b->answer, sizeof b->answer, "%s.answer", path);
        pthread_t thread;
        pthread_create(&thread, NULL, wait_for_answer, b);
        pthread_detach(thread);
    }
}
