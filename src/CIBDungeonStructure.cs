/*
 * Holds one dungeon floor: its rooms, paths, decorations, drop items, gates and three per-cell
 * grids indexed [x, y] for block type, object id and object parameter. Callers register rooms,
 * paths and gates, then call refresh_map, which rebuilds the grids in layers: walls, then path
 * cells, then room floors and minerals, then gate cells. Each later layer overwrites the earlier
 * ones. get_memento flattens the scalars and grids into a CMemento and appends one child memento
 * per gate, room, path, decoration and item. set_memento reads them back in exactly that order.
 * The leading tag 10001 decides whether the extra gate pair is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ダンジョン内の構造
public class CIBDungeonStructure {
    /// <summary>
    /// Each room's position in this list equals its roomid, because pushback_room assigns the
    /// current Count before adding, so room(id) indexes directly by id.
    /// </summary>
    private System.Collections.Generic.List<CIBDungeonRoom> rooms = new System.Collections.Generic.List<CIBDungeonRoom>();
    private System.Collections.Generic.List<CIBDungeonPath> paths = new System.Collections.Generic.List<CIBDungeonPath>();
    private System.Collections.Generic.List<CIBDungeonDecoration> decos = new System.Collections.Generic.List<CIBDungeonDecoration>();
    private System.Collections.Generic.List<CIBDungeonDropItem> items = new System.Collections.Generic.List<CIBDungeonDropItem>();
    /// <summary>
    /// inner being null marks the innermost floor (see is_inner_most). outer is dereferenced
    /// unconditionally by refresh_map and outer_gate(int).
    /// </summary>
    private CIBDungeonGate inner;
    private CIBDungeonGate outer;
    /// <summary>
    /// Extra gate pair set through set_exgate; either may be null, and refresh_map and get_memento
    /// skip a null one.
    /// </summary>
    private CIBDungeonGate einner;
    private CIBDungeonGate eouter;
    
    /// <summary>
    /// The three grids are allocated only by refresh_map or set_memento. Until one of them runs
    /// they are null, so set_objectblock and the map_* getters cannot be used before that.
    /// </summary>
    private int[,] map;
    private int[,] objid;
    private int[,] objparam;
    private int mw;
    private int mh;
    private int mcount;

    /// コンストラクタ
    public CIBDungeonStructure() {

    }

    /// <summary>
    /// Byte size of the values written with push_data in get_memento: four header ints, three int
    /// grids of mw*mh, four bools and four counts. For a 10x8 map: 16 + 4*3*80 + 4 + 16 = 996.
    /// Child mementos are added with push_child and are not counted here.
    /// </summary>
    private int memento_size() {
        return sizeof(int) * 4 + sizeof(int) * 3 * (mw * mh) + sizeof(bool) * 4 + sizeof(int) * 4;
    }
    
    /// 所有する部屋を登録する
    public void pushback_room(CIBDungeonRoom room) {
        // IDを振り直す
        room.roomid = rooms.Count;
        rooms.Add(room);
    }
    /// 所有する通路を登録する
    public void pushback_path(CIBDungeonPath path) {
        // IDを振り直す
        path.pathid = paths.Count;
        // Same renumbering as rooms: path(id) relies on pathid equalling the list index.
        paths.Add(path);
    }
    /// 装飾を登録する
    public void pushback_decoration(int x, int y, EBlockID blockid) {
        CIBDungeonDecoration dec = new CIBDungeonDecoration();
        dec.x = x;
        dec.y = y;
        dec.blockid = blockid;
        decos.Add(dec);
    }

    /// 出口(階変更用)を登録する
    public void set_gate(CIBDungeonGate gate)
    {
        // Gates are routed by their own kind. A second gate of the same kind replaces the first
        // without notice.
        if (gate.is_innergate())
        {
            inner = gate;
        }
        else
        {
            outer = gate;
        }
    }
    public void set_exgate(CIBDungeonGate gate) {
        if (gate.is_innergate()) {
            einner = gate;
        } else {
            eouter = gate;
        }
    }

    /// モンスターの出現数を設定する
    public void set_monster_count(int monster_count) {
        mcount = monster_count;
    }

    /// 障害物の設定
    public void set_objectblock(int x, int y, EIBObjectID objectid, int objectparam = 0) {
        // Writes both the object id and its parameter, so placing an object also resets any
        // earlier parameter at that cell to objectparam (0 by default).
        objid[x, y] = (int)objectid;        
        objparam[x, y] = objectparam;        
    }
    public void set_objectparam(int x, int y, int objectparam = 0) {
        objparam[x, y] = objectparam;        
    }

    /// ブロック座標の更新
    public void refresh_map(int mapwidth, int mapheight) {
        this.mw = mapwidth;
        this.mh = mapheight;

        this.map = new int[mw, mh];
        this.objid = new int[mw, mh];
        this.objparam = new int[mw, mh];

        // マップデータを書き出す
        int x, y;

        // 全体を壁にする
        for (y=0; y<mh; y++) {
            for (x=0; x<mw; x++) {
                map[x, y] = (int)EBlockType.Wall;
                set_objectblock(x, y, EIBObjectID.None);
            }
        }

        // Paths are drawn before rooms, so wherever a path runs through a room the room's floor
        // overwrites the path cells.
        for (int n=0; n<num_path(); n++) {
            for (int i=0; i<path(n).length(); i++) {
                map[path(n).x(i), path(n).y(i)] = (int)EBlockType.Path;
            }
        }

        for (int n=0; n<num_room(); n++) {
            for (y=room(n).top(); y<=room(n).bottom(); y++) {
                // left and right take the row offset from the room's top. For example, with top=5,
                // row y=7 fills from left(2) to right(2) inclusive, which lets rooms have
                // non-rectangular outlines.
                for (x=room(n).left(y - room(n).top()); x<=room(n).right(y - room(n).top()); x++) {
                    map[x, y] = (int)EBlockType.Floor;
                }
            }
            
            // 鉱物を配置する
            for (int i=0; i<room(n).num_mineral(); i++) {
                // Mineral cells replace the floor with the room's mineral block value and get
                // MINERAL_RESV_MAX as their object parameter. Mineral coordinates must lie inside
                // the grid or the assignment throws.
                map[room(n).x_mineral(i), room(n).y_mineral(i)] = (int)room(n).mineral_id();
                objparam[room(n).x_mineral(i), room(n).y_mineral(i)] = IBCONST.MINERAL_RESV_MAX;
            }
        }

        // ゲートを配置する
        map[outer.x, outer.y] = (int)EBlockType.Outer;
        if (!is_inner_most()) {
            map[inner.x, inner.y] = (int)EBlockType.Inner;
        }
        if (eouter != null) {
            map[eouter.x, eouter.y] = (int)EBlockType.Outer;
        }
        if (einner != null) {
            map[einner.x, einner.y] = (int)EBlockType.Inner;
        }
    }

    /// アイテムを追加する
    public void deploy_item(int objid, int x, int y) {
        CIBDungeonDropItem drop = new CIBDungeonDropItem();

        drop.x = x;
        drop.y = y;
        drop.objid = objid;
        
        items.Add(drop);
    }

    /// 所有するアイテムの数を取得する
    public int num_dropitem() { return items.Count; }

    /// 所有するアイテム情報を取得する
    public CIBDungeonDropItem dropitem(int index) { return items[index];}


    /// 所有する部屋の数を取得する
    public int num_room() { return rooms.Count; }
    /// 所有する部屋を取得する
    public CIBDungeonRoom room(int id) { return rooms[id]; }
    /// 所有する部屋を取得する
    public CIBDungeonRoom room(int room_x, int room_y) {
        // Matches on the rooms' x and y fields and returns the first match, or null. This differs
        // from room(int), which indexes by list position.
        int i;
        for (i=0; i<rooms.Count; i++) {
            if (rooms[i].x == room_x &&
                rooms[i].y == room_y) {
                return rooms[i];
            }
        }
    
        return null;
    }
                
    /// 指定した座標を含む部屋を取得する
    public CIBDungeonRoom where_room(int x, int y) {
        // Checks the room's row span first, then that row's own left/right bounds. The first
        // containing room in list order wins, and null means the cell is in no room.
        int i;
        for (i=0; i<rooms.Count; i++) {
            if (rooms[i].top() <= y && y <= rooms[i].bottom()) {
                int idx = y - rooms[i].top();
                if (rooms[i].left(idx) <= x && x <= rooms[i].right(idx)) {
                    return rooms[i];
                }
            }
        }

        // 見つからなかった
        return null;
    }

    /// 所有する部屋リストを取得する
    public void get_rooms(ref List<int> dest, bool include_room=true, bool include_node=false) {
        // include ... 指定したロケーションをリストに含めるかどうか
        dest.Clear();

        // include_room and include_node are independent. Both false yields an empty list, and both
        // true yields every roomid in list order.
        foreach (CIBDungeonRoom room in rooms) {
            if (include_room && !room.is_node) {
                dest.Add(room.roomid);
            }

            if (include_node && room.is_node) {
                dest.Add(room.roomid);
            }
        }
    }
    /// <summary>
    /// Returns a fresh list, so shuffling or editing it never reorders the rooms owned here.
    /// </summary>
    public System.Collections.Generic.List<CIBDungeonRoom> get_roomlist(bool is_rand = false, bool without_node = true) {
        // dest ... 部屋ノードの配列
        // is_rand ... trueならリストの順番をランダムで組替える
        // without_node ... trueならノードを除外する
        List<CIBDungeonRoom> dest = new List<CIBDungeonRoom>();

        foreach (CIBDungeonRoom room in rooms) {
            if (without_node && room.is_node) {
                continue;
            }

            dest.Add(room);
        }

        if (is_rand) {
            IBFUNC.shuffle_list(dest);
        }

        return dest;
    }

    /// 所有する通路の数を取得する
    public int num_path() { return paths.Count; }

    /// 所有する通路を取得する
    public CIBDungeonPath path(int id) { return paths[id]; }

    /// 所有する装飾の数を取得する
    public int num_decoration() { return decos.Count; }

    /// 所有する装飾を取得する
    public CIBDungeonDecoration decoration(int id) { return decos[id]; }

    /// 指定した座標が含まれる部屋のIDを取得する
    /// 含まれない場合は-1を返す
    public int get_roomid_included_pos(int x, int y) {
        // Returns the list index, which equals roomid under pushback_room's numbering. Membership
        // is decided by the room's is_in_room rather than by where_room's row test.
        for (int i=0; i<rooms.Count; i++) {
            if (rooms[i].is_in_room(x, y)) {
                return i;
            }
        }

        // 見つからなかった場合
        return -1;
    }

    /// 内側に進むためのゲートを取得する
    public CIBDungeonGate inner_gate() {
        return inner;
    }

    /// 外側（入口方向）に進むためのゲートを取得する
    public CIBDungeonGate outer_gate () {
        return outer;
    }

    /// 最内部であるか？
    public bool is_inner_most() {
        return (inner == null);
    }

    public CIBDungeonGate inner_exgate() {
        return einner;
    }
    public CIBDungeonGate outer_exgate() {
        return eouter;
    }

    public CIBDungeonGate inner_gate(int roomid) {
        // Returns inner when its roomid matches, otherwise einner regardless of einner's own
        // roomid (which may be null). inner must not be null here.
        return (inner.roomid == roomid) ? inner : einner;
    }

    public CIBDungeonGate outer_gate(int roomid) {
        // Same rule as inner_gate(int): outer on a match, otherwise eouter, which may be null.
        return (outer.roomid == roomid) ? outer : eouter;
    }

    /// ブロックの種別
    public EBlockType map_blocktype(int x, int y) { return (EBlockType)(map[x, y]); }

    /// オブジェクトのブロックID
    public EIBObjectID map_objectid(int x, int y) { return (EIBObjectID)(objid[x, y]); }

    /// オブジェクトのブロックパラメータ
    public int map_objectparam(int x, int y) { return objparam[x, y]; }

    /// マップの幅を返す
    public int width()
    {
        return this.mw;
    }

    /// マップの高さを返す
    public int height()
    {
        return this.mh;
    }

    /// 登場するモンスター召喚の数
    public int num_monster() { return mcount; }

    /// <summary>
    /// Flattens row-major: element (x, y) goes to x + y*width. For example, with width 10, (3, 2)
    /// lands at index 23.
    /// </summary>
    int[]
    get_sequential(int[,] array, int width, int height) {
        int[] dst = new int[width * height];
        for (int y=0; y<height; y++) {
            for (int x=0; x<width; x++) {
                dst[x + y * width] = array[x, y];
            }
        }
        return dst;
    }
    int[,]
    reposit_sequential(int[] sequential, int width, int height) {
        int[,] dst = new int[width, height];
        for (int y=0; y<height; y++) {
            for (int x=0; x<width; x++) {
                dst[x, y] = sequential[x + y * width];
            }
        }
        return dst;
    }

    /// Mementoパターン：状態の読み込み
    public CMemento get_memento() {
        CMemento me = new CMemento();
        int p = 0;
        
        me.init(memento_size());
        // The leading int is a format tag read back by valid_memento and set_memento. Every push
        // below must stay in the same order as the pops in set_memento.
        me.push_data(10001, ref p);
        me.push_data(mw, ref p);
        me.push_data(mh, ref p);
        me.push_data(mcount, ref p);
        me.push_data(get_sequential(map, mw, mh), ref p, false);
        me.push_data(get_sequential(objid, mw, mh), ref p, false);
        me.push_data(get_sequential(objparam, mw, mh), ref p, false);
        // Presence flags and counts tell set_memento how many child mementos to consume. Children
        // are appended in the order inner, outer, rooms, paths, decorations, items, einner,
        // eouter.
        me.push_data(inner != null, ref p);
        me.push_data(outer != null, ref p);
        me.push_data(rooms.Count, ref p);
        me.push_data(paths.Count, ref p);
        me.push_data(decos.Count, ref p);
        me.push_data(items.Count, ref p);
        me.push_data(einner != null, ref p);
        me.push_data(eouter != null, ref p);
        
        if (inner != null) {
            me.push_child(inner.get_memento());
        }
        if (outer != null) {
            me.push_child(outer.get_memento());
        }
        foreach (CIBDungeonRoom r in rooms) {
            me.push_child(r.get_memento());
        }
        foreach (CIBDungeonPath p2 in paths) {
            me.push_child(p2.get_memento());
        }
        foreach (CIBDungeonDecoration d in decos) {
            me.push_child(d.get_memento());
        }
        foreach (CIBDungeonDropItem i in items) {
            me.push_child(i.get_memento());
        }
        if (einner != null) {
            me.push_child(einner.get_memento());
        }
        if (eouter != null) {
            me.push_child(eouter.get_memento());
        }

        return me;
    }

    /// Mementoパターン：状態の書き込み
    public int set_memento(CMemento m) {
        // An unsupported tag returns -1 before anything is read, leaving the current state
        // untouched.
        if (!valid_memento(m)) {
            return -1;
        }
        int cp = 0;
        int p = 0;

        int cid;
        bool inexist, outexist;
        bool einexist = false, eoutexist = false;

        int room_count, path_count, deco_count, item_count;
        
        m.pop_data(out cid, ref p);
        // mw and mh are read straight into the fields because the grid reads that follow need
        // mw*mh as their length.
        m.pop_data(out mw, ref p);
        m.pop_data(out mh, ref p);
        m.pop_data(out mcount, ref p);
        
        this.map = reposit_sequential(m.pop_intarray(ref p, mw * mh), mw, mh);
        this.objid = reposit_sequential(m.pop_intarray(ref p, mw * mh), mw, mh);
        this.objparam = reposit_sequential(m.pop_intarray(ref p, mw * mh), mw, mh);
        
        m.pop_data(out inexist, ref p);
        m.pop_data(out outexist, ref p);
        m.pop_data(out room_count, ref p);
        m.pop_data(out path_count, ref p);
        m.pop_data(out deco_count, ref p);
        m.pop_data(out item_count, ref p);
        
        // The extra-gate flags are read only for tag 10001. For lower tags they stay false, so no
        // extra-gate children are consumed and einner and eouter end up null.
        if (cid == 10001) {
            m.pop_data(out einexist, ref p);
            m.pop_data(out eoutexist, ref p);
        }
        
        // Gates and lists are reset before rebuilding, so an absent flag or a zero count leaves no
        // stale object from the previous state.
        inner = null;
        outer = null;
        if (inexist) {
            inner = new CIBDungeonGate(this, m.pop_child(ref cp));
        }
        if (outexist) {
            outer = new CIBDungeonGate(this, m.pop_child(ref cp));
        }
        
        // Children are consumed sequentially through cp. Rooms must be read after the gates and
        // before paths to match get_memento's push order.
        this.rooms.Clear();
        for (int i = 0; i < room_count; i++) {
            CIBDungeonRoom r = new CIBDungeonRoom(this, m.pop_child(ref cp));
            this.rooms.Add(r);
        }
        
        this.paths.Clear();
        for (int i = 0; i < path_count; i++) {
            CIBDungeonPath pth = new CIBDungeonPath(this, m.pop_child(ref cp));
            this.paths.Add(pth);
        }

        this.decos.Clear();
        for (int i = 0; i < deco_count; i++) {
            CIBDungeonDecoration d = new CIBDungeonDecoration();
            d.set_memento(this, m.pop_child(ref cp));
            this.decos.Add(d);
        }

        this.items.Clear();
        for (int i = 0; i < item_count; i++) {
            CIBDungeonDropItem d = new CIBDungeonDropItem();
            d.set_memento(this, m.pop_child(ref cp));
            this.items.Add(d);
        }
        
        einner = null;
        eouter = null;
        if (cid == 10001) {
            if (einexist) {
                einner = new CIBDungeonGate(this, m.pop_child(ref cp));
            }
            if (eoutexist) {
                eouter = new CIBDungeonGate(this, m.pop_child(ref cp));
            }
        }

        return 0;
    }

    /// Mementoパターン：記憶の整合性
    public bool valid_memento(CMemento m) {
        // Reads the tag written first by get_memento and accepts any tag up to 10001.
        return (m.get_int(0) <= 10001);
    }
}
