public class CInputKeyFlag {
    private int f;
    public CInputKeyFlag( int flag ) {
        f   = flag;
    }

    public bool is_ok( ) {
        return ( ( f & 1 ) != 0 );
    }

    public bool is_attack( ) {
        return ( ( f & 1 ) != 0 );
    }

    public bool is_cancel( ) {
        return ( ( f & 2 ) != 0 );
    }

    public bool is_dash( ) {
        return ( ( f & 2 ) != 0 );
    }

    public bool is_nomove( ) {
        return ( ( f & 4 ) != 0 );
    }

    public bool is_misc( ) {
        return ( ( f & 8 ) != 0 );
    }

    public bool is_oblique( ) {
        return ( ( f & 0x10 ) != 0 );
    }

    public bool is_up( ) {
        return ( ( f & 0x0100 ) != 0 );
    }

    public bool is_down( ) {
        return ( ( f & 0x0200 ) != 0 );
    }

    public bool is_left( ) {
        return ( ( f & 0x0400 ) != 0 );
    }

    public bool is_right( ) {
        return ( ( f & 0x0800 ) != 0 );
    }
}
