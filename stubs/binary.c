/*
 * Replacement for binary.dll, built as libbinary.so: decodes a binarized config ("raP", see
 * RAP-FORMAT) into config.cpp text for View. Only the two functions View calls are here.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    const unsigned char *data;
    size_t size;
    int bad;
    char *text;
    size_t length, capacity;
} Decoder;

static void put(Decoder *d, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    int n = vsnprintf(NULL, 0, format, args);
    va_end(args);
    if (d->length + n + 1 > d->capacity)
    {
        d->capacity = (d->length + n + 1) * 2;
        d->text = realloc(d->text, d->capacity);
    }
    va_start(args, format);
    vsnprintf(d->text + d->length, n + 1, format, args);
    va_end(args);
    d->length += n;
}

static void indent(Decoder *d, int level)
{
    for (int i = 0; i < level; i++)
        put(d, "    ");
}

/* Readers: each marks the decoder bad instead of reading past the end of the buffer. */
static const unsigned char *take(Decoder *d, size_t *pos, size_t n)
{
    if (d->bad || *pos + n > d->size)
    {
        d->bad = 1;
        return NULL;
    }
    *pos += n;
    return d->data + *pos - n;
}

static uint32_t u8(Decoder *d, size_t *pos)
{
    const unsigned char *p = take(d, pos, 1);
    return p ? *p : 0;
}

static uint32_t u32(Decoder *d, size_t *pos)
{
    const unsigned char *p = take(d, pos, 4);
    return p ? p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24 : 0;
}

static const char *asciiz(Decoder *d, size_t *pos)
{
    if (d->bad || *pos >= d->size || !memchr(d->data + *pos, 0, d->size - *pos))
    {
        d->bad = 1;
        return "";
    }
    const char *s = (const char *)d->data + *pos;
    *pos += strlen(s) + 1;
    return s;
}

static uint32_t compressed(Decoder *d, size_t *pos)
{
    uint32_t value = 0, byte;
    int shift = 0;
    do
    {
        byte = u8(d, pos);
        value |= (byte & 0x7f) << shift;
        shift += 7;
    } while ((byte & 0x80) && shift < 32 && !d->bad);
    return value;
}

/* Writes one scalar of the given type; returns 0 for a type that is not one. */
static int scalar(Decoder *d, size_t *pos, int type)
{
    const unsigned char *p;
    float f;
    int64_t l;
    switch (type)
    {
    case 0:
        put(d, "\"");
        for (const char *s = asciiz(d, pos); *s; s++)
            put(d, *s == '"' ? "\"\"" : "%c", *s);
        put(d, "\"");
        return 1;
    case 1:
        if ((p = take(d, pos, 4)))
        {
            memcpy(&f, p, 4);
            put(d, "%g", f);
        }
        return 1;
    case 2:
        put(d, "%d", (int32_t)u32(d, pos));
        return 1;
    case 6:
        if ((p = take(d, pos, 8)))
        {
            memcpy(&l, p, 8);
            put(d, "%lld", (long long)l);
        }
        return 1;
    }
    return 0;
}

static void array(Decoder *d, size_t *pos, int depth)
{
    uint32_t count = compressed(d, pos);
    put(d, "{");
    for (uint32_t i = 0; i < count && !d->bad; i++)
    {
        if (i > 0)
            put(d, ", ");
        int type = u8(d, pos);
        if (type == 3 && depth < 64)
            array(d, pos, depth + 1);
        else if (type == 3 || !scalar(d, pos, type))
            d->bad = 1;
    }
    put(d, "}");
}

static void body(Decoder *d, size_t pos, int level)
{
    asciiz(d, &pos); /* the inherited class, printed by the caller */
    uint32_t count = compressed(d, &pos);
    for (uint32_t i = 0; i < count && !d->bad; i++)
    {
        int kind = u8(d, &pos);
        indent(d, level);
        if (kind == 0)
        {
            const char *name = asciiz(d, &pos);
            size_t at = u32(d, &pos);
            size_t inherited = at;
            const char *base = asciiz(d, &inherited);
            if (level >= 64)
                d->bad = 1;
            put(d, *base ? "class %s : %s\n" : "class %s\n", name, base);
            indent(d, level);
            put(d, "{\n");
            body(d, at, level + 1);
            indent(d, level);
            put(d, "};\n");
        }
        else if (kind == 1)
        {
            int type = u8(d, &pos);
            put(d, "%s = ", asciiz(d, &pos));
            if (!scalar(d, &pos, type))
                d->bad = 1;
            put(d, ";\n");
        }
        else if (kind == 2 || kind == 5)
        {
            if (kind == 5)
                u32(d, &pos); /* flags */
            put(d, kind == 5 ? "%s[] += " : "%s[] = ", asciiz(d, &pos));
            array(d, &pos, 0);
            put(d, ";\n");
        }
        else if (kind == 3 || kind == 4)
            put(d, kind == 3 ? "class %s;\n" : "delete %s;\n", asciiz(d, &pos));
        else
            d->bad = 1;
    }
}

/* The last text returned, kept until SafeReleaseMemory frees it. */
static char *output;

/* Returns the text, which stays the library's until SafeReleaseMemory, or NULL with OutSize 0
   when the buffer is not a binarized config. */
char *DecodeBin(const unsigned char *Data, int binSz, int *OutSize)
{
    Decoder d = { Data, binSz > 0 ? (size_t)binSz : 0, 0, NULL, 0, 0 };
    size_t pos = 12; /* the enum list's offset */
    *OutSize = 0;
    if (d.size < 16 || memcmp(Data, "\0raP", 4) != 0)
        return NULL;
    if (u32(&d, &pos) > d.size)
        return NULL;
    put(&d, "");
    body(&d, 16, 0);
    if (d.bad)
    {
        free(d.text);
        return NULL;
    }
    *OutSize = (int)d.length;
    free(output);
    return output = d.text;
}

/* Frees the text that DecodeBin returned last. */
void SafeReleaseMemory(void)
{
    free(output);
    output = NULL;
}
