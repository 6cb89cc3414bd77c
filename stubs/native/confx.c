/* Stand-in for Confx.dll (settings, licence calls, number and text formatting) for runs on Linux. */
/*
 * Entry names: IrisAnnual declares short names (ic, io, cNE ...), IreneAnnual the
 * readable ones; each function is written once and the other name is an alias. The hidden entry
 * (control characters) is compiled as confx_hidden_activation and renamed by build.sh with objcopy.
 *
 * Settings: one key=value file per program beside the exe (the folder this library is in):
 * <folder>/<Program>.settings, <Program> = the .exe that mono runs (mono-service's own exe skipped).
 * Licence verdicts always refuse; codes are computed from their inputs. Strings come back malloc'ed.
 */
#define _GNU_SOURCE
#include "standin.h"
#include <dlfcn.h>
#include <fcntl.h>
#include <libgen.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <time.h>

/* ---------- settings file ---------- */

static char *settings_path(void)
{
    char args[4096], name[256] = "Confx", dir[4096] = ".";
    int fd = open("/proc/self/cmdline", O_RDONLY);
    ssize_t n = fd >= 0 ? read(fd, args, sizeof args - 1) : -1;
    if (fd >= 0) close(fd);
    if (n > 0) args[n] = 0;
    for (ssize_t i = 0; i < n; i += strlen(args + i) + 1) {
        const char *a = args + i, *base = a;
        for (const char *q = a; *q; q++) if (*q == '/' || *q == '\\') base = q + 1;
        size_t len = strlen(base);
        if (i > 0 && len > 4 && strcasecmp(base + len - 4, ".exe") == 0 && strncasecmp(base, "mono-service", 12) != 0) {
            snprintf(name, sizeof name, "%.*s", (int)(len - 4), base);
            break;
        }
    }
    Dl_info info;
    char *lib = dladdr((void *)settings_path, &info) && info.dli_fname ? realpath(info.dli_fname, NULL) : NULL;
    if (lib) snprintf(dir, sizeof dir, "%s", dirname(lib));
    free(lib);
    char *path = malloc(strlen(dir) + strlen(name) + 12);
    sprintf(path, "%s/%s.settings", dir, name);
    return path;
}

/* Lines are key=value; backslash, newline, CR and '=' are written as \\ \n \r \=. */
static void put_escaped(FILE *f, const char *s)
{
    for (; *s; s++) {
        if (*s == '\\' || *s == '=') fputc('\\', f), fputc(*s, f);
        else if (*s == '\n') fputs("\\n", f);
        else if (*s == '\r') fputs("\\r", f);
        else fputc(*s, f);
    }
}

/* Unescapes line in place; returns the value part (key stays in line), NULL if no '='. */
static char *split_line(char *line)
{
    char *r = line, *w = line, *value = NULL;
    for (; *r && *r != '\n'; r++) {
        if (*r == '=' && !value) { *w++ = 0; value = w; continue; }
        if (*r == '\\' && r[1] && r[1] != '\n') {
            r++;
            *w++ = *r == 'n' ? '\n' : *r == 'r' ? '\r' : *r;
        } else
            *w++ = *r;
    }
    *w = 0;
    return value;
}

/* The value stored under key (keys compare as the registry does: ignoring ASCII case), "" when none. */
static char *setting_get(const char *key)
{
    char *path = settings_path(), *line = NULL, *result = NULL;
    size_t cap = 0;
    FILE *f = fopen(path, "r");
    while (f && !result && getline(&line, &cap, f) > 0) {
        char *value = split_line(line);
        if (value && strcasecmp(line, key) == 0) result = strdup(value);
    }
    if (f) fclose(f);
    free(line);
    free(path);
    return result ? result : strdup("");
}

/* Replaces or appends key=value: under a lock on the folder, written to a new file then renamed. */
static void setting_set(const char *key, const char *value)
{
    char *path = settings_path(), *dirbuf = strdup(path), *tmp = malloc(strlen(path) + 32);
    int dfd = open(dirname(dirbuf), O_RDONLY | O_DIRECTORY);
    if (dfd >= 0) flock(dfd, LOCK_EX);
    sprintf(tmp, "%s.%d.tmp", path, (int)getpid());
    FILE *in = fopen(path, "r"), *out = fopen(tmp, "w");
    struct stat st;
    if (in && out && fstat(fileno(in), &st) == 0) { /* the service (root) keeps the user's file theirs */
        fchmod(fileno(out), st.st_mode & 07777);
        if (fchown(fileno(out), st.st_uid, st.st_gid)) {}
    }
    char *line = NULL;
    size_t cap = 0;
    int done = 0;
    while (out && in && getline(&line, &cap, in) > 0) {
        char *v = split_line(line);
        if (!v) continue;
        if (strcasecmp(line, key) == 0) { if (done) continue; v = (char *)value; done = 1; }
        put_escaped(out, line), fputc('=', out), put_escaped(out, v), fputc('\n', out);
    }
    if (out && !done) put_escaped(out, key), fputc('=', out), put_escaped(out, value), fputc('\n', out);
    if (in) fclose(in);
    if (out && fclose(out) == 0) rename(tmp, path);
    else unlink(tmp);
    if (dfd >= 0) flock(dfd, LOCK_UN), close(dfd);
    free(line);
    free(tmp);
    free(dirbuf);
    free(path);
}

#define COMPANY_CODE_KEY "CompanyCode"

/* io / GetConfigValue: the saved setting, "" when never saved. */
EXPORT char *GetConfigValue(BSTR key)
{
    char *k = bstr_utf8(key), *v = setting_get(k);
    free(k);
    return v;
}
ALIAS(char *, io, GetConfigValue, (BSTR));

/* ip / SetConfigValue: saves the setting. */
EXPORT void SetConfigValue(BSTR key, BSTR value)
{
    char *k = bstr_utf8(key), *v = bstr_utf8(value);
    setting_set(k, v);
    free(k);
    free(v);
}
ALIAS(void, ip, SetConfigValue, (BSTR, BSTR));

/* im / StoreCompanyCode (002: ClearCache): keeps the company code, an input of the installation code. */
EXPORT void StoreCompanyCode(BSTR code)
{
    char *c = bstr_utf8(code);
    setting_set(COMPANY_CODE_KEY, c);
    free(c);
}
ALIAS(void, im, StoreCompanyCode, (BSTR));

/* ---------- licence: verdicts refuse, codes computed ---------- */

/* ig / VerifyKey (002: VerifyLicense): no key is accepted. */
EXPORT int VerifyKey(BSTR key) { (void)key; return 0; }
ALIAS(int, ig, VerifyKey, (BSTR));

/* ij / VerifyStoredKey (002: IsLicenseValid): no stored key is valid. */
EXPORT int VerifyStoredKey(void) { return 0; }
ALIAS(int, ij, VerifyStoredKey, (void));

/* ik / GetExpirationDate (002: GetLicenseExpiry): yyyy-MM-dd of yesterday, i.e. expired. */
EXPORT char *GetExpirationDate(void)
{
    time_t t = time(NULL) - 24 * 3600;
    struct tm tm;
    char *out = malloc(16);
    localtime_r(&t, &tm);
    strftime(out, 16, "%Y-%m-%d", &tm);
    return out;
}
ALIAS(char *, ik, GetExpirationDate, (void));

/* Hidden entry (002: ReadInstallId, 003: GetActivationValue): no activation is on record: "". */
EXPORT char *confx_hidden_activation(void) { return strdup(""); }

/* it / SetActivationValue (002: StoreInstallId): not recorded, so no stored value can pass a check. */
EXPORT void SetActivationValue(BSTR value) { (void)value; }
ALIAS(void, it, SetActivationValue, (BSTR));

/* ic / BuildInstallationId (002: ExtractSfidCode): a hash of (code, name). */
EXPORT char *BuildInstallationId(BSTR code, BSTR name) { return hash_bstrs("installation-id", code, name); }
ALIAS(char *, ic, BuildInstallationId, (BSTR, BSTR));

/* iq / GetInstallationCode (002: ReadKey): a hash of host, program and stored company code. */
EXPORT char *GetInstallationCode(void)
{
    char *host = host_name(), *company = setting_get(COMPANY_CODE_KEY), *prog = settings_path();
    char *both = malloc(strlen(prog) + strlen(company) + 2);
    sprintf(both, "%s|%s", basename(prog), company);
    char *r = hash_code("installation-code", host, both);
    free(host), free(company), free(prog), free(both);
    return r;
}
ALIAS(char *, iq, GetInstallationCode, (void));

/* id / GetNativeInfo (002: GetSerial): a serial computed from the host name. */
EXPORT char *GetNativeInfo(void)
{
    char *host = host_name(), *r = hash_code("serial", host, "");
    free(host);
    return r;
}
ALIAS(char *, id, GetNativeInfo, (void));

/* ie / GetNativeInfoAlt (002: GetMachineId): the host name. */
EXPORT char *GetNativeInfoAlt(void) { return host_name(); }
ALIAS(char *, ie, GetNativeInfoAlt, (void));

/* No-ops: ih RegisterValue (IrisAnnual ResetStoredKey), ii UnregisterValue (IrisAnnual StoreKey), il ResetLicense,
 * iu ReleaseLicense (IrisAnnual ResetInstall), e0KN ReleaseLibrary (IrisAnnual ResetLibrary),
 * CloseHandlerEx / XI5m (SetWindowOwner / AttachWindowHandle). */
EXPORT void RegisterValue(BSTR value) { (void)value; }
ALIAS(void, ih, RegisterValue, (BSTR));
ALIAS(void, UnregisterValue, RegisterValue, (BSTR));
ALIAS(void, ii, RegisterValue, (BSTR));
EXPORT void ResetLicense(void) {}
ALIAS(void, il, ResetLicense, (void));
ALIAS(void, ReleaseLicense, ResetLicense, (void));
ALIAS(void, iu, ResetLicense, (void));
ALIAS(void, ReleaseLibrary, ResetLicense, (void));
ALIAS(void, e0KN, ResetLicense, (void));
EXPORT void CloseHandlerEx(void *hwnd, int handle) { (void)hwnd, (void)handle; }
ALIAS(void, XI5m, CloseHandlerEx, (void *, int));

/* ---------- numbers ---------- */

/* System.Decimal as marshalled: flags (scale in bits 16-23, sign in bit 31), hi32, lo64. */
typedef struct { uint16_t reserved; uint8_t scale; uint8_t sign; uint32_t hi; uint64_t lo; } DECIMAL;
typedef unsigned __int128 u128;

/* decimals: >= 0 rounds (half away from zero) to that many; -1 keeps the scale; -2 drops trailing zeros. */
static char *format_number(u128 m, int scale, int negative, int decimals, int group)
{
    if (decimals >= 0) {
        for (; scale > decimals; scale--) m = m / 10 + (scale == decimals + 1 && m % 10 >= 5);
        for (; scale < decimals; scale++) m *= 10;
    }
    char digits[64];
    int n = 0;
    do digits[n++] = (char)('0' + (int)(m % 10)), m /= 10; while (m);
    while (n <= scale) digits[n++] = '0';
    int end = 0; /* digits[] is reversed: index 0 = last digit */
    if (decimals == -2) while (end < scale && digits[end] == '0') end++;
    char *out = malloc(128), *p = out;
    int zero = 1;
    for (int i = n - 1; i >= end; i--) zero &= digits[i] == '0';
    if (negative && !zero) *p++ = '-';
    for (int i = n - 1; i >= scale; i--) {
        *p++ = digits[i];
        if (group && i > scale && (i - scale) % 3 == 0) *p++ = ',';
    }
    if (end < scale) {
        *p++ = '.';
        for (int i = scale - 1; i >= end; i--) *p++ = digits[i];
    }
    *p = 0;
    return out;
}

static char *format_decimal(DECIMAL d, int decimals, int group)
{
    return format_number(((u128)d.hi << 64) | d.lo, d.scale, d.sign & 0x80, decimals, group);
}

/* A currency: a 64-bit integer with four implied decimals, passed by pointer (NorletiaCur). */
static char *format_currency(const int64_t *p, int decimals, int group)
{
    int64_t v = p ? *p : 0;
    u128 m = v < 0 ? (u128)(-(v + 1)) + 1 : (u128)v;
    return format_number(m, 4, v < 0, decimals, group);
}

/* N5D / ParseDecimal: "-1,234.56" -> -1234.56 ('.' decimals, ',' grouping skipped); 0 when no number. */
EXPORT DECIMAL ParseDecimal(BSTR text)
{
    DECIMAL d = { 0, 0, 0, 0, 0 };
    size_t n = bstr_len(text), i = 0;
    u128 m = 0, max = ((u128)1 << 96) - 1;
    int scale = 0, point = 0, negative = 0;
    while (i < n && (text[i] == ' ' || text[i] == '\t')) i++;
    if (i < n && (text[i] == '-' || text[i] == '+')) negative = text[i++] == '-';
    for (; i < n; i++) {
        uint16_t c = text[i];
        if (c == ',' && !point) continue;
        if (c == '.' && !point) { point = 1; continue; }
        if (c < '0' || c > '9') break;
        if (m > (max - (c - '0')) / 10 || (point && scale == 28)) {
            if (!point) m = max; /* too large: the largest decimal; too many decimals: cut */
            continue;
        }
        m = m * 10 + (c - '0');
        scale += point;
    }
    d.hi = (uint32_t)(m >> 64);
    d.lo = (uint64_t)m;
    d.scale = (uint8_t)scale;
    d.sign = negative && m ? 0x80 : 0;
    return d;
}
ALIAS(DECIMAL, N5D, ParseDecimal, (BSTR));

/* HtZ / FormatDecimal: the value as decimal.ToString() gives it invariantly ("1234.50"). */
EXPORT char *FormatDecimal(DECIMAL d) { return format_decimal(d, -1, 0); }
ALIAS(char *, HtZ, FormatDecimal, (DECIMAL));

/* qyY / FormatCurrency (002: FormatAmount): two decimals with grouping ("1,234.50"). */
EXPORT char *FormatCurrency(DECIMAL d) { return format_decimal(d, 2, 1); }
ALIAS(char *, qyY, FormatCurrency, (DECIMAL));

/* cNE / GetCursorDetails (002: CurrencyToWords): two decimals with grouping ("1,234.50"). */
EXPORT char *GetCursorDetails(const int64_t *cur) { return format_currency(cur, 2, 1); }
ALIAS(char *, cNE, GetCursorDetails, (const int64_t *));

/* bF2 / GetCursorText (002: CurrencyToText): grouping, no trailing zeros ("1,234.5", "12"). */
EXPORT char *GetCursorText(const int64_t *cur) { return format_currency(cur, -2, 1); }
ALIAS(char *, bF2, GetCursorText, (const int64_t *));

/* yhmO / GetCursorCode (002: CurrencyToLetters): the exact value, four decimals, no grouping. */
EXPORT char *GetCursorCode(const int64_t *cur) { return format_currency(cur, 4, 0); }
ALIAS(char *, yhmO, GetCursorCode, (const int64_t *));

/* yoxF / FormatInteger (both the int and the uint overload; read as int): zero-padded to
 * newsize digits, as value.ToString("D" + newsize) ("0042", "-0042"). */
EXPORT char *FormatInteger(int value, int newsize)
{
    char *out = malloc(48);
    if (newsize < 0) newsize = 0;
    if (newsize > 32) newsize = 32;
    snprintf(out, 48, value < 0 ? "-%0*lld" : "%0*lld", newsize, value < 0 ? -(long long)value : (long long)value);
    return out;
}
ALIAS(char *, yoxF, FormatInteger, (int, int));

/* ---------- text (counted in UTF-16 units, as .NET counts) ---------- */

static char *pad_text(BSTR text, int newsize, uint16_t pad, int left)
{
    size_t n = bstr_len(text), total = newsize > 0 && (size_t)newsize > n ? (size_t)newsize : n;
    uint16_t *buf = malloc((total + 1) * 2);
    for (size_t i = 0; i < total - n; i++) buf[left ? i : n + i] = pad;
    if (n) memcpy(buf + (left ? total - n : 0), text, n * 2);
    char *r = u16_to_utf8(buf, total);
    free(buf);
    return r;
}

/* HNBh / PadText (002: PadRightText): padded on the right with padChar's first char (space if none). */
EXPORT char *PadText(BSTR text, int newsize, BSTR padChar)
{
    return pad_text(text, newsize, bstr_len(padChar) ? padChar[0] : ' ', 0);
}
ALIAS(char *, HNBh, PadText, (BSTR, int, BSTR));

/* Mp4 / PadLeftText: padded on the left with '0' ("930" -> "0930"); longer text stays whole. */
EXPORT char *PadLeftText(BSTR text, int newsize) { return pad_text(text, newsize, '0', 1); }
ALIAS(char *, Mp4, PadLeftText, (BSTR, int));

/* LeftStr / TruncateText, and yYtI / FormatText (002: TruncateRightText): the first newsize
 * characters (a surrogate pair is not split); shorter text stays whole. */
EXPORT char *TruncateText(BSTR text, int newsize)
{
    size_t n = bstr_len(text), k = newsize > 0 ? (size_t)newsize : 0;
    if (k < n && k > 0 && text[k - 1] >= 0xD800 && text[k - 1] < 0xDC00) k--;
    return u16_to_utf8(text, k < n ? k : n);
}
ALIAS(char *, LeftStr, TruncateText, (BSTR, int));
ALIAS(char *, FormatText, TruncateText, (BSTR, int));
ALIAS(char *, yYtI, TruncateText, (BSTR, int));
