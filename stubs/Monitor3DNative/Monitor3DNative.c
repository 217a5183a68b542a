/*
 * Stand-in for Monitor3D.dll, the 3D monitor's native renderer (not present), which shows the preview full screen
 * on the chosen display through OpenGL and the shader pair it is handed. Holds only what 032 calls: the exports
 * Monitor3D_Create and Monitor3D_GetMVCaps and the monitor object (COM interface IMonitor3D) that the first one
 * returns. Built with gcc into libMonitor3D.so, which Mono loads for [DllImport("Monitor3D.dll")] from the folder
 * of CalsaVel.Monitor3D.dll.
 * The display is a picture file, <temp folder>/Monitor3D <display>.ppm: each pushed frame is made into what the
 * display shows, as the shaders do it (the frame's left and right halves row by row or as a checkerboard for the
 * stereo modes, else each line blended with the next when deinterlacing, else studio levels expanded to full
 * range), at the frame's size, and written there. The overlay (the exit message) is not drawn.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct { void **vtbl; } Unknown;	/* any COM object: its vtable comes first */

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
enum { MV_EVEN = 1, MV_CHECKERBOARD = 2 };

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IMonitor3D = { 0xAA74016C, 0xD0A9, 0x4EBD, { 0xA1, 0xA4, 0x39, 0xB2, 0x8B, 0xE2, 0xC5, 0x36 } };
static const GUID IID_IVideoBuffer = { 0x8A0F2B51, 0x6C3E, 0x4D7A, { 0x9B, 0x12, 0x3E, 0x54, 0xC8, 0xA1, 0xD0, 0x13 } };

/* The host's interfaces (IUnknown based; each method returns an HRESULT and its result through a last pointer):
   IUnknown 0 QueryInterface, 2 Release; IMessage 18 FindBool; IMessenger 4 PostMessage;
   IVideoBuffer 3 WritableImageBits, 5 RowBytes, 6 RowCount. */
typedef HRESULT (*QueryInterfaceFn)(void *self, const GUID *iid, void **out);
typedef uint32_t (*ReleaseFn)(void *self);
typedef HRESULT (*FindBoolFn)(void *self, const uint16_t *name, int32_t index, int32_t *value, int32_t *result);
typedef HRESULT (*PostMessageFn)(void *self, void *msg);
typedef HRESULT (*GetPointerFn)(void *self, void **result);
typedef HRESULT (*GetInt32Fn)(void *self, int32_t *result);
#define METHOD(obj, slot, type) ((type)((Unknown *)(obj))->vtbl[slot])

typedef struct
{
	void **vtbl;
	int32_t refs;
	int32_t mvMode, deinterlace, adjustLevels;
	char path[1024];
} Monitor;

/* A flag of the init message; the name is handed over as a BSTR (length in bytes, then UTF-16). */
static int FindBool(void *msg, const char *name)
{
	uint32_t bstr[32];
	uint16_t *text = (uint16_t *)(bstr + 1);
	size_t n = strlen(name);
	int32_t value = 0, result = 1;
	bstr[0] = (uint32_t)(2 * n);
	for (size_t i = 0; i <= n; i++)
		text[i] = (uint8_t)name[i];
	METHOD(msg, 18, FindBoolFn)(msg, text, 0, &value, &result);
	return result == S_OK && value != 0;
}

static HRESULT QueryInterface(Monitor *m, const GUID *iid, void **out)
{
	if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0 && memcmp(iid, &IID_IMonitor3D, sizeof(GUID)) != 0)
	{
		*out = NULL;
		return E_NOINTERFACE;
	}
	__atomic_add_fetch(&m->refs, 1, __ATOMIC_SEQ_CST);
	*out = m;
	return S_OK;
}

static uint32_t AddRef(Monitor *m) { return __atomic_add_fetch(&m->refs, 1, __ATOMIC_SEQ_CST); }

static uint32_t Release(Monitor *m)
{
	int32_t refs = __atomic_sub_fetch(&m->refs, 1, __ATOMIC_SEQ_CST);
	if (refs == 0)
		free(m);
	return refs;
}

static HRESULT Initialize(Monitor *m, void *callback) { return S_OK; }
static HRESULT SetOverlaySources(Monitor *m, void *exitMsgBuffer) { return S_OK; }

/* Takes the display settings of the init message and reports the display shown (a reply without a message). */
static HRESULT Show(Monitor *m, void *msg, void *showEvent)
{
	m->deinterlace = FindBool(msg, "EnableDeinterlace");
	m->adjustLevels = FindBool(msg, "AdjustLevels");
	return METHOD(showEvent, 4, PostMessageFn)(showEvent, NULL);
}

static HRESULT Hide(Monitor *m, void *unloadEvent)
{
	return unloadEvent != NULL ? METHOD(unloadEvent, 4, PostMessageFn)(unloadEvent, NULL) : S_OK;
}

/* The processing that the chosen pair stands for is done on the CPU from the same settings (PushFrame). */
static HRESULT SetShaderSources(Monitor *m, const char *vertexSource, const char *fragmentSource) { return S_OK; }

/* Shows a frame (32 bits a pixel, bytes B, G, R, A): the display's picture is written as an RGB PPM file. */
static HRESULT PushFrame(Monitor *m, void *buffer, int32_t flags)
{
	void *video = NULL;
	uint8_t *bits = NULL;
	intptr_t stride = 0;
	int32_t height = 0;
	if (buffer == NULL || METHOD(buffer, 0, QueryInterfaceFn)(buffer, &IID_IVideoBuffer, &video) != S_OK)
		return E_NOINTERFACE;
	METHOD(video, 3, GetPointerFn)(video, (void **)&bits);
	METHOD(video, 5, GetPointerFn)(video, (void **)&stride);
	METHOD(video, 6, GetInt32Fn)(video, &height);

	int32_t width = (int32_t)(stride / 4);
	int stereo = m->mvMode == MV_EVEN || m->mvMode == MV_CHECKERBOARD;
	uint8_t *rgb = malloc((size_t)width * height * 3 + 1);
	for (int32_t y = 0; y < height; y++)
		for (int32_t x = 0; x < width; x++)
		{
			/* Stereo: even rows (or squares) show the left half, the others the right half, each half widened. */
			int32_t sx = stereo ? x / 2 + ((m->mvMode == MV_EVEN ? y : x + y) & 1) * (width / 2) : x;
			const uint8_t *p = bits + y * stride + sx * 4;
			const uint8_t *below = bits + (y + 1 < height ? y + 1 : y) * stride + sx * 4;
			for (int c = 0; c < 3; c++)
			{
				int v = p[2 - c];
				if (!stereo && m->deinterlace)
					v = (v + below[2 - c] + 1) / 2;
				else if (!stereo && m->adjustLevels)
					v = v <= 16 ? 0 : (v >= 235 ? 255 : ((v - 16) * 255 + 109) / 219);
				rgb[((size_t)y * width + x) * 3 + c] = (uint8_t)v;
			}
		}
	METHOD(video, 2, ReleaseFn)(video);

	/* Written beside and renamed, so a reader sees whole pictures only. */
	char temp[1040];
	snprintf(temp, sizeof temp, "%s.new", m->path);
	FILE *f = fopen(temp, "wb");
	if (f != NULL)
	{
		fprintf(f, "P6\n%d %d\n255\n", width, height);
		fwrite(rgb, 3, (size_t)width * height, f);
		fclose(f);
		rename(temp, m->path);
	}
	free(rgb);
	return S_OK;
}

static void *MonitorVtbl[] = {
	(void *)QueryInterface, (void *)AddRef, (void *)Release, (void *)Initialize, (void *)SetOverlaySources,
	(void *)Show, (void *)Hide, (void *)SetShaderSources, (void *)PushFrame,
};

/* The stand-in display takes both stereo layouts. */
int Monitor3D_GetMVCaps(const char *displayName, int32_t *caps)
{
	*caps = MV_EVEN | MV_CHECKERBOARD;
	return 0;
}

int Monitor3D_Create(int32_t mvMode, const char *displayName, void *hostApp, Monitor **monitor)
{
	const char *dir = getenv("TMPDIR");
	Monitor *m = calloc(1, sizeof(Monitor));
	m->vtbl = MonitorVtbl;
	m->refs = 1;
	m->mvMode = mvMode;
	snprintf(m->path, sizeof m->path, "%s/Monitor3D %s.ppm", dir != NULL && *dir ? dir : "/tmp", displayName);
	*monitor = m;
	return 0;
}
