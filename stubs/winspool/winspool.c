/*
 * Stand-in for the Windows spooler library winspool.Drv, for GARDETIA's CashDrawerClass
 * (src/Global/CashDrawerClass.cs) under Mono on Linux. Mono maps "winspool.Drv" to this
 * libwinspool.so through the <dllmap> in GARDETIA.exe.config (001_GARDETIA/App.config).
 *
 * Exports the entry points CashDrawerClass imports: OpenPrinterW, StartDocPrinterW,
 * StartPagePrinter, WritePrinter, EndPagePrinter, EndDocPrinter, ClosePrinter.
 * The raw bytes written to a printer are appended to the file
 *     $WINSPOOL_OUT/<printer name>.bin   (WINSPOOL_OUT defaults to /tmp/winspool)
 * ('/' in the printer name becomes '_'). Each call returns TRUE (1) on success, FALSE (0) on
 * failure (no printer name, a bad handle, or the file cannot be written).
 *
 * Mono marshals the Unicode (LPWStr) strings as UTF-16, so names arrive as 16-bit units.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define PRINTER_MAGIC 0x57535046u /* "WSPF" */

typedef struct {
    uint32_t magic;
    char path[4096]; /* file receiving this printer's bytes */
    int in_doc;
    int in_page;
} printer_t;

/* DOCINFOW: three LPWSTR fields, in the native order. */
typedef struct {
    const uint16_t *pDocName;
    const uint16_t *pOutputFile;
    const uint16_t *pDatatype;
} docinfow_t;

/* UTF-16 to UTF-8 (surrogate pairs joined); returns 0 if it does not fit. */
static int utf16_to_utf8(const uint16_t *src, char *dst, size_t cap)
{
    size_t n = 0;
    for (; *src; src++) {
        uint32_t c = *src;
        if (c >= 0xD800 && c <= 0xDBFF && src[1] >= 0xDC00 && src[1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (src[1] - 0xDC00);
            src++;
        }
        char buf[4];
        size_t len;
        if (c < 0x80) { buf[0] = (char)c; len = 1; }
        else if (c < 0x800) { buf[0] = (char)(0xC0 | (c >> 6)); buf[1] = (char)(0x80 | (c & 0x3F)); len = 2; }
        else if (c < 0x10000) {
            buf[0] = (char)(0xE0 | (c >> 12)); buf[1] = (char)(0x80 | ((c >> 6) & 0x3F));
            buf[2] = (char)(0x80 | (c & 0x3F)); len = 3;
        } else {
            buf[0] = (char)(0xF0 | (c >> 18)); buf[1] = (char)(0x80 | ((c >> 12) & 0x3F));
            buf[2] = (char)(0x80 | ((c >> 6) & 0x3F)); buf[3] = (char)(0x80 | (c & 0x3F)); len = 4;
        }
        if (n + len + 1 > cap)
            return 0;
        memcpy(dst + n, buf, len);
        n += len;
    }
    dst[n] = '\0';
    return 1;
}

/* mkdir -p */
static int make_dirs(const char *dir)
{
    char tmp[4096];
    if (snprintf(tmp, sizeof tmp, "%s", dir) >= (int)sizeof tmp)
        return 0;
    for (char *p = tmp + 1; *p; p++) {
        if (*p == '/') {
            *p = '\0';
            if (mkdir(tmp, 0777) != 0 && errno != EEXIST)
                return 0;
            *p = '/';
        }
    }
    return mkdir(tmp, 0777) == 0 || errno == EEXIST;
}

static printer_t *as_printer(intptr_t h)
{
    printer_t *p = (printer_t *)h;
    return (p && p->magic == PRINTER_MAGIC) ? p : NULL;
}

int OpenPrinterW(const uint16_t *pPrinterName, intptr_t *phPrinter, int pDefault)
{
    (void)pDefault;
    char name[1024];
    if (!phPrinter || !pPrinterName || !*pPrinterName || !utf16_to_utf8(pPrinterName, name, sizeof name))
        return 0;
    for (char *c = name; *c; c++)
        if (*c == '/')
            *c = '_';

    const char *dir = getenv("WINSPOOL_OUT");
    if (!dir || !*dir)
        dir = "/tmp/winspool";

    printer_t *p = calloc(1, sizeof *p);
    if (!p)
        return 0;
    if (snprintf(p->path, sizeof p->path, "%s/%s.bin", dir, name) >= (int)sizeof p->path || !make_dirs(dir)) {
        free(p);
        return 0;
    }
    p->magic = PRINTER_MAGIC;
    *phPrinter = (intptr_t)p;
    return 1;
}

int ClosePrinter(intptr_t hPrinter)
{
    printer_t *p = as_printer(hPrinter);
    if (!p)
        return 0;
    p->magic = 0;
    free(p);
    return 1;
}

int StartDocPrinterW(intptr_t hPrinter, int level, const docinfow_t *pDocInfo)
{
    printer_t *p = as_printer(hPrinter);
    if (!p || level != 1 || !pDocInfo || p->in_doc)
        return 0;
    p->in_doc = 1;
    return 1; /* job id: any non-zero value */
}

int EndDocPrinter(intptr_t hPrinter)
{
    printer_t *p = as_printer(hPrinter);
    if (!p || !p->in_doc)
        return 0;
    p->in_doc = p->in_page = 0;
    return 1;
}

int StartPagePrinter(intptr_t hPrinter)
{
    printer_t *p = as_printer(hPrinter);
    if (!p || !p->in_doc)
        return 0;
    p->in_page = 1;
    return 1;
}

int EndPagePrinter(intptr_t hPrinter)
{
    printer_t *p = as_printer(hPrinter);
    if (!p || !p->in_page)
        return 0;
    p->in_page = 0;
    return 1;
}

int WritePrinter(intptr_t hPrinter, const void *pBuf, int cbBuf, int *pcWritten)
{
    printer_t *p = as_printer(hPrinter);
    if (pcWritten)
        *pcWritten = 0;
    if (!p || !p->in_doc || cbBuf < 0 || (cbBuf > 0 && !pBuf))
        return 0;
    FILE *f = fopen(p->path, "ab");
    if (!f)
        return 0;
    size_t n = cbBuf > 0 ? fwrite(pBuf, 1, (size_t)cbBuf, f) : 0;
    if (fclose(f) != 0 || n != (size_t)cbBuf)
        return 0;
    if (pcWritten)
        *pcWritten = (int)n;
    return 1;
}
