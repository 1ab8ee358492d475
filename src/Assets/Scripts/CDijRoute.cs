/*
 * Holds a route table, indexed by node id, that is copied from an array of fr_nodeonroute. For
 * each node it keeps the next node, the cost of that step and the total cost. init clears the
 * three parallel lists and refills them in array order, so entry i of the array becomes index i in
 * every list.
 */
using System.Collections.Generic;

namespace Dijkstra {
class CDijRoute {
    private List<int>   nexts   = new List<int>( );
    private List<int>   costs   = new List<int>( );
    private List<int>   tcosts  = new List<int>( );

    public CDijRoute( ) {
    }

    public CDijRoute( fr_nodeonroute[] nodeonroute ) {
        init( nodeonroute );
    }

    public int init( fr_nodeonroute[] nodeonroute ) {
        nexts.Clear( );
        costs.Clear( );
        tcosts.Clear( );

        foreach( var route in nodeonroute ) {
            nexts.Add( route.next_nodeid );
            costs.Add( route.next_cost );
            tcosts.Add( route.total_cost );
        }
        return 0;
    }

    /// <summary>
    /// All lookups index the lists directly, so an id outside 0 to count-1 throws
    /// ArgumentOutOfRangeException rather than returning a default.
    /// </summary>
    public int get_nextnode( int nodeid_from ) {
        return nexts[nodeid_from];
    }

    public int get_nextcost( int nodeid_from ) {
        return costs[nodeid_from];
    }

    public int get_totalcost( int nodeid_from ) {
        return tcosts[nodeid_from];
    }

    public bool is_lonely( int nodeid_from ) {
        return tcosts[nodeid_from] == 1000000000;
    }
}
}
