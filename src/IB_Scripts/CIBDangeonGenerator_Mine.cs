/*
 * Turns a generated roguelike room layout into a mine layer. The search and structure-building
 * follow the same pattern as the forest generator, with differences in placement. A gate cell sits
 * just outside a randomly drawn non-node room, and its open neighbours are checked against a byte
 * copy of the generator grid. Several seeds are tried, and the outer loop repeats without
 * regenerating the layout. Drop entries become minerals appended to shuffled rooms, and vendors
 * sit one cell inside a room's top-left corner. The gate fields carry positions from generate to
 * get_structute.
 */
using System.Linq;
using System.Collections.Generic;

public class CIBDangeonGenerator_Mine : IIBDangeonGenerator
{
    private CRogueLikeDangeonGenerator gene;
    int w;
    int h;
    private List<SIBDangeonGenerator_DGNStruct> dgnstr = new List<SIBDangeonGenerator_DGNStruct>();
    private int dgnstr_rate;
    CIBDangeonGenerator_DropItemManager dim = new CIBDangeonGenerator_DropItemManager();
    
    int ix;
    int iy;
    int ox;
    int oy;
    int irid;
    int orid;

    public CIBDangeonGenerator_Mine(){}

    /// <summary>
    /// Weighted pick by rate: a draw in 0..total-1 is reduced by each rate until it goes negative.
    /// An empty list gives a default template, and a total of 0 or less gives the first one.
    /// </summary>
    SIBDangeonGenerator_DGNStruct get_dgnstruct_rand()
    {
        if (dgnstr.Count == 0) { return new SIBDangeonGenerator_DGNStruct(); }
        if (dgnstr_rate <= 0) { return dgnstr[0]; }
        int rand = IBRAND.rand(0, dgnstr_rate - 1, 1);
        for(int i = 0; i < dgnstr.Count; i++)
        {
            rand -= dgnstr[i].rate;
            if(rand < 0) { return dgnstr[i]; }
        }
        return dgnstr[dgnstr.Count - 1];
    }

    /// <summary>
    /// Returns false when (x,y) itself is off the map. For each direction bit set, the neighbour in
    /// that direction must be 0 in mp; neighbours off the map count as empty. The cell at (x,y)
    /// itself is not checked for content.
    /// </summary>
    private bool is_notexist_around(byte[,] mp,int x, int y, EDirFlag dirflg)
    {
        if (out_of_range(x,y)) { return false; }
        if ((dirflg & EDirFlag.D) != 0 && !(out_of_range(x  , y+1)) && mp[x  ,y+1] != 0) { return false; }
        if ((dirflg & EDirFlag.DL) != 0 && !(out_of_range(x-1, y+1)) && mp[x-1,y+1] != 0) { return false; }
        if ((dirflg & EDirFlag.L) != 0 && !(out_of_range(x-1, y)) && mp[x-1,y] != 0) { return false; }
        if ((dirflg & EDirFlag.UL) != 0 && !(out_of_range(x-1, y-1)) && mp[x-1,y-1] != 0) { return false; }
        if ((dirflg & EDirFlag.U) != 0 && !(out_of_range(x  , y-1)) && mp[x  ,y-1] != 0) { return false; }
        if ((dirflg & EDirFlag.UR) != 0 && !(out_of_range(x+1, y-1)) && mp[x+1,y-1] != 0) { return false; }
        if ((dirflg & EDirFlag.R) != 0 && !(out_of_range(x+1, y)) && mp[x+1,y] != 0) { return false; }
        if ((dirflg & EDirFlag.DR) != 0 && !(out_of_range(x + 1, y + 1)) && mp[x + 1, y + 1] != 0) { return false; }
        return true;
    }

    /// <summary>
    /// Keeps drawing rooms through IBRAND until one is not a node. Side 0 tests the row above the
    /// room at a random column, 1 the column to its right, 2 the row below, and any other value the
    /// column to its left. On a failed check, x and y become -1 but roomid keeps the drawn room.
    /// </summary>
    private void get_stairs_pos(out int x,out int y,out int roomid, ref byte[,] mp,int side, int rseed)
    {
        // The seeded Random fixes only the offset along the room's edge. The room itself comes
        // from IBRAND, so equal seeds can still give different cells.
        System.Random rand = new System.Random(rseed);
        CRLDGRoom room;
        while(true)
        {
            roomid = IBRAND.rand(0, gene.num_room()-1, 1);
            room = gene.room(roomid);
            if (!room.is_node()) { break; }
        }

        if (side == 0)
        {
            x = rand.Next(room.x(), room.x_right() + 1);
            y = room.y() - 1;
            if(!is_notexist_around(mp,x,y,EDirFlag.NONE_D))
            {
                x = -1;
                y = -1;
                return;
            }
        }
        else if(side == 1)
        {
            x = room.x_right() + 1;
            y = rand.Next(room.y(), room.y_bottom() + 1);
            if (!is_notexist_around(mp, x, y, EDirFlag.NONE_L))
            {
                x = -1;
                y = -1;
                return;
            }
        }
        else if(side == 2)
        {
            x = rand.Next(room.x(), room.x_right() + 1);
            y = room.y_bottom() + 1;
            if (!is_notexist_around(mp, x, y, EDirFlag.NONE_U))
            {
                x = -1;
                y = -1;
                return;
            }
        }
        else
        {
            x = room.x() - 1;
            y = rand.Next(room.y(), room.y_bottom() + 1);
            if (!is_notexist_around(mp, x, y, EDirFlag.NONE_R))
            {
                x = -1;
                y = -1;
                return;
            }
        }
    }

    /// <summary>
    /// Tries seeds rseed to rseed+trytimes-1, for example 128 to 191 with the defaults, and stops
    /// at the first success. If all fail, x ends as -1.
    /// </summary>
    private void get_stairs_pos_try(out int x, out int y,out int roomid, ref byte[,] mp, int side, int rseed, int trytimes = 64)
    {
        x = -1;
        y = -1;
        roomid = 0;
        for(int i=0;i<trytimes;i++)
        {
            get_stairs_pos(out x, out y, out roomid, ref mp, side, rseed + i);
            if (x != -1) { break; }
        }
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
        dgnstr_rate = 0;
        dim.init(dungeon_id());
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
        dim.get_existlayer(ref els, IBDungeon.MINE);
    }

    private void set_vender(CIBDungeonStructure ds, CIBDungeonRoom room)
    {
        // The vendor goes one cell in from the room's left and top edges.
        ds.deploy_item((int)EIBObjectID.Vender, room.left(0) + 1, room.top()+1);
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

        var indexes = new List<int>();
        int i2 = 0;
        ret.get_rooms(ref indexes);
        // Rooms are shuffled, and each entry on this layer takes the next room, so a room gets at
        // most one entry. Once every room is used, any remaining entries are dropped.
        IBRAND.randsort(ref indexes);

        foreach (var item in els)
        {
            if (item.layer != layer) { continue; }
            if (item.item_id == EItemID.Vender)
            {
                set_vender(ret, ret.room(indexes[i2]));
            }
            else
            {
                // A non-vendor entry becomes minerals in its room: the item id is mapped to a
                // block type, and the drawn amount is passed through.
                ret.room(indexes[i2]).append_mineral(IB.get_mineral_blocktype_byitemid(item.item_id), item.amount);
            }
            i2++;
            if (indexes.Count == i2) { break; }
        }
        ret.refresh_map(w, h);
        ret.set_monster_count(monster_count);
        return ret;
    }

    private EBlockType get_mineral(CIBDungeonStructure dungeonstructure, int x, int y)
    {
        
        // Scans rooms in order and returns the first room's mineral_id with a mineral at (x,y), or
        // NONE if there is none.
        for(int i = 0; i < dungeonstructure.num_room(); i++)
        {
            var room = dungeonstructure.room(i);
            for(int j = 0; j < room.num_mineral(); j++)
            {
                if(room.x_mineral(j) == x && room.y_mineral(j) == y) { return room.mineral_id(); }
            }
        }
        return EBlockType.NONE;
    }

    public CIBDungeonStructure generate(
        CRogueLikeDangeonGenerator generator,
        int layer,
        List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els)
    {
        gene = generator;

        w = gene.width();
        h = gene.height();

        var st = get_dgnstruct_rand();

        byte[,] temp = null;

        // A w by h copy of the generator grid, indexed [x,y], read by is_notexist_around.
        temp = new byte[w, h];
        gene.copyto(temp,0,0);
        while (true)
        {
            // Both searches start from base seed 128 on each pass. Repeated passes differ only
            // through IBRAND's room draw, and the layout itself is never regenerated.
            get_stairs_pos_try(out ix, out iy, out irid, ref temp, 2, 128);
            if (ix == -1) { continue; }
            get_stairs_pos_try(out ox, out oy, out orid, ref temp, 0, 128);
            if (ox == -1) { continue; }
            break;
        }

        // Only the template's charnum is used, as the monster count.
        return get_structute(els, layer, st.charnum);
    }

    public int dungeon_id()
	{
        return IBDungeon.MINE;
	}
    public int layer_max() { return IBCONST.LAYER_MAX; }
}
