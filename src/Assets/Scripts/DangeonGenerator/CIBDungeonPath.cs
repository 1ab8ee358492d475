/*
 * Stores a corridor as parallel x and y cell lists together with the ids of the rooms at its two
 * ends, and saves or restores them as a memento. List order matters: the first cell meets the from
 * room and the last cell meets the to room. The room-side helpers extrapolate one cell past either
 * end.
 */
using System;
using System.Collections.Generic;

public class CIBDungeonPath {
	public CIBDungeonStructure	parent;

	public Int32	pathid;
	public Int32	roomid_from;
	public Int32	roomid_to;

	List<Int32>		xs	= new List<Int32>();
	List<Int32>		ys	= new List<Int32>();

	/// <summary>
	/// Registers itself with the parent on creation; the memento constructor does not.
	/// </summary>
	public CIBDungeonPath( CIBDungeonStructure	path_parent ) {
		parent = path_parent;

		parent.pushback_path( this );
	}
	public CIBDungeonPath( CIBDungeonStructure	path_parent, CMemento m ) {
		this.set_memento( path_parent, m );
	}
	/// <summary>
	/// 16 bytes for tag, pathid and the two room ids, then 4 bytes per cell plus 4 more for each
	/// list; 3 cells give 16 + 12 + 4 + 12 + 4 = 48.
	/// </summary>
	private Int32 memento_size() {
		return 16 + xs.Count * 4 + 4 + ys.Count  * 4 + 4;
	}

	/// <summary>
	/// Resolves each end point to the room containing it. An end with no room keeps the previous id
	/// (0 for a new path), and each found room records this pathid, so a path whose ends lie in one
	/// room is listed there twice.
	/// </summary>
	public void set_rooms( int roomfrom_x, int roomfrom_y, int roomto_x, int roomto_y ) {
		CIBDungeonRoom room;
		room = this.parent.where_room( roomfrom_x, roomfrom_y );
		if( room != null ) {
													this.roomid_from = room.roomid;
				room.pushback_pathid( this.pathid );
		}
		room = this.parent.where_room( roomto_x, roomto_y );
		if( room != null ) {
													this.roomid_to   = room.roomid;
				room.pushback_pathid( this.pathid );
		}
	}
	public void pushback_pos( Int32 x, Int32 y ) {
		xs.Add( x );
		ys.Add( y );
	}
	public Int32 length() {
		return xs.Count;
	}
	public Int32 x( Int32 index ) {
		return xs[index];
	}
	public Int32 y( Int32 index ) {
		return ys[index];
	}
	public CIBDungeonRoom room_from() {
		return this.parent.room( this.roomid_from );
	}
	public CIBDungeonRoom room_to() {
		return this.parent.room( this.roomid_to );
	}
	/// <summary>
	/// The first cell is returned only for the from room; any other id gets the last cell, and an
	/// empty list puts the index out of range.
	/// </summary>
	public Int32 x_connectingpoint( Int32 roomid ) {
		if( roomid == this.roomid_from )	return xs[0];
											return xs[ xs.Count - 1 ];
	}
	public Int32 y_connectingpoint( Int32 roomid ) {
		if( roomid == this.roomid_from )	return ys[0];
											return ys[ ys.Count - 1 ];
	}
	/// <summary>
	/// One step beyond the first cell, against the direction of travel: cells 5 then 6 give 4.
	/// Fewer than two cells give 0.
	/// </summary>
	public Int32 x_roomfrom() {
		if( xs.Count <= 1 )
			return 0;
		return xs[0] - ( xs[1] - xs[0] );
	}
	public Int32 y_roomfrom() {
		if( ys.Count <= 1 )
			return 0;
		return ys[0] - ( ys[1] - ys[0] );
	}
	/// <summary>
	/// Mirror of x_roomfrom at the far end: cells ending 8, 9 give 10.
	/// </summary>
	public Int32 x_roomto() {
		if( xs.Count <= 1 )
			return 0;
		return xs[ xs.Count - 1 ] - ( xs[ xs.Count - 2 ] - xs[ xs.Count - 1 ] );
	}
	public Int32 y_roomto() {
		if( ys.Count <= 1 )
			return 0;
		return ys[ ys.Count - 1 ] - ( ys[ ys.Count - 2 ] - ys[ ys.Count - 1 ] );
	}
	public CMemento get_memento() {
		CMemento memento = new CMemento();
		Int32	i = 0;
		memento.init( memento_size() );
		memento.push_data( 10000		, ref i	);
		memento.push_data( pathid		, ref i	);
		memento.push_data( roomid_from	, ref i	);
		memento.push_data( roomid_to	, ref i	);
		memento.push_data( xs.ToArray()	, ref i	, true );
		memento.push_data( ys.ToArray()	, ref i	, true );
		return memento;
	}
	public Int32 set_memento( CIBDungeonStructure path_parent, CMemento m ) {
		Int32 version;
		Int32 i = 0;
		if( !valid_memento( m ) )	return	-1;
		m.pop_data( out version		, ref i );
		m.pop_data( out pathid		, ref i );
		m.pop_data( out roomid_from	, ref i );
		m.pop_data( out roomid_to	, ref i );
		xs.Clear();
		xs.AddRange( m.pop_intarray( ref i, -1 ) );
		ys.Clear();
		ys.AddRange( m.pop_intarray( ref i, -1 ) );
		parent = path_parent;
		return 0;
	}
	public Boolean valid_memento( CMemento m ) {
		return 10000 == m.get_int( 0 );
	}
}
