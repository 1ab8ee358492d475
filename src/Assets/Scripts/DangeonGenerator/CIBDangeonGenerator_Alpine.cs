/*
 * Turns the grid and rooms of a rogue-like generator into a mountain-themed dungeon structure for
 * one layer. generate picks a weighted template from those added with register_dungeonstruct and
 * copies the generator's grid into mp. It then places an inner stair beside the top room and an
 * outer stair beside the bottom room, and get_structute rebuilds rooms, paths, gates and wall
 * decorations from that state. The layer number picks the decoration tier, and the final layer
 * gets a fixed devil room layout instead. Each generate call rewrites the fields, so the helpers
 * only work during one call.
 */
using System;
using System.Collections.Generic;

public class CIBDangeonGenerator_Alpine : IIBDangeonGenerator {
	/// <summary>
	/// Generator handed to the latest generate call that did not take the final-layer branch; every
	/// room, path and size query below reads it.
	/// </summary>
	CRogueLikeDangeonGenerator			gene;
	/// <summary>
	/// Weighted templates from register_dungeonstruct; dgnstr_rate holds the sum of their rate
	/// values, and init clears both.
	/// </summary>
	List<SIBDangeonGenerator_DGNStruct>	dgnstr = new List<SIBDangeonGenerator_DGNStruct>();
	/// <summary>
	/// Copy of the generator grid indexed [x, y]; get_decoration_id only decorates zero cells and
	/// treats non-zero cells as solid neighbours, and both stair cells are set to 1 before that
	/// scan.
	/// </summary>
	Byte[,]								mp;
	int									dgnstr_rate;
	int									w,h;
	/// <summary>
	/// Inner (ix, iy) and outer (ox, oy) stair cells; irid and orid are the roomid values of the
	/// rooms they were placed beside.
	/// </summary>
	int									ix,iy,ox,oy;
	int									irid,orid;

	public CIBDangeonGenerator_Alpine() { }
	/// <summary>
	/// Weighted pick: a draw r from 0 to dgnstr_rate-1 is reduced by each rate in turn, and the
	/// entry that takes it below zero wins. With rates 3 and 1 the total is 4; r = 2 gives 2-3 =
	/// -1, the first entry, while r = 3 gives 0 and then -1, the second. No entries yields a
	/// default-constructed template, a non-positive total yields the first entry, and the last
	/// entry is the fallback.
	/// </summary>
	private SIBDangeonGenerator_DGNStruct get_dgnstruct_rand() {

		if( dgnstr.Count == 0 )
			return new SIBDangeonGenerator_DGNStruct();

		if( dgnstr_rate <= 0 )
			return dgnstr[ 0 ];

		Int32 rand = IBRAND.rand( 0, dgnstr_rate-1 );

		for( int i = 0; i < dgnstr.Count; ++i ) {
			rand -= dgnstr[ i ].rate;
			if( rand < 0 )
				return dgnstr[ i ];
		}

		return dgnstr[ dgnstr.Count-1 ];
	}
	/// <summary>
	/// Places a stair cell beside the top room (side 1) or, for any other side value, one row past
	/// the bottom room, on the room's side that faces the map's horizontal middle. For a map 40
	/// wide and a top room from x 4 to 10, the centre 7 is below 20, so x is 11, one column right
	/// of the room, at y = room.y().
	/// </summary>
	private void get_stairs_pos( out Int32 x, out Int32 y, out Int32 roomid, Int32 side ) {

		if( side == 1 ) {
			CRLDGRoom room = gene.get_room_top();
			if( ( room.x_lt() + room.x_rt() ) / 2 < gene.width()/2 ) {
				x = room.x_rt() + 1;
			} else {
				x = room.x_lt() - 1;
			}
			y = room.y();
			roomid = room.roomid();

		} else {
			CRLDGRoom room = gene.get_room_bottom();
			if( ( room.x_lt() + room.x_rt() ) / 2 < gene.width()/2 ) {
				x = room.x_rb() + 1;
			} else {
				x = room.x_lb() - 1;
			}
			y = room.y_bottom()+1;
			roomid = room.roomid();
		}
	}
	/// <summary>
	/// Calls get_stairs_pos up to trytimes times and stops at the first result whose x is not -1;
	/// the outputs start at -1, -1 and 0, so a trytimes of zero leaves them that way.
	/// </summary>
	private void get_stairs_pos_try( out Int32 x, out Int32 y, out Int32 roomid, Int32 side, Int32 trytimes = 64 ) {
		x = y = -1;
		roomid = 0;

		for( int i = 0; i < trytimes; ++i ) {
			get_stairs_pos( out x, out y, out roomid, side );
			if( x != -1 )
				break;
		}
	}
	/// <summary>
	/// Maps the tier-1 wall pieces to the tier of the layer's band, each band LAYER_SPLIT_MOUNTAIN
	/// layers wide. Layers below one split keep the id, layers below two get tier 2, below three
	/// tier 3, and all higher layers tier 4. Any id other than the seven wall pieces gives NONE in
	/// every band but the first.
	/// </summary>
	private EBlockID convert_decoration_id( EBlockID blockid, Int32 layer ) {

		if( layer < IBCONST.LAYER_SPLIT_MOUNTAIN )
			return blockid;

		if( layer < IBCONST.LAYER_SPLIT_MOUNTAIN * 2 ) {
			switch( blockid ) {
			case EBlockID.WallAul1:	return EBlockID.WallAul2;
			case EBlockID.WallAur1:	return EBlockID.WallAur2;
			case EBlockID.WallAdl1:	return EBlockID.WallAdl2;
			case EBlockID.WallAdr1:	return EBlockID.WallAdr2;
			case EBlockID.WallAl1:	return EBlockID.WallAl2;
			case EBlockID.WallAr1:	return EBlockID.WallAr2;
			case EBlockID.WallAd1:	return EBlockID.WallAd2;
			default: return EBlockID.NONE;
			}
		} else if( layer < IBCONST.LAYER_SPLIT_MOUNTAIN * 3 ) {
			switch( blockid ) {
			case EBlockID.WallAul1:	return EBlockID.WallAul3;
			case EBlockID.WallAur1:	return EBlockID.WallAur3;
			case EBlockID.WallAdl1:	return EBlockID.WallAdl3;
			case EBlockID.WallAdr1:	return EBlockID.WallAdr3;
			case EBlockID.WallAl1:	return EBlockID.WallAl3;
			case EBlockID.WallAr1:	return EBlockID.WallAr3;
			case EBlockID.WallAd1:	return EBlockID.WallAd3;
			}
		}

		// An unmatched id in the third band falls through to here and, with no case here either,
		// ends as NONE.
		switch( blockid ) {
		case EBlockID.WallAul1:	return EBlockID.WallAul4;
		case EBlockID.WallAur1:	return EBlockID.WallAur4;
		case EBlockID.WallAdl1:	return EBlockID.WallAdl4;
		case EBlockID.WallAdr1:	return EBlockID.WallAdr4;
		case EBlockID.WallAl1:	return EBlockID.WallAl4;
		case EBlockID.WallAr1:	return EBlockID.WallAr4;
		case EBlockID.WallAd1:	return EBlockID.WallAd4;
		default: return EBlockID.NONE;
		}
	}
	/// <summary>
	/// Chooses a wall piece for a zero cell from which of its neighbours are non-zero. Patterns are
	/// tried in order and the first match wins; the out_of_range guards keep every index inside the
	/// w by h grid. A non-zero cell, or one with no matching neighbour, gives NONE.
	/// </summary>
	private EBlockID get_decoration_id( Int32 x, Int32 y, Int32 layer ) {

		if( mp[ x, y ] != 0 )
			return EBlockID.NONE;

		// Non-zero cells on both x sides and at y-1 give the WallAd piece, checked before either
		// single-side case.
		if( !out_of_range( x, y-1 ) && !out_of_range( x-1, y ) && !out_of_range( x+1, y )
		 && mp[ x-1, y ] != 0 && mp[ x+1, y ] != 0 && mp[ x, y-1 ] != 0 ) {
			return convert_decoration_id( EBlockID.WallAd1, layer );
		}

		// Patterns using the x-1 neighbour are tried before the x+1 ones, so a cell with both
		// sides non-zero but a zero y-1 takes this branch, e.g. WallAur when y+1 is non-zero.
		if( !out_of_range( x-1, y ) ) {
			if( !out_of_range( x, y-1 ) && !out_of_range( x, y+1 )
			 && mp[ x-1, y ] != 0 && mp[ x, y+1 ] != 0 && mp[ x, y-1 ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAr1, layer );
			}
			if( !out_of_range( x, y+1 )
			 && mp[ x-1, y ] != 0 && mp[ x, y+1 ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAur1, layer );
			}
			if( !out_of_range( x, y-1 )
			 && mp[ x-1, y ] != 0 && mp[ x, y-1 ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAdr1, layer );
			}
			// With only the x-1 neighbour non-zero, the piece is the same as in the x-1 and y-1
			// case.
			if( mp[ x-1, y ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAdr1, layer );
			}
		}

		if( !out_of_range( x+1, y ) ) {
			if( !out_of_range( x, y-1 ) && !out_of_range( x, y+1 )
			 && mp[ x+1, y ] != 0 && mp[ x, y+1 ] != 0 && mp[ x, y-1 ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAl1, layer );
			}
			if( !out_of_range( x, y+1 )
			 && mp[ x+1, y ] != 0 && mp[ x, y+1 ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAul1, layer );
			}
			if( !out_of_range( x, y-1 )
			 && mp[ x+1, y ] != 0 && mp[ x, y-1 ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAdl1, layer );
			}
			if( mp[ x+1, y ] != 0 ) {
				return convert_decoration_id( EBlockID.WallAdl1, layer );
			}
		}

		return EBlockID.NONE;
	}
	private EBlockID get_decorationpath( Int32 layer ) {

		if( layer < IBCONST.LAYER_SPLIT_MOUNTAIN )
			return EBlockID.WallA1stairs;
		else if( layer < IBCONST.LAYER_SPLIT_MOUNTAIN*2 )
			return EBlockID.WallA2stairs;
		return	 EBlockID.WallA3stairs;
	}
	/// <summary>
	/// Rebuilds the generator's layout in a new structure in a fixed order. Rooms come first,
	/// because paths resolve their end rooms and gates their room ids through the structure. Then
	/// come the two gates, then the decorations, then refresh_map with the map size.
	/// </summary>
	private CIBDungeonStructure get_structute( Int32 monster_count, Int32 layer ) {
		CIBDungeonStructure structure = new CIBDungeonStructure();

		CIBDungeonRoom  room;
		CIBDungeonPath  path;
		CIBDungeonGate	gate;

		for( Int32 ir = 0; ir < gene.num_room(); ++ir ) {
			room = new CIBDungeonRoom( structure );
			CRLDGRoom dgroom = gene.room( ir );
			// Every generated room is added as non-rectangular (last argument false), so its left
			// and right edges step inward by one cell per row.
			room.init( dgroom.x(), dgroom.y(), dgroom.width(), dgroom.height(), dgroom.is_node(), false );
		}

		for( Int32 ip = 0; ip < gene.num_path(); ++ip ) {
			 path = new CIBDungeonPath( structure );
			CRLDGPath dgpath = gene.path( ip );
			CRLDGRoom roomfrom = gene.room( dgpath.roomid_from() );
			CRLDGRoom roomto   = gene.room( dgpath.roomid_to() );
			// The end rooms are resolved by where_room at each generator room's x, y point.
			path.set_rooms( roomfrom.x(), roomfrom.y(), roomto.x(), roomto.y() );

			for( Int32 ipp = 0; ipp < dgpath.num_path(); ++ipp ) {
				path.pushback_pos( dgpath.path_x(ipp), dgpath.path_y(ipp) );
			}
		}

		// Inner gate at the top-room stair, leading to layer + 1; the outer gate below leads to
		// layer - 1.
		gate = new CIBDungeonGate( structure, true, layer );
		gate.set_pos( ix, iy, irid );

		gate = new CIBDungeonGate( structure, false, layer );
		gate.set_pos( ox, oy, orid );

		// Marking both stair cells non-zero before the scan keeps them from being decorated and
		// makes them count as solid neighbours.
		mp[ ix, iy ] = 1;
		mp[ ox, oy ] = 1;

		for( Int32 y = 0; y < gene.height(); ++y ) {
		for( Int32 x = 0; x < gene.width(); ++x ) {

			EBlockID id = get_decoration_id( x, y, layer );
			if( id == EBlockID.NONE )
				continue;

			structure.pushback_decoration( x, y, id );
		}
		}

	{
		EBlockID id = get_decorationpath( layer );
		// Stair decorations run in column ox from just past the outer stair to the last row, and
		// in column ix from row 0 up to the inner stair. The y values -2 and -1 added after them
		// are the off-map bottom and top markers that CIBDungeonDecoration tests.
		for( Int32 ipath = oy + 1; ipath < h; ++ipath ) {
			structure.pushback_decoration( ox, ipath, id );
		}
		for( Int32 ipath = 0; ipath < iy; ++ipath ) {
			structure.pushback_decoration( ix, ipath, id );
		}
	structure.pushback_decoration( ox, -2, id );
	structure.pushback_decoration( ix, -1, id );
	}

		structure.refresh_map( w, h );
		structure.set_monster_count( monster_count );
		return structure;
	}
	/// <summary>
	/// Fixed layout for the final layer, built from these parts: a rectangular room centred
	/// horizontally whose top row is height - DEVILROOM_HEIGHT - 1 - DEVILROOM_PATH_LENGTH, a
	/// one-cell node room at (width/2, height-2), and a two-cell path between them. It also gets an
	/// outer gate on the last row and an entrance decoration at the off-map bottom marker. No gate
	/// to a higher layer number is made.
	/// </summary>
	private CIBDungeonStructure get_devil_structure( int width, int height ) {

		CIBDungeonStructure structure = new CIBDungeonStructure();

		CIBDungeonRoom  room;
		CIBDungeonPath  path;
		CIBDungeonGate	gate;

		room = new CIBDungeonRoom( structure );
		room.init( width / 2 - IBCONST.DEVILROOM_WIDTH / 2, height - IBCONST.DEVILROOM_HEIGHT - 1 - IBCONST.DEVILROOM_PATH_LENGTH, IBCONST.DEVILROOM_WIDTH, IBCONST.DEVILROOM_HEIGHT, false, true );

		CIBDungeonRoom  road  = new CIBDungeonRoom( structure );
		road.init( width / 2, height - 2, 1, 1, true, true );

		path = new CIBDungeonPath( structure );
		path.set_rooms( room.x, room.y, road.x, road.y );
		path.pushback_pos( width / 2, height - 4 );
		path.pushback_pos( width / 2, height - 3 );

		// The floor passed is layer_max() - 1, the final layer, so this outer gate's destination
		// is layer_max() - 2.
		gate = new CIBDungeonGate( structure, false, layer_max() - 1 );
		gate.set_pos( width / 2, height - 1, road.roomid );

		structure.pushback_decoration( width / 2, -2, EBlockID.WallDevilEntrance );

		structure.refresh_map( width, height );

		return structure;
	}
    /// <summary>
    /// Empties the template registry; get_dgnstruct_rand reads whatever is registered when generate
    /// runs.
    /// </summary>
    public void init() {
		dgnstr.Clear();
		dgnstr_rate = 0;
	}
	/// <summary>
	/// Checks against w and h from the latest non-final generate call.
	/// </summary>
	public bool	out_of_range( Int32 x, Int32 y ) {
		if( x < 0 || w <= x )
			return true;
		if( y < 0 || h <= y )
			return true;
		return false;
	}
    /// <summary>
    /// Appends a template and adds its rate to the running total; a zero-rate entry can never end a
    /// draw, and when the total is zero or less the first entry is used.
    /// </summary>
    public void register_dungeonstruct( int rate, int num_hor, int num_ver, int breakrate, int breakrange, int charnum ) {
		SIBDangeonGenerator_DGNStruct dgnstruct = new SIBDangeonGenerator_DGNStruct();
		dgnstruct.rate			= rate;
		dgnstruct.num_hor		= num_hor;
		dgnstruct.num_ver		= num_ver;
		dgnstruct.breakrate		= breakrate;
		dgnstruct.breakrange	= breakrange;
		dgnstruct.charnum		= charnum;

		dgnstr.Add( dgnstruct );

		dgnstr_rate += rate;
	}

	public void pushback_dropitems( SIBDangeonGenerator_DropItem dropitemdata ) {
	}
	public void get_exitlayer( ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els ) {
	}
	/// <summary>
	/// Builds the structure for one layer. The final layer (layer_max() - 1) returns the devil
	/// layout sized from CRLDGeneratorDll and leaves gene, w, h and mp as they were. Other layers
	/// refresh those fields first, because every helper below reads them, and pass the template's
	/// charnum on as the monster count.
	/// </summary>
	public CIBDungeonStructure generate( CRogueLikeDangeonGenerator generator, Int32 layer, List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els ) {

		if( layer == layer_max() - 1 ) {
			return get_devil_structure( CRLDGeneratorDll.width, CRLDGeneratorDll.height );
		}

		gene = generator;

		w = gene.width();
		h = gene.height();

		SIBDangeonGenerator_DGNStruct	dgnstruct = get_dgnstruct_rand();

		mp = new Byte[ w, h ];
		gene.copyto( mp, 0, 0 );

		// Repeats until both stairs have a position; continue jumps to the while test, so the
		// outer stair is searched only after the inner one succeeds. Side 3 selects the bottom
		// room because get_stairs_pos treats every side other than 1 that way.
		do {
			get_stairs_pos_try( out ix, out iy, out irid,   1, 128 );
			if( ix == -1 )
				continue;
			get_stairs_pos_try( out ox, out oy, out orid,   3, 128 );
		} while( ix == -1 || ox == -1 );

		return get_structute( dgnstruct.charnum, layer );
	}
    public int dungeon_id() {
		return	IBDungeon.ALPINE;
	}
    /// <summary>
    /// One more than LAYER_MAX_MOUNTAIN, which makes LAYER_MAX_MOUNTAIN itself the devil layer that
    /// generate tests for.
    /// </summary>
    public int layer_max() {
		return	IBCONST.LAYER_MAX_MOUNTAIN + 1;
	}
}
