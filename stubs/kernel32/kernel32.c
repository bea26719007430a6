/*
 * Stand-in for Windows' kernel32 INI calls, built as libkernel32.so so that the DllImport
 * "kernel32" of OPHelper finds it under Mono. Only WritePrivateProfileString and
 * GetPrivateProfileString, with Windows' behaviour: [section] headers and key=value lines,
 * section and key matched without regard to case; a write creates the file, section or key as
 * needed, or replaces the value (a NULL value deletes the key); a read copies the value, or the
 * default when the key is absent, into the buffer (at most size - 1 bytes, NUL-terminated) and
 * returns the number copied. Strings arrive as UTF-8.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* The whole file as a NUL-terminated string; an empty one when the file doesn't exist. */
static char *read_all(const char *path)
{
    FILE *f = fopen(path, "rb");
    char *text;
    long len = 0;
    if (f && fseek(f, 0, SEEK_END) == 0)
        len = ftell(f);
    text = calloc(1, len + 1);
    if (f) {
        fseek(f, 0, SEEK_SET);
        len = (long)fread(text, 1, len, f);
        text[len] = 0;
        fclose(f);
    }
    return text;
}

/* Skips leading blanks; *len is cut to the line without its trailing blanks and newline. */
static const char *trim(const char *s, size_t *len)
{
    while (*len > 0 && isspace((unsigned char)*s)) { s++; (*len)--; }
    while (*len > 0 && isspace((unsigned char)s[*len - 1])) (*len)--;
    return s;
}

static int same(const char *s, size_t len, const char *name)
{
    return strlen(name) == len && strncasecmp(s, name, len) == 0;
}

/* Whether the line is a [section] header; if so, *in becomes whether it is that section. */
static int header(const char *line, size_t len, const char *section, int *in)
{
    const char *s = trim(line, &len);
    if (len < 2 || s[0] != '[' || s[len - 1] != ']')
        return 0;
    len -= 2;
    s = trim(s + 1, &len);
    *in = same(s, len, section);
    return 1;
}

/* The value of the line when its key is key, else NULL; *len becomes the value's length. */
static const char *key_value(const char *line, size_t *len, const char *key)
{
    const char *eq = memchr(line, '=', *len);
    size_t klen, vlen;
    const char *k;
    if (!eq)
        return NULL;
    klen = eq - line;
    k = trim(line, &klen);
    if (!same(k, klen, key))
        return NULL;
    vlen = *len - (eq + 1 - line);
    eq = trim(eq + 1, &vlen);
    *len = vlen;
    return eq;
}

static size_t line_length(const char *line)
{
    const char *end = strchr(line, '\n');
    return end ? (size_t)(end - line + 1) : strlen(line);
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_all(path), *out = NULL, *line;
    size_t outlen = 0, len, vlen;
    int in = 0, done = 0;
    FILE *mem = open_memstream(&out, &outlen);
    FILE *f;
    for (line = text; *line; line += len) {
        int was = in;
        vlen = len = line_length(line);
        if (header(line, len, section, &in)) {
            if (was && !done && value) {
                /* the key was not in its section: add it at the section's end */
                fprintf(mem, "%s=%s\n", key, value);
                done = 1;
            }
        } else if (in && !done && key_value(line, &vlen, key)) {
            if (value)
                fprintf(mem, "%s=%s\n", key, value);
            done = 1;
            continue;
        }
        fwrite(line, 1, len, mem);
        if (line[len - 1] != '\n')
            fputc('\n', mem);
    }
    if (!done && value) {
        if (!in)
            fprintf(mem, "[%s]\n", section);
        fprintf(mem, "%s=%s\n", key, value);
    }
    fclose(mem);
    free(text);
    f = fopen(path, "wb");
    if (f) {
        fwrite(out, 1, outlen, f);
        fclose(f);
    }
    free(out);
    return f != NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char *text = read_all(path), *line;
    const char *value = def ? def : "";
    size_t len, n = strlen(value);
    int in = 0;
    for (line = text; *line; line += len) {
        const char *v;
        size_t vlen = len = line_length(line);
        if (header(line, len, section, &in))
            continue;
        if (in && (v = key_value(line, &vlen, key))) {
            value = v;
            n = vlen;
            break;
        }
    }
    if (size <= 0) {
        free(text);
        return 0;
    }
    if (n > (size_t)size - 1) {
        n = size - 1;
        while (n > 0 && ((unsigned char)value[n] & 0xC0) == 0x80)
            n--; /* don't split a UTF-8 character */
    }
    memcpy(ret, value, n);
    ret[n] = 0;
    free(text);
    return (int)n;
}
