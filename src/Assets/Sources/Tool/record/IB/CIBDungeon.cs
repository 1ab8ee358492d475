/*
 * Numbers four dungeons 0 to 3; COUNT holds their total.
 */
using UnityEngine;

public static class IBDungeon
{
    static public int MINE;
    static public int FOREST = 1;
    static public int CLOCKTOWER = 2;
    static public int ALPINE = 3;
    static public int COUNT = 4;
}
