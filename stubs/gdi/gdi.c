/* Stands in for the Windows GDI (gdi32/user32 font measuring calls) under Mono; mapped by LvConverter.dll.config. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90
#define DPI 96

/* A font: its em height in pixels, average character width (0: from the height), weight, italic,
   and the cell ascent, descent and line spacing as fractions of the em height. */
typedef struct font { struct font *next; double em, ascent, descent, spacing; int width, weight, italic; } font;
/* A DC that has a font other than the stock font selected. */
typedef struct dc { struct dc *next; void *hdc; void *font; } dc;

typedef struct { int cx, cy; } SIZE;
/* Layout as Mono marshals LvConverter.TEXTMETRIC (CharSet.Auto: one-byte chars). */
typedef struct {
    int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
        tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
    unsigned char tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar,
        tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TEXTMETRIC;

/* Arial's cell ascent, descent and line spacing over its em height (1854, 434, 2355 of 2048). */
static font stock = { 0, 16, 1854 / 2048.0, 434 / 2048.0, 2355 / 2048.0, 0, 400, 0 };
static font *fonts;
static dc *dcs;

static dc **find_dc(void *hdc) { dc **d = &dcs; while (*d && (*d)->hdc != hdc) d = &(*d)->next; return d; }
static int is_ours(void *h) { font *f = fonts; while (f && f != h) f = f->next; return h == &stock || f != 0; }

/* A handle that is not ours is a libgdiplus GpFont (Mono's Font.ToHfont); read its size, unit, style
   and family metrics from libgdiplus. */
static font measure(void *h)
{
    static void *lib;
    font f = stock;
    float size; int unit, style; void *family; unsigned short em, asc, desc, line;
    if (is_ours(h)) return *(font *)h;
    if (!lib) lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
    if (!lib) return f;
    int (*get_size)(void *, float *) = dlsym(lib, "GdipGetFontSize");
    int (*get_unit)(void *, int *) = dlsym(lib, "GdipGetFontUnit");
    int (*get_style)(void *, int *) = dlsym(lib, "GdipGetFontStyle");
    int (*get_family)(void *, void **) = dlsym(lib, "GdipGetFamily");
    int (*delete_family)(void *) = dlsym(lib, "GdipDeleteFontFamily");
    int (*get_em)(void *, int, unsigned short *) = dlsym(lib, "GdipGetEmHeight");
    int (*get_ascent)(void *, int, unsigned short *) = dlsym(lib, "GdipGetCellAscent");
    int (*get_descent)(void *, int, unsigned short *) = dlsym(lib, "GdipGetCellDescent");
    int (*get_spacing)(void *, int, unsigned short *) = dlsym(lib, "GdipGetLineSpacing");
    if (get_size(h, &size) || get_unit(h, &unit) || get_style(h, &style)) return f;
    /* GraphicsUnit: Point 3, Inch 4, Document 5, Millimeter 6; World, Display and Pixel count as pixels. */
    f.em = unit == 3 ? size * DPI / 72.0 : unit == 4 ? size * DPI : unit == 5 ? size * DPI / 300.0
         : unit == 6 ? size * DPI / 25.4 : size;
    f.weight = style & 1 ? 700 : 400;
    f.italic = (style & 2) != 0;
    if (!get_family(h, &family)) {
        if (!get_em(family, style, &em) && !get_ascent(family, style, &asc) && !get_descent(family, style, &desc)
            && !get_spacing(family, style, &line) && em) {
            f.ascent = (double)asc / em; f.descent = (double)desc / em; f.spacing = (double)line / em;
        }
        delete_family(family);
    }
    return f;
}

static font selected(void *hdc) { dc *d = *find_dc(hdc); return measure(d ? d->font : &stock); }

void *GetDC(void *hwnd) { return malloc(1); }

int ReleaseDC(void *hwnd, void *hdc)
{
    dc **d = find_dc(hdc), *e = *d;
    if (e) { *d = e->next; free(e); }
    free(hdc);
    return 1;
}

/* A negative height is the em (character) height, a positive one the cell height, 0 the stock size. */
void *CreateFont(int height, int width, int escapement, int orientation, int weight, unsigned italic,
                 unsigned underline, unsigned strikeout, unsigned charset, unsigned out_precision,
                 unsigned clip_precision, unsigned quality, unsigned pitch_and_family, const char *face)
{
    font *f = malloc(sizeof *f);
    *f = stock;
    if (height < 0) f->em = -height;
    else if (height > 0) f->em = height / (stock.ascent + stock.descent);
    f->width = width < 0 ? -width : width;
    f->weight = weight ? weight : 400;
    f->italic = italic != 0;
    f->next = fonts;
    fonts = f;
    return f;
}

int DeleteObject(void *obj)
{
    font **f = &fonts;
    while (*f && *f != obj) f = &(*f)->next;
    if (*f) { *f = ((font *)obj)->next; free(obj); }
    return 1;
}

/* Returns the object selected before (the stock font on a fresh DC); selecting the stock font forgets the DC. */
void *SelectObject(void *hdc, void *obj)
{
    dc **d = find_dc(hdc), *e = *d;
    void *previous = e ? e->font : &stock;
    if (obj == &stock) { if (e) { *d = e->next; free(e); } }
    else {
        if (!e) { e = malloc(sizeof *e); e->hdc = hdc; e->next = dcs; dcs = e; }
        e->font = obj;
    }
    return previous;
}

static int ave_width(font f) { return f.width ? f.width : (int)(f.em / 2 + 0.5); }

int GetTextExtentPoint32(void *hdc, const char *text, int count, SIZE *size)
{
    font f = selected(hdc);
    size->cx = count * ave_width(f);
    size->cy = (int)(f.em * (f.ascent + f.descent) + 0.5);
    return 1;
}

int GetTextMetrics(void *hdc, TEXTMETRIC *tm)
{
    font f = selected(hdc);
    memset(tm, 0, sizeof *tm);
    tm->tmAscent = (int)(f.em * f.ascent + 0.5);
    tm->tmDescent = (int)(f.em * f.descent + 0.5);
    tm->tmHeight = tm->tmAscent + tm->tmDescent;
    tm->tmInternalLeading = tm->tmHeight - (int)(f.em + 0.5);
    tm->tmExternalLeading = (int)(f.em * f.spacing + 0.5) - tm->tmHeight;
    if (tm->tmExternalLeading < 0) tm->tmExternalLeading = 0;
    tm->tmAveCharWidth = ave_width(f);
    tm->tmMaxCharWidth = (int)(f.em + 0.5);
    tm->tmWeight = f.weight;
    tm->tmDigitizedAspectX = tm->tmDigitizedAspectY = DPI;
    tm->tmFirstChar = 32; tm->tmLastChar = 255; tm->tmDefaultChar = 31; tm->tmBreakChar = 32;
    tm->tmItalic = f.italic;
    tm->tmPitchAndFamily = 6; /* TMPF_VECTOR | TMPF_TRUETYPE */
    return 1;
}

int GetDeviceCaps(void *hdc, int index) { return index == LOGPIXELSX || index == LOGPIXELSY ? DPI : 0; }
