/*
 * Stand-in for the Win32 GDI that NativeDesktop imports from gdi32.dll, user32.dll and
 * kernel32.dll, for running SleepSense under Mono on Linux (SleepSense.exe.config maps those
 * three DLLs here). Only the functions NativeDesktop imports are present.
 *
 * What it models:
 * - Device contexts holding one selected bitmap and one selected font, a text colour, a
 *   background colour and a background mode. A new DC holds a 1x1 stock bitmap and a stock
 *   font 16 pixels high; stock objects are never deleted.
 * - Bitmaps are all 24-bit, bottom-up, rows padded to 4 bytes (B, G, R per pixel), as a
 *   DIB section is. CreateDIBSection hands the buffer's address back through its out pointer.
 * - BitBlt (SRCCOPY) and StretchBlt (SRCCOPY, nearest pixel) copy between the bitmaps selected
 *   into two DCs, clipped to both.
 * - LoadImage reads an uncompressed .bmp file (1, 4, 8, 16, 24 or 32 bits) from disk, at its
 *   own size.
 * - Fonts keep only their height. DrawText lays its characters out on one line, a fixed cell
 *   each: the font's height high and half of it wide. DT_CALCRECT only measures; otherwise each
 *   non-blank character's cell is filled in the text colour (no glyphs) and blank cells are left
 *   as they are, whatever the background mode.
 * - There are no windows and no screen: GetActiveWindow returns NULL, and GetDC gives a DC like a
 *   memory DC that ReleaseDC frees.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t BOOL;
typedef uint32_t COLORREF;

#define KIND_BITMAP 0x424d5031u
#define KIND_FONT 0x464e5431u
#define KIND_DC 0x44433031u

#define SRCCOPY 0x00CC0020u
#define DT_CALCRECT 0x400u
#define OPAQUE 2
#define LR_LOADFROMFILE 0x10u
#define LMEM_ZEROINIT 0x40
#define CLR_INVALID 0xFFFFFFFFu

typedef struct { int32_t left, top, right, bottom; } RECT;

typedef struct {
	uint32_t kind;
	int stock;
	int width, height, stride;
	uint8_t *bits;
} Bitmap;

typedef struct {
	uint32_t kind;
	int stock;
	int height;
} Font;

typedef struct {
	uint32_t kind;
	int window;
	Bitmap *bitmap;
	Font *font;
	COLORREF text, back;
	int backMode;
} Dc;

/* The BITMAP that GetObject fills. */
typedef struct {
	int32_t bmType, bmWidth, bmHeight, bmWidthBytes;
	uint16_t bmPlanes, bmBitsPixel;
	void *bmBits;
} BITMAP;

static uint8_t stockBits[4];
static Bitmap stockBitmap = { KIND_BITMAP, 1, 1, 1, 4, stockBits };
static Font stockFont = { KIND_FONT, 1, 16 };

static Bitmap *asBitmap(void *h) { return (h && ((Bitmap *)h)->kind == KIND_BITMAP) ? h : NULL; }
static Font *asFont(void *h) { return (h && ((Font *)h)->kind == KIND_FONT) ? h : NULL; }
static Dc *asDc(void *h) { return (h && ((Dc *)h)->kind == KIND_DC) ? h : NULL; }

static Bitmap *newBitmap(int width, int height)
{
	Bitmap *b;
	if (width <= 0 || height <= 0) return NULL;
	b = calloc(1, sizeof(Bitmap));
	if (!b) return NULL;
	b->kind = KIND_BITMAP;
	b->width = width;
	b->height = height;
	b->stride = ((width * 24 + 31) & ~31) / 8;
	b->bits = calloc((size_t)b->stride, (size_t)height);
	if (!b->bits) { free(b); return NULL; }
	return b;
}

/* Pixel (x, y) counted from the top-left corner. */
static uint8_t *pixelAt(Bitmap *b, int x, int y)
{
	return b->bits + (size_t)(b->height - 1 - y) * b->stride + (size_t)x * 3;
}

static void putColor(Bitmap *b, int x, int y, COLORREF c)
{
	uint8_t *p = pixelAt(b, x, y);
	p[0] = (uint8_t)(c >> 16);
	p[1] = (uint8_t)(c >> 8);
	p[2] = (uint8_t)c;
}

static Dc *newDc(int window)
{
	Dc *dc = calloc(1, sizeof(Dc));
	if (!dc) return NULL;
	dc->kind = KIND_DC;
	dc->window = window;
	dc->bitmap = &stockBitmap;
	dc->font = &stockFont;
	dc->text = 0x000000;
	dc->back = 0xFFFFFF;
	dc->backMode = OPAQUE;
	return dc;
}

/* ---- kernel32 ---- */

void *LocalAlloc(int32_t flags, int32_t size)
{
	return (flags & LMEM_ZEROINIT) ? calloc(1, (size_t)size) : malloc((size_t)size);
}

void *LocalFree(void *mem)
{
	free(mem);
	return NULL;
}

/* ---- user32 ---- */

void *GetActiveWindow(void) { return NULL; }

void *GetDC(void *hwnd)
{
	(void)hwnd;
	return newDc(1);
}

int32_t ReleaseDC(void *hwnd, void *hdc)
{
	Dc *dc = asDc(hdc);
	(void)hwnd;
	if (!dc || !dc->window) return 0;
	dc->kind = 0;
	free(dc);
	return 1;
}

/* ---- gdi32: DCs and objects ---- */

void *CreateCompatibleDC(void *hdc)
{
	(void)hdc;
	return newDc(0);
}

BOOL DeleteDC(void *hdc)
{
	Dc *dc = asDc(hdc);
	if (!dc) return 0;
	dc->kind = 0;
	free(dc);
	return 1;
}

void *SelectObject(void *hdc, void *obj)
{
	Dc *dc = asDc(hdc);
	void *previous;
	if (!dc) return NULL;
	if (asBitmap(obj)) {
		previous = dc->bitmap;
		dc->bitmap = obj;
		return previous;
	}
	if (asFont(obj)) {
		previous = dc->font;
		dc->font = obj;
		return previous;
	}
	return NULL;
}

BOOL DeleteObject(void *obj)
{
	Bitmap *b = asBitmap(obj);
	Font *f = asFont(obj);
	if (b) {
		if (b->stock) return 1;
		b->kind = 0;
		free(b->bits);
		free(b);
		return 1;
	}
	if (f) {
		if (f->stock) return 1;
		f->kind = 0;
		free(f);
		return 1;
	}
	return 0;
}

/* Fills a BITMAP for a bitmap handle, copying no more than size bytes. */
int32_t GetObjectW(void *obj, int32_t size, void *out)
{
	Bitmap *b = asBitmap(obj);
	BITMAP info;
	if (!b) return 0;
	if (!out) return (int32_t)sizeof(BITMAP);
	memset(&info, 0, sizeof info);
	info.bmWidth = b->width;
	info.bmHeight = b->height;
	info.bmWidthBytes = b->stride;
	info.bmPlanes = 1;
	info.bmBitsPixel = 24;
	info.bmBits = b->bits;
	if (size > (int32_t)sizeof info) size = (int32_t)sizeof info;
	if (size < 0) size = 0;
	memcpy(out, &info, (size_t)size);
	return size;
}

/* ---- gdi32: bitmaps ---- */

/* Reads the BITMAPINFOHEADER: only 24-bit bottom-up, uncompressed is made. */
void *CreateDIBSection(void *hdc, const uint8_t *info, uint32_t usage, void **bits, void *section, uint32_t offset)
{
	int32_t width, height;
	uint16_t bitCount;
	uint32_t compression;
	Bitmap *b;
	(void)hdc; (void)usage; (void)section; (void)offset;
	if (bits) *bits = NULL;
	if (!info) return NULL;
	memcpy(&width, info + 4, 4);
	memcpy(&height, info + 8, 4);
	memcpy(&bitCount, info + 14, 2);
	memcpy(&compression, info + 16, 4);
	if (bitCount != 24 || compression != 0) return NULL;
	b = newBitmap(width, height);
	if (b && bits) *bits = b->bits;
	return b;
}

void *CreateCompatibleBitmap(void *hdc, int32_t width, int32_t height)
{
	(void)hdc;
	return newBitmap(width, height);
}

/* Copies with nearest-pixel scaling from the source rectangle to the destination one. */
static BOOL blit(void *hdcDest, int x, int y, int width, int height, void *hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, uint32_t rop)
{
	Dc *dst = asDc(hdcDest), *src = asDc(hdcSrc);
	Bitmap *to, *from;
	int i, j, sx, sy;
	if (!dst || !src) return 0;
	if (rop != SRCCOPY || width <= 0 || height <= 0 || wSrc <= 0 || hSrc <= 0) return 0;
	to = dst->bitmap;
	from = src->bitmap;
	for (j = 0; j < height; j++) {
		if (y + j < 0 || y + j >= to->height) continue;
		sy = ySrc + (int)((int64_t)j * hSrc / height);
		if (sy < 0 || sy >= from->height) continue;
		for (i = 0; i < width; i++) {
			if (x + i < 0 || x + i >= to->width) continue;
			sx = xSrc + (int)((int64_t)i * wSrc / width);
			if (sx < 0 || sx >= from->width) continue;
			memmove(pixelAt(to, x + i, y + j), pixelAt(from, sx, sy), 3);
		}
	}
	return 1;
}

BOOL BitBlt(void *hdcDest, int32_t x, int32_t y, int32_t width, int32_t height, void *hdcSrc, int32_t xSrc, int32_t ySrc, uint32_t rop)
{
	return blit(hdcDest, x, y, width, height, hdcSrc, xSrc, ySrc, width, height, rop);
}

BOOL StretchBlt(void *hdcDest, int32_t x, int32_t y, int32_t width, int32_t height, void *hdcSrc, int32_t xSrc, int32_t ySrc, int32_t wSrc, int32_t hSrc, uint32_t rop)
{
	return blit(hdcDest, x, y, width, height, hdcSrc, xSrc, ySrc, wSrc, hSrc, rop);
}

/* ---- user32: LoadImage of a .bmp file ---- */

static uint32_t le32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static uint16_t le16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }

/* UTF-16 path to UTF-8. */
static char *pathFromWide(const uint16_t *name)
{
	size_t n = 0, k = 0;
	char *out;
	while (name[n]) n++;
	out = malloc(n * 3 + 1);
	if (!out) return NULL;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = name[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && name[i + 1] >= 0xDC00 && name[i + 1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (name[i + 1] - 0xDC00);
			i++;
		}
		if (c < 0x80) out[k++] = (char)c;
		else if (c < 0x800) { out[k++] = (char)(0xC0 | c >> 6); out[k++] = (char)(0x80 | (c & 63)); }
		else if (c < 0x10000) { out[k++] = (char)(0xE0 | c >> 12); out[k++] = (char)(0x80 | (c >> 6 & 63)); out[k++] = (char)(0x80 | (c & 63)); }
		else { out[k++] = (char)(0xF0 | c >> 18); out[k++] = (char)(0x80 | (c >> 12 & 63)); out[k++] = (char)(0x80 | (c >> 6 & 63)); out[k++] = (char)(0x80 | (c & 63)); }
	}
	out[k] = 0;
	return out;
}

static uint8_t *readFile(const char *path, long *size)
{
	FILE *f = fopen(path, "rb");
	uint8_t *data;
	if (!f) return NULL;
	fseek(f, 0, SEEK_END);
	*size = ftell(f);
	fseek(f, 0, SEEK_SET);
	data = *size > 0 ? malloc((size_t)*size) : NULL;
	if (data && fread(data, 1, (size_t)*size, f) != (size_t)*size) { free(data); data = NULL; }
	fclose(f);
	return data;
}

/* Decodes an uncompressed BMP (BI_RGB) into a new 24-bit bitmap. */
static Bitmap *decodeBmp(const uint8_t *data, long size)
{
	uint32_t offBits, headerSize, colors;
	int32_t width, height;
	int bitCount, topDown, stride, x, y;
	const uint8_t *palette;
	Bitmap *b;
	if (size < 54 || data[0] != 'B' || data[1] != 'M') return NULL;
	offBits = le32(data + 10);
	headerSize = le32(data + 14);
	if (headerSize < 40 || 14 + (long)headerSize > size) return NULL;
	width = (int32_t)le32(data + 18);
	height = (int32_t)le32(data + 22);
	bitCount = le16(data + 28);
	if (le32(data + 30) != 0) return NULL;
	colors = le32(data + 46);
	if (colors == 0 && bitCount <= 8) colors = 1u << bitCount;
	palette = data + 14 + headerSize;
	if (bitCount <= 8 && palette + colors * 4 > data + size) return NULL;
	topDown = height < 0;
	if (topDown) height = -height;
	stride = ((width * bitCount + 31) & ~31) / 8;
	if (width <= 0 || height <= 0 || (long)offBits + (long)stride * height > size) return NULL;
	if (bitCount != 1 && bitCount != 4 && bitCount != 8 && bitCount != 16 && bitCount != 24 && bitCount != 32) return NULL;
	b = newBitmap(width, height);
	if (!b) return NULL;
	for (y = 0; y < height; y++) {
		const uint8_t *row = data + offBits + (size_t)(topDown ? y : height - 1 - y) * stride;
		for (x = 0; x < width; x++) {
			uint8_t *p = pixelAt(b, x, y);
			uint32_t index;
			switch (bitCount) {
			case 24: case 32:
				memcpy(p, row + x * (bitCount / 8), 3);
				break;
			case 16:
				index = le16(row + x * 2);
				p[0] = (uint8_t)((index & 31) * 255 / 31);
				p[1] = (uint8_t)((index >> 5 & 31) * 255 / 31);
				p[2] = (uint8_t)((index >> 10 & 31) * 255 / 31);
				break;
			default:
				index = (row[x * bitCount / 8] >> (8 - bitCount - (x * bitCount % 8))) & ((1u << bitCount) - 1);
				if (index < colors) memcpy(p, palette + index * 4, 3);
				break;
			}
		}
	}
	return b;
}

/* Only a bitmap loaded from a file (IMAGE_BITMAP, LR_LOADFROMFILE), at its own size: cx and cy
   are not read (NativeDesktop.LoadBitmapFile passes 0, 0). */
void *LoadImageW(void *instance, const uint16_t *name, uint32_t type, int32_t cx, int32_t cy, uint32_t flags)
{
	char *path;
	uint8_t *data;
	long size = 0;
	Bitmap *b;
	(void)instance; (void)cx; (void)cy;
	if (type != 0 || !(flags & LR_LOADFROMFILE) || !name) return NULL;
	path = pathFromWide(name);
	data = path ? readFile(path, &size) : NULL;
	free(path);
	if (!data) return NULL;
	b = decodeBmp(data, size);
	free(data);
	return b;
}

/* ---- gdi32 and user32: text ---- */

/* Keeps lfHeight, the first field of the LOGFONTW; 0 takes the stock height. */
void *CreateFontIndirectW(const int32_t *logFont)
{
	Font *f;
	if (!logFont) return NULL;
	f = calloc(1, sizeof(Font));
	if (!f) return NULL;
	f->kind = KIND_FONT;
	f->height = logFont[0] < 0 ? -logFont[0] : logFont[0];
	if (f->height == 0) f->height = stockFont.height;
	return f;
}

COLORREF SetTextColor(void *hdc, COLORREF color)
{
	Dc *dc = asDc(hdc);
	COLORREF previous;
	if (!dc) return CLR_INVALID;
	previous = dc->text;
	dc->text = color & 0xFFFFFF;
	return previous;
}

COLORREF SetBkColor(void *hdc, COLORREF color)
{
	Dc *dc = asDc(hdc);
	COLORREF previous;
	if (!dc) return CLR_INVALID;
	previous = dc->back;
	dc->back = color & 0xFFFFFF;
	return previous;
}

int32_t SetBkMode(void *hdc, int32_t mode)
{
	Dc *dc = asDc(hdc);
	int previous;
	if (!dc || (mode != 1 && mode != OPAQUE)) return 0;
	previous = dc->backMode;
	dc->backMode = mode;
	return previous;
}

/* Fills one cell, clipped to the rectangle and the bitmap. */
static void fillCell(Bitmap *b, const RECT *clip, int left, int top, int width, int height, COLORREF color)
{
	int x, y;
	for (y = top; y < top + height; y++) {
		if (y < clip->top || y >= clip->bottom || y < 0 || y >= b->height) continue;
		for (x = left; x < left + width; x++) {
			if (x < clip->left || x >= clip->right || x < 0 || x >= b->width) continue;
			putColor(b, x, y, color);
		}
	}
}

int32_t DrawTextW(void *hdc, const uint16_t *text, int32_t length, RECT *rect, uint32_t format)
{
	Dc *dc = asDc(hdc);
	int cellHeight, cellWidth, i;
	if (!dc || !rect || !text) return 0;
	cellHeight = dc->font->height;
	cellWidth = cellHeight / 2 > 0 ? cellHeight / 2 : 1;
	if (format & DT_CALCRECT) {
		rect->right = rect->left + length * cellWidth;
		rect->bottom = rect->top + (length > 0 ? cellHeight : 0);
	} else {
		for (i = 0; i < length; i++)
			if (text[i] != ' ' && text[i] != '\t')
				fillCell(dc->bitmap, rect, rect->left + i * cellWidth, rect->top, cellWidth, cellHeight, dc->text);
	}
	return length > 0 ? cellHeight : 0;
}
