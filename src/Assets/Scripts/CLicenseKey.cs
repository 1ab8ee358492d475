/*
 * Checks license key strings in two separate ways. is_correct_format splits the key on '-' and
 * requires exactly five groups of five characters, each from a-z, A-Z or 1-9. verify passes the
 * key to the native verify_ibkey in liblksysm and treats 0 as success.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class CLicenseKey {
    [DllImport( "liblksysm", EntryPoint="verify_ibkey" )]
    extern public static int verify_ibkey( string key );

    /// <summary>
    /// These hold code points so the character tests can be plain range comparisons.
    /// </summary>
    private int cc_a    = Convert.ToInt32( 'a' );
    private int cc_z    = Convert.ToInt32( 'z' );
    private int cc_A    = Convert.ToInt32( 'A' );
    private int cc_Z    = Convert.ToInt32( 'Z' );
    private int cc_1    = Convert.ToInt32( '1' );
    private int cc_9    = Convert.ToInt32( '9' );

    public CLicenseKey( ) {
    }

    private bool is_correct_char( char cc ) {
        if( cc_a <= cc && cc <= cc_z ) return true;
        if( cc_A <= cc && cc <= cc_Z ) return true;
        // The digit range starts at '1', so '0' is rejected.
        if( cc_1 <= cc && cc <= cc_9 ) return true;
        return false;
    }

    public void init( ) {
    }

    public List<String> split( String key ) {
        // A null key throws NullReferenceException here.
        return new List<String>( key.Split( '-' ) );
    }

    public bool is_correct_format( String key ) {
        var     split   = this.split( key );

        if( 5 != split.Count ) return false;
        foreach( var str in split ) {
            if( 5 != str.Length ) return false;
            foreach( char cc in str ) {
                if( is_correct_char( cc ) == false ) return false;
            }
        }

        return true;
    }

    public bool verify( string key ) {
        // The format check is not applied here, so callers decide whether to run is_correct_format
        // first.
        return ( 0 == verify_ibkey( key ) );
    }
}
