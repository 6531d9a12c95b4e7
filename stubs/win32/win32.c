/* Stand-in for the user32.dll and gdi32.dll calls of ScreenCapture (src/ScreenShot.cs), for Mono on X11.
   The desktop is the root window of the X display named by DISPLAY; a bitmap is a libgdiplus bitmap,
   the handle that Mono's Bitmap.FromHbitmap takes. Built off Windows by win32.targets, and mapped in
   for ErrorReporter.dll by ErrorReporter.dll.config. */
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

/* libgdiplus, which has no headers here: its BitmapData has fields of its own past GDI+'s six */
typedef struct { unsigned int width, height; int stride; int format; void *scan0; uintptr_t reserved; char more[128]; } BitmapData;
typedef struct { int x, y, width, height; } Rect;
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapLockBits(void *bitmap, const Rect *rect, unsigned int flags, int format, BitmapData *data);
int GdipBitmapUnlockBits(void *bitmap, BitmapData *data);
int GdipDisposeImage(void *image);

#define PixelFormat32bppRGB 0x00022009
#define ImageLockModeWrite 2
#define SRCCOPY 0x00CC0020

/* a device context: of a window (the desktop), or in memory, holding the bitmap selected into it */
typedef struct { Window window; void *bitmap; } DC;

static Display *display(void)
{
	static Display *d;
	if (!d)
		d = XOpenDisplay(NULL);
	return d;
}

/* one colour of an X pixel, scaled to 0..255 by its mask */
static uint32_t channel(unsigned long pixel, unsigned long mask)
{
	if (!mask)
		return 0;
	for (; !(mask & 1); mask >>= 1)
		pixel >>= 1;
	return (uint32_t)((pixel & mask) * 255 / mask);
}

void *GetDesktopWindow(void)
{
	return (void *)DefaultRootWindow(display());
}

void *GetDC(void *window)
{
	DC *dc = calloc(1, sizeof *dc);
	dc->window = (Window)window;
	return dc;
}

void *ReleaseDC(void *window, DC *dc)
{
	free(dc);
	return (void *)1;
}

int GetSystemMetrics(int index)
{
	Display *d = display();
	switch (index) {
	case 0: return DisplayWidth(d, DefaultScreen(d));
	case 1: return DisplayHeight(d, DefaultScreen(d));
	default: return 0;
	}
}

void *CreateCompatibleDC(DC *dc)
{
	return calloc(1, sizeof(DC));
}

void *DeleteDC(DC *dc)
{
	free(dc);
	return (void *)1;
}

void *CreateCompatibleBitmap(DC *dc, int width, int height)
{
	void *bitmap = NULL;
	GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppRGB, NULL, &bitmap);
	return bitmap;
}

int DeleteObject(void *bitmap)
{
	return GdipDisposeImage(bitmap) == 0;
}

void *SelectObject(DC *dc, void *bitmap)
{
	void *old = dc->bitmap;
	dc->bitmap = bitmap;
	return old;
}

/* copies (SRCCOPY, the one operation that the caller uses) an area of the window of src into the
   bitmap selected in dest */
int BitBlt(DC *dest, int x, int y, int width, int height, DC *src, int srcX, int srcY, int rop)
{
	if (rop != SRCCOPY || !dest->bitmap)
		return 0;
	XImage *image = XGetImage(display(), src->window, srcX, srcY, width, height, AllPlanes, ZPixmap);
	if (!image)
		return 0;
	Rect rect = { x, y, width, height };
	BitmapData data;
	int ok = GdipBitmapLockBits(dest->bitmap, &rect, ImageLockModeWrite, PixelFormat32bppRGB, &data) == 0;
	if (ok) {
		for (int row = 0; row < height; row++) {
			uint32_t *line = (uint32_t *)((char *)data.scan0 + (long)row * data.stride);
			for (int col = 0; col < width; col++) {
				unsigned long pixel = XGetPixel(image, col, row);
				line[col] = 0xFF000000u | channel(pixel, image->red_mask) << 16
					| channel(pixel, image->green_mask) << 8 | channel(pixel, image->blue_mask);
			}
		}
		GdipBitmapUnlockBits(dest->bitmap, &data);
	}
	XDestroyImage(image);
	return ok;
}
