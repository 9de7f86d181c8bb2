/*
 * Sample files of the device stand-ins (coredll.c, HTCSensorSDK.c): a line per sample of whole
 * numbers; lines holding no number are skipped, and missing trailing numbers read as 0.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

/* Reads sample number `index` of the file at `path` (or its last sample, if it has fewer) into
   `values`, `count` numbers. Sets *isLast when that sample is the file's last. Returns 0 when the
   file cannot be read or holds no sample. */
static int readSample(const char *path, int index, int count, int32_t *values, int *isLast)
{
	FILE *file = fopen(path, "r");
	char line[512];
	int32_t current[8];
	int found = -1;
	if (!file) return 0;
	while (fgets(line, sizeof line, file)) {
		char *p = line, *end;
		int n = 0;
		memset(current, 0, sizeof current);
		while (n < count) {
			long v = strtol(p, &end, 10);
			if (end == p) break;
			current[n++] = (int32_t)v;
			p = end;
		}
		if (n == 0) continue;
		if (found == index) {
			/* The sample asked for has a successor. */
			*isLast = 0;
			fclose(file);
			return 1;
		}
		found++;
		memcpy(values, current, sizeof(int32_t) * count);
	}
	fclose(file);
	*isLast = 1;
	return found >= 0;
}
