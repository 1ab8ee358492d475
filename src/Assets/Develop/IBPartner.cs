/*
 * Tracks orders placed with partners. CIBPartner keeps a list of CIBPartnerOrder records, where
 * each order id is the order's list index. It answers queries by delivery date, partner and state,
 * and decides whether a partner may take a new order. Both classes save and restore through
 * CMemento: the manager writes a marker and the order count, then one child memento per order. Its
 * set_memento rebuilds the list in that same sequence.
 */
using System.Collections.Generic;

public enum IBPARTNERORDERSTATE {
	ordered,		// 発注済
	cant_deliver,	// 納品不可
	delivered,		// 納品済
	deleted			// 削除済
};

public class CIBPartnerOrder {
	// パートナー名
	private IBPARTNER prt;

	// 受付状態
	private IBPARTNERORDERSTATE st;

	// 納品日
	private int adt;

	// 品物ID
	private int iid;

	// 数量
	private int cnt;

	// 注文ID(プログラム用)
	private int id;

	public CIBPartnerOrder(){
	}

	int memento_size(){
		// get_memento pushes seven values, and this size is passed to CMemento.init before them.
		return 28;
	}
	public void init( int orderid, IBPARTNER partner, int itemid, int count, int adate_deliver ){
		id = orderid;
		iid= itemid;
		cnt= count;
		adt= adate_deliver;
		// Every new order starts as ordered, which blocks further orders from the same partner in
		// CIBPartner.ableto_order.
		st = IBPARTNERORDERSTATE.ordered;
		prt= partner;
	}
	public void set_state( IBPARTNERORDERSTATE state ){
		st = state;
	}

	// 注文IDを取得
	public int orderid(){ return id; }

	// 注文者情報を返す(IBPARTNER)
	public IBPARTNER	partner(){ return prt; }

	// 納品日を返す
	public int	adate_deliver(){ return adt; }
	/// <summary>
	/// Builds a CIBDate from the stored delivery date on each call and returns its week;
	/// day_deliver does the same for the day.
	/// </summary>
	public int	week_deliver(){
		CIBDate d = new CIBDate();
		d.init( adt );
		return d.week();
	}
	public int	day_deliver(){
		CIBDate d = new CIBDate();
		d.init( adt );
		return d.day();
	}

	// 注文品物のID(CSVのindex)の取得
	public int	itemid(){ return iid; }

	// 注文品物の個数を返す
	public int	count(){ return cnt; }

	// 注文の処理状態を返す(IBPARTNERORDERSTATE)
	public IBPARTNERORDERSTATE state(){ return st; }

	// 注文品物を返す
	public CIBItemData item(){ return IBData.item.item( iid ); }

	public CMemento	get_memento(){
		CMemento m = new CMemento();
		int i = 0;
		m.init( memento_size() );
		// The push order must match set_memento exactly: marker, partner, state, delivery date,
		// item id, count, order id.
		m.push_data( 10000, ref i );
		m.push_data( (int)prt, ref i );
		m.push_data( (int)st, ref i );
		m.push_data( adt, ref i );
		m.push_data( iid, ref i );
		m.push_data( cnt, ref i );
		m.push_data( id, ref i );
		return m;
	}

	public int			set_memento( CMemento m ){
		// A memento whose first int is not 10000 is rejected with -1 and leaves every field
		// unchanged.
		if( !valid_memento( m ) ){ return -1; }
		int i = 0;
		int marker;
		// The marker is read only to move the cursor past it.
		m.pop_data( out marker, ref i );
		prt = (IBPARTNER)m.pop_int( ref i );
		st = (IBPARTNERORDERSTATE)m.pop_int( ref i );
		m.pop_data( out adt, ref i );
		m.pop_data( out iid, ref i );
		m.pop_data( out cnt, ref i );
		m.pop_data( out id, ref i );
		return 0;
	}
	public bool	valid_memento( CMemento m ){
		return 10000 == m.get_int( 0 );
	}
}

public class CIBPartner {
	// partner order manage
	private List<CIBPartnerOrder> orders = new List<CIBPartnerOrder>();

	public CIBPartner(){
	}


	int memento_size(){
		return 8;
	}
	int get_newindex(){
		// Appends a null placeholder so the returned index equals the new order's position;
		// pushback fills it, and order() and set_orderstate() rely on orderid being that index.
		orders.Add( null );
		return orders.Count-1;
	}

	////////////////////////////////////////////////////////////////////
	// 注文情報取得

	// オブジェクトを初期化する(数もクリア)
	public void init(){
		// Clearing restarts ids at 0 for the next pushback.
		orders.Clear();
	}

	// 注文情報追加
	public void pushback( IBPARTNER partner, int itemid, int count, int adate_deliver ){
		CIBPartnerOrder o = new CIBPartnerOrder();
		int i = get_newindex();
		o.init( i, partner, itemid, count, adate_deliver );
		orders[i] = o;
	}

	// 注文情報(リストの先頭からのインデックスで指定)を返す
	public CIBPartnerOrder	order( int orderid ){ return orders[orderid]; }

	// 注文数を返す
	public int	num_order(){ return orders.Count; }

	// 注文情報の状態を設定する
	public void set_orderstate( int orderid, IBPARTNERORDERSTATE state ){ orders[orderid].set_state( state ); }


	////////////////////////////////////////////////////////////////////
	// その他取得
	
	// 今日のオーダーを検索
	public void	get_orders_delivertoday( ref List<CIBPartnerOrder> orderlist,
											int adate ){
		// Orders in every state match, and results are appended to the caller's list without
		// clearing it.
		foreach( CIBPartnerOrder o in orders ){
			if( o.adate_deliver() != adate ){ continue; }
			orderlist.Add( o );
		}
	}

	// 今日のオーダーを検索
	public bool	is_exist_delivertoday( int adate ){
		List<CIBPartnerOrder> orderlist = new List<CIBPartnerOrder>();
		get_orders_delivertoday( ref orderlist, adate );
		return 0 < orderlist.Count;
	}

	// 注文中のオーダーを検索
	public CIBPartnerOrder	get_order_ordered( IBPARTNER partner ){
		// Returns the first match in list order, or null.
		foreach( CIBPartnerOrder o in orders ){
			if( o.partner() != partner ){ continue; }
			if( o.state() != IBPARTNERORDERSTATE.ordered ){ continue; }
			return o;
		}
		return null;
	}

	// 納品不可なオーダーを検索
	public CIBPartnerOrder	get_order_cantdeliver( IBPARTNER partner ){
		foreach( CIBPartnerOrder o in orders ){
			if( o.partner() != partner ){ continue; }
			if( o.state() != IBPARTNERORDERSTATE.cant_deliver ){ continue; }
			return o;
		}
		return null;
	}

	// 注文を受け付けるか
	public bool	ableto_order( IBPARTNER partner ){
		// A partner with a pending or undeliverable order cannot order again; delivered and
		// deleted orders don't block.
		if( null != get_order_ordered( partner ) ){ return false; }
		if( null != get_order_cantdeliver( partner ) ){ return false; }
		return true;
	}

		////////////////////////////////////////////////////////////////////
	// その他取得
	
	public CMemento	get_memento(){
		CMemento m = new CMemento();
		int i = 0;
		m.init( memento_size() );
		m.push_data( 10000, ref i );
		// The count goes in the header so set_memento knows how many child mementos to pop.
		m.push_data( orders.Count, ref i );
		foreach( CIBPartnerOrder e in orders ){
			m.push_child( e.get_memento() );
		}
		return m;
	}

	public int			set_memento( CMemento m ){
		if( !valid_memento( m ) ){ return -1; }
		int i = 0;
		int marker;
		m.pop_data( out marker, ref i );
		int num;
		m.pop_data( out num, ref i );
		// Existing orders are discarded first; each order's id comes back from its own child
		// memento rather than from its new position.
		orders.Clear();
		int ci = 0;
		for( int j = 0; j < num; j ++ ){
			CIBPartnerOrder n = new CIBPartnerOrder();
			n.set_memento( m.pop_child( ref ci ) );
			orders.Add( n );
		}
		return 0;
	}
	public bool	valid_memento( CMemento m ){
		return 10000 == m.get_int( 0 );
	}
}
