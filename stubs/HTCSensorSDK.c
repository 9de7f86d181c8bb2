/*
 * Stand-in for the HTC sensor SDK (HTCSensorSDK.dll), for running SleepSense under Mono on
 * Linux: built as libHTCSensorSDK.so beside the exe, where Mono finds [DllImport("HTCSensorSDK")].
 * Each call prints one line to standard error: what was asked and what was answered.
 *
 * The SDK is there only when SLEEPSENSE_HTC_SAMPLES names a file holding a sample. Otherwise
 * HTCSensorOpen cannot be found: its address is chosen when it is looked up (a GNU indirect
 * function) and is none then. The program's HTCSensorOpen call then throws
 * EntryPointNotFoundException, as it throws when the real SDK is missing, and both factories
 * fall back. Mono looks HTCSensorOpen up once per process, at the first call, so the variable
 * must be set before that.
 *
 * Samples: a line per sample, "x y z light": x, y and z are the tilt sensor's raw counts (1000
 * counts = 9.8 m/s^2), light the light sensor's raw count (a missing number reads as 0; lines
 * holding no number are skipped). The sensors are told apart by the handle HTCSensorOpen gave; a
 * read with any other handle finds no open sensor. Each HTCSensorGetDataOutput answers that
 * sensor's next sample and then stays on the last; HTCSensorOpen starts the sensor's samples
 * again at the first.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SENSOR_LIGHT 1
#define SENSOR_TILT 2
#define HANDLE_BASE 0x4000

static const char *const sensorNames[] = { "none", "light", "tilt" };

#include "samples.h"

static const char *samplePath(void)
{
	const char *path = getenv("SLEEPSENSE_HTC_SAMPLES");
	return path && *path ? path : NULL;
}

/* Per sensor: whether it is open and the sample it reads next. */
static int opened[3];
static int next[3];

static void *openSensor(int32_t kind)
{
	if (kind != SENSOR_LIGHT && kind != SENSOR_TILT) {
		fprintf(stderr, "HTCSensorSDK: HTCSensorOpen(%d) -> 0 (no such sensor)\n", kind);
		return NULL;
	}
	opened[kind] = 1;
	next[kind] = 0;
	fprintf(stderr, "HTCSensorSDK: HTCSensorOpen(%s) -> 0x%x\n", sensorNames[kind], HANDLE_BASE + kind);
	return (void *)(intptr_t)(HANDLE_BASE + kind);
}

/* Chooses HTCSensorOpen's address when it is looked up: none while there is no sample file. */
static void *(*resolveOpen(void))(int32_t)
{
	int32_t values[4];
	int isLast;
	const char *path = samplePath();
	if (path && readSample(path, 0, 4, values, &isLast)) return openSensor;
	fprintf(stderr, "HTCSensorSDK: no samples (SLEEPSENSE_HTC_SAMPLES), so no HTCSensorOpen\n");
	return NULL;
}

void *HTCSensorOpen(int32_t kind) __attribute__((ifunc("resolveOpen")));

void *HTCSensorGetDataOutput(void *handle, int32_t *out)
{
	int kind = (int)((intptr_t)handle - HANDLE_BASE);
	int32_t values[4];
	int isLast;
	const char *path = samplePath();
	if ((kind != SENSOR_LIGHT && kind != SENSOR_TILT) || !opened[kind]) {
		fprintf(stderr, "HTCSensorSDK: HTCSensorGetDataOutput(%p) -> 0 (no open sensor)\n", handle);
		return NULL;
	}
	if (!path || !readSample(path, next[kind], 4, values, &isLast)) {
		fprintf(stderr, "HTCSensorSDK: HTCSensorGetDataOutput(%s) -> 0 (samples unreadable)\n", sensorNames[kind]);
		return NULL;
	}
	if (!isLast) next[kind]++;
	if (kind == SENSOR_TILT) {
		memcpy(out, values, sizeof(int32_t) * 3);
		fprintf(stderr, "HTCSensorSDK: HTCSensorGetDataOutput(tilt) -> 1 [%d %d %d]\n", values[0], values[1], values[2]);
	} else {
		out[0] = values[3];
		fprintf(stderr, "HTCSensorSDK: HTCSensorGetDataOutput(light) -> 1 [%d]\n", values[3]);
	}
	return (void *)(intptr_t)1;
}

void HTCSensorClose(void *handle)
{
	int kind = (int)((intptr_t)handle - HANDLE_BASE);
	if ((kind != SENSOR_LIGHT && kind != SENSOR_TILT) || !opened[kind]) {
		fprintf(stderr, "HTCSensorSDK: HTCSensorClose(%p): no open sensor\n", handle);
		return;
	}
	opened[kind] = 0;
	fprintf(stderr, "HTCSensorSDK: HTCSensorClose(%s)\n", sensorNames[kind]);
}
