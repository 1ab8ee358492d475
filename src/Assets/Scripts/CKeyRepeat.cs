/// <summary>
/// Turns a held key into repeated hits for a per-frame loop: call is_valid while the key is down,
/// then frame once per frame. Bit 0x01 marks a check made in the current frame, and frame turns it
/// into 0x02 for the next frame or resets everything. With the defaults 30 and 6, it returns true
/// on the first press, 30 frames later, and then every 6 frames.
/// </summary>
public class CKeyRepeat {
    private const int   CKEYREPEAT_KEYHIT     = 0x01;
    private const int   CKEYREPEAT_PREVKEYHIT = 0x02;

    private int         keyhit;
    private int         fcnt;
    private int         iini;
    private int         ihit;
    private bool        issec;

    public CKeyRepeat( ) {
        init( );
    }

    public int init( int initial_interval = 30, int hit_interval = 6 ) {
        iini    = initial_interval;
        ihit    = hit_interval;
        keyhit  = 0;
        fcnt    = -1;
        issec   = false;
        return 0;
    }

    public bool is_valid( ) {
        keyhit |= CKEYREPEAT_KEYHIT;

        if( ( keyhit & CKEYREPEAT_PREVKEYHIT ) == 0 ) {
            fcnt    = 0;
            issec   = true;
            return true;
        }

        if( issec == true && iini <= fcnt ) {
            fcnt    = 0;
            issec   = false;
            return true;
        }

        if( issec == false && ihit <= fcnt ) {
            fcnt    = 0;
            return true;
        }

        return false;
    }

    public int frame( ) {
        if( ( keyhit & CKEYREPEAT_KEYHIT ) == 0 ) {
            keyhit  = 0;
            fcnt    = -1;
        }else{
            keyhit  = CKEYREPEAT_PREVKEYHIT;
        }

        if( fcnt != -1 ) fcnt ++;

        return 0;
    }

    public int interval_initial( ) {
        return iini;
    }

    public int interval_hit( ) {
        return ihit;
    }
}
