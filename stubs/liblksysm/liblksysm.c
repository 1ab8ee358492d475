/*
 * liblksysm.c - replacement of the maker's native library liblksysm
 * (dungeon generator and licence check), which cannot be had.
 *
 * It is written from its callers only (CRLDGeneratorDll.cs, CRLDGRoom.cs,
 * CRLDGPath.cs, CRogueLikeDangeonGenerator.cs and the Mine, Forest, Tower
 * and Alpine dungeon generators, CLicenseKey.cs); it is not the maker's code
 * and does not make the same layouts.
 *
 * LICENCE CHECK: verify_ibkey() REFUSES EVERY KEY, ALWAYS (it returns 1,
 * never 0). Nothing in this file accepts a key.
 *
 * Dungeon generator (lkdg_*): one layout per handle in the 40x30 map.
 * - The map is cut into a grid of nh x nv cells (3-4 x 2-3, mountain 2-3 x
 *   2-3). Each cell holds one room (id = index = row * nh + column, hv_x /
 *   hv_y = its column / row), kept 2 cells inside its cell, so rooms are at
 *   least 4 cells apart and never touch the map edge. Cells of the middle
 *   grid rows may instead hold a node (isnode = 1): a 1x1 junction.
 *   Rooms are at least 5 high (the mountain's at least 3) and 5 wide (a
 *   path and a gateway on a Mine room's top wall leave room for its
 *   minerals), and side paths meet them clear of the two rows at each
 *   corner, where the Tower walls in its extra gateways.
 *   Rooms of the top and bottom grid rows are real rooms (at least 3x3):
 *   nothing lies above the top ones, below the bottom ones, left of the
 *   first column or right of the last, so the gateway searches of the
 *   Mine, Forest and Tower generators (which retry until they succeed)
 *   always find a place, and every gateway is inside the map.
 * - lkdg_init_mountain: the rooms are not rectangles (isrect = 0): row k of
 *   a room spans x + k .. x + width - 1 - k, as dg_room/CRLDGRoom read it.
 *   Otherwise isrect = 1.
 * - Paths join grid neighbours: a random spanning tree plus a few extra
 *   links. roomid_from is the left/upper room, roomid_to the right/lower one;
 *   the cells go from `from` to `to`, the first and last cell lie next to
 *   their room and step straight out of it, and no path crosses a room or
 *   the cell row just above a room (where the Mine puts its minerals).
 *   Every room is therefore reachable from every other one.
 * - Mountain: the path from the bottom room leaves it from its bottom row
 *   on the side where the Alpine generator puts its gateway, so that this
 *   gateway touches a path cell.
 * - Deterministic: each handle has its own small PRNG (xorshift32) seeded
 *   from randseed, the dungeon id and the handle's index.
 * - Handles are 1..MAX_LAYOUTS, kept in a table until lkdg_close (not
 *   thread-safe, as the single caller needs no more).
 */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

/* C# structs: all int, sequential */
typedef struct { int x, y, hv_x, hv_y, width, height, id, isnode, isrect; } dg_room;
typedef struct { int roomid_from, roomid_to, length; } dg_path;
typedef struct { int x, y; } dg_pos;

#define MAP_W 40
#define MAP_H 30
#define NUM_HANDLE 15          /* CRLDGeneratorDll.num_handle */
#define NUM_HANDLE_MOUNTAIN 10 /* CRLDGeneratorDll.num_handle_mountain */
#define MAX_ROOMS 16
#define MAX_PATHS 32
#define MAX_PATHLEN (MAP_W + MAP_H)
#define MAX_LAYOUTS 256

typedef struct {
    int mountain, generated;
    uint32_t seed, rng;
    int nh, nv, nrooms, npaths;
    dg_room rooms[MAX_ROOMS];
    dg_path paths[MAX_PATHS];
    dg_pos pos[MAX_PATHS][MAX_PATHLEN];
} layout;

static layout *slots[MAX_LAYOUTS]; /* handle = slot index + 1 */

/* ---- PRNG ---- */
static uint32_t mix32(uint32_t h)
{
    h ^= h >> 16; h *= 0x7feb352dU;
    h ^= h >> 15; h *= 0x846ca68bU;
    h ^= h >> 16;
    return h;
}
static uint32_t rnd(layout *L)
{
    uint32_t s = L->rng;
    s ^= s << 13; s ^= s >> 17; s ^= s << 5;
    return L->rng = s;
}
static int rrange(layout *L, int lo, int hi) /* lo..hi inclusive */
{
    return hi <= lo ? lo : lo + (int)(rnd(L) % (uint32_t)(hi - lo + 1));
}

/* ---- room rows (as CRLDGRoom.x(y)/x_right(y)) ---- */
static int rleft(const dg_room *r, int k) { return r->isrect == 1 ? r->x : r->x + k; }
static int rright(const dg_room *r, int k) { return r->x + r->width - 1 - (r->isrect == 1 ? 0 : k); }

/* a value in lo..hi, away from both ends when there is room for it */
static int inner(layout *L, int lo, int hi) { return hi - lo >= 2 ? rrange(L, lo + 1, hi - 1) : rrange(L, lo, hi); }

/* the row where a side path meets a room: clear of the two rows at each corner, where the
   Tower walls in its extra gateways (CIBDangeonGenerator_Tower.set_ex_innergate_door/outergate) */
static int siderow(layout *L, int h) { return h >= 5 ? rrange(L, 2, h - 3) : inner(L, 0, h - 1); }

static layout *get(int handle)
{
    return (handle >= 1 && handle <= MAX_LAYOUTS) ? slots[handle - 1] : NULL;
}

/* ---- paths ---- */
static void walk(layout *L, int p, int x, int y) /* straight line from the last cell to (x,y) */
{
    dg_path *pa = &L->paths[p];
    dg_pos *c = L->pos[p];
    if (pa->length == 0) { c[0].x = x; c[0].y = y; pa->length = 1; return; }
    while (c[pa->length - 1].x != x || c[pa->length - 1].y != y) {
        dg_pos n = c[pa->length - 1];
        n.x += (x > n.x) - (x < n.x);
        n.y += (y > n.y) - (y < n.y);
        c[pa->length++] = n;
    }
}

/* a: left (horizontal) or upper (vertical) room; ka/kb: forced side row or -1 */
static void connect(layout *L, int a, int b, int horizontal, int ka, int kb)
{
    dg_room *A = &L->rooms[a], *B = &L->rooms[b];
    int p = L->npaths++;
    L->paths[p].roomid_from = a;
    L->paths[p].roomid_to = b;
    L->paths[p].length = 0;
    if (horizontal) {
        int xm, ya, yb;
        if (ka < 0) ka = siderow(L, A->height);
        if (kb < 0) kb = siderow(L, B->height);
        ya = A->y + ka; yb = B->y + kb;
        xm = rrange(L, rright(A, 0) + 2, rleft(B, 0) - 2);
        walk(L, p, rright(A, ka) + 1, ya);
        walk(L, p, xm, ya);
        walk(L, p, xm, yb);
        walk(L, p, rleft(B, kb) - 1, yb);
    } else {
        int kl = A->height - 1;
        int xa = inner(L, rleft(A, kl), rright(A, kl));
        int xb = inner(L, rleft(B, 0), rright(B, 0));
        int ya = A->y + A->height, yb = B->y - 1;
        int ym = rrange(L, ya + 1, yb - 1);
        walk(L, p, xa, ya);
        walk(L, p, xa, ym);
        walk(L, p, xb, ym);
        walk(L, p, xb, yb);
    }
}

static int find(int *uf, int i) { while (uf[i] != i) i = uf[i] = uf[uf[i]]; return i; }

static void generate(layout *L)
{
    int c, r, i, nedges = 0, uf[MAX_ROOMS];
    int ea[MAX_PATHS], eb[MAX_PATHS], eh[MAX_PATHS], used[MAX_PATHS];
    int bottom = -1, bside = -1, bnb = -1;

    L->rng = L->seed ? L->seed : 0x6d2b79f5U;
    L->nh = L->mountain ? rrange(L, 2, 3) : rrange(L, 3, 4);
    L->nv = rrange(L, 2, 3);
    L->nrooms = L->nh * L->nv;
    L->npaths = 0;

    /* rooms: one per grid cell, 2 cells inside it */
    for (r = 0; r < L->nv; r++) {
        for (c = 0; c < L->nh; c++) {
            dg_room *R = &L->rooms[r * L->nh + c];
            int x0 = c * MAP_W / L->nh + 2, x1 = (c + 1) * MAP_W / L->nh - 3;
            int y0 = r * MAP_H / L->nv + 2, y1 = (r + 1) * MAP_H / L->nv - 3;
            int aw = x1 - x0 + 1, ah = y1 - y0 + 1;
            memset(R, 0, sizeof *R);
            R->id = r * L->nh + c;
            R->hv_x = c;
            R->hv_y = r;
            R->isrect = L->mountain ? 0 : 1;
            if (r > 0 && r < L->nv - 1 && rrange(L, 0, 2) == 0) {
                R->isnode = 1;
                R->width = R->height = 1;
            } else if (L->mountain) {
                /* row k is width - 2k wide: keep the bottom row >= 3 */
                int hmax = (aw - 3) / 2 + 1;
                R->height = rrange(L, 3, hmax < ah ? hmax : ah);
                R->width = rrange(L, 2 * (R->height - 1) + 3, aw);
            } else {
                R->width = rrange(L, aw / 2 > 5 ? aw / 2 : 5, aw);
                R->height = rrange(L, ah / 2 > 5 ? ah / 2 : 5, ah);
            }
            R->x = rrange(L, x0, x1 - R->width + 1);
            R->y = rrange(L, y0, y1 - R->height + 1);
        }
    }

    /* grid links, shuffled */
    for (r = 0; r < L->nv; r++)
        for (c = 0; c < L->nh; c++) {
            i = r * L->nh + c;
            if (c + 1 < L->nh) { ea[nedges] = i; eb[nedges] = i + 1; eh[nedges++] = 1; }
            if (r + 1 < L->nv) { ea[nedges] = i; eb[nedges] = i + L->nh; eh[nedges++] = 0; }
        }
    for (i = nedges - 1; i > 0; i--) {
        int j = rrange(L, 0, i), t;
        t = ea[i]; ea[i] = ea[j]; ea[j] = t;
        t = eb[i]; eb[i] = eb[j]; eb[j] = t;
        t = eh[i]; eh[i] = eh[j]; eh[j] = t;
    }

    /* spanning tree (Kruskal) plus about one link in four of the rest */
    for (i = 0; i < L->nrooms; i++) uf[i] = i;
    for (i = 0; i < nedges; i++) {
        int fa = find(uf, ea[i]), fb = find(uf, eb[i]);
        used[i] = (fa != fb);
        if (used[i]) uf[fa] = fb;
        else used[i] = rrange(L, 0, 3) == 0;
    }

    /* mountain: bottom room as CRLDGRoomManager.get_room_bottom picks it and
       the side of the Alpine outer gateway ((x_lt + x_rt) / 2 < width / 2: right) */
    if (L->mountain) {
        for (i = 0; i < L->nrooms; i++) {
            dg_room *R = &L->rooms[i];
            if (bottom < 0 || L->rooms[bottom].y + L->rooms[bottom].height < R->y + R->height) bottom = i;
        }
        c = L->rooms[bottom].hv_x;
        bside = (rleft(&L->rooms[bottom], 0) + rright(&L->rooms[bottom], 0)) / 2 < MAP_W / 2 ? 1 : 0;
        if (bside && c + 1 < L->nh) bnb = bottom + 1;
        else if (!bside && c > 0) bnb = bottom - 1;
    }

    for (i = 0; i < nedges; i++) {
        int ka = -1, kb = -1;
        if (bnb >= 0 && eh[i] && ((ea[i] == bottom && eb[i] == bnb) || (ea[i] == bnb && eb[i] == bottom))) {
            used[i] = 1;
            if (ea[i] == bottom) ka = L->rooms[bottom].height - 1;
            else kb = L->rooms[bottom].height - 1;
        }
        if (used[i]) connect(L, ea[i], eb[i], eh[i], ka, kb);
    }
    L->generated = 1;
}

static layout *ready(int handle)
{
    layout *L = get(handle);
    if (L && !L->generated) generate(L);
    return L;
}

static int init_handles(int *handles, int count, int dungeon_id, int randseed, int mountain)
{
    int i, s = 0;
    if (!handles) return -1;
    for (i = 0; i < count; i++) {
        layout *L;
        while (s < MAX_LAYOUTS && slots[s]) s++;
        L = s < MAX_LAYOUTS ? (layout *)calloc(1, sizeof *L) : NULL;
        if (!L) {
            while (--i >= 0) { free(slots[handles[i] - 1]); slots[handles[i] - 1] = NULL; handles[i] = 0; }
            return -1;
        }
        L->mountain = mountain;
        L->seed = mix32((uint32_t)randseed ^ mix32((uint32_t)dungeon_id * 0x9e3779b9U + (uint32_t)i + 1U));
        slots[s] = L;
        handles[i] = s + 1;
    }
    return 0;
}

/* ---- entry points ---- */

/* Licence check: refuses every key, always. */
int verify_ibkey(const char *key)
{
    (void)key;
    return 1;
}

/* 0 on success, -1 on failure (CRLDGeneratorDll.generate_dungeons) */
int lkdg_init(int *handles, int dungeon_id, int randseed)
{
    return init_handles(handles, NUM_HANDLE, dungeon_id, randseed, 0);
}

int lkdg_init_mountain(int *handles, int randseed)
{
    return init_handles(handles, NUM_HANDLE_MOUNTAIN, 3, randseed, 1);
}

int lkdg_generate(int *handles, int count_handles, int try_times)
{
    int i, ret = 0;
    (void)try_times;
    if (!handles) return -1;
    for (i = 0; i < count_handles; i++)
        if (!ready(handles[i])) ret = -1;
    return ret;
}

int lkdg_close(int *handles, int count_handles)
{
    int i;
    if (!handles) return -1;
    for (i = 0; i < count_handles; i++) {
        if (get(handles[i])) {
            free(slots[handles[i] - 1]);
            slots[handles[i] - 1] = NULL;
        }
    }
    return 0;
}

/* counts: 0 for an unknown handle (the C# sizes its arrays with them) */
int lkdg_count_rooms(int handle)
{
    layout *L = ready(handle);
    return L ? L->nrooms : 0;
}

int lkdg_count_paths(int handle)
{
    layout *L = ready(handle);
    return L ? L->npaths : 0;
}

/* copies at most size entries; returns how many, or -1 */
int lkdg_get_room(int handle, dg_room *rooms, int size)
{
    layout *L = ready(handle);
    int n;
    if (!L || !rooms || size < 0) return -1;
    n = size < L->nrooms ? size : L->nrooms;
    memcpy(rooms, L->rooms, (size_t)n * sizeof *rooms);
    return n;
}

int lkdg_get_path(int handle, dg_path *path, int size)
{
    layout *L = ready(handle);
    int n;
    if (!L || !path || size < 0) return -1;
    n = size < L->npaths ? size : L->npaths;
    memcpy(path, L->paths, (size_t)n * sizeof *path);
    return n;
}

/* the cells of the path from roomid_from to roomid_to, in that order */
int lkdg_get_pathpos(int handle, int roomid_from, int roomid_to, dg_pos *pos, int size)
{
    layout *L = ready(handle);
    int i, n;
    if (!L || !pos || size < 0) return -1;
    for (i = 0; i < L->npaths; i++) {
        if (L->paths[i].roomid_from == roomid_from && L->paths[i].roomid_to == roomid_to) {
            n = size < L->paths[i].length ? size : L->paths[i].length;
            memcpy(pos, L->pos[i], (size_t)n * sizeof *pos);
            return n;
        }
    }
    return -1;
}
