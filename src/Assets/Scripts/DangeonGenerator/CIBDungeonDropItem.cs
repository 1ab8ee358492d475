/*
 * Holds one dropped thing at x, y whose objid is read as an object id from 1000 upward and as an
 * item id below that. So objid 1000 gives object 1000 and item None, while 999 gives item 999 and
 * object None. Its 16-byte memento stores tag 10000, objid, x and y.
 */
using System;

public class CIBDungeonDropItem {
	public CIBDungeonStructure	parent;
	public Int32				objid;
	public Int32				x;
	public Int32				y;

	public CIBDungeonDropItem() {

	}

	public static Int32 memento_size() {
		return 16;
	}

	public Boolean is_object() {
		return 1000 <= objid;
	}

	public EIBObjectID object_id() {
		return is_object() ? (EIBObjectID)objid             : EIBObjectID.None;
	}

	public EItemID item_id() {
		return is_object() ? EItemID.None        : (EItemID)objid;
	}

	public CMemento get_memento() {
		CMemento memento = new CMemento();
		int i = 0;
		memento.init( memento_size() );
		memento.push_data( 10000	, ref i	);
		memento.push_data( objid	, ref i	);
		memento.push_data( x		, ref i	);
		memento.push_data( y		, ref i	);
		return memento;
	}
	/// <summary>
	/// Returns -1 and leaves the fields unchanged if the tag is not 10000.
	/// </summary>
	public Int32 set_memento( CIBDungeonStructure dropitem_parent, CMemento m ) {
		Int32 version;
		Int32 ix = 0;
		if( !valid_memento( m ) )
			return	-1;
		m.pop_data( out version	, ref ix );
		m.pop_data( out objid	, ref ix );
		m.pop_data( out x		, ref ix );
		m.pop_data( out y		, ref ix );

		parent = dropitem_parent;
		return 0;
	}
	public Boolean valid_memento( CMemento m ) {
		return 10000 == m.get_int( 0 );
	}
}
