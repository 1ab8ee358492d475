/*
 * Converts the player's parallel slot lists into sortable iteminfo records, repacks stackable
 * items, and converts them back, which is how arrange_item uses this code. get_info builds and
 * sorts the records, merge_iinfo redistributes unit counts, and get_itemdata drops empty records
 * and can pad the result.
 */
using System.Collections.Generic;
using System;

public class iteminfo : IComparable{
		public int id;
		public int times;
		public bool equiped;

		public iteminfo (int item_id, int item_times, bool item_equiped)
		{
				id = item_id;
				times = item_times;
				equiped = item_equiped;

		}

		/// <summary>
		/// Sorts ids ascending with -1 after every other id. Equal ids are ordered by times
		/// descending, so (3, 5) comes before (3, 2).
		/// </summary>
		public int CompareTo (object obj)
		{
				iteminfo obj_info = (iteminfo)obj;
				if (this.id == -1)
						return (obj_info.id == -1) ? 0 : 1;
				else if (obj_info.id == -1)
						return -1;

				if (this.id < obj_info.id)
						return -1;
				if (obj_info.id < this.id)
						return 1;
				return obj_info.times - this.times;
		}

		public static List<iteminfo> get_info (List<int> item_ids, List<int> item_times, List<bool> item_eqp)
		{
				List<iteminfo> infos = new List<iteminfo> ();
				for (int i = 0; i < item_ids.Count; i++) {
						// When item_eqp is null, every record is unequipped.
						infos.Add (new iteminfo (item_ids [i], item_times [i], (item_eqp != null) ? item_eqp [i] : false));
				}
				infos.Sort ();
				return infos;
		}

		public static int count_itemtimes (List<iteminfo> iinfos, int itemid)
		{


				int count = 0;
				foreach (iteminfo e in iinfos) {
						if (e.id == itemid)
								count += e.times;
				}
				return count;
		}

		/// <summary>
		/// Expects records sorted by id. At each new stackable id it totals that id's units, then
		/// refills the records in order with full stacks, the remainder, then zeros. With stack
		/// size 5, counts 3 and 4 become 5 and 2, and counts 2, 2 and 1 become 5, 0 and 0. Unknown
		/// and non-stackable ids are left as they are.
		/// </summary>
		public static void merge_iinfo (ref List<iteminfo> iinfos)
		{

				int previous_id = -1;
				int count = 0;
				for (int i = 0; i < iinfos.Count; i++) {
						CIBItemData item = IBData.item.item (iinfos [i].id);
						if (item == null)
								continue;
						if (!item.item_bandable ())
								continue;

						if (previous_id != iinfos [i].id) {
								previous_id = iinfos [i].id;
								count = count_itemtimes (iinfos, previous_id);
						}

						if (item.item_times () < count) {
								iinfos [i].times = item.item_times ();
								count -= item.item_times ();
						} else if (count > 0) {
								iinfos [i].times = count;
								count = 0;
						} else
								iinfos [i].times = 0;
				}

		}

		/// <summary>
		/// Records with zero times are dropped. When size is larger than the number kept, the lists
		/// are padded with -1, -1 and false up to size; the default of -1 adds no padding.
		/// </summary>
		public static void get_itemdata (out List<int> item_ids, out List<int> item_times, out List<bool> item_eqp, List<iteminfo> infos, int size = -1)
		{
				item_ids = new List<int> ();
				item_times = new List<int> ();
				item_eqp = new List<bool> ();
				foreach (iteminfo i in infos) {
						if (i.times == 0)
								continue;
						item_ids.Add (i.id);
						item_times.Add (i.times);
						item_eqp.Add (i.equiped);
				}
				for (int i = item_ids.Count; i < size; i++) {
						item_ids.Add (-1);
						item_times.Add (-1);
						item_eqp.Add (false);
				}
		}
}
