/*
 * Keeps flat key=value pairs in a dictionary, with no sections. read_file decodes the whole file
 * in the chosen encoding, hands the text to analyze_text and remembers the path. save_file writes
 * the get_initext serialization to an explicit path or the remembered one. Failures are reported
 * as -1 instead of exceptions.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class CINIParser {
    private Dictionary<String, String>  ini     = new Dictionary<string, string>( );
    private String                      orgpath = String.Empty;

    public CINIParser( ) {
    }

    private Encoding get_encoding( EINIParser_TextEncode encode ) {
        if( encode == EINIParser_TextEncode.sjis ) return Encoding.GetEncoding( "shift_jis" );
        if( encode == EINIParser_TextEncode.euc )  return Encoding.GetEncoding( "euc-jp" );
        return Encoding.UTF8;
    }

    public void init( ) {
        orgpath = String.Empty;
        ini.Clear( );
    }

    public int read_file( String path, EINIParser_TextEncode encode = EINIParser_TextEncode.utf8 ) {
        int     ret;

        try{
            using( StreamReader     streader    = new StreamReader( path, get_encoding( encode ) ) ) {
                String  alltext = streader.ReadToEnd( );
                ret = analyze_text( alltext );
                // This runs even when analyze_text found no pairs and returned -1, so the path is
                // still remembered.
                orgpath = path;
            }
        }catch{
            return -1;
        }

        return ret;
    }

    public int analyze_text( String initext ) {
        // A CRLF ending becomes two newlines, which produces empty lines that the loop skips.
        List<String>    lines   = new List<string>( initext.Replace( "\r", "\n" ).Split( '\n' ) );

        // Parsing replaces the existing contents rather than merging into them.
        ini.Clear( );
        foreach( var line in lines ) {
            if( line == String.Empty ) continue;

            int     idx_eq  = line.IndexOf( '=' );
            // This skips lines with no '=' and lines that start with '=' (empty key). Only the
            // first '=' splits, so "a = b = c" gives key "a" and value "b = c". A repeated key
            // keeps its last value.
            if( idx_eq <= 0 ) continue;

            String  key     = line.Substring( 0, idx_eq ).Trim( );
            String  val     = line.Substring( idx_eq + 1 ).Trim( );
            ini[key]        = val;
        }

        // Returns -1 when no pairs were found, including for an empty input.
        return ( ini.Count == 0 ? -1 : 0 );
    }

    public int save_file( String path = "", EINIParser_TextEncode encode = EINIParser_TextEncode.utf8 ) {
        // An empty path falls back to the file last read, and with neither, nothing is written.
        if( path == String.Empty ) path = orgpath;
        if( path == String.Empty ) return -1;

        try{
            // Passing false overwrites the file rather than appending to it.
            using( StreamWriter     stwri   = new StreamWriter( path, false, get_encoding( encode ) ) ) {
                stwri.Write( get_initext( ) );
                stwri.Flush( );
            }
        }catch{
            return -1;
        }

        return 0;
    }

    public String get_initext( ) {
        String  initext     = String.Empty;

        foreach( var val in ini ) {
            // Each pair is written as "key = value", which analyze_text reads back to the same
            // pair because it trims both sides.
            initext = initext + val.Key + " = " + val.Value + "\n";
        }

        return initext;
    }

    public String value( String key ) {
        // A missing key and an empty value both return an empty string, and is_exist tells them
        // apart.
        if( ini.ContainsKey( key ) == false ) return string.Empty;
        return ini[key];
    }

    public void set_value( String key, String value ) {
        ini[key]    = value;
    }

    public int delete_key( String key ) {
        if( ini.ContainsKey( key ) == false ) return -1;
        ini.Remove( key );
        return 0;
    }

    public bool is_exist( String key ) {
        return ini.ContainsKey( key );
    }

    public Dictionary<String, String> get_inidictionary( ) {
        // Returns a copy, so changes made by the caller do not reach the parser.
        return new Dictionary<string, string>( ini );
    }

    public String path( ) {
        return orgpath;
    }
};
