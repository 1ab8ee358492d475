/*
 * Represents a stair gate in a structure: its cell, owning room, whether it is the inner gate, and
 * the floor it leads to. The floor constructor registers it with set_gate and sets dest one above
 * the floor for an inner gate and one below for an outer one. The destination constructor
 * registers it with set_exgate and counts it as inner when dest exceeds the floor. The memento
 * constructor registers with neither.
 */
using System;

public class CIBDungeonGate {
	public CIBDungeonStructure	parent;

	public Int32	x;
	public Int32	y;
	public Int32	roomid;

	Boolean			inner;
	public Int32	dest = -1;

	public CIBDungeonGate( CIBDungeonStructure gate_parent, CMemento m ) {
		this.set_memento( gate_parent, m );
	}
	public CIBDungeonGate( CIBDungeonStructure	gate_parent, Boolean is_inner, Int32 floor ) {
		inner = is_inner;
		parent = gate_parent;
		parent.set_gate( this );

		if( is_inner ) {
			dest = floor + 1;
		} else {
			dest = floor - 1;
		}
	}
	public CIBDungeonGate( CIBDungeonStructure gate_parent, Int32 destfloor, Int32 floor ) {
		inner = destfloor > floor;
		dest = destfloor;
		parent = gate_parent;
		parent.set_exgate( this );
	}

	/// <summary>
	/// Tag, x, y and roomid take 16 bytes and dest 4, which leaves 1 byte of the 21 for inner.
	/// </summary>
	private Int32 memento_size() {
		return 21;
	}
	/// <summary>
	/// x and y are always stored, but when the parent has no room with this id, roomid and the
	/// room's has_inner or has_outer flag stay unchanged.
	/// </summary>
	public void set_pos( int gate_x, int gate_y, int room_id ) {
		this.x = gate_x;
		this.y = gate_y;
		CIBDungeonRoom room = parent.room( room_id );
						if( room == null )	return;
		this.roomid = room_id;
		if( this.is_innergate() ) {
			room.has_inner = true;
		} else {
			room.has_outer = true;
		}
	}

	public Boolean is_innergate() {
		return	inner;
	}
	public Boolean is_outergate() {
		return	!inner;
	}
	public Int32 dest_floor() {
		return	dest;
	}
	public CMemento get_memento() {
		CMemento memento = new CMemento();
		Int32	i = 0;
		memento.init( memento_size() );
		memento.push_data( 10001	, ref i	);
		memento.push_data( x		, ref i	);
		memento.push_data( y		, ref i	);
		memento.push_data( roomid	, ref i	);
		memento.push_data( inner	, ref i	);
		memento.push_data( dest		, ref i	);
		return memento;
	}
	public Int32 set_memento( CIBDungeonStructure gate_parent, CMemento m ) {
		Int32 version;
		Int32 i = 0;
		if( !valid_memento( m ) )	return	-1;

		m.pop_data( out version	, ref i );
		// Records tagged 10000 carry no destination, so dest becomes -1; tag 10001 adds it after
		// inner.
		if( version == 10000 ) {
			m.pop_data( out x		, ref i );
			m.pop_data( out y		, ref i );
			m.pop_data( out roomid	, ref i );
			m.pop_data( out inner	, ref i );
			dest = -1;
		} else if( version == 10001 ){
			m.pop_data( out x		, ref i );
			m.pop_data( out y		, ref i );
			m.pop_data( out roomid	, ref i );
			m.pop_data( out inner	, ref i );
			m.pop_data( out dest	, ref i );
		}

		parent = gate_parent;
		return 0;
	}
	public Boolean valid_memento( CMemento m ) {
		return m.get_int( 0 ) <= 10001;
	}

}
