/*
 * Stand-in for the Windows DLLs that Renvirix.Utils/src/WinAPI imports (ntdll, shell32, ole32,
 * shlwapi), so that the program and its tests run under Mono on Linux. The build compiles it into
 * libntdll.so, libshell32.so, libole32.so and libshlwapi.so beside Renvirix.Utils.dll.
 * Only the called functions are here. Strings are UTF-16 as the imports declare (CharSet.Unicode);
 * Windows folders are laid out under $HOME, and the all-users folders under $HOME/Public.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define MAX_PATH 260

/* Converts between UTF-16 and UTF-8; out receives at most outsize bytes and is always terminated. */
static void convert(const char *to, const char *from, const char *in, size_t insize, char *out, size_t outsize)
{
	iconv_t cd = iconv_open(to, from);
	char *inp = (char *)in, *outp = out;
	size_t outleft = outsize - 2;
	iconv(cd, &inp, &insize, &outp, &outleft);
	iconv_close(cd);
	outp[0] = outp[1] = 0;
}

static void to_utf8(const uint16_t *in, char *out, size_t outsize)
{
	size_t n = 0;
	while (in[n])
		n++;
	convert("UTF-8", "UTF-16LE", (const char *)in, n * 2, out, outsize);
}

static void to_utf16(const char *in, uint16_t *out, size_t count)
{
	convert("UTF-16LE", "UTF-8", in, strlen(in), (char *)out, count * 2);
}

/* ---- ntdll ---- */

typedef struct {
	uint32_t size, major, minor, build, platform;
	uint16_t csd[128];
	uint16_t spMajor, spMinor, suiteMask;
	uint8_t productType, reserved;
} OSVERSIONINFOEX;

/* Windows 11 23H2 workstation, or the version in WINAPI_STUB_VERSION ("10.0.19044"). */
int RtlGetVersion(OSVERSIONINFOEX *info)
{
	unsigned major = 10, minor = 0, build = 22631;
	const char *version = getenv("WINAPI_STUB_VERSION");
	if (version)
		sscanf(version, "%u.%u.%u", &major, &minor, &build);
	memset((char *)info + 4, 0, info->size - 4);
	info->major = major;
	info->minor = minor;
	info->build = build;
	info->platform = 2;
	info->productType = 1;
	return 0;
}

/* ---- shell32 ---- */

static const struct { int csidl; int common; const char *path; } csidls[] = {
	{ 40, 0, "" }, { 5, 0, "/Documents" }, { 6, 0, "/Favorites" }, { 13, 0, "/Music" },
	{ 14, 0, "/Videos" }, { 16, 0, "/Desktop" }, { 26, 0, "/AppData/Roaming" },
	{ 39, 0, "/Pictures" }, { 9, 0, "/AppData/Roaming/Microsoft/Windows/SendTo" },
	{ 11, 0, "/AppData/Roaming/Microsoft/Windows/Start Menu" },
	{ 7, 0, "/AppData/Roaming/Microsoft/Windows/Start Menu/Programs/Startup" },
	{ 35, 1, "" }, { 25, 1, "/Desktop" }, { 46, 1, "/Documents" }, { 53, 1, "/Music" },
	{ 55, 1, "/Videos" }, { 54, 1, "/Pictures" }, { 31, 1, "/Favorites" },
	{ 22, 1, "/Microsoft/Windows/Start Menu" },
	{ 24, 1, "/Microsoft/Windows/Start Menu/Programs/Startup" },
};

static const struct { const char *name; int common; const char *path; } shellNames[] = {
	{ "shell:Downloads", 0, "/Downloads" },
	{ "shell:CommonDownloads", 1, "/Downloads" },
};

static void folder_path(int common, const char *path, char *out, size_t outsize)
{
	const char *home = getenv("HOME");
	snprintf(out, outsize, "%s%s%s", home ? home : "", common ? "/Public" : "", path);
}

int SHGetSpecialFolderPathW(void *hwnd, uint16_t *path, int folder, int create)
{
	char buf[MAX_PATH * 4];
	for (size_t i = 0; i < sizeof csidls / sizeof csidls[0]; i++) {
		if (csidls[i].csidl == folder) {
			folder_path(csidls[i].common, csidls[i].path, buf, sizeof buf);
			to_utf16(buf, path, MAX_PATH);
			return 1;
		}
	}
	return 0;
}

/* The item ID list is a calloc'd block that holds the folder's UTF-16 path; CoTaskMemFree frees it. */
int SHParseDisplayName(const uint16_t *name, void *bindingContext, void **pidl, uint32_t sfgaoIn, uint32_t *sfgaoOut)
{
	char utf8[MAX_PATH * 4], buf[MAX_PATH * 4];
	to_utf8(name, utf8, sizeof utf8);
	*pidl = NULL;
	if (sfgaoOut)
		*sfgaoOut = 0;
	for (size_t i = 0; i < sizeof shellNames / sizeof shellNames[0]; i++) {
		if (strcasecmp(shellNames[i].name, utf8) == 0) {
			folder_path(shellNames[i].common, shellNames[i].path, buf, sizeof buf);
			*pidl = calloc(MAX_PATH, 2);
			to_utf16(buf, *pidl, MAX_PATH);
			return 0;
		}
	}
	return (int)0x80070002; /* HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND) */
}

int SHGetPathFromIDListW(const uint16_t *pidl, uint16_t *path)
{
	if (!pidl)
		return 0;
	memcpy(path, pidl, MAX_PATH * 2);
	return 1;
}

/* ---- ole32 ---- */

void CoTaskMemFree(void *ptr)
{
	free(ptr);
}

/* ---- shlwapi ---- */

/* Looks for the file in each folder of $PATH and writes the full path back into the buffer. */
int PathFindOnPathW(uint16_t *file, const uint16_t **otherDirs)
{
	char name[MAX_PATH * 4], candidate[MAX_PATH * 8];
	const char *env = getenv("PATH");
	to_utf8(file, name, sizeof name);
	if (!env || !name[0])
		return 0;
	char *dirs = strdup(env), *save = NULL;
	int found = 0;
	for (char *dir = strtok_r(dirs, ":", &save); dir && !found; dir = strtok_r(NULL, ":", &save)) {
		snprintf(candidate, sizeof candidate, "%s/%s", dir, name);
		if (access(candidate, F_OK) == 0) {
			to_utf16(candidate, file, MAX_PATH);
			found = 1;
		}
	}
	free(dirs);
	return found;
}
