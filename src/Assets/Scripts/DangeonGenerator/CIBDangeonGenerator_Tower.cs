/*
 * Builds each floor of the clock-tower dungeon on top of a layout already made by
 * CRogueLikeDangeonGenerator, turning its rooms and paths into a CIBDungeonStructure. generate
 * copies the layout into a byte map, searches by retry for the inner and outer stairs and for any
 * extra gates this floor needs, and then get_structute assembles rooms, paths, gates, gate doors
 * and the drop items for this layer. The positions found during the search are kept in fields so
 * that get_structute can read them. The extra-gate floors are held in static arrays, which are
 * filled only when layer 0 is generated, so layer 0 must be generated before any other floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class CIBDangeonGenerator_Tower : IIBDangeonGenerator
{
    /// <summary>
    /// Layout generator passed to the latest generate call; every room, path and size query reads
    /// from it.
    /// </summary>
    private CRogueLikeDangeonGenerator gene;
    /// <summary>
    /// Weighted floor-shape table filled by register_dungeonstruct; dgnstr_rate is the sum of all
    /// its rates.
    /// </summary>
    private List<SIBDangeonGenerator_DGNStruct> dgnstr = new List<SIBDangeonGenerator_DGNStruct>();
    private int dgnstr_rate = 0;
    private int w;
    private int h;
    /// <summary>
    /// Inner and outer stairs: the tile coordinates and room id written by the search in generate
    /// and read by get_structute.
    /// </summary>
    private int ix, iy, ox, oy, irid, orid;
    /// <summary>
    /// Extra gates: position, room id and destination floor. A room id of -1 means this floor has
    /// no such gate.
    /// </summary>
    private int eix, eiy, eox, eoy, eirid, eorid, eidf, eodf;
    private CIBDangeonGenerator_DropItemManager dim = new CIBDangeonGenerator_DropItemManager();
    private static int[] innerexgates; //内部回廊が存在する階層
    private static int[] outerexgates; //外部回廊が存在する階層
    /// <summary>
    /// Returns false when (x, y) is off the map, or when any neighbour selected in dirflg is on the
    /// map and holds a nonzero map byte. Neighbours that fall off the map count as empty, so a cell
    /// on the map edge can still pass.
    /// </summary>
    private bool is_notexist_around(byte[,] mp, int x, int y, EDirFlag dirflg)
    {
        if (out_of_range(x, y))
        {
            return false;
        }
        if ((dirflg & EDirFlag.D) != 0 && !out_of_range(x, y + 1) && mp[x, y + 1] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.DL) != 0 && !out_of_range(x - 1, y + 1) && mp[x - 1, y + 1] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.L) != 0 && !out_of_range(x - 1, y) && mp[x - 1, y] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.UL) != 0 && !out_of_range(x - 1, y - 1) && mp[x - 1, y - 1] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.U) != 0 && !out_of_range(x, y - 1) && mp[x, y - 1] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.UR) != 0 && !out_of_range(x + 1, y - 1) && mp[x + 1, y - 1] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.R) != 0 && !out_of_range(x + 1, y) && mp[x + 1, y] != 0)
        {
            return false;
        }
        if ((dirflg & EDirFlag.DR) != 0 && !out_of_range(x + 1, y + 1) && mp[x + 1, y + 1] != 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Draws random rooms until one is not a node, then picks a random column across that room and
    /// uses the row just above its top when side is 0, or just below its bottom for any other side.
    /// If the chosen cell fails the neighbour check, x and y come back as -1 so the caller can
    /// retry.
    /// </summary>
    private void get_stairs_pos(out int x,out int y,out int roomid,ref byte[,] mp,int side)
    {
        CRLDGRoom room;
        for (;;)
        {
            roomid = IBRAND.rand(0, gene.num_room() - 1);
            room = gene.room(roomid);
            if (!room.is_node())
            {
                break;
            }
        }
        if (side == 0)
        {
            x = IBRAND.rand(room.x(), room.x_right());
            y = room.y() - 1;
            if (!is_notexist_around(mp, x, y, EDirFlag.NONE_D))
            {
                x = -1; y = -1;
                return;
            }
        }
        else
        {
            x = IBRAND.rand(room.x(), room.x_right());
            y = room.y_bottom() + 1;
            if (!is_notexist_around(mp, x, y, EDirFlag.NONE_U))
            {
                x = -1; y = -1;
                return;
            }
        }
    }
    /// <summary>
    /// Repeats get_stairs_pos up to trytimes times. If every try fails, x stays -1, and roomid
    /// keeps the value from the last try.
    /// </summary>
    private void get_stairs_pos_try(out int x, out int y, out int roomid, ref byte[,] mp, int side, int trytimes = 64)
    {
        x = -1; y = -1; roomid = 0;
        for (int loop = 0; loop < trytimes; loop++)
        {
            get_stairs_pos(out x, out y, out roomid, ref mp, side);
            if (x != -1)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Bounds come from the w and h fields, which generate sets from the generator before any
    /// lookup is made.
    /// </summary>
    public bool out_of_range(int x,int y)
    {
        if (x < 0 || w <= x)
        {
            return true;
        }
        if (y < 0 || h <= y)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Clears the shape table and its rate total, and re-initialises the drop-item manager for this
    /// dungeon's id.
    /// </summary>
    public void init()
    {
        dgnstr.Clear();
        dgnstr_rate = 0;
        dim.init(dungeon_id());
    }
    /// <summary>
    /// Each entry's rate is a weight for get_dgnstruct_rand. For example, rates 3 and 1 give a
    /// total of 4, so the first entry is picked three times as often as the second.
    /// </summary>
    public void register_dungeonstruct(int rate, int num_hor, int num_ver, int breakrate, int breakrange, int charnum)
    {
        SIBDangeonGenerator_DGNStruct dst = new SIBDangeonGenerator_DGNStruct();
        dst.rate = rate;
        dst.num_hor = num_hor; dst.num_ver = num_ver;
        dst.breakrate = breakrate; dst.breakrange = breakrange;
        dst.charnum = charnum;
        dgnstr.Add(dst);
        dgnstr_rate += rate;
    }

    public void pushback_dropitems(SIBDangeonGenerator_DropItem dropitemdata)
    {
        dim.register(dropitemdata);
    }
    public void get_exitlayer(ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els)
    {
        dim.get_existlayer(ref els, IBDungeon.CLOCKTOWER);
    }
    /// <summary>
    /// Cells off the map read as Wall, so a room corner on the map edge can still qualify for a
    /// door item.
    /// </summary>
    private EBlockType mapblocktype(CIBDungeonStructure ds,int x,int y)
    {
        if (out_of_range(x, y))
        {
            return EBlockType.Wall;
        }
        return ds.map_blocktype(x, y);
    }
    /// <summary>
    /// pos selects a room corner: 0 is top-left, 1 top-right, 2 bottom-left, 3 bottom-right. The
    /// corner qualifies when the five cells wrapped around it outside the room are Wall and the
    /// other three cells of the 2x2 block inside the room are Floor. The corner cell itself is not
    /// checked. Any other pos value returns true.
    /// </summary>
    private bool is_setable_dooritem(CIBDungeonStructure ds,CIBDungeonRoom room,int pos)
    {
        if (pos == 0)
        {
            if (mapblocktype(ds, room.left() - 1, room.top() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() - 1, room.top()) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() - 1, room.top() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() , room.top() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() + 1, room.top() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if ( mapblocktype(ds, room.left() +1, room.top()) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.left() +1, room.top()+1) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.left(), room.top()+1) != EBlockType.Floor)
            {
                return false;
            }
        }
        else if(pos==1)
        {
            if (mapblocktype(ds, room.right() - 1, room.top() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() , room.top() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() + 1, room.top() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() + 1, room.top()) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() + 1, room.top() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if ( mapblocktype(ds, room.right() -1, room.top()) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.right() - 1, room.top() + 1) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.right() , room.top() + 1) != EBlockType.Floor)
            {
                return false;
            }
        }
        else if (pos == 2)
        {
            if (mapblocktype(ds, room.left() - 1, room.bottom() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() - 1, room.bottom()) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() - 1, room.bottom() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() , room.bottom() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.left() + 1, room.bottom() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if ( mapblocktype(ds, room.left(), room.bottom() - 1) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.left() + 1, room.bottom() - 1) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.left() + 1, room.bottom()) != EBlockType.Floor)
            {
                return false;
            }
        }
        else if (pos == 3)
        {
            if (mapblocktype(ds, room.right() - 1, room.bottom() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() , room.bottom() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() + 1, room.bottom() + 1) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() + 1, room.bottom()) != EBlockType.Wall)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() + 1, room.bottom() - 1) != EBlockType.Wall)
            {
                return false;
            }
            if ( mapblocktype(ds, room.right() - 1, room.bottom() - 1) != EBlockType.Floor)
            {
                return false;
            }
            if ( mapblocktype(ds, room.right() , room.bottom() - 1) != EBlockType.Floor)
            {
                return false;
            }
            if (mapblocktype(ds, room.right() - 1 , room.bottom()) != EBlockType.Floor)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Wall style by floor band: layers up to 4 give WallT1, 5 to 9 give WallT2, and higher layers
    /// give WallT3. For example, layer 7 gives WallT2.
    /// </summary>
    private EBlockID get_wall(int layer)
    {
        if(layer <= 4)
        {
            return EBlockID.WallT1;
        }
        if (layer <= 9)
        {
            return EBlockID.WallT2;
        }
        return EBlockID.WallT3;
    }
    /// <summary>
    /// Params 0 to 2 each map to their own door, and every other value maps to Door4vc.
    /// </summary>
    private EIBObjectID get_door(int param)
    {
        if(param == 0)
        {
            return EIBObjectID.Door1vc;
        }
        if(param == 1)
        {
            return EIBObjectID.Door2vc;
        }
        if(param == 2)
        {
            return EIBObjectID.Door3vc;
        }
        return EIBObjectID.Door4vc;

    }
    /// <summary>
    /// Draws up to trytimes random corners and returns -1 if none passes is_setable_dooritem.
    /// Otherwise the item goes in the corner cell. Two wall decorations fill the horizontally
    /// adjacent column, and the door sits in the cell vertically next to the corner, so the door is
    /// the only way to reach the item.
    /// </summary>
    private int set_dooritem(CIBDungeonStructure ds, CIBDungeonRoom room, EItemID itemid,int param, int layer,int trytimes = 8)
    {
        EBlockID wall;
        int pos = 0;
        int loop = 0;
        for (; loop < trytimes; loop++)
        {
            pos = IBRAND.rand(0, 3);
            if (is_setable_dooritem(ds, room, pos))
            {
                break;
            }
        }
        // After a break, loop is always below trytimes, so this check is true only when every draw
        // failed.
        if (loop >= trytimes)
        {
            return -1;
        }
        int x, y;
        if (pos == 0)
        {
            x = room.left(); y = room.top();
            wall = get_wall(layer);
            ds.pushback_decoration(x + 1, y, wall);
            ds.pushback_decoration(x + 1, y + 1, wall);
            ds.deploy_item((int)get_door(param),x,y+1);
            ds.deploy_item((int)(itemid),x,y);
        }
        else if (pos == 1)
        {
            x = room.right(); y = room.top();
            wall = get_wall(layer);
            ds.pushback_decoration(x - 1, y, wall);
            ds.pushback_decoration(x - 1, y + 1, wall);
            ds.deploy_item((int)get_door(param), x, y + 1);
            ds.deploy_item((int)(itemid), x, y);
        }
        else if (pos == 2)
        {
            x = room.left(); y = room.bottom();
            wall = get_wall(layer);
            ds.pushback_decoration(x + 1, y, wall);
            ds.pushback_decoration(x + 1, y - 1, wall);
            ds.deploy_item((int)get_door(param), x, y - 1);
            ds.deploy_item((int)(itemid), x, y);
        }
        else if (pos == 3)
        {
            x = room.right(); y = room.bottom();
            wall = get_wall(layer);
            ds.pushback_decoration(x - 1, y, wall);
            ds.pushback_decoration(x - 1, y - 1, wall);
            ds.deploy_item((int)get_door(param), x, y - 1);
            ds.deploy_item((int)(itemid), x, y);
        }
        return 0;
    }
    /// <summary>
    /// Each outer try runs set_dooritem with its default 8 corner draws, so the default 64 tries
    /// allow up to 512 corner checks before returning -1.
    /// </summary>
    private int set_dooritem_try(CIBDungeonStructure ds, CIBDungeonRoom room, EItemID itemid,int param, int layer, int trytimes = 64)
    {
        for (int loop = 0; loop < trytimes; loop++)
        {
            int ret = set_dooritem(ds, room, itemid,param, layer);
            if (ret == 0)
            {
                return 0;
            }
        }
        return -1;
    }
    /// <summary>
    /// Places an extra inner gate one row above the room's top, in either its left or its right
    /// column. The room holding the inner stairs is refused. When side is 0, a random side of -1 or
    /// +1 is chosen, and on failure the other side is tried once. That recursive call passes a
    /// nonzero side, so it stays changeable and returns false if it also fails.
    /// </summary>
    private bool get_extra_innergate_pos(out int x, out int y, CRLDGRoom room, byte[,] mp, int side = 0)
    {
        bool changeable = true;
        if (irid == room.roomid())
        {
            x = -1; y = -1;
            return false;
        }
        if (side == 0)
        {
            // rand(0, 1) * 2 - 1 turns 0 or 1 into -1 (left column) or +1 (right column).
            side = IBRAND.rand(0, 1) * 2 - 1;
            changeable = false;
        }
        if (side == -1)
        {
            x = room.x();
        }
        else
        {
            x = room.x_right();
        }
        y = room.y() - 1;
        if (is_notexist_around(mp, x, y, EDirFlag.NONE_D))
        {
            return true;
        }
        if (changeable)
        {
            return false;
        }
        return get_extra_innergate_pos(out x, out y, room, mp, -side);
    }
    /// <summary>
    /// Mirror of the inner version: refuses the outer-stairs room and tests the row at y plus
    /// height, below the room, against the NONE_U neighbour set.
    /// </summary>
    private bool get_extra_outergate_pos(out int x, out int y, CRLDGRoom room, byte[,] mp, int side = 0)
    {
        bool changeable = true;
        if (orid == room.roomid())
        {
            x = -1; y = -1;
            return false;
        }
        if (side == 0)
        {
            side = IBRAND.rand(0, 1) * 2 - 1;
            changeable = false;
        }
        if (side == -1)
        {
            x = room.x();
        }
        else
        {
            x = room.x_right();
        }
        y = room.y() + room.height();
        if (is_notexist_around(mp, x, y, EDirFlag.NONE_U))
        {
            return true;
        }
        if (changeable)
        {
            return false;
        }
        return get_extra_outergate_pos(out x, out y, room, mp, -side);
    }
    /// <summary>
    /// Scans the generator's room list in order and takes the first room where a gate fits. roomid
    /// stays -1, and the method returns false, when no room fits.
    /// </summary>
    private bool get_extra_innergate_pos(out int x, out int y, out int roomid, byte[,] map)
    {
        List<CRLDGRoom> roomlist = gene.get_roomlist(true);
        x = -1;
        y = -1;
        roomid = -1;
        foreach (CRLDGRoom room in roomlist)
        {
            if (get_extra_innergate_pos(out x, out y, room, map))
            {
                roomid = room.roomid();
                break;
            }
        }
        if (roomid == -1)
        {
            return false;
        }
        return true;
    }
    private bool get_extra_outergate_pos(out int x, out int y, out int roomid, byte[,] map)
    {
        List<CRLDGRoom> roomlist = gene.get_roomlist(true);
        x = -1;
        y = -1;
        roomid = -1;
        foreach (CRLDGRoom room in roomlist)
        {
            if (get_extra_outergate_pos(out x, out y, room, map))
            {
                roomid = room.roomid();
                break;
            }
        }
        if (roomid == -1)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Gates whose layer sits in the first half of the array get Door1hc, and the rest get Door3hc.
    /// For example, with four entries, index 1 gives Door1hc (1 &lt; 2) and index 2 gives Door3hc.
    /// </summary>
    private EIBObjectID get_exgate_door(int layer,int[] exgates)
    {
        int exgateidx = System.Array.IndexOf(exgates, layer);
        return exgateidx < (exgates.Length / 2) ? EIBObjectID.Door1hc : EIBObjectID.Door3hc;
    }
    /// <summary>
    /// The gate is above the room, so walls go on both sides of the two cells below it, and the
    /// door sits two rows below the gate.
    /// </summary>
    private void set_ex_innergate_door(CIBDungeonStructure ds,int gate_x,int gate_y,int layer)
    {
        EBlockID wall = get_wall(layer);
        ds.pushback_decoration(gate_x + 1, gate_y + 1, wall);
        ds.pushback_decoration(gate_x + 1, gate_y + 2, wall);
        ds.pushback_decoration(gate_x - 1, gate_y + 1, wall);
        ds.pushback_decoration(gate_x - 1, gate_y + 2, wall);
        ds.deploy_item((int)(get_exgate_door(layer, innerexgates)), gate_x, gate_y + 2);
    }
    /// <summary>
    /// Mirror of the inner door: walls flank the two cells above the gate, and the door sits two
    /// rows above it.
    /// </summary>
    private void set_ex_outergate_door(CIBDungeonStructure ds, int gate_x, int gate_y, int layer)
    {
        EBlockID wall = get_wall(layer);
        ds.pushback_decoration(gate_x + 1, gate_y - 1, wall);
        ds.pushback_decoration(gate_x + 1, gate_y - 2, wall);
        ds.pushback_decoration(gate_x - 1, gate_y - 1, wall);
        ds.pushback_decoration(gate_x - 1, gate_y - 2, wall);
        ds.deploy_item((int)(get_exgate_door(layer, outerexgates)), gate_x, gate_y - 2);
    }
    /// <summary>
    /// The vendor goes one cell in from the room's top-right corner.
    /// </summary>
    private void set_vender(CIBDungeonStructure ds, CIBDungeonRoom room)
    {
        ds.deploy_item((int)(EItemID.Vender), room.right() - 1, room.top() + 1); 
    }
    /// <summary>
    /// Order matters here. Rooms and paths are added first, then gates, then gate doors. Items are
    /// placed only after refresh_map has rebuilt the map from them, and the map is refreshed once
    /// more after the items are deployed.
    /// </summary>
    private CIBDungeonStructure get_structute(List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els,int layer,int monster_count,byte[,] map)
    {
        CIBDungeonStructure ds = new CIBDungeonStructure();
        for (int loop = 0; loop < gene.num_room(); loop++)
        {
            CIBDungeonRoom sr = new CIBDungeonRoom(ds);
            CRLDGRoom gr = gene.room(loop);
            sr.init(gr.x(), gr.y(), gr.width(), gr.height(), gr.is_node());
        }
        for (int loop = 0; loop < gene.num_path(); loop++)
        {
            CIBDungeonPath sp = new CIBDungeonPath(ds);
            CRLDGPath gp = gene.path(loop);
            CRLDGRoom from = gene.room(gp.roomid_from());
            CRLDGRoom to = gene.room(gp.roomid_to());
            // The path's end points are the top-left origins of its two rooms. The cells of the
            // path follow in the generator's order.
            sp.set_rooms(from.x(), from.y(), to.x(), to.y());
            for (int ploop = 0; ploop < gp.num_path(); ploop++)
            {
                sp.pushback_pos(gp.path_x(ploop), gp.path_y(ploop));
            }
        }
        // true marks the gate built at the inner stairs and false the one at the outer stairs,
        // each with the room id found by the search.
        CIBDungeonGate gate = new CIBDungeonGate(ds, true, layer);
        gate.set_pos(ix, iy, irid);
        gate = new CIBDungeonGate(ds, false, layer);
        gate.set_pos(ox, oy, orid);
        if (eirid != -1)
        {
            // Floors pair up by array index: the extra inner gate on innerexgates[i] leads to
            // outerexgates[i], and the extra outer gate leads back the other way.
            int exgateidx = System.Array.IndexOf(innerexgates, layer);
            eidf = outerexgates[exgateidx];
            gate = new CIBDungeonGate(ds, eidf, layer);
            gate.set_pos(eix, eiy, eirid);
            set_ex_innergate_door(ds, eix, eiy, layer);
        }
        if (eorid != -1)
        {
            int exgateidx = System.Array.IndexOf(outerexgates, layer);
            eodf = innerexgates[exgateidx];
            gate = new CIBDungeonGate(ds, eodf, layer);
            gate.set_pos(eox, eoy, eorid);
            set_ex_outergate_door(ds, eox, eoy, layer);
        }
        CIBDungeonRoom iroom;
        List<int> roomlist = new List<int>();
        int point = 0;
        ds.get_rooms(ref roomlist);
        // Rooms holding extra gates are removed from the list so that no drop item lands in them.
        // The rest are shuffled.
        if (eirid != -1)
        {
            roomlist.Remove(eirid);
        }
        if (eorid != -1)
        {
            roomlist.Remove(eorid);
        }
        IBRAND.randsort(ref roomlist);
        ds.refresh_map(w, h);
        // Each matching item uses the next shuffled room, so every room gets at most one item.
        // Items with a nonzero param still use up a room without placing anything. Placement stops
        // once every room has been used.
        foreach (SIBDangeonGenerator_DropItemManager_exitlayerresult item in els)
        {
            if (item.layer != layer)
            {
                continue;
            }
            iroom = ds.room(roomlist[point]);
            if (item.param!=0)
            {
                //ドアに配置するアイテム
            }
            else if (item.item_id == EItemID.Vender)
            {
                set_vender(ds, iroom);
            }
            else
            {
                // Ordinary items go on a random cell inside the room's left-right and top-bottom
                // range.
                ds.deploy_item((int)(item.item_id), IBRAND.rand(iroom.left(), iroom.right()), IBRAND.rand(iroom.top(), iroom.bottom()));
            }
            point++;
            if (roomlist.Count == point)
            {
                break;
            }
        }
        ds.refresh_map(w, h);
        ds.set_monster_count(monster_count);
        return ds;
    }
    /// <summary>
    /// Picks an entry by weight. The draw is reduced by each rate in turn, and the first entry that
    /// drives it below zero is returned. For rates 3 and 1: a draw of 2 becomes -1 and picks the
    /// first entry, while a draw of 3 becomes 0 and then -1, picking the second. An empty table
    /// returns a default struct, and a total of zero or less returns the first entry.
    /// </summary>
    private SIBDangeonGenerator_DGNStruct get_dgnstruct_rand()
    {
        if (dgnstr.Count == 0)
        {
            return new SIBDangeonGenerator_DGNStruct();
        }
        if (dgnstr_rate <= 0)
        {
            return dgnstr[0];
        }
        int rate = IBRAND.rand(0, dgnstr_rate - 1);
        for (int loop = 0; loop < dgnstr.Count; loop++)
        {
            rate -= dgnstr[loop].rate;
            if (rate < 0)
            {
                return dgnstr[loop];
            }
        }
        return dgnstr[dgnstr.Count - 1];
    }
    /// <summary>
    /// Chooses four extra-gate pairs. Each inner floor is drawn from its own band between
    /// consecutive EXGATE_FLOOR constants. Each outer floor is the inner floor plus an offset from
    /// IBRAND with EXGATE_JUMPMIN as both bounds. The arrays are static, so the choice lasts until
    /// layer 0 is generated again.
    /// </summary>
    private void set_exgate_existfloors()
    {
        innerexgates = new int[IBCONST.EXGATE_NUM];
        outerexgates = new int[IBCONST.EXGATE_NUM];
        innerexgates[0] = IBRAND.rand(0, IBCONST.EXGATE_FLOOR1);
        innerexgates[1] = IBRAND.rand(IBCONST.EXGATE_FLOOR1, IBCONST.EXGATE_FLOOR2);
        innerexgates[2] = IBRAND.rand(IBCONST.EXGATE_FLOOR2, IBCONST.EXGATE_FLOOR3);
        innerexgates[3] = IBRAND.rand(IBCONST.EXGATE_FLOOR3, IBCONST.EXGATE_FLOOR4);
        outerexgates[0] = innerexgates[0] + IBRAND.rand(IBCONST.EXGATE_JUMPMIN, IBCONST.EXGATE_JUMPMIN);
        outerexgates[1] = innerexgates[1] + IBRAND.rand(IBCONST.EXGATE_JUMPMIN, IBCONST.EXGATE_JUMPMIN);
        outerexgates[2] = innerexgates[2] + IBRAND.rand(IBCONST.EXGATE_JUMPMIN, IBCONST.EXGATE_JUMPMIN);
        outerexgates[3] = innerexgates[3] + IBRAND.rand(IBCONST.EXGATE_JUMPMIN, IBCONST.EXGATE_JUMPMIN);
    }
    public CIBDungeonStructure generate(CRogueLikeDangeonGenerator generator, int layer, List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els)
    {
        if (layer == 0)
        {
            set_exgate_existfloors();
        }
        // Whether this floor needs an extra gate is decided by whether the layer appears in either
        // static array.
        bool exist_ex_innergate = System.Array.IndexOf(innerexgates, layer) != -1;
        bool exist_ex_outergate = System.Array.IndexOf(outerexgates, layer) != -1;
        gene = generator;
        w = gene.width();
        h = gene.height();
        // Resetting the extra-gate room ids keeps gates found for the previous floor out of this
        // one when this floor has none.
        eirid = -1;
        eorid = -1;
        SIBDangeonGenerator_DGNStruct dgnstruct = get_dgnstruct_rand();
        byte[,] map = null;
        // Stair and gate searches read this copy of the generator's cells, where zero means empty.
        map = new byte[w, h];
        gene.copyto(map,0,0);
        // Retries until every required position is found. Each pass searches all positions again,
        // so extra-gate results from a failed pass are overwritten. Passing side 2 sends the outer
        // stairs to the below-the-room branch of get_stairs_pos.
        for (;;)
        {
            get_stairs_pos_try(out ix, out iy, out irid, ref map, 0, 128);
            if (ix == -1)
            {
                continue;
            }
            get_stairs_pos_try(out ox, out oy, out orid, ref map, 2, 128);
            if (ox == -1)
            {
                continue;
            }
            if (exist_ex_innergate && !get_extra_innergate_pos(out eix, out eiy, out eirid, map))
            {
                continue;
            }
            if (exist_ex_outergate && !get_extra_outergate_pos(out eox, out eoy, out eorid, map))
            {
                continue;
            }
            break;
        }
        // The chosen floor shape's charnum becomes the floor's monster count.
        return get_structute(els, layer, dgnstruct.charnum,map);
    }
    /// <summary>
    /// The clock-tower id that init and get_exitlayer pass to the drop-item manager.
    /// </summary>
    public int dungeon_id()
    {
        return IBDungeon.CLOCKTOWER;
    }
    public int layer_max()
    {
        return IBCONST.LAYER_MAX;
    }
}
