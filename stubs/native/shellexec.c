/* Stand-in for Windows' shell execute, preloaded into Mono (LD_PRELOAD): Mono 6.8 never reaches its xdg-open
   fallback when Process.Start is given a URL or a document, so the add-in's links and its downloaded installer
   would not open. For such a name (a URL, or an .exe without the execute bit) this reports a runnable file and,
   at exec, hands the name to xdg-open from PATH, as the user's shell would. Everything else goes to libc. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static const char *url_in(const char *path)
{
    const char *s = path ? strstr(path, "://") : 0;
    if (!s) return 0;
    while (s > path && s[-1] != '/') s--;
    return s;
}

static int document(const char *path)
{
    size_t n = path ? strlen(path) : 0;
    struct stat st;
    static int (*real_stat)(const char *, struct stat *);
    if (!real_stat) real_stat = dlsym(RTLD_NEXT, "stat");
    return n > 4 && strcmp(path + n - 4, ".exe") == 0 && strstr(path, "/Updates/") && real_stat(path, &st) == 0 && !(st.st_mode & S_IXUSR);
}

static int runnable(struct stat *st)
{
    memset(st, 0, sizeof *st);
    st->st_mode = S_IFREG | 0755;
    return 0;
}

int access(const char *path, int mode)
{
    static int (*real)(const char *, int);
    if (url_in(path) || document(path)) return 0;
    if (!real) real = dlsym(RTLD_NEXT, "access");
    return real(path, mode);
}

int faccessat(int dir, const char *path, int mode, int flags)
{
    static int (*real)(int, const char *, int, int);
    if (url_in(path) || document(path)) return 0;
    if (!real) real = dlsym(RTLD_NEXT, "faccessat");
    return real(dir, path, mode, flags);
}

int stat(const char *path, struct stat *st)
{
    static int (*real)(const char *, struct stat *);
    if (url_in(path) || document(path)) return runnable(st);
    if (!real) real = dlsym(RTLD_NEXT, "stat");
    return real(path, st);
}

int fstatat(int dir, const char *path, struct stat *st, int flags)
{
    static int (*real)(int, const char *, struct stat *, int);
    if (url_in(path) || document(path)) return runnable(st);
    if (!real) real = dlsym(RTLD_NEXT, "fstatat");
    return real(dir, path, st, flags);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*real)(const char *, char *const[], char *const[]);
    const char *name = url_in(path) ? url_in(path) : document(path) ? path : 0;
    if (!real) real = dlsym(RTLD_NEXT, "execve");
    if (name) {
        char *args[] = { "xdg-open", (char *)name, 0 };
        environ = (char **)envp;
        return execvp("xdg-open", args);
    }
    return real(path, argv, envp);
}
