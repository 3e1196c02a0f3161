/*
 * Stand-in for the functions of Windows' shell32, user32 and gdi32 that SISCom calls,
 * built into libwin32.so beside SISCom.dll, whose SISCom.dll.config routes those DLLs here.
 * Under Mono an HICON or an HDC is a libgdiplus object: SHGetFileInfo gives a blank 16x16
 * bitmap as a file type's icon; the desktop is an off-screen bitmap, whose graphics
 * GetWindowDC gives and ReleaseDC deletes, and from which BitBlt copies. SHFileOperation
 * deletes files, or with FOF_ALLOWUNDO moves them to the freedesktop trash ($XDG_DATA_HOME/Trash).
 */
#include <ctype.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipGetImageGraphicsContext(void *image, void **graphics);
int GdipDeleteGraphics(void *graphics);
int GdipDrawImageRectRectI(void *graphics, void *image, int dstx, int dsty, int dstwidth, int dstheight,
	int srcx, int srcy, int srcwidth, int srcheight, int srcunit, void *attributes, void *callback, void *data);

#define PixelFormat32bppARGB 0x26200A
#define UnitPixel 2
#define SHGFI_ICON 0x100
#define FO_DELETE 3
#define FOF_ALLOWUNDO 0x40

typedef struct {
	void *hIcon;
	/* the rest is not filled */
} SHFILEINFO;

typedef struct {
	void *hwnd;
	uint32_t wFunc;
	const uint16_t *pFrom;
	const uint16_t *pTo;
	uint16_t fFlags;
	int fAnyOperationsAborted;
	void *hNameMappings;
	const uint16_t *lpszProgressTitle;
} SHFILEOPSTRUCT;

static void *desktop;

intptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, uint32_t size, uint32_t flags)
{
	void *bitmap = NULL;

	if (!(flags & SHGFI_ICON) || GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
		return 0;
	info->hIcon = bitmap;
	return 1;
}

void *GetDesktopWindow(void)
{
	return (void *) 1;
}

void *GetWindowDC(void *hwnd)
{
	void *graphics = NULL;

	if (desktop == NULL)
		GdipCreateBitmapFromScan0(1024, 768, 0, PixelFormat32bppARGB, NULL, &desktop);
	GdipGetImageGraphicsContext(desktop, &graphics);
	return graphics;
}

int ReleaseDC(void *hwnd, void *dc)
{
	return GdipDeleteGraphics(dc) == 0;
}

/* every source is the desktop: copies a part of it into the destination's graphics */
unsigned long BitBlt(void *dest, int x, int y, int width, int height, void *src, int xsrc, int ysrc, int rop)
{
	return GdipDrawImageRectRectI(dest, desktop, x, y, width, height, xsrc, ysrc, width, height,
		UnitPixel, NULL, NULL, NULL) == 0;
}

static void mkdirs(char *path)
{
	char *p;

	for (p = path + 1; *p; p++) {
		if (*p == '/') {
			*p = 0;
			mkdir(path, 0700);
			*p = '/';
		}
	}
	mkdir(path, 0700);
}

/* moves a file to the trash, with the .trashinfo file that says where it came from */
static int trash(const char *path)
{
	char dir[PATH_MAX], file[PATH_MAX], info[PATH_MAX], full[PATH_MAX], stamp[32];
	const char *data = getenv("XDG_DATA_HOME"), *name = strrchr(path, '/'), *p;
	time_t now = time(NULL);
	FILE *f = NULL;
	int i;

	if (data != NULL && *data)
		snprintf(dir, sizeof dir, "%s/Trash", data);
	else
		snprintf(dir, sizeof dir, "%s/.local/share/Trash", getenv("HOME"));
	snprintf(file, sizeof file, "%s/files", dir);
	mkdirs(file);
	snprintf(info, sizeof info, "%s/info", dir);
	mkdirs(info);
	if (realpath(path, full) == NULL)
		return 1;
	name = name != NULL ? name + 1 : path;
	for (i = 1; f == NULL && i < 1000; i++) {
		if (i == 1) {
			snprintf(file, sizeof file, "%s/files/%s", dir, name);
			snprintf(info, sizeof info, "%s/info/%s.trashinfo", dir, name);
		} else {
			snprintf(file, sizeof file, "%s/files/%s.%d", dir, name, i);
			snprintf(info, sizeof info, "%s/info/%s.%d.trashinfo", dir, name, i);
		}
		f = fopen(info, "wx");
	}
	if (f == NULL)
		return 1;
	strftime(stamp, sizeof stamp, "%Y-%m-%dT%H:%M:%S", localtime(&now));
	fputs("[Trash Info]\nPath=", f);
	for (p = full; *p; p++) {
		if (isalnum((unsigned char) *p) || strchr("/-_.~", *p))
			fputc(*p, f);
		else
			fprintf(f, "%%%02X", (unsigned char) *p);
	}
	fprintf(f, "\nDeletionDate=%s\n", stamp);
	fclose(f);
	if (rename(path, file) != 0) {
		unlink(info);
		return 1;
	}
	return 0;
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
	char path[PATH_MAX];
	const uint16_t *from;
	size_t n;
	int result = 0;

	if (op->wFunc != FO_DELETE)
		return 1;
	/* pFrom: UTF-16 paths, each ended by a NUL, the list by another */
	for (from = op->pFrom; *from; from++) {
		for (n = 0; *from && n + 4 < sizeof path; from++) {
			if (*from < 0x80) {
				path[n++] = (char) *from;
			} else if (*from < 0x800) {
				path[n++] = (char) (0xC0 | *from >> 6);
				path[n++] = (char) (0x80 | (*from & 0x3F));
			} else {
				path[n++] = (char) (0xE0 | *from >> 12);
				path[n++] = (char) (0x80 | (*from >> 6 & 0x3F));
				path[n++] = (char) (0x80 | (*from & 0x3F));
			}
		}
		path[n] = 0;
		if (op->fFlags & FOF_ALLOWUNDO ? trash(path) : remove(path))
			result = 1;
	}
	return result;
}
