/*
 * Stand-in for Windows CE's coredll.dll, for running SleepSense under Mono on Linux: Mono finds
 * [DllImport("coredll.dll")] as libcoredll.so beside the exe. It holds the power, device driver
 * and event functions the program imports (PowerApi, NativeDevice, NativeOrientationSensor).
 * NativeGdi's GDI functions are not here: GdiDispatch takes its desktop branch off Windows CE.
 * Each call prints one line to standard error: what was asked and what was answered.
 *
 * Power: SetSystemPowerState answers 1; PowerPolicyNotify keeps the unattended-mode count (a
 * non-zero data enters the mode, zero leaves it); SetPowerRequirement hands out a new handle for
 * each requirement, and ReleasePowerRequirement answers 0 (done); SystemIdleTimerReset counts
 * resets.
 *
 * Device drivers: two, told apart by the control codes sent to them (the names they are opened
 * under are never spelled out here; names are numbered in the order they are first opened):
 * - the accelerometer driver: 1102 starts it, and its samples begin again at the first; 1015
 *   reads three ints; 1103 stops it. Samples: the file named by SLEEPSENSE_ACCEL_SAMPLES, a line
 *   per sample holding three whole numbers, in the order the driver answers them.
 * - the level driver: 2228228 reads one int, an index into the program's level table (0 to 14).
 *   Samples: the file named by SLEEPSENSE_LEVEL_SAMPLES, a line per sample holding one number.
 * Each read answers the next sample and then stays on the last; a variable naming another file
 * starts over at its first sample. Lines holding no number are skipped; missing trailing numbers
 * read as 0. A driver whose variable is unset, or names a file that cannot be read or holds no
 * sample, is absent: its control codes fail, and CreateFile returns INVALID_HANDLE_VALUE (-1) for
 * a name once a control code has shown which driver it is, and for any name while both drivers
 * are absent.
 *
 * Events: CreateEvent makes a new event at each call, whatever its name (numbered in the order
 * they are made; names are not printed); EventModify sets one (3); CloseHandle closes a driver or
 * event handle.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t BOOL;

#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define DRIVER_HANDLE_BASE 0x1000
#define EVENT_HANDLE_BASE 0x2000
#define REQUIREMENT_HANDLE_BASE 0x3000
#define MAX_SLOTS 16

/* ---- sample files ---- */

#include "samples.h"

typedef struct {
	const char *variable;
	int count;
	char *path; /* the file the position counts in */
	int next;
} Samples;

/* The file the variable names now, or NULL; a new file starts at its first sample. */
static const char *samplePath(Samples *s)
{
	const char *path = getenv(s->variable);
	if (!path || !*path) return NULL;
	if (!s->path || strcmp(s->path, path) != 0) {
		free(s->path);
		s->path = strdup(path);
		s->next = 0;
	}
	return s->path;
}

static int samplesPresent(Samples *s)
{
	int32_t values[8];
	int isLast;
	const char *path = samplePath(s);
	return path && readSample(path, 0, s->count, values, &isLast);
}

static int nextSample(Samples *s, int32_t *values)
{
	int isLast;
	const char *path = samplePath(s);
	if (!path || !readSample(path, s->next, s->count, values, &isLast)) return 0;
	if (!isLast) s->next++;
	return 1;
}

/* ---- power ---- */

static int unattendedCount;
static unsigned idleResets;
static int requirementCount;

int32_t SetSystemPowerState(const char *state, int32_t flags, int32_t options)
{
	fprintf(stderr, "coredll: SetSystemPowerState(%s, flags 0x%x, options 0x%x) -> 1\n", state ? state : "null", (unsigned)flags, (unsigned)options);
	return 1;
}

int32_t PowerPolicyNotify(int32_t message, int32_t data)
{
	if (message == 3) unattendedCount += data ? 1 : (unattendedCount > 0 ? -1 : 0);
	fprintf(stderr, "coredll: PowerPolicyNotify(%d, %d) -> 1 (unattended count %d)\n", message, data, unattendedCount);
	return 1;
}

void *SetPowerRequirement(const char *device, int32_t state, uint32_t flags, void *systemState, uint64_t systemStateSize)
{
	int i = requirementCount++;
	(void)systemState; (void)systemStateSize;
	fprintf(stderr, "coredll: SetPowerRequirement(%s, D%d, 0x%x) -> 0x%x\n", device ? device : "null", state, flags, REQUIREMENT_HANDLE_BASE + i);
	return (void *)(intptr_t)(REQUIREMENT_HANDLE_BASE + i);
}

int32_t ReleasePowerRequirement(void *handle)
{
	fprintf(stderr, "coredll: ReleasePowerRequirement(%p) -> 0\n", handle);
	return 0;
}

void SystemIdleTimerReset(void)
{
	idleResets++;
	fprintf(stderr, "coredll: SystemIdleTimerReset() (reset %u)\n", idleResets);
}

/* ---- device drivers ---- */

enum { DRIVER_UNKNOWN, DRIVER_ACCEL, DRIVER_LEVEL };

static Samples accelSamples = { "SLEEPSENSE_ACCEL_SAMPLES", 3, NULL, 0 };
static Samples levelSamples = { "SLEEPSENSE_LEVEL_SAMPLES", 1, NULL, 0 };

/* The names opened so far, in order, each with the driver its control codes showed. */
static struct { char *name; int driver; } names[MAX_SLOTS];
static int nameCount;

static int driverPresent(int driver)
{
	if (driver == DRIVER_ACCEL) return samplesPresent(&accelSamples);
	if (driver == DRIVER_LEVEL) return samplesPresent(&levelSamples);
	return samplesPresent(&accelSamples) || samplesPresent(&levelSamples);
}

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *templateFile)
{
	int slot;
	(void)access; (void)share; (void)security; (void)flags; (void)templateFile;
	for (slot = 0; slot < nameCount && strcmp(names[slot].name, name ? name : "") != 0; slot++) {}
	if (slot == nameCount && nameCount < MAX_SLOTS) {
		names[slot].name = strdup(name ? name : "");
		names[slot].driver = DRIVER_UNKNOWN;
		nameCount++;
	}
	if (slot == MAX_SLOTS || !driverPresent(names[slot].driver)) {
		fprintf(stderr, "coredll: CreateFile(name %d, disposition %u) -> -1 (no such device)\n", slot + 1, disposition);
		return INVALID_HANDLE;
	}
	fprintf(stderr, "coredll: CreateFile(name %d, disposition %u) -> 0x%x\n", slot + 1, disposition, DRIVER_HANDLE_BASE + slot);
	return (void *)(intptr_t)(DRIVER_HANDLE_BASE + slot);
}

BOOL DeviceIoControl(void *device, int32_t code, int32_t *in, int32_t inSize, int32_t *out, int32_t outSize, int32_t *returned, void *overlapped)
{
	intptr_t slot = (intptr_t)device - DRIVER_HANDLE_BASE;
	int driver = code == 2228228 ? DRIVER_LEVEL : (code == 1102 || code == 1015 || code == 1103) ? DRIVER_ACCEL : DRIVER_UNKNOWN;
	int needed = code == 1015 ? 3 : code == 2228228 ? 1 : 0;
	int32_t values[3] = { 0, 0, 0 };
	(void)in; (void)inSize; (void)overlapped;
	if (returned) *returned = 0;
	if (slot < 0 || slot >= nameCount || driver == DRIVER_UNKNOWN || outSize < 4 * needed) {
		fprintf(stderr, "coredll: DeviceIoControl(%p, %d) -> 0 (bad handle, code or buffer)\n", device, code);
		return 0;
	}
	names[slot].driver = driver;
	if (!driverPresent(driver)) {
		fprintf(stderr, "coredll: DeviceIoControl(name %d, %d) -> 0 (no such device)\n", (int)slot + 1, code);
		return 0;
	}
	if (code == 1102) accelSamples.next = 0;
	if (needed && !nextSample(driver == DRIVER_ACCEL ? &accelSamples : &levelSamples, values)) {
		fprintf(stderr, "coredll: DeviceIoControl(name %d, %d) -> 0 (samples unreadable)\n", (int)slot + 1, code);
		return 0;
	}
	memcpy(out, values, sizeof(int32_t) * needed);
	if (returned) *returned = 4 * needed;
	if (needed == 3)
		fprintf(stderr, "coredll: DeviceIoControl(name %d, %d) -> 1 [%d %d %d]\n", (int)slot + 1, code, values[0], values[1], values[2]);
	else if (needed == 1)
		fprintf(stderr, "coredll: DeviceIoControl(name %d, %d) -> 1 [%d]\n", (int)slot + 1, code, values[0]);
	else
		fprintf(stderr, "coredll: DeviceIoControl(name %d, %d) -> 1\n", (int)slot + 1, code);
	return 1;
}

/* ---- events ---- */

static int eventCount;

void *CreateEvent(void *security, BOOL manualReset, BOOL initialState, const char *name)
{
	int i = eventCount++;
	(void)security; (void)name;
	fprintf(stderr, "coredll: CreateEvent(event %d, manual reset %d, signalled %d) -> 0x%x\n", i + 1, manualReset != 0, initialState != 0, EVENT_HANDLE_BASE + i);
	return (void *)(intptr_t)(EVENT_HANDLE_BASE + i);
}

BOOL EventModify(void *event, uint32_t function)
{
	intptr_t i = (intptr_t)event - EVENT_HANDLE_BASE;
	if (i < 0 || i >= eventCount || function != 3) {
		fprintf(stderr, "coredll: EventModify(%p, %u) -> 0\n", event, function);
		return 0;
	}
	fprintf(stderr, "coredll: EventModify(event %d, set) -> 1\n", (int)i + 1);
	return 1;
}

BOOL CloseHandle(void *handle)
{
	intptr_t h = (intptr_t)handle;
	if (h >= DRIVER_HANDLE_BASE && h < DRIVER_HANDLE_BASE + nameCount) {
		fprintf(stderr, "coredll: CloseHandle(name %d) -> 1\n", (int)(h - DRIVER_HANDLE_BASE) + 1);
		return 1;
	}
	if (h >= EVENT_HANDLE_BASE && h < EVENT_HANDLE_BASE + eventCount) {
		fprintf(stderr, "coredll: CloseHandle(event %d) -> 1\n", (int)(h - EVENT_HANDLE_BASE) + 1);
		return 1;
	}
	fprintf(stderr, "coredll: CloseHandle(%p) -> 0\n", handle);
	return 0;
}
