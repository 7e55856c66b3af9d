/*
 * Stand-in for Windows' Gdi32.dll, for running ExcelFileUtils under Mono on Linux.
 *
 * It holds only the two calls that ExcelFile's static constructor makes: SelectObject and
 * GetTextExtentPoint32. Under Mono, Graphics.GetHdc() hands out libgdiplus' GpGraphics pointer
 * and Font.ToHfont() its GpFont pointer, so this file keeps the font selected into each such
 * "DC" and measures text with it through libgdiplus. Mono loads it for "Gdi32.dll" as
 * libGdi32.dll.so from the folder of ExcelFileUtils.dll; stubs/gdi32/Gdi32.targets builds it.
 */
#include <stddef.h>

typedef struct { float X, Y, Width, Height; } RectF;
typedef struct { int cx, cy; } SIZE;

/* libgdiplus calls; the GDI+ objects are opaque here. */
extern int GdipGetDC(void *graphics, void **hdc);
extern int GdipReleaseDC(void *graphics, void *hdc);
extern int GdipStringFormatGetGenericTypographic(void **format);
extern int GdipMeasureString(void *graphics, const unsigned short *string, int length, void *font,
                             const RectF *layoutRect, void *stringFormat, RectF *boundingBox,
                             int *codepointsFitted, int *linesFilled);

#define MAX_DCS 64
#define MAX_TEXT 1024

/* The object selected into each DC; a DC whose object is set back to NULL frees its slot. */
static struct { void *hdc; void *obj; } selected[MAX_DCS];

/* The slot of hdc, or -1 when nothing is selected into it; find_slot(NULL) gives a free slot. */
static int find_slot(void *hdc)
{
    int i;

    for (i = 0; i < MAX_DCS; i++)
        if (selected[i].hdc == hdc)
            return i;
    return -1;
}

void *SelectObject(void *hdc, void *obj)
{
    int i = find_slot(hdc);
    void *old;

    if (hdc == NULL)
        return NULL;
    if (i < 0) {
        if (obj == NULL || (i = find_slot(NULL)) < 0)
            return NULL;
        selected[i].hdc = hdc;
        selected[i].obj = NULL;
    }
    old = selected[i].obj;
    selected[i].obj = obj;
    if (obj == NULL)
        selected[i].hdc = NULL;
    return old;
}

/* Mono hands the string over as UTF-8; GDI+ takes UTF-16. Decodes at most max units. */
static int utf8_to_utf16(const unsigned char *s, unsigned short *out, int max)
{
    int n = 0;

    while (*s && n < max) {
        unsigned int c = *s++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;

        if (extra)
            c &= 0x3F >> extra;
        for (; extra > 0 && (*s & 0xC0) == 0x80; extra--)
            c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000 && n + 1 < max) {
            c -= 0x10000;
            out[n++] = (unsigned short)(0xD800 | (c >> 10));
            c = 0xDC00 | (c & 0x3FF);
        }
        out[n++] = (unsigned short)c;
    }
    return n;
}

int GetTextExtentPoint32(void *hdc, const char *text, int count, SIZE *size)
{
    static void *format;
    unsigned short wide[MAX_TEXT];
    RectF layout = { 0, 0, 0, 0 }, box = { 0, 0, 0, 0 };
    int slot = find_slot(hdc), length, status;
    void *font = slot < 0 ? NULL : selected[slot].obj;

    if (font == NULL || text == NULL || size == NULL || count < 0)
        return 0;
    if (format == NULL && GdipStringFormatGetGenericTypographic(&format) != 0)
        return 0;

    length = utf8_to_utf16((const unsigned char *)text, wide, count < MAX_TEXT ? count : MAX_TEXT);

    /* The Graphics is busy while its DC is out, and a busy Graphics refuses to measure: hand
       the DC back for the measurement and take it out again. */
    GdipReleaseDC(hdc, hdc);
    status = GdipMeasureString(hdc, wide, length, font, &layout, format, &box, NULL, NULL);
    GdipGetDC(hdc, &hdc);
    if (status != 0)
        return 0;

    size->cx = (int)box.Width;
    size->cy = (int)box.Height;
    return 1;
}
