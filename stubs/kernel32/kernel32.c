/* Stands in for the three kernel32 calls that Interpolation/NativeMethods.cs declares
 * (DllImport("kernel32.dll"), built as libkernel32.so beside the exes): LoadLibrary,
 * GetProcAddress and FreeLibrary, over dlopen/dlsym/dlclose. A library named "X.dll" is loaded
 * as "libX.so" from the folder given with the name, or, for a bare name, from the folder this
 * library lies in (the exes' folder) and then the usual search path. Nothing else of kernel32
 * is here. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

void *LoadLibrary(const char *name)
{
    char dir[4096] = "", base[512], path[4608];
    const char *slash = strrchr(name, '/'), *bslash = strrchr(name, '\\');
    if (bslash > slash) slash = bslash;
    snprintf(base, sizeof base, "%s", slash ? slash + 1 : name);
    size_t len = strlen(base);
    if (len > 4 && !strcasecmp(base + len - 4, ".dll")) base[len - 4] = 0;
    if (slash) {
        snprintf(dir, sizeof dir, "%.*s", (int)(slash - name), name);
        for (char *c = dir; *c; c++) if (*c == '\\') *c = '/';
    } else {
        Dl_info self;
        if (dladdr((void *)LoadLibrary, &self) && self.dli_fname && strrchr(self.dli_fname, '/'))
            snprintf(dir, sizeof dir, "%.*s", (int)(strrchr(self.dli_fname, '/') - self.dli_fname), self.dli_fname);
    }
    snprintf(path, sizeof path, "%s/lib%s.so", dir, base);
    void *h = dlopen(path, RTLD_NOW);
    if (!h && !slash) {
        snprintf(path, sizeof path, "lib%s.so", base);
        h = dlopen(path, RTLD_NOW);
    }
    return h;
}

void *GetProcAddress(void *module, const char *name) { return module ? dlsym(module, name) : 0; }

int FreeLibrary(void *module) { return module && dlclose(module) == 0; }
