/*
 * Stand-in for the four INI functions of Windows' kernel32 that LoginForm imports, so that the
 * form runs under Mono on Linux. Built as libkernel32.so beside Nexus.exe. Only what the form
 * calls is here: section and key names match without regard to case, lines are trimmed, and
 * WritePrivateProfileString only deletes a section (the form always passes a null key).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* The whole file as a string, or NULL when it can't be read. */
static char *read_file(const char *file)
{
    FILE *f = fopen(file, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc(n + 1);
    text[fread(text, 1, n, f)] = '\0';
    fclose(f);
    return text;
}

/* Trims the line [*start, *end) in place of its bounds. */
static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start)) (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1])) (*end)--;
}

static const char *line_end(const char *p)
{
    const char *e = strchr(p, '\n');
    return e ? e + 1 : p + strlen(p);
}

/* Finds section app: *head is its header line, *body the line after it, *stop the next header. */
static int find_section(const char *text, const char *app, const char **head, const char **body, const char **stop)
{
    size_t len = strlen(app);
    for (const char *p = text; *p; p = line_end(p)) {
        const char *s = p, *e = line_end(p);
        trim(&s, &e);
        if (e - s == (long)len + 2 && *s == '[' && e[-1] == ']' && strncasecmp(s + 1, app, len) == 0) {
            *head = p;
            *body = line_end(p);
            for (*stop = *body; **stop; *stop = line_end(*stop)) {
                const char *t = *stop, *te = line_end(t);
                trim(&t, &te);
                if (t < te && *t == '[') break;
            }
            return 1;
        }
    }
    return 0;
}

/* Writes the file as before + middle + after. */
static int write_file(const char *file, const char *before, size_t before_len, const char *middle, const char *after)
{
    FILE *f = fopen(file, "wb");
    if (!f) return 0;
    fwrite(before, 1, before_len, f);
    fputs(middle, f);
    fputs(after, f);
    return fclose(f) == 0;
}

int GetPrivateProfileSection(const char *app, char *buffer, int size, const char *file)
{
    char *text = read_file(file);
    const char *head, *body, *stop;
    int count = 0;
    if (text && size > 1 && find_section(text, app, &head, &body, &stop)) {
        for (const char *p = body; p < stop; p = line_end(p)) {
            const char *s = p, *e = line_end(p);
            trim(&s, &e);
            if (s == e) continue;
            if (count + (e - s) + 2 > size) break;
            memcpy(buffer + count, s, e - s);
            count += e - s;
            buffer[count++] = '\0';
        }
    }
    if (size > 0) buffer[count] = '\0';
    free(text);
    return count;
}

int GetPrivateProfileString(const char *app, const char *key, const char *def, char *buffer, int size, const char *file)
{
    char *text = read_file(file);
    const char *head, *body, *stop, *value = def, *value_end = def + strlen(def);
    if (text && find_section(text, app, &head, &body, &stop)) {
        for (const char *p = body; p < stop; p = line_end(p)) {
            const char *s = p, *e = line_end(p), *eq = memchr(p, '=', e - p);
            if (!eq) continue;
            const char *k_end = eq;
            trim(&s, &k_end);
            if (k_end - s == (long)strlen(key) && strncasecmp(s, key, k_end - s) == 0) {
                value = eq + 1;
                value_end = e;
                trim(&value, &value_end);
                break;
            }
        }
    }
    int n = value_end - value < size ? value_end - value : size - 1;
    memcpy(buffer, value, n);
    buffer[n] = '\0';
    free(text);
    return n;
}

int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
    char *text = read_file(file);
    const char *head, *body, *stop;
    int ok = 0;
    if (key == NULL && text) {
        ok = !find_section(text, app, &head, &body, &stop) || write_file(file, text, head - text, "", stop);
    }
    free(text);
    return ok;
}

int WritePrivateProfileSection(const char *app, const char *line, const char *file)
{
    char *text = read_file(file);
    const char *head, *body, *stop = "";
    size_t before = text ? strlen(text) : 0;
    if (text && find_section(text, app, &head, &body, &stop)) before = head - text;
    char *section = malloc(strlen(app) + strlen(line) + 6);
    sprintf(section, "%s[%s]\n%s\n", before && text[before - 1] != '\n' ? "\n" : "", app, line);
    int ok = write_file(file, text ? text : "", before, section, stop);
    free(section);
    free(text);
    return ok;
}
