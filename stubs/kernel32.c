/*
 * Stand-in for the kernel32 calls that ProcessCPU declares, for running on Linux
 * (built into libkernel32.so next to the .exe). The process list comes from /proc:
 * PID 0 "[System Process]" first, as on Windows, then every process with its name
 * from /proc/<pid>/comm. Times are read from /proc/<pid>/stat, in 100-ns units.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct {
	uint32_t dwSize, cntUsage, th32ProcessID, th32DefaultHeapID, th32ModuleID;
	uint32_t cntThreads, th32ParentProcessID;
	int32_t pcPriClassBase;
	uint32_t dwFlags;
	char szExeFile[260];
} PROCESSENTRY32;

enum { SNAPSHOT = 1, PROCESS = 2 };

typedef struct {
	int kind;
	uint32_t pid;
	uint32_t *pids;
	int count, next;
} HANDLE_DATA;

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t pid)
{
	DIR *d = opendir("/proc");
	struct dirent *e;
	HANDLE_DATA *h;
	int size = 256;
	if (!d)
		return (void *)(intptr_t)-1;
	h = calloc(1, sizeof(HANDLE_DATA));
	h->kind = SNAPSHOT;
	h->pids = malloc(size * sizeof(uint32_t));
	h->pids[h->count++] = 0;
	while ((e = readdir(d)) != NULL) {
		if (!isdigit((unsigned char)e->d_name[0]))
			continue;
		if (h->count == size)
			h->pids = realloc(h->pids, (size *= 2) * sizeof(uint32_t));
		h->pids[h->count++] = (uint32_t)strtoul(e->d_name, NULL, 10);
	}
	closedir(d);
	return h;
}

static int FillEntry(HANDLE_DATA *h, PROCESSENTRY32 *pe)
{
	char path[64];
	FILE *f;
	while (h->next < h->count) {
		uint32_t pid = h->pids[h->next++];
		memset(&pe->cntUsage, 0, sizeof(PROCESSENTRY32) - sizeof(uint32_t));
		pe->th32ProcessID = pid;
		if (pid == 0) {
			strcpy(pe->szExeFile, "[System Process]");
			return 1;
		}
		snprintf(path, sizeof(path), "/proc/%u/comm", pid);
		f = fopen(path, "r");
		if (!f)
			continue; /* exited since the snapshot */
		if (fgets(pe->szExeFile, sizeof(pe->szExeFile), f))
			pe->szExeFile[strcspn(pe->szExeFile, "\n")] = 0;
		fclose(f);
		return 1;
	}
	return 0;
}

int Process32First(HANDLE_DATA *h, PROCESSENTRY32 *pe)
{
	h->next = 0;
	return FillEntry(h, pe);
}

int Process32Next(HANDLE_DATA *h, PROCESSENTRY32 *pe)
{
	return FillEntry(h, pe);
}

void *OpenProcess(uint32_t desired, int inherit, uint32_t pid)
{
	char path[64];
	HANDLE_DATA *h;
	snprintf(path, sizeof(path), "/proc/%u/stat", pid);
	if (pid == 0 || access(path, R_OK) != 0)
		return NULL;
	h = calloc(1, sizeof(HANDLE_DATA));
	h->kind = PROCESS;
	h->pid = pid;
	return h;
}

int GetProcessTimes(HANDLE_DATA *h, int64_t *creation, int64_t *exit, int64_t *kernel, int64_t *user)
{
	char path[64], buf[1024], *p;
	unsigned long long utime, stime, start, btime = 0;
	long hz = sysconf(_SC_CLK_TCK);
	FILE *f;
	size_t n;
	if (!h || h->kind != PROCESS)
		return 0;
	snprintf(path, sizeof(path), "/proc/%u/stat", h->pid);
	f = fopen(path, "r");
	if (!f)
		return 0;
	n = fread(buf, 1, sizeof(buf) - 1, f);
	fclose(f);
	buf[n] = 0;
	/* the fields after the name in parentheses: state is field 3, utime 14, stime 15, starttime 22 */
	p = strrchr(buf, ')');
	if (!p || sscanf(p + 2, "%*c %*d %*d %*d %*d %*d %*u %*u %*u %*u %*u %llu %llu %*d %*d %*d %*d %*d %*d %llu",
			&utime, &stime, &start) != 3)
		return 0;
	f = fopen("/proc/stat", "r");
	if (f) {
		while (fgets(buf, sizeof(buf), f))
			if (sscanf(buf, "btime %llu", &btime) == 1)
				break;
		fclose(f);
	}
	/* FILETIME counts 100-ns units from 1601-01-01; Unix time starts 11644473600 s later */
	*creation = ((int64_t)btime + 11644473600LL) * 10000000LL + (int64_t)start * 10000000LL / hz;
	*exit = 0;
	*kernel = (int64_t)stime * 10000000LL / hz;
	*user = (int64_t)utime * 10000000LL / hz;
	return 1;
}

int CloseHandle(HANDLE_DATA *h)
{
	if (!h || h == (void *)(intptr_t)-1)
		return 0;
	free(h->pids);
	free(h);
	return 1;
}
