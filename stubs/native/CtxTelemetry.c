/* Stand-in for the telemetry client DLL: a context collects name/value properties, and sending it
   writes one line "domain type name=value ..." to the file named by OBROTRO_TELEMETRY_FILE, or to
   stderr. Nothing leaves this machine. Returns 0 for success and 1 for failure. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct context { char line[8192]; int sink; };

static void append(struct context *c, const uint16_t *text)
{
    size_t n = strlen(c->line);
    while (text && *text && n + 1 < sizeof c->line)
        c->line[n++] = (char)(*text++ & 0x7f);
    c->line[n] = 0;
}

int WrapperTelemetryContextCreate(const uint16_t *domain, struct context **out)
{
    *out = calloc(1, sizeof **out);
    if (!*out)
        return 1;
    append(*out, domain);
    return 0;
}

int WrapperTelemetryContextAttachSink(struct context *c)
{
    c->sink = 1;
    return 0;
}

int WrapperTelemetryContextAddProperty(struct context *c, const uint16_t *name, const uint16_t *value)
{
    static const uint16_t space[] = { ' ', 0 }, equals[] = { '=', 0 };
    append(c, space);
    append(c, name);
    append(c, equals);
    append(c, value);
    return 0;
}

static int send_line(struct context *c, const uint16_t *type)
{
    char kind[256] = "";
    size_t n = 0;
    if (!c->sink)
        return 1;
    while (type && type[n] && n + 1 < sizeof kind) {
        kind[n] = (char)(type[n] & 0x7f);
        n++;
    }
    kind[n] = 0;
    const char *path = getenv("OBROTRO_TELEMETRY_FILE");
    FILE *out = path ? fopen(path, "a") : stderr;
    if (!out)
        return 1;
    fprintf(out, "%s [%s]\n", c->line, kind);
    if (out != stderr)
        fclose(out);
    return 0;
}

int WrapperTelemetryContextSend(struct context *c, const uint16_t *type) { return send_line(c, type); }

int WrapperTelemetryContextSendSynchronously(struct context *c, const uint16_t *type) { return send_line(c, type); }

int WrapperTelemetryContextDestroy(struct context *c)
{
    free(c);
    return 0;
}
