/*
 * Records which people the player has talked to, at each relationship level: three flags per
 * client and one flag per master level. init must run before any set or get call, because it
 * creates both flag lists with their fixed sizes. Levels above the last slot are folded into it,
 * both when setting and when reading. Mementos hold a 10001 marker followed by the client flags,
 * then the master flags.
 */
using System.Collections.Generic;

//話しかけた人間を記録しておく奴
class CIBTalked
{
    #region inits
    public void init()
    {
        cflags.Clear();
        mflags.Clear();
        for (int a = 0; a < (int)IBCLIENT.NUM; a++)
        {
            for (int b = 0; b < 3; b++)
            {
                cflags.Add(false);
            }
        }

        for (int a = 0; a < (int)IBMASTER_TYPE.NUM; a++)
        {
            mflags.Add(false);
        }        
    }
    #endregion

    #region set
    /// <summary>
    /// Levels 4 and above all map to index 3; mflags has IBMASTER_TYPE.NUM entries.
    /// </summary>
    public void set_talked_master(int rellevel)
    {
        if (4 <= rellevel)
        {
            rellevel = 3;
        }

        mflags[rellevel] = true;
    }
    /// <summary>
    /// Client flags are stored three per client at client*3 + level, with level 3 and up folded to
    /// 2; client 2 at level 5 uses index 2*3+2 = 8.
    /// </summary>
    public void set_talked(IBCLIENT client, int rellevel)
    {
        if (3 <= rellevel)
        {
            rellevel = 2;
        }
        cflags[(int)client * 3 + rellevel] = true;
    }
    #endregion
    
    #region get
    public bool talked_master(int rellevel)
    {
        if (4 <= rellevel)
        {
            rellevel = 3;
        }
        return mflags[rellevel];   
    }
    public bool talked(IBCLIENT client, int rellevel)
    {
        if (3 <= rellevel)
        {
            rellevel = 2;
        }
        return cflags[(int)client * 3 + rellevel];   
    }
    #endregion


    List<bool> cflags = new List<bool>();
    List<bool> mflags = new List<bool>();

    #region serializer

    private int memento_size()
    {
        // 4 for the marker, plus one unit per flag.
        return 4 + cflags.Count + mflags.Count;
    }

    public CMemento get_memento()
    {
        CMemento m = new CMemento();
        int pos = 0;
        int identy = 10001;
        m.init(memento_size());

        m.push_data(identy, ref pos);

        foreach (bool b in cflags)
        {
            m.push_data(b, ref pos);
        }
        foreach (bool b in mflags)
        {
            m.push_data(b, ref pos);
        }

        return m;
    }

    /// <summary>
    /// init runs first, so the lists have their current sizes. If the stored data is smaller than
    /// that layout, it is read as an older form with no marker, starting at position 0; otherwise
    /// the marker is read and skipped before the flags.
    /// </summary>
    public int set_memento(CMemento m)
    {
        if (!valid_memento(m))
            return -1;

        init();

        int pos = 0;
        int save_id;
        if (m.data_size() < memento_size())
        {
            //後方互換性の為。
            bool value_data;

            for (int a = 0; a < cflags.Count; a++)
            {
                m.pop_data(out value_data, ref pos);
                cflags[a] = value_data;
            }
            for (int a = 0; a < mflags.Count; a++)
            {
                m.pop_data(out value_data, ref pos);
                mflags[a] = value_data;
            }

            return 0;
        }
        else
        {
            m.pop_data(out save_id, ref pos);


            bool value_data;
            for (int a = 0; a < cflags.Count; a++)
            {
                m.pop_data(out value_data, ref pos);
                cflags[a] = value_data;
            }
            for (int a = 0; a < mflags.Count; a++)
            {
                m.pop_data(out value_data, ref pos);
                mflags[a] = value_data;
            }
        }

        return 0;
    }

    public bool valid_memento(CMemento m)
    {
        return m.get_int(0) <= 10001;
    }
    #endregion
}
