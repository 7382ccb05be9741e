/*
 * Stand-in for the Windows calls that src/NativeMethods.cs declares (user32, kernel32 and
 * magnification), for running under Mono on X11. App.config maps those DLL names onto this
 * library. Under Mono a Control.Handle is an X window id, so the window calls act on the real
 * X windows. The magnifier's drawing is a renderer and is not rebuilt: no screen content is
 * drawn; each transform and colour effect is written to stderr as one line of numbers instead.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/extensions/shape.h>

typedef struct { int left, top, right, bottom; } RECT;

#define WS_EX_TRANSPARENT 0x20
#define MAX_WINDOWS 64

static Display *display;
static int initialized;

/* The extended styles set so far, one entry a window. */
static struct { Window window; int exstyle; } styles[MAX_WINDOWS];
static int nstyles;

/* The magnifier windows, with the source, transform and colour effect each was given. */
static struct { Window window; RECT source; float transform[9], effect[25]; } magnifiers[MAX_WINDOWS];
static int nmagnifiers;

static Display *dpy(void)
{
    if (!display) {
        display = XOpenDisplay(NULL);
    }
    return display;
}

/* X has no empty windows, so a size of zero becomes one pixel. */
static unsigned int x_size(int n)
{
    return n > 0 ? n : 1;
}

static int find_magnifier(Window w)
{
    int i;
    for (i = 0; i < nmagnifiers; i++) {
        if (magnifiers[i].window == w) {
            return i;
        }
    }
    return -1;
}

static int find_style(Window w)
{
    int i;
    for (i = 0; i < nstyles; i++) {
        if (styles[i].window == w) {
            return i;
        }
    }
    if (nstyles == MAX_WINDOWS) {
        return -1;
    }
    styles[nstyles].window = w;
    styles[nstyles].exstyle = 0;
    return nstyles++;
}

/*
 * Gives the window and each of its ancestors below the root an empty input shape, or takes that
 * shape away again. A window manager's frame is one of them, and so is the window whose shape
 * the frame copies.
 */
static void set_click_through(Window w, int enable)
{
    Window root, parent, *children;
    unsigned int n;

    while (XQueryTree(display, w, &root, &parent, &children, &n)) {
        if (children) {
            XFree(children);
        }
        if (enable) {
            XShapeCombineRectangles(display, w, ShapeInput, 0, 0, NULL, 0, ShapeSet, Unsorted);
        } else {
            XShapeCombineMask(display, w, ShapeInput, 0, 0, None, ShapeSet);
        }
        if (parent == root || parent == None) {
            break;
        }
        w = parent;
    }
}

void *GetModuleHandle(const char *name)
{
    return dlopen(name, RTLD_LAZY);
}

int GetClientRect(Window w, RECT *r)
{
    XWindowAttributes a;

    if (!dpy() || !XGetWindowAttributes(display, w, &a)) {
        return 0;
    }
    r->left = 0;
    r->top = 0;
    r->right = a.width;
    r->bottom = a.height;
    return 1;
}

Window CreateWindowEx(int exstyle, const char *cls, const char *title, int style,
                      int x, int y, int width, int height,
                      Window parent, void *menu, void *instance, void *param)
{
    Window w;
    int screen;

    if (!initialized || strcmp(cls, "Magnifier") != 0 || !dpy() ||
            nmagnifiers == MAX_WINDOWS) {
        return 0;
    }
    screen = DefaultScreen(display);
    w = XCreateSimpleWindow(display, parent, x, y, x_size(width), x_size(height), 0,
                            BlackPixel(display, screen), BlackPixel(display, screen));
    XMapWindow(display, w);
    XFlush(display);
    magnifiers[nmagnifiers].window = w;
    nmagnifiers++;
    return w;
}

int DestroyWindow(Window w)
{
    int i = find_magnifier(w);

    if (i < 0) {
        return 0;
    }
    magnifiers[i] = magnifiers[--nmagnifiers];
    XDestroyWindow(display, w);
    XFlush(display);
    return 1;
}

int MoveWindow(Window w, int x, int y, int width, int height, int repaint)
{
    if (find_magnifier(w) < 0) {
        return 0;
    }
    XMoveResizeWindow(display, w, x, y, x_size(width), x_size(height));
    XFlush(display);
    return 1;
}

int GetWindowLong(Window w, int index)
{
    int i = find_style(w);
    return i < 0 ? 0 : styles[i].exstyle;
}

/*
 * WS_EX_TRANSPARENT lets the pointer go through the window to the windows beneath; without the
 * bit the window takes input again.
 */
int SetWindowLong(Window w, int index, int value)
{
    int i = find_style(w);
    int old;

    if (i < 0 || !dpy()) {
        return 0;
    }
    old = styles[i].exstyle;
    styles[i].exstyle = value;
    set_click_through(w, value & WS_EX_TRANSPARENT);
    XFlush(display);
    return old;
}

int SetLayeredWindowAttributes(Window w, unsigned int key, unsigned char alpha,
                               unsigned int flags)
{
    return 1;
}

int SetWindowPos(Window w, Window after, int x, int y, int cx, int cy, unsigned int flags)
{
    return 1;
}

int InvalidateRect(Window w, const RECT *r, int erase)
{
    return 1;
}

int MagInitialize(void)
{
    initialized++;
    return 1;
}

int MagUninitialize(void)
{
    if (!initialized) {
        return 0;
    }
    initialized--;
    return 1;
}

int MagSetWindowSource(Window w, RECT source)
{
    int i = find_magnifier(w);

    if (i < 0) {
        return 0;
    }
    magnifiers[i].source = source;
    return 1;
}

/*
 * Keeps a magnifier's transform (9 numbers) or colour effect (25 numbers) and, since the
 * magnifier's drawing is not rebuilt, writes them to stderr as one line.
 */
static int keep_matrix(Window w, const char *name, const float *v, int effect)
{
    int i = find_magnifier(w);
    int j, n = effect ? 25 : 9;

    if (i < 0) {
        return 0;
    }
    memcpy(effect ? magnifiers[i].effect : magnifiers[i].transform, v, n * sizeof *v);
    fprintf(stderr, "%s:", name);
    for (j = 0; j < n; j++) {
        fprintf(stderr, " %g", v[j]);
    }
    fprintf(stderr, "\n");
    return 1;
}

int MagSetWindowTransform(Window w, const float *transform)
{
    return keep_matrix(w, "MagSetWindowTransform", transform, 0);
}

int MagSetColorEffect(Window w, const float *effect)
{
    return keep_matrix(w, "MagSetColorEffect", effect, 1);
}
