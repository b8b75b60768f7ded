/* Stands in for the Win32 DLLs user32, shell32, shlwapi, kernel32 and psapi (the calls that
 * src/Source/Launcher.PINVOKE.cs declares), so that the program runs under Mono on Linux/X11.
 * Built once as libuser32.so; the other lib*.so names are links to it.  Strings are UTF-8
 * (Mono's CharSet.Auto on Linux); BOOL is a 4-byte int. */
#include <X11/Xlib.h>
#include <X11/extensions/XRes.h>
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef unsigned int uint;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Copies s into buf of n bytes, cutting at a whole UTF-8 character; returns the bytes copied. */
static int put(char *buf, int n, const char *s) {
    if (!buf || n <= 0) return 0;
    int len = strlen(s);
    if (len > n - 1) { len = n - 1; while (len > 0 && (s[len] & 0xC0) == 0x80) len--; }
    memcpy(buf, s, len);
    buf[len] = 0;
    return len;
}

/* Handles this library gave out (icons, processes): only these are ever dereferenced or freed. */
typedef struct Handle { struct Handle *next; void *icon; int pid; } Handle;
static Handle *handles;
static Handle *add(void *icon, int pid) {
    Handle *h = calloc(1, sizeof *h);
    h->icon = icon; h->pid = pid;
    pthread_mutex_lock(&lock); h->next = handles; handles = h; pthread_mutex_unlock(&lock);
    return h;
}
/* The record that holds icon h, or (icon = 0) that is the process handle h; NULL if none. */
static Handle *find(void *h, int icon, int unlink) {
    pthread_mutex_lock(&lock);
    Handle **p = &handles;
    while (*p && (icon ? (*p)->icon != h : *p != h || (*p)->icon)) p = &(*p)->next;
    Handle *r = *p;
    if (r && unlink) *p = r->next;
    pthread_mutex_unlock(&lock);
    return r;
}

/* ---- shlwapi ---- */
int PathIsNetworkPath(const char *path) {
    return path && path[0] == '\\' && path[1] == '\\' && path[2] && path[2] != '\\';
}

/* ---- shell32: SHGetFileInfo, user32: DestroyIcon ---- */
typedef struct { void *hIcon; int iIcon; uint dwAttributes; char szDisplayName[260]; char szTypeName[80]; } SHFILEINFO;

/* A blank (transparent) icon made by libgdiplus, which Mono's Icon.FromHandle accepts. */
static int (*create)(int, int, int, int, void *, void **), (*hicon)(void *, void **), (*dispose)(void *);
static void *blank_icon(int size) {
    static void *gdip; static int ready;
    pthread_mutex_lock(&lock);
    if (!ready) {
        ready = 1;
        int (*startup)(uintptr_t *, const void *, void *);
        if ((gdip = dlopen("libgdiplus.so.0", RTLD_NOW))
            && (startup = dlsym(gdip, "GdiplusStartup")) && (create = dlsym(gdip, "GdipCreateBitmapFromScan0"))
            && (hicon = dlsym(gdip, "GdipCreateHICONFromBitmap")) && (dispose = dlsym(gdip, "GdipDisposeImage"))) {
            struct { uint version; void *callback; int noThread, noCodecs; } in = { 1, 0, 0, 0 };
            uintptr_t token;
            if (startup(&token, &in, NULL) != 0) gdip = NULL;
        } else gdip = NULL;
    }
    pthread_mutex_unlock(&lock);
    void *bmp = NULL, *icon = NULL;
    if (!gdip || create(size, size, 0, 0x26200A /* PixelFormat32bppARGB */, NULL, &bmp) != 0) return NULL;
    if (hicon(bmp, &icon) != 0) icon = NULL;
    dispose(bmp);
    if (icon) add(icon, 0);
    return icon;
}

int DestroyIcon(void *icon) {
    Handle *h = icon ? find(icon, 1, 1) : NULL;
    if (!h) return 0;
    free(h);
    dispose(icon);
    return 1;
}

void *SHGetFileInfo(const char *path, uint attrs, SHFILEINFO *fi, uint cb, uint flags) {
    struct stat st;
    (void)attrs; (void)cb;
    if (!path || !fi) return 0;
    fi->hIcon = 0;
    if (!(flags & 0x10 /* SHGFI_USEFILEATTRIBUTES */) && stat(path, &st) != 0) return 0;
    if (flags & 0x200 /* SHGFI_DISPLAYNAME */) {
        int end = strlen(path), start;
        while (end > 1 && (path[end - 1] == '/' || path[end - 1] == '\\')) end--;
        for (start = end; start > 0 && path[start - 1] != '/' && path[start - 1] != '\\'; start--) ;
        if (start == end) start = 0;   /* "/" stays "/" */
        char name[260];
        snprintf(name, sizeof name, "%.*s", end - start, path + start);
        put(fi->szDisplayName, sizeof fi->szDisplayName, name);
    }
    if (flags & 0x100 /* SHGFI_ICON */) {
        fi->hIcon = blank_icon(flags & 1 /* SHGFI_SMALLICON */ ? 16 : 32);
        fi->iIcon = 0;
        if (!fi->hIcon) return 0;
    }
    return (void *)1;
}

/* ---- kernel32: SearchPath ---- */
static int regular(const char *p) { struct stat st; return stat(p, &st) == 0 && S_ISREG(st.st_mode); }

/* Drops "//", "/./" and "dir/.." from an absolute path, by its text as Windows' GetFullPathName does. */
static void tidy(char *p) {
    char *o = p, *s = p;
    for (size_t n; *s; s += n) {
        while (*s == '/') s++;
        n = strcspn(s, "/");
        if (n == 2 && s[0] == '.' && s[1] == '.') while (o > p && *--o != '/') ;
        else if (n && !(n == 1 && s[0] == '.')) { *o++ = '/'; memmove(o, s, n); o += n; }
    }
    if (o == p) *o++ = '/';
    *o = 0;
}

/* Looks for name (absolute, or in dir) and writes the full path to out. */
static int look(const char *dir, const char *name, char *out) {
    size_t len = 0;
    if (name[0] != '/' && dir[0] != '/' && getcwd(out, PATH_MAX)) len = strlen(out);   /* relative: from the current folder */
    if (name[0] == '/') snprintf(out, PATH_MAX, "%s", name);
    else snprintf(out + len, PATH_MAX - len, "%s%s%s%s", len ? "/" : "", dir, *dir ? "/" : "", name);
    if (out[0] == '/') tidy(out);
    return regular(out);
}

/* Windows' order: the given folder, else the current folder and then PATH. */
static int search(const char *dir, const char *name, char *out) {
    if (dir) return look(dir, name, out);
    if (look("", name, out)) return 1;
    const char *path = getenv("PATH");
    for (const char *p = path; p && *p; p = strchr(p, ':') ? strchr(p, ':') + 1 : "") {
        char d[PATH_MAX];
        snprintf(d, sizeof d, "%.*s", (int)strcspn(p, ":"), p);
        if (look(d, name, out)) return 1;
    }
    return 0;
}

uint SearchPath(const char *dir, const char *name, const char *ext, int n, char *buf, char **filepart) {
    char full[PATH_MAX], withext[PATH_MAX];
    if (filepart) *filepart = NULL;
    put(buf, n, "");
    if (!name || !*name) return 0;
    const char *base = strrchr(name, '/') ? strrchr(name, '/') + 1 : name;
    snprintf(withext, sizeof withext, "%s%s", name, ext && !strchr(base, '.') ? ext : "");
    /* then the name as given: Linux programs have no ".exe" */
    if (!search(dir, withext, full) && !search(dir, name, full)) return 0;
    if ((int)strlen(full) >= n) return strlen(full) + 1;   /* too small: the size needed */
    int len = put(buf, n, full);
    if (filepart) *filepart = strrchr(buf, '/') + 1;
    return len;
}

/* ---- kernel32, psapi: processes ---- */
void *OpenProcess(uint rights, int inherit, int pid) {
    char p[32];
    (void)rights; (void)inherit;
    snprintf(p, sizeof p, "/proc/%d", pid);
    return pid > 0 && access(p, F_OK) == 0 ? add(NULL, pid) : NULL;
}

uint GetModuleFileNameEx(void *process, void *module, char *buf, int n) {
    char p[32], exe[PATH_MAX];
    Handle *h = process ? find(process, 0, 0) : NULL;
    put(buf, n, "");
    if (!h || module) return 0;
    snprintf(p, sizeof p, "/proc/%d/exe", h->pid);
    ssize_t len = readlink(p, exe, sizeof exe - 1);
    if (len <= 0) return 0;
    exe[len] = 0;
    return put(buf, n, exe);
}

int CloseHandle(void *handle) {
    Handle *h = handle ? find(handle, 0, 1) : NULL;
    free(h);
    return h != NULL;
}

/* ---- user32: the X window that has the focus (none when it is the root or PointerRoot), and its owner ---- */
static int xerror;
static int on_error(Display *d, XErrorEvent *e) { (void)d; (void)e; xerror = 1; return 0; }
static int (*old_handler)(Display *, XErrorEvent *);

/* Takes the lock and the display (opened once, from $DISPLAY); errors are caught until x_end. */
static Display *x_begin(void) {
    static Display *dpy; static int tried;
    pthread_mutex_lock(&lock);
    if (!tried) { tried = 1; dpy = XOpenDisplay(NULL); }
    if (dpy) { xerror = 0; old_handler = XSetErrorHandler(on_error); }
    else pthread_mutex_unlock(&lock);
    return dpy;
}
static int x_end(Display *dpy) {
    XSync(dpy, False);
    XSetErrorHandler(old_handler);
    int ok = !xerror;
    pthread_mutex_unlock(&lock);
    return ok;
}

void *GetForegroundWindow(void) {
    Window w = None; int revert;
    Display *dpy = x_begin();
    if (!dpy) return 0;
    XGetInputFocus(dpy, &w, &revert);
    for (int i = 0; i < ScreenCount(dpy); i++) if (w == RootWindow(dpy, i)) w = None;   /* the desktop: none */
    if (!x_end(dpy) || w == PointerRoot) w = None;
    return (void *)(uintptr_t)w;
}

int IsWindowVisible(void *hwnd) {
    XWindowAttributes a;
    Display *dpy = hwnd ? x_begin() : NULL;
    if (!dpy) return 0;
    Status s = XGetWindowAttributes(dpy, (Window)(uintptr_t)hwnd, &a);
    return x_end(dpy) && s && a.map_state == IsViewable;
}

/* The pid of the X client that owns hwnd; the thread id returned is the pid too (Linux's main thread). */
uint GetWindowThreadProcessId(void *hwnd, uint *pid) {
    int ev, err; long n = 0; XResClientIdValue *ids = NULL; pid_t found = 0;
    XResClientIdSpec spec = { (XID)(uintptr_t)hwnd, XRES_CLIENT_ID_PID_MASK };
    if (pid) *pid = 0;
    Display *dpy = hwnd ? x_begin() : NULL;
    if (!dpy) return 0;
    if (XResQueryExtension(dpy, &ev, &err) && XResQueryClientIds(dpy, 1, &spec, &n, &ids) == Success) {
        for (long i = 0; i < n && found <= 0; i++) found = XResGetClientPid(&ids[i]);
        XResClientIdsDestroy(n, ids);
    }
    if (!x_end(dpy) || found < 0) found = 0;
    if (pid) *pid = found;
    return found;
}

/* ---- user32: Windows' own windows and messages. None exist here, so every call answers as
 * Windows does for a window that does not exist. ---- */
void *SendMessage(void *w, uint m, void *wp, void *lp) { (void)w; (void)m; (void)wp; (void)lp; return 0; }
int PostMessage(void *w, uint m, void *wp, void *lp) { (void)w; (void)m; (void)wp; (void)lp; return 0; }
int RedrawWindow(void *w, void *r, void *rgn, uint f) { (void)w; (void)r; (void)rgn; (void)f; return 0; }
int UpdateWindow(void *w) { (void)w; return 0; }
int GetClientRect(void *w, void *rect) { (void)w; (void)rect; return 0; }
void *FindWindow(const char *c, const char *t) { (void)c; (void)t; return 0; }
void *FindWindowEx(void *p, void *a, const char *c, const char *t) { (void)p; (void)a; (void)c; (void)t; return 0; }
int EnumChildWindows(void *p, void *f, void *l) { (void)p; (void)f; (void)l; return 0; }
void *GetParent(void *w) { (void)w; return 0; }
int GetClassName(void *w, char *buf, int n) { (void)w; put(buf, n, ""); return 0; }
int GetWindowText(void *w, char *buf, int n) { (void)w; put(buf, n, ""); return 0; }
int GetClipboardFormatName(uint f, char *buf, int n) { (void)f; put(buf, n, ""); return 0; }
