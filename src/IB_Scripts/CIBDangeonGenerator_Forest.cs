/*
 * Turns a generated roguelike room layout into a forest layer. A weighted template is picked, and
 * only its charnum is used, as the monster count. generate looks for a gate cell beside a room in
 * the rightmost room column and another beside a room in the leftmost column, each with a clear
 * row out to the map edge. If either search fails, it regenerates the whole layout from a random
 * seed and tries again. get_structute then copies the rooms and paths, places both gates, lays
 * decoration strips from each gate to its edge, and fills shuffled rooms with this layer's drop
 * entries. The gate fields carry positions from generate to get_structute, so get_structute must
 * run after a successful search.
 */
using System.Linq;
using System.Collections.Generic;

public class CIBDangeonGenerator_Forest : IIBDangeonGenerator
{
    CRogueLikeDangeonGenerator gene;
    int w;
    int h;
    private List<SIBDangeonGenerator_DGNStruct> dgnstr = new List<SIBDangeonGenerator_DGNStruct>();
    private int dgnstr_rate;
    private CIBDangeonGenerator_DropItemManager dim = new CIBDangeonGenerator_DropItemManager();

    int ix;
    int iy;
    int ox;
    int oy;
    int irid;
    int orid;

	public CIBDangeonGenerator_Forest(){}

    /// <summary>
    /// Weighted pick by rate. For example, with rates 3 and 1 the total is 4 and the draw is 0..3:
    /// draws 0 to 2 pick the first template and 3 picks the second. An empty list gives a default
    /// template, and a total of 0 or less gives the first one.
    /// </summary>
    SIBDangeonGenerator_DGNStruct get_dgnstruct_rand()
    {
        if (dgnstr.Count == 0) { return new SIBDangeonGenerator_DGNStruct(); }
        if (dgnstr_rate <= 0) { return dgnstr[0]; }
        int rand = IBRAND.rand(0, dgnstr_rate-1, 1);
        for (int i = 0; i < dgnstr.Count; i++)
        {
            rand -= dgnstr[i].rate;
            if (rand < 0) { return dgnstr[i]; }
        }
        return dgnstr[dgnstr.Count - 1];
    }

    public bool out_of_range(int x, int y)
    {
        if (x < 0 || w <= x) { return true; }
        if (y < 0 || h <= y) { return true; }
        return false;
    }

    public void init()
    {
        dgnstr.Clear();
        dim.init(dungeon_id());
        dgnstr_rate = 0;
    }

    public void register_dungeonstruct(int rate, int num_hor, int num_ver, int breakrate, int breakrange, int charnum)
    {
        SIBDangeonGenerator_DGNStruct add;
        add = new SIBDangeonGenerator_DGNStruct();
        add.rate = rate;
        add.num_hor = num_hor;
        add.num_ver = num_ver;
        add.breakrate = breakrate;
        add.breakrange = breakrange;
        add.charnum = charnum;
        dgnstr.Add(add);
        dgnstr_rate += rate;
    }

    public void pushback_dropitems(SIBDangeonGenerator_DropItem dropitemdata)
    {
        dim.register(dropitemdata);
    }

    public void get_exitlayer(ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els)
    {
        dim.get_existlayer(ref els, IBDungeon.FOREST);
    }


    /// <summary>
    /// True only when no cell from x_from to x_to inclusive is passable in row y or in the rows
    /// directly above and below it.
    /// </summary>
    private bool ableto_stroke_path(int x_from ,int x_to,int y)
    {
        for(int i = x_from; i <= x_to; i++)
        {
            if (gene.is_passable(i, y - 1)) { return false; }
            if (gene.is_passable(i, y    )) { return false; }
            if (gene.is_passable(i, y + 1)) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Side 0 keeps rooms with hv_x 0, side 2 keeps rooms with hv_x equal to hv_width-1, and any
    /// other side keeps every room. Rooms and their rows are shuffled, and the first row with a
    /// clear span to the edge wins. x is the column just outside the room. If nothing is found, all
    /// three outputs are -1.
    /// </summary>
    private void get_stairs_pos(out int x, out int y, out int roomid,int side)
    {
        var seq = new List<CRLDGRoom>();
        for(int i = 0; i < gene.num_room();i++)
        {
            if (gene.room(i).hv_x() != 0 && side == 0) { continue; }
            if (gene.hv_width() - 1 != gene.room(i).hv_x() && side == 2) { continue; }
            seq.Add(gene.room(i));
        }

        IBFUNC.shuffle_list<CRLDGRoom>(seq);

        if (side == 0)
        {
            foreach (var item in seq)
            {
                roomid = item.roomid();
                x = item.x() - 1;
                var seq2 = new List<int>(IBFUNC.create_sequence(item.y(), item.y_bottom(), 1));
                IBFUNC.shuffle_list<int>(seq2);

                foreach (var item2 in seq2)
                {
                    if (ableto_stroke_path(0, x, item2))
                    {
                        y = item2;
                        return;
                    }
                }
            }
        }
        else
        {
            foreach (var item in seq)
            {
                roomid = item.roomid();
                x = item.x_right() + 1;
                var seq2 = new List<int>(IBFUNC.create_sequence(item.y(), item.y_bottom(), 1));
                IBFUNC.shuffle_list<int>(seq2);

                foreach (var item2 in seq2)
                {
                    if (ableto_stroke_path(x, gene.width(), item2))
                    {
                        y = item2;
                        return;
                    }
                }
            }
        }
        x = y =roomid= -1;
    }

    /// <summary>
    /// The decoration block depends on the layer's band: below LAYER_SPLIT gives WallF1d, below
    /// twice that gives WallF2d, and anything else gives WallF3d.
    /// </summary>
    private EBlockID get_decorationpath(int layer)
    {
        if (layer < IBCONST.LAYER_SPLIT) { return EBlockID.WallF1d; }
        if (layer < IBCONST.LAYER_SPLIT * 2) { return EBlockID.WallF2d; }
        return EBlockID.WallF3d;
    }

    private void set_timber(CIBDungeonStructure ds, CIBDungeonRoom room)
    {
        // Places trees on every second cell inside the room's border. For example, top 0 and
        // bottom 6 give rows 1, 3 and 5.
        for (int y = room.top() + 1, ye = room.bottom() - 1; y <= ye; y += 2)
        {
            for (int x = room.left(0) + 1, xe = room.right(0) - 1; x <= xe; x += 2)
            {
                ds.deploy_item((int)EIBObjectID.Tree, x, y);
            }
        }
    }
    private void set_scaredtimber(CIBDungeonStructure ds, CIBDungeonRoom room, int count)
    {
        // Places one tree at the room's centre, found by integer halving of its bounds.
        ds.deploy_item((int)EIBObjectID.ScaredTree, (room.left(0) + room.right(0))/2, (room.top() + room.bottom())/2);
    }
    private void set_vender(CIBDungeonStructure ds, CIBDungeonRoom room)
    {
        ds.deploy_item((int)EIBObjectID.Vender, (room.left(0) + room.right(0))/2, (room.top() + room.bottom())/2);
    }


    CIBDungeonStructure get_structute(List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els, int layer, int monster_count)
    {
        var ret = new CIBDungeonStructure();
        {
            CIBDungeonRoom room;
            CIBDungeonPath path;
            for (int i = 0; i < gene.num_room(); i++)
            {
                room = new CIBDungeonRoom(ret);
                var r = gene.room(i);
                room.init(r.x(), r.y(), r.width(), r.height(), r.is_node(), true);
            }
            for (int i = 0; i < gene.num_path(); i++)
            {
                path = new CIBDungeonPath(ret);
                var p = gene.path(i);
                var from = gene.room(p.roomid_from());
                var to = gene.room(p.roomid_to());
                path.set_rooms(from.x(), from.y(), to.x(), to.y());
                for (int j = 0; j < p.num_path(); j++)
                {
                    path.pushback_pos(p.path_x(j), p.path_y(j));
                }
            }
        }
        {
            var gate = new CIBDungeonGate(ret, true, layer);
            gate.set_pos(ix, iy, irid);
            gate = new CIBDungeonGate(ret, false, layer);
            gate.set_pos(ox, oy, orid);
        }
        EBlockID dp = get_decorationpath(layer);
        // Lays decoration along row oy from column 0 up to the o-gate, and along row iy from just
        // past the i-gate to the last column, covering each gate's stretch to its map edge.
        for(int i = 0; i < ox; i++)
        {
            ret.pushback_decoration(i, oy, dp);
        }
        for (int i = ix + 1; i < w; i++)
        {
            ret.pushback_decoration(i, iy, dp);
        }

        ret.pushback_decoration(-1, oy, dp);
        ret.pushback_decoration(-2, iy, dp);


        CIBDungeonRoom iroom;
        var indexes = new List<int>();
        int i2 = 0;
        ret.get_rooms(ref indexes);
        // Rooms are shuffled, and each entry on this layer takes the next room, so a room gets at
        // most one entry. Once every room is used, any remaining entries are dropped.
        IBRAND.randsort(ref indexes);

        foreach(var item in els)
        {
            if (item.layer != layer) { continue; }
            iroom = ret.room(indexes[i2]);
            if (item.item_id == EItemID.Vender)
            {
                set_vender(ret, iroom);
            }
            else if (item.item_id == EItemID.Timber)
            {
                set_timber(ret, iroom);
            }
            else if (item.item_id == EItemID.SacredTimber)
            {
                set_scaredtimber(ret, iroom, item.amount);
            }
            else
            {
                // Other items go on a random cell within the room's bounds.
                ret.deploy_item((int)item.item_id, IBRAND.rand(iroom.left(0), iroom.right(0), 1), IBRAND.rand(iroom.top(), iroom.bottom(), 1));
            }
            i2++;
            if (indexes.Count == i2) { break; }
        }
        ret.refresh_map(w, h);
        ret.set_monster_count(monster_count);
        return ret;
    }

    public CIBDungeonStructure generate(
        CRogueLikeDangeonGenerator generator,
        int layer,
        List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els)
    {
        gene = generator;

        w = gene.width();
        h = gene.height();

        // The template is drawn once, before the search, so regeneration does not change the
        // monster count.
        var st = get_dgnstruct_rand();
        while (true)
        {
            get_stairs_pos(out ix, out iy, out irid,2);
            // The second search runs only after the first succeeds. The break then checks both
            // results.
            if (ix != -1) { get_stairs_pos(out ox, out oy, out orid, 0); }
            if (ix != -1 && ox != -1) { break; }
            // On failure, the layout is replaced by element [layer] of a fresh generation for this
            // dungeon, using a seed drawn from 0..65535.
            gene = CRLDGeneratorDll.generate_dungeons(dungeon_id(), IBRAND.rand(0, 65535))[layer];
        }

        return get_structute(els, layer, st.charnum);
    }

    public int dungeon_id()
    {
        return IBDungeon.FOREST;
    }
    public int layer_max() { return IBCONST.LAYER_MAX; }
}
