/* Stand-in helpers shared by the Linux stand-ins for Confx.dll and CFXSU.dll (runs on Linux only). */
#ifndef STANDIN_H
#define STANDIN_H

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* A BSTR as Mono passes it on Linux: UTF-16 units, the byte length in the 4 bytes before them. */
typedef const uint16_t *BSTR;

#define EXPORT __attribute__((visibility("default")))
/* A second exported name for the same function (the other program's entry name). */
#define ALIAS(ret, name, target, params) EXPORT ret name params __attribute__((alias(#target)))

static size_t bstr_len(BSTR s) { return s ? ((const uint32_t *)s)[-1] / 2 : 0; }

/* UTF-16 units -> malloc'ed UTF-8 (a lone surrogate becomes U+FFFD). */
static char *u16_to_utf8(const uint16_t *s, size_t n)
{
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c < 0xE000)
            c = 0xFFFD;
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 63)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 63)); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
    }
    *p = 0;
    return out;
}

static char *bstr_utf8(BSTR s) { return u16_to_utf8(s, bstr_len(s)); }

static char *host_name(void)
{
    char h[256] = "";
    gethostname(h, sizeof h - 1);
    return strdup(h);
}

/* A code computed from its inputs: FNV-1a 64 over "tag|a|b", shown as XXXX-XXXX-XXXX-XXXX. */
static char *hash_code(const char *tag, const char *a, const char *b)
{
    uint64_t h = 14695981039346656037ULL;
    const char *parts[3] = { tag, a ? a : "", b ? b : "" };
    for (int k = 0; k < 3; k++) {
        for (const unsigned char *q = (const unsigned char *)parts[k]; *q; q++) h = (h ^ *q) * 1099511628211ULL;
        h = (h ^ '|') * 1099511628211ULL;
    }
    char *out = malloc(20);
    snprintf(out, 20, "%04X-%04X-%04X-%04X", (unsigned)(h >> 48), (unsigned)(h >> 32 & 0xFFFF),
             (unsigned)(h >> 16 & 0xFFFF), (unsigned)(h & 0xFFFF));
    return out;
}

/* The same, the inputs given as BSTRs. */
static char *hash_bstrs(const char *tag, BSTR a, BSTR b)
{
    char *x = bstr_utf8(a), *y = bstr_utf8(b), *r = hash_code(tag, x, y);
    free(x);
    free(y);
    return r;
}

#endif
