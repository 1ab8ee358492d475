/*
 * Models one dungeon room: its box, whether it is rectangular or narrows row by row, its gates,
 * the paths that touch it, and a row of mineral cells just past its top. Gate and path positions
 * are looked up by room id through the parent structure. So CIBDungeonGate.set_pos and
 * CIBDungeonPath.set_rooms must link them before the gate, path or mineral queries are used. A
 * memento saves the fields and both id lists and restores them without registering with the
 * parent.
 */
using System;
using System.Collections.Generic;

public class CIBDungeonRoom {
	public CIBDungeonStructure	parent;
	/// <summary>
	/// Block type for every mineral cell, set by append_mineral.
	/// </summary>
	public EBlockType	mnrid;

	public Int32	roomid;
	public Boolean	is_node;
	public Boolean	is_rect;
	public Int32	x;
	public Int32	y;
	public Int32	width;
	public Int32	height;
	/// <summary>
	/// Set by CIBDungeonGate.set_pos; while they are false the matching gate coordinate getters
	/// return -1.
	/// </summary>
	public Boolean	has_outer;
	public Boolean	has_inner;

	List<Int32>		pathids	= new List<Int32>();
	/// <summary>
	/// Absolute x of each mineral cell; all share the row y - 1.
	/// </summary>
	List<Int32>		mnrs	= new List<Int32>();

	public CIBDungeonRoom( CIBDungeonStructure	room_parent ) {
		has_outer = has_inner = false;
		parent = room_parent;

		parent.pushback_room( this );
	}
	public CIBDungeonRoom( CIBDungeonStructure	room_parent, CMemento m ) {
		this.set_memento( room_parent, m );
	}

	/// <summary>
	/// Tag, roomid, x, y, width, height and mnrid take 28 bytes and the four Boolean fields 4 more,
	/// giving 32, then 4 bytes per list entry plus 4 per list.
	/// </summary>
	private Int32 memento_size() {
		return 32 + pathids.Count * 4 + 4 + mnrs.Count * 4 + 4;
	}
	public void init( int room_x, int room_y, int room_width, int room_height, bool room_is_node, bool room_is_rect = true ) {
		x = room_x;
		y = room_y;
		width = room_width;
		height = room_height;
		is_node = room_is_node;
		is_rect = room_is_rect;
	}
	public void pushback_pathid( Int32 pathid ) {
		pathids.Add( pathid );
	}
	/// <summary>
	/// A column may take a mineral only in a rectangular non-node room, inside its width, and more
	/// than one column away from any gate or path end on row y - 1. For example, a path ending at x
	/// 12 on that row blocks columns 11 to 13.
	/// </summary>
	private Boolean appendable_mineral( Int32 x_inroom ) {
		Int32 x_abs = x_inroom + this.x;

		if( this.is_node )
			return false;

		if( !this.is_rect )
			return false;

		if( x_inroom < 0 || this.width <= x_inroom )
			return false;


		    if( this.x_outergate() != -1 && this.y_outergate() == this.y - 1
			 && this.x_outergate() - 1 <= x_abs && x_abs <= this.x_outergate() + 1 ) {
				return false;
			}

		    if( this.x_innergate() != -1 && this.y_innergate() == this.y - 1
			 && this.x_innergate() - 1 <= x_abs && x_abs <= this.x_innergate() + 1 ) {
				return false;
			}

		for( Int32 ipath = 0; ipath < this.num_path(); ++ipath ) {
			if( this.y_path( ipath ) != this.y - 1 )
				continue;
			if( this.x_path( ipath ) - 1 <= x_abs && x_abs <= this.x_path( ipath ) + 1 )
				return false;
		}

		return true;
	}
	/// <summary>
	/// Picks num appendable columns (all of them for -1 or for too large a count), first skipping a
	/// random count inx of 0 to apabl - num candidates, so the chosen columns are consecutive
	/// candidates. With 5 candidates, num 2 and inx 1, the first is skipped and the second and
	/// third taken. inx counts down only on appendable columns, because &amp;&amp; stops early.
	/// </summary>
	public void append_mineral( EBlockType id, Int32 num = -1 ) {
												mnrs.Clear();
		Int32 inx,i;
		Int32 apabl = appendable_mineral_count();
		if( num == -1 || apabl < num )			num = apabl;

		mnrid	= id;
		inx		= IBRAND.rand( 0, apabl - num );
		for( i = 0; i < this.width && mnrs.Count < num; ++i ) {
			if( this.appendable_mineral( i ) && inx-- <= 0 )	mnrs.Add( i + x );
		}
	}
	public Int32 appendable_mineral_count() {
		Int32 i,num = 0;
		for( i = 0; i < this.width; ++i ) {
			if( this.appendable_mineral( i ) )	++num;
		}																return num;
	}
	/// <summary>
	/// Non-rectangular rooms lose one cell on each side per row: for x 10 and width 9, row 0 spans
	/// 10 to 18 and row 2 spans 12 to 16.
	/// </summary>
	public Int32 left( int y_inroom = 0 ) {
		if( is_rect )	return	x;
						return	x + y_inroom;
	}
	public Int32 right( int y_inroom = 0 ) {
		if( is_rect )	return	x + width - 1;
						return	x + width - y_inroom - 1;
	}
	public Int32 top() {
		return	y;
	}
	public Int32 bottom() {
		return	y + height - 1;
	}
	public Int32 num_path() {
		return pathids.Count;
	}
	public CIBDungeonPath path( int index ) {
		if( index < 0 || pathids.Count <= index )
			return null;
		return this.parent.path( this.pathids[ index ] );
	}
	public Int32 x_path( int index ) {
		return path( index ).x_connectingpoint( this.roomid );
	}
	public Int32 y_path( int index ) {
		return path( index ).y_connectingpoint( this.roomid );
	}
	/// <summary>
	/// Steps one cell horizontally from the path's connecting point into the room: a point left of
	/// the row's left edge gains 1, and one past the right edge loses 1. For a non-rectangular room
	/// whose point lies past the bottom row, x is instead clamped to that bottom row's edge.
	/// </summary>
	public Int32 x_path_in( int index ) {
		Int32 path_x = path( index ).x_connectingpoint( this.roomid );
		Int32 path_y = this.y_path( index );
		if( this.is_rect ) {
			if( path_x < this.left( path_y-this.top() ) )	return path_x+1;
			if( this.right( path_y-this.top() ) < path_x )	return path_x-1;
		} else {
			if( this.bottom() < path_y ) {
				if( path_x < this.left( path_y-this.top() ) )		return this.left( this.bottom() - this.top() );
				if( this.right( path_y-this.top() ) < path_x )	return this.right( this.bottom() - this.top() );
				return path_x;
			} else {
				if( path_x < this.left( path_y-this.top() ) )	return path_x+1;
				if( this.right( path_y-this.top() ) < path_x )	return path_x-1;
			}
		}

		return path_x;
	}
	/// <summary>
	/// Does the same step vertically: a y less than top() gains 1, and one past bottom() loses 1.
	/// </summary>
	public Int32 y_path_in( int index ) {
		Int32 path_y = path( index ).y_connectingpoint( this.roomid );
		if( path_y < this.top() )		return path_y+1;
		if( this.bottom() < path_y )	return path_y-1;

		return path_y;
	}
	public Int32 x_innergate() {
		if( this.has_inner ) return this.parent.inner_gate( this.roomid ).x;
		return -1;
	}
	public Int32 y_innergate() {
		if( this.has_inner ) return this.parent.inner_gate( this.roomid ).y;
		return -1;
	}
	public Int32 x_outergate() {
		if( this.has_outer ) return this.parent.outer_gate( this.roomid ).x;
		return -1;
	}
	public Int32 y_outergate() {
		if( this.has_outer ) return this.parent.outer_gate( this.roomid ).y;
		return -1;
	}
	public Int32 num_mineral() {
		return mnrs.Count;
	}
	public Int32 x_mineral( Int32 index ) {
		return mnrs[index];
	}
	/// <summary>
	/// Every mineral lies on row y - 1, whatever the index.
	/// </summary>
	public Int32 y_mineral( Int32 index ) {
		return this.y - 1;
	}
	public EBlockType mineral_id() {
		return this.mnrid;
	}
	/// <summary>
	/// Tests the row first, then that row's x range, so the per-row narrowing of non-rectangular
	/// rooms applies.
	/// </summary>
	public Boolean is_in_room( Int32 x_abs, Int32 y_abs ) {
		if( y_abs < this.top() || this.bottom() < y_abs  )	return false;
		if( x_abs < this.left(y_abs-this.y) || this.right(y_abs-this.y) < x_abs )	return false;
		return true;
	}

	public CMemento get_memento() {
		CMemento memento = new CMemento();
		Int32	i = 0;
		memento.init( memento_size() );
		memento.push_data( 10000	, ref i	);
		memento.push_data( roomid	, ref i	);
		memento.push_data( is_node	, ref i	);
		memento.push_data( is_rect	, ref i	);
		memento.push_data( x		, ref i	);
		memento.push_data( y		, ref i	);
		memento.push_data( width	, ref i	);
		memento.push_data( height	, ref i	);
		memento.push_data( has_outer, ref i	);
		memento.push_data( has_inner, ref i	);
		memento.push_data( (Int32)mnrid	, ref i	);
		memento.push_data( pathids.ToArray()	, ref i	, true );
		memento.push_data( mnrs.ToArray()		, ref i	, true );
		return memento;
	}
	/// <summary>
	/// Returns -1 with the fields unchanged when the tag is not 10000; otherwise it reads the
	/// fields in get_memento's order and replaces both lists.
	/// </summary>
	public Int32 set_memento( CIBDungeonStructure room_parent, CMemento m ) {
		Int32 version;
		Int32 i = 0;
		if( !valid_memento( m ) )	return	-1;
		m.pop_data( out version	, ref i );
		m.pop_data( out roomid	, ref i );
		m.pop_data( out is_node	, ref i );
		m.pop_data( out is_rect	, ref i );
		m.pop_data( out x		, ref i );
		m.pop_data( out y		, ref i );
		m.pop_data( out width	, ref i );
		m.pop_data( out height	, ref i );
		m.pop_data( out has_outer,ref i );
		m.pop_data( out has_inner,ref i );
		mnrid = (EBlockType)m.pop_int( ref i );
		pathids.Clear();
		pathids.AddRange( m.pop_intarray( ref i, -1 ) );
		mnrs.Clear();
		mnrs.AddRange( m.pop_intarray( ref i, -1 ) );

		parent = room_parent;
		return 0;
	}
	public Boolean valid_memento( CMemento m ) {
		return 10000 == m.get_int( 0 );
	}

}
