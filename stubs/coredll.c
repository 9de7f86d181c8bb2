/*
 * Stand-in for Windows CE's coredll.dll, for running SleepSense under Mono on Linux: Mono finds
 * [DllImport("coredll.dll")] as libcoredll.so beside the exe. It holds the power, device driver
 * and event functions the program imports (PowerApi, NativeDevice, NativeOrientationSensor).
 * NativeGdi's GDI functions are not here: GdiDispatch takes its desktop branch off Windows CE.
 * Each call prints one line to standard error: what was asked and what was answered.
 *
 * Power: SetSystemPowerState keeps the state flags it was given; PowerPolicyNotify keeps the
 * unattended-mode count (a non-zero data enters the mode, zero leaves it); SetPowerRequirement
 * hands out a handle to a requirement that ReleasePowerRequirement takes back (0 = done, 87 = no
 * such requirement); SystemIdleTimerReset counts resets. There are no device contexts here, so
 * GetDeviceCaps answers 0, as for a DC it does not know.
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
 * Events: named events, kept while a handle to them is open (numbered in the order they were
 * made; names are not printed). CreateEvent makes or opens one; EventModify pulses (1), resets (2)
 * or sets (3) it; CloseHandle closes a driver or event handle.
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

static int32_t powerStateFlags;
static int unattendedCount;
static unsigned idleResets;
static struct { int used; char device[32]; int32_t state; } requirements[MAX_SLOTS];

int32_t SetSystemPowerState(const char *state, int32_t flags, int32_t options)
{
	powerStateFlags = flags;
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
	int i;
	(void)systemState; (void)systemStateSize;
	for (i = 0; i < MAX_SLOTS && requirements[i].used; i++) {}
	if (i == MAX_SLOTS) {
		fprintf(stderr, "coredll: SetPowerRequirement(%s, D%d, 0x%x) -> 0 (table full)\n", device ? device : "null", state, flags);
		return NULL;
	}
	requirements[i].used = 1;
	snprintf(requirements[i].device, sizeof requirements[i].device, "%s", device ? device : "");
	requirements[i].state = state;
	fprintf(stderr, "coredll: SetPowerRequirement(%s, D%d, 0x%x) -> 0x%x\n", requirements[i].device, state, flags, REQUIREMENT_HANDLE_BASE + i);
	return (void *)(intptr_t)(REQUIREMENT_HANDLE_BASE + i);
}

int32_t ReleasePowerRequirement(void *handle)
{
	intptr_t i = (intptr_t)handle - REQUIREMENT_HANDLE_BASE;
	if (i < 0 || i >= MAX_SLOTS || !requirements[i].used) {
		fprintf(stderr, "coredll: ReleasePowerRequirement(%p) -> 87 (no such requirement)\n", handle);
		return 87;
	}
	requirements[i].used = 0;
	fprintf(stderr, "coredll: ReleasePowerRequirement(0x%x: %s) -> 0\n", (unsigned)(intptr_t)handle, requirements[i].device);
	return 0;
}

void SystemIdleTimerReset(void)
{
	idleResets++;
	fprintf(stderr, "coredll: SystemIdleTimerReset() (reset %u)\n", idleResets);
}

int32_t GetDeviceCaps(void *hdc, int32_t index)
{
	fprintf(stderr, "coredll: GetDeviceCaps(%p, %d) -> 0 (no device contexts here)\n", hdc, index);
	return 0;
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
	if (slot == MAX_SLOTS || disposition != 3 || !driverPresent(names[slot].driver)) {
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

static struct { char *name; int handles; int signalled; } events[MAX_SLOTS];

void *CreateEvent(void *security, BOOL manualReset, BOOL initialState, const char *name)
{
	int i, empty = -1;
	(void)security;
	for (i = 0; i < MAX_SLOTS; i++) {
		if (events[i].handles > 0 && name && events[i].name && strcmp(events[i].name, name) == 0) break;
		if (events[i].handles == 0 && empty < 0) empty = i;
	}
	if (i < MAX_SLOTS) {
		events[i].handles++;
		fprintf(stderr, "coredll: CreateEvent(event %d, opened, signalled %d) -> 0x%x\n", i + 1, events[i].signalled, EVENT_HANDLE_BASE + i);
		return (void *)(intptr_t)(EVENT_HANDLE_BASE + i);
	}
	if (empty < 0) {
		fprintf(stderr, "coredll: CreateEvent -> 0 (table full)\n");
		return NULL;
	}
	events[empty].name = name ? strdup(name) : NULL;
	events[empty].handles = 1;
	events[empty].signalled = initialState != 0;
	fprintf(stderr, "coredll: CreateEvent(event %d, manual reset %d, signalled %d) -> 0x%x\n", empty + 1, manualReset != 0, initialState != 0, EVENT_HANDLE_BASE + empty);
	return (void *)(intptr_t)(EVENT_HANDLE_BASE + empty);
}

BOOL EventModify(void *event, uint32_t function)
{
	intptr_t i = (intptr_t)event - EVENT_HANDLE_BASE;
	if (i < 0 || i >= MAX_SLOTS || events[i].handles == 0 || function < 1 || function > 3) {
		fprintf(stderr, "coredll: EventModify(%p, %u) -> 0\n", event, function);
		return 0;
	}
	/* Nothing waits on events here, so a pulse leaves the event reset, as it does with no
	   waiters. */
	events[i].signalled = function == 3;
	fprintf(stderr, "coredll: EventModify(event %d, %s) -> 1\n", (int)i + 1, function == 1 ? "pulse" : function == 2 ? "reset" : "set");
	return 1;
}

BOOL CloseHandle(void *handle)
{
	intptr_t h = (intptr_t)handle;
	if (h >= DRIVER_HANDLE_BASE && h < DRIVER_HANDLE_BASE + nameCount) {
		fprintf(stderr, "coredll: CloseHandle(name %d) -> 1\n", (int)(h - DRIVER_HANDLE_BASE) + 1);
		return 1;
	}
	if (h >= EVENT_HANDLE_BASE && h < EVENT_HANDLE_BASE + MAX_SLOTS && events[h - EVENT_HANDLE_BASE].handles > 0) {
		int i = (int)(h - EVENT_HANDLE_BASE);
		if (--events[i].handles == 0) {
			free(events[i].name);
			events[i].name = NULL;
		}
		fprintf(stderr, "coredll: CloseHandle(event %d) -> 1\n", i + 1);
		return 1;
	}
	fprintf(stderr, "coredll: CloseHandle(%p) -> 0\n", handle);
	return 0;
}
