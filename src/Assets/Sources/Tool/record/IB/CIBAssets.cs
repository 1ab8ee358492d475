/*
 * Keeps one player's money, a fixed-size item storage, one loan and the set of item ids bought so
 * far, and saves or restores them as a memento. Storage is two parallel lists: items holds an item
 * id per slot, with -1 marking an empty slot, and itimes holds that slot's count or uses. init
 * must run first, because it fills both lists to IBCONST.STRAGE_MAX entries. Buying and ordering
 * look up item data through IBData.item and charge the price through inclease_cash. get_memento
 * and set_memento must read and write in the same order: marker, cash, loan, then the three lists.
 */
using System;
using System.Collections.Generic;

public class CIBAssets
{
    public CIBAssets()
    {

    }

    #region 検索
    /// <summary>
    /// Scans from slot 0 and returns the first slot holding -1, or -1 when every slot is filled;
    /// set_item and buy_item rely on this -1 result.
    /// </summary>
    public int get_index_of_itemempty()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if ( items[i] == -1)
            {
                return i;
            }
        }
        return -1;
    }
    #endregion

    #region inits
    /// <summary>
    /// Sets cash to capital and rebuilds both slot lists as STRAGE_MAX entries of -1, so items and
    /// itimes stay the same length; the loan amount is left as it was.
    /// </summary>
    public void init(int capital = 0)
    {
        cash = capital;
        items.Clear();
        itimes.Clear();

        for (int i = 0; i < IBCONST.STRAGE_MAX; i++)
        {
            items.Add(-1);
            itimes.Add(-1);
        }
        bought.Clear();
    }
    #endregion

    #region gold

    public int gold_cash()
    {
        return cash;
    }
    public void set_cash(int value)
    {
        cash = value;
    }
    /// <summary>
    /// Pass a negative value to spend; cash is clamped at zero, so cash 30 with value -50 ends at
    /// 0, not -20.
    /// </summary>
    public void inclease_cash(int value)
    {
        cash += value;
        if (cash < 0)
        {
            cash = 0;
        }
    }
    #endregion

    #region items

    public int num_itemstorage()
    {
        return items.Count;
    }

    public int item_id(int index)
    {
        return items[index];
    }
    public int item_times(int index)
    {
        return itimes[index];
    }

    /// <summary>
    /// Returns -1 for an unknown id or, unless holding is true, when no slot is free; with holding
    /// the price is charged and the id recorded but nothing is placed in storage.
    /// </summary>
    public int buy_item(int itemid, bool holding = false)
    {
        CIBItemData item = IBData.item.item(itemid);
        if (item == null)
            return -1;

        if (!holding)
        {
            int storageid = get_index_of_itemempty();
            if (storageid == -1)
                return -1;
            set_item(storageid, item.item_id(), item.item_times());
        }

        inclease_cash(-item.item_price());
        bought.Add(item.item_id());

        return 0;
    }

    /// <summary>
    /// Without a unit price the cost comes from the item's own order price for count; otherwise it
    /// is count times unitvalue, e.g. 3 at 50 charges 150. No storage slot is changed.
    /// </summary>
    public int order_item(int itemid, int count, int unitvalue = -1)
    {
        CIBItemData item = IBData.item.item(itemid);
        if (item == null)
            return -1;

        //数指定の場合
        if (unitvalue == -1)
            inclease_cash(-item.item_order_price(count));
        else
            inclease_cash(-count * unitvalue);

        return 0;
    }

    /// <summary>
    /// Rebuilds storage in three steps through iteminfo: collect per-slot info, merge it, then
    /// expand it back into new items and itimes lists of STRAGE_MAX length. The third output is
    /// thrown away.
    /// </summary>
    public void arrange_item()
    {
        List<bool> dummy;

        //数えて
        List<iteminfo> itemlist = iteminfo.get_info(items, itimes, null);
        //マージして
        iteminfo.merge_iinfo(ref itemlist);
        //展開して
        iteminfo.get_itemdata(out this.items, out itimes, out dummy, itemlist, IBCONST.STRAGE_MAX);

        return;
    }

    /// <summary>
    /// An index of -1 means the first free slot; if none is free the call changes nothing.
    /// </summary>
    public void set_item(int index, int item_id, int item_times)
    {
        if(index == -1)
            index = get_index_of_itemempty();
        if (index == -1)
            return;

        items[index] = item_id;
        itimes[index] = item_times;
    }

    public int count_empty()
    {
        int count = 0;
        foreach(int item in items)
        {
            if (item == -1)
                count++;
        }
        return count;
    }

    /// <summary>
    /// For bandable items, room is counted in units: each empty slot adds item_times and each slot
    /// of the same id adds item_times minus its current times. With item_times 10, one empty slot
    /// and one slot holding 7, the result is 10 + 3 = 13. Other items fall back to the count of
    /// empty slots.
    /// </summary>
    public int count_empty(int item_id)
    {
        CIBItemData item = IBData.item.item(item_id);
        if (!item.item_bandable())
            return count_empty();

        int count = 0;
        for (int a = 0; a < items.Count; a++)
        {
            if (items[a] == -1)
                count += item.item_times();
            else
            if (items[a] == item_id)
                count += item.item_times() - itimes[a];
        }
        return count;
    }

    /// <summary>
    /// Returns -2 for an unknown id and -1 when there is too little room, and in both cases nothing
    /// is placed; 0 means success. Bandable items fill slots in index order: a matching slot is
    /// topped up and an empty slot takes the smaller of item_times and what is left. With
    /// item_times 10 and 13 to place, slot 0 holding 7 and slot 1 empty, slot 0 rises to 10 and
    /// slot 1 gets 10. Other items take one empty slot each, with item_times defaulting to the
    /// item's own value.
    /// </summary>
    public int set_items(int item_id, int item_count, int item_times = -1)
    {
        CIBItemData item = IBData.item.item(item_id);
        if (item == null)
            return -2;

        if (item.item_bandable())
        {
            if (count_empty(item_id) < item_count)
                return -1;
            for (int a = 0; a < items.Count; a++)
            {
                int count, times;
                if (items[a] == -1) //なわけだが。
                {
                    int temp = item.item_times() < item_count ? item.item_times() : item_count;
                    count = temp;
                    times = temp;
                }
                else if (items[a] == item_id)
                {
                    int empty_count = item.item_times() - itimes[a];

                    count = empty_count < item_count ? empty_count : item_count;
                    times = itimes[a] + count;
                }
                else
                {
                    continue;
                }
                set_item(a, item_id, times);
                item_count -= count;
                if (item_count <= 0)
                    break;
            }
        }
        else
        {
            if (count_empty() < item_count)
                return -1;
            if (item_times == -1)
                item_times = item.item_times();
            for (int a = 0; a < items.Count; a++)
            {
                if(items[a]== -1)
                {
                    set_item(a, item_id, item_times);
                    item_count--;
                    if (item_count <= 0)
                        break;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Empties the slot; its times becomes 0, while init uses -1.
    /// </summary>
    public void delete_item(int index)
    {
        items[index] = -1;
        itimes[index] = 0;
    }

    public void clear_bought()
    {
        bought.Clear();
    }

    public bool is_bought(int itemid)
    {
        return bought.Contains(itemid);
    }

    /// <summary>
    /// Bandable items return the sum of times over matching slots. Other items return the number of
    /// matching slots, and with unused_only a slot counts only if its times has reached item_times.
    /// </summary>
    public int count_item(int itemid, bool unused_only = false)
    {
        CIBItemData item = IBData.item.item(itemid);
        if (item == null)
            return 0;

        int count = 0;

        if(item.item_bandable())
        {
            for (int a = 0; a < items.Count; a++)
            {
                if (items[a] == itemid)
                    count += itimes[a];
            }
        }
        else
        {
            for (int a = 0; a < items.Count; a++)
            {
                if (items[a] != itemid)
                    continue;

                if (unused_only && itimes[a] < item.item_times())
                    continue;


                count++;
            }
        }

        return count;
    }

    #endregion

    #region borrow

    public bool is_bollowed()
    {
        return aborrowed != 0;
    }

    public int ammount_borrow()
    {
        return aborrowed;
    }

    /// <summary>
    /// Only one loan can exist at a time. The debt stored is amount plus interest, but only amount
    /// is added to cash: borrow(1000, 100) adds 1000 and leaves a debt of 1100.
    /// </summary>
    public bool borrow(int ammount, int interest)
    {
        if (is_bollowed())
            return false;

        aborrowed = ammount + interest;
        cash += ammount;
        return true;
    }

    public bool ableto_repay()
    {
        return aborrowed <= cash;
    }

    public bool ableto_pay(int cost)
    {
        return cost <= cash;
    }

    /// <summary>
    /// Fails and changes nothing when cash is below the debt; otherwise it takes the whole debt
    /// from cash and clears it.
    /// </summary>
    public bool repay()
    {
        if (!ableto_repay())
            return false;
        cash -= aborrowed;
        aborrowed = 0;
        return true;
    }
    #endregion

    int cash;
    List<int> items = new List<int>();
    List<int> itimes = new List<int>();
    /// <summary>
    /// Outstanding debt; 0 means no loan, which is what is_bollowed tests.
    /// </summary>
    int aborrowed;
    List<int> bought = new List<int>();

    #region Serializer
    private int memento_size()
    {
        // 20 fixed units plus, for each of the three lists, 4 per element and 4 more; bought is
        // sized by the count of items here.
        return 20 + (items.Count * 4 + 4) * 3;
    }

    public CMemento get_memento()
    {
        CMemento m = new CMemento();
        int pos = 0;
        m.init(memento_size());

        // set_memento checks this marker to decide whether the loan field is present.
        m.push_data(10001, ref pos);//サイズ。Irregularが10000なので！

        m.push_data(cash, ref pos);
        m.push_data(aborrowed, ref pos);
        m.push_data(items.ToArray(), ref pos, true);
        m.push_data(itimes.ToArray(), ref pos, true);
        m.push_data(bought.ToArray(), ref pos, true);

        return m;
    }

    /// <summary>
    /// Rejects a memento whose first int is above 10001. Only marker 10001 carries the loan, so any
    /// lower marker sets the debt to 0. After reading, the lists are padded with -1 up to
    /// STRAGE_MAX, so every slot index that init would create exists.
    /// </summary>
    public int set_memento(CMemento m)
    {
        if (!valid_memento(m))
            return -1;

        int pos = 0;
        int version;
        m.pop_data(out version, ref pos);

        m.pop_data(out cash, ref pos);

        //バグ・1.2のアップデートで追加したＤＡＴＡに不備があったので。
        if (version == 10001)
            m.pop_data(out aborrowed, ref pos);
        else
            aborrowed = 0;

        items.Clear();
        items.AddRange(m.pop_intarray(ref pos, -1));
        itimes.Clear();
        itimes.AddRange(m.pop_intarray(ref pos, -1));
        bought.Clear();
        bought.AddRange(m.pop_intarray(ref pos, -1));

        for (int a = items.Count; a < IBCONST.STRAGE_MAX; a++)
        {
            items.Add(-1);
            itimes.Add(-1);
        }

        return 0;
    }

    public bool valid_memento(CMemento m)
    {
        return m.get_int(0) <= 10001;
    }
    #endregion
}
