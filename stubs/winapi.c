/*
 * Stand-in for the Windows host under Mono on Linux; not part of the program.
 *
 * Windows and the USB caller ID box are missing on these machines, so this one source is built
 * into the libraries that Mono looks up for the program's DllImports (libuser32.so,
 * libkernel32.so, libshcore.so, libdwmapi.so, libsetupapi.so, libhid.so, libole32.so).
 *
 * - The window functions succeed and do nothing; RegisterWindowMessage gives a message number.
 * - ExitProcess, and TerminateProcess of the current process, end the process with the code.
 * - CoCreateInstance gives a bare object that answers only IUnknown.
 * - SetupAPI, HID and CreateFileW present the devices listed in the text file named by the
 *   environment variable ARAYAN_CIHAZLAR, one device a line, fields separated by ';':
 *       path;vendor id;product id;bcd;serial;product string;string 5
 *   (ids and bcd in hex; an empty string field cannot be read). The file is read afresh at
 *   each enumeration and each open, so editing it plugs and unplugs devices.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef int BOOL;
typedef uint16_t WCHAR;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;

/* ------------------------------------------------------------------ user32, shcore, dwmapi */

int RegisterWindowMessage(const char *ad)
{
    /* Same name, same number, in the 0xC000-0xFFFF range of registered messages. */
    uint32_t h = 5381;
    for (; ad && *ad; ad++) h = h * 33 + (unsigned char)*ad;
    return 0xC000 + (int)(h % 0x4000);
}
BOOL PostMessage(void *h, int m, void *w, void *l) { return 1; }
void *SendMessage(void *h, int m, void *w, void *l) { return 0; }
BOOL SetForegroundWindow(void *h) { return 1; }
BOOL ShowWindow(void *h, int k) { return 1; }
BOOL IsIconic(void *h) { return 0; }
BOOL AllowSetForegroundWindow(int p) { return 1; }
void *GetForegroundWindow(void) { return 0; }
uint32_t GetWindowThreadProcessId(void *h, void *pid) { return 0; }
BOOL AttachThreadInput(uint32_t a, uint32_t b, BOOL bagla) { return 1; }
BOOL BringWindowToTop(void *h) { return 1; }
BOOL FlashWindowEx(void *f) { return 1; }
BOOL SetProcessDPIAware(void) { return 1; }
void *MonitorFromWindow(void *h, int bayrak) { return 0; }
BOOL GetMonitorInfo(void *h, void *bilgi) { return 0; }
BOOL ReleaseCapture(void) { return 1; }
BOOL DestroyIcon(void *h) { return 1; }
int SetProcessDpiAwareness(int d) { return 0; }
int DwmSetWindowAttribute(void *h, int n, void *d, int boy) { return 0; }

/* ------------------------------------------------------------------ kernel32 */

#define KENDI_SURECI ((void *)(intptr_t)-1)
#define GECERSIZ ((void *)(intptr_t)-1)

uint32_t GetCurrentThreadId(void) { return (uint32_t)getpid(); }
void *GetCurrentProcess(void) { return KENDI_SURECI; }
void ExitProcess(uint32_t kod) { _exit((int)kod); }
BOOL TerminateProcess(void *h, uint32_t kod)
{
    if (h != KENDI_SURECI) return 0;
    _exit((int)kod);
}

/* ------------------------------------------------------------------ device list */

#define YOL 512
#define DIZE 128
#define EN_COK 32

typedef struct {
    uint32_t isaret;
    char yol[YOL];
    uint16_t vid, pid, bcd;
    char seri[DIZE], urun[DIZE], dize5[DIZE];
} Aygit;

typedef struct { int n; Aygit a[EN_COK]; } Liste;

#define ISARET 0x43494431u

static void alan(char **p, char *hedef, size_t boy)
{
    char *s = *p, *son = strchr(s, ';');
    size_t n = son ? (size_t)(son - s) : strcspn(s, "\r\n");
    if (n >= boy) n = boy - 1;
    memcpy(hedef, s, n);
    hedef[n] = 0;
    *p = son ? son + 1 : s + strlen(s);
}

static void oku(Liste *l)
{
    char satir[1024], tmp[16];
    const char *ad = getenv("ARAYAN_CIHAZLAR");
    FILE *f = ad ? fopen(ad, "r") : NULL;
    l->n = 0;
    if (!f) return;
    while (l->n < EN_COK && fgets(satir, sizeof satir, f)) {
        char *p = satir;
        Aygit *a = &l->a[l->n];
        if (satir[0] == '#' || satir[0] == '\n' || satir[0] == '\r' || satir[0] == 0) continue;
        memset(a, 0, sizeof *a);
        a->isaret = ISARET;
        alan(&p, a->yol, sizeof a->yol);
        alan(&p, tmp, sizeof tmp); a->vid = (uint16_t)strtoul(tmp, NULL, 16);
        alan(&p, tmp, sizeof tmp); a->pid = (uint16_t)strtoul(tmp, NULL, 16);
        alan(&p, tmp, sizeof tmp); a->bcd = (uint16_t)strtoul(tmp, NULL, 16);
        alan(&p, a->seri, sizeof a->seri);
        alan(&p, a->urun, sizeof a->urun);
        alan(&p, a->dize5, sizeof a->dize5);
        if (a->yol[0]) l->n++;
    }
    fclose(f);
}

static BOOL genis(const char *s, WCHAR *t, int bayt, int bossaHata)
{
    size_t n = strlen(s);
    if (bossaHata && n == 0) return 0;
    if ((int)((n + 1) * 2) > bayt) return 0;
    for (size_t i = 0; i <= n; i++) t[i] = (unsigned char)s[i];
    return 1;
}

/* ------------------------------------------------------------------ kernel32: files */

void *CreateFileW(const WCHAR *ad, uint32_t erisim, uint32_t paylasim, void *g, uint32_t acilis, uint32_t bayrak, void *sablon)
{
    char yol[YOL];
    Liste l;
    int i = 0;
    for (; ad && ad[i] && i < YOL - 1; i++) yol[i] = (char)ad[i];
    yol[i] = 0;
    oku(&l);
    for (i = 0; i < l.n; i++) {
        if (strcasecmp(l.a[i].yol, yol) == 0) {
            Aygit *a = malloc(sizeof *a);
            *a = l.a[i];
            return a;
        }
    }
    return GECERSIZ;
}

BOOL CloseHandle(void *h)
{
    Aygit *a = h;
    if (!a || h == GECERSIZ || a->isaret != ISARET) return 0;
    a->isaret = 0;
    free(a);
    return 1;
}

/* ------------------------------------------------------------------ setupapi */

typedef struct { uint32_t cbSize; GUID g; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;

void *SetupDiGetClassDevsW(const GUID *g, const WCHAR *sayici, void *pencere, uint32_t bayrak)
{
    Liste *l = malloc(sizeof *l);
    oku(l);
    return l;
}

BOOL SetupDiEnumDeviceInterfaces(void *set, void *aygit, const GUID *g, uint32_t i, SP_DEVICE_INTERFACE_DATA *d)
{
    Liste *l = set;
    if (!l || (int)i >= l->n) return 0;
    d->g = *g;
    d->Flags = 1;
    d->Reserved = i;
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetailW(void *set, SP_DEVICE_INTERFACE_DATA *d, void *ayrinti, uint32_t boy, uint32_t *gerek, void *aygit)
{
    Liste *l = set;
    if (!l || (int)d->Reserved >= l->n) return 0;
    const char *yol = l->a[d->Reserved].yol;
    uint32_t n = 4 + (uint32_t)(strlen(yol) + 1) * 2;
    if (gerek) *gerek = n;
    if (!ayrinti || boy < n) return 0;
    return genis(yol, (WCHAR *)((char *)ayrinti + 4), (int)(boy - 4), 0);
}

BOOL SetupDiDestroyDeviceInfoList(void *set) { free(set); return 1; }

/* ------------------------------------------------------------------ hid */

typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;

void HidD_GetHidGuid(GUID *g)
{
    static const GUID hid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    *g = hid;
}

BOOL HidD_GetAttributes(void *h, HIDD_ATTRIBUTES *a)
{
    Aygit *d = h;
    if (!d || h == GECERSIZ || d->isaret != ISARET) return 0;
    a->VendorID = d->vid;
    a->ProductID = d->pid;
    a->VersionNumber = d->bcd;
    return 1;
}

static BOOL dize(void *h, int hangi, WCHAR *t, int bayt)
{
    Aygit *d = h;
    if (!d || h == GECERSIZ || d->isaret != ISARET) return 0;
    return genis(hangi == 0 ? d->urun : hangi == 1 ? d->seri : d->dize5, t, bayt, 1);
}

BOOL HidD_GetProductString(void *h, WCHAR *t, int bayt) { return dize(h, 0, t, bayt); }
BOOL HidD_GetSerialNumberString(void *h, WCHAR *t, int bayt) { return dize(h, 1, t, bayt); }
BOOL HidD_GetIndexedString(void *h, int indeks, WCHAR *t, int bayt) { return indeks == 5 && dize(h, 2, t, bayt); }

/* ------------------------------------------------------------------ ole32 */

typedef struct Nesne Nesne;
typedef struct {
    int32_t (*QueryInterface)(Nesne *, const GUID *, void **);
    uint32_t (*AddRef)(Nesne *);
    uint32_t (*Release)(Nesne *);
} NesneVt;
struct Nesne { const NesneVt *vt; uint32_t sayi; };

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

static uint32_t nesneEkle(Nesne *n) { return ++n->sayi; }
static uint32_t nesneBirak(Nesne *n)
{
    uint32_t s = --n->sayi;
    if (s == 0) free(n);
    return s;
}
static int32_t nesneSor(Nesne *n, const GUID *iid, void **p)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) == 0) { nesneEkle(n); *p = n; return 0; }
    *p = NULL;
    return (int32_t)0x80004002; /* E_NOINTERFACE */
}
static const NesneVt nesneVt = { nesneSor, nesneEkle, nesneBirak };

int32_t CoCreateInstance(const GUID *clsid, void *dis, uint32_t baglam, const GUID *iid, void **p)
{
    Nesne *n = malloc(sizeof *n);
    n->vt = &nesneVt;
    n->sayi = 1;
    int32_t hr = nesneSor(n, iid, p);
    nesneBirak(n);
    return hr;
}
