/*
 * Wraps one native route-finding instance from CDijDll, identified by the integer handle hfr,
 * where -1 means none is held. init closes any previous handle before creating a new one, and the
 * finalizer closes it again. Every graph edit passes the handle straight to the native side.
 * find_route sizes a buffer by the current node count, has the native call fill it, and wraps the
 * result in a CDijRoute.
 */
namespace Dijkstra {
class CFindRoute {
    private int hfr = -1;

    public CFindRoute( ) {
        init( );
    }

    ~CFindRoute( ) {
        close( );
    }

    public int init( ) {
        // Closing first means calling init again releases the earlier native instance instead of
        // losing its handle.
        close( );

        hfr = CDijDll.lk_create_findroute( );
        return 0;
    }

    public int close( ) {
        CDijDll.lk_delete_findroute( hfr );

        // Resetting to -1 is what makes find_route return null after close.
        hfr = -1;
        return 0;
    }

    public bool is_exist( int nodeid ) {
        return ( CDijDll.lk_is_valid_handle( hfr ) == 1 );
    }

    public int create_node( ) {
        return CDijDll.lk_create_node( hfr );
    }

    public int delete_node( int nodeid ) {
        return CDijDll.lk_delete_node( hfr, nodeid );
    }

    public int connect_nodes( int nodeid_from, int nodeid_to, int cost, bool oneway = false ) {
        // The native calls receive the target node before the source node, the reverse of this
        // method's parameter order.
        if( oneway == false ) return CDijDll.lk_connect_nodes( hfr, nodeid_to, nodeid_from, cost );
        else                  return CDijDll.lk_connect_nodes_oneway( hfr, nodeid_to, nodeid_from, cost );
    }

    public int disconnect_nodes( int nodeid_from, int nodeid_to, bool oneway = false ) {
        if( oneway == false ) return CDijDll.lk_disconnect_nodes( hfr, nodeid_to, nodeid_from );
        else                  return CDijDll.lk_disconnect_nodes_oneway( hfr, nodeid_to, nodeid_from );
    }

    public int disconnect_all( ) {
        return CDijDll.lk_disconnect_all( hfr );
    }

    public int num_node( ) {
        return CDijDll.lk_num_node( hfr );
    }

    public CDijRoute find_route( int nodeid_goal ) {
        // Callers must check for null, which is returned when no handle is held.
        if( hfr == -1 ) return null;

        int     nodenum     = CDijDll.lk_num_node( hfr );
        // The buffer length is taken from the node count at this moment and is passed along, so
        // the native call knows how many entries it may fill.
        var     buff        = new fr_nodeonroute[nodenum];
        CDijDll.lk_get_route( hfr, nodeid_goal, buff, nodenum );

        return new CDijRoute( buff );
    }
}
}
