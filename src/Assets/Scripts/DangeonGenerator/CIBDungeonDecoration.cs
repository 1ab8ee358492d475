/*
 * Holds one placed decoration block and saves or restores it as a 16-byte memento of four Int32
 * values: tag 10000, x, y and block id. An x of -1 or -2 marks the left or right off-map side, and
 * a y of -1 or -2 the top or bottom.
 */
using System;

public class CIBDungeonDecoration {
	public CIBDungeonStructure	parent;
	public Int32				x;
	public Int32				y;
	public EBlockID				blockid;

	public CIBDungeonDecoration() {

	}

	public static Int32 memento_size() {
		return 16;
	}
	public Boolean is_outside_left() {
		return x == -1;
	}
	public Boolean is_outside_right() {
		return x == -2;
	}
	public Boolean is_outside_top() {
		return y == -1;
	}
	public Boolean is_outside_bottom() {
		return y == -2;
	}

	public CMemento get_memento() {
		CMemento memento = new CMemento();
		Int32	i = 0;
		memento.init( memento_size() );
		memento.push_data( 10000	, ref i	);
		memento.push_data( x		, ref i	);
		memento.push_data( y		, ref i	);
		memento.push_data( (Int32)blockid, ref i );
		return memento;
	}
	/// <summary>
	/// Returns -1 without touching any field when the first value is not 10000; otherwise it reads
	/// the fields in write order and returns 0.
	/// </summary>
	public Int32 set_memento( CIBDungeonStructure dec_parent, CMemento m ) {
		Int32 version;
		Int32 ix = 0;
		if( !valid_memento( m ) )	return	-1;

		m.pop_data( out version	, ref ix );
		m.pop_data( out x	, ref ix );
		m.pop_data( out y	, ref ix );
		blockid = (EBlockID)m.pop_int( ref ix );

		parent = dec_parent;
		return 0;
	}
	public Boolean valid_memento( CMemento m ) {
		return 10000 == m.get_int( 0 );
	}
}
