/*
 * Player character that adds an inventory and equipment on top of CIBCharacter. Three parallel
 * lists hold each slot's item id, count or remaining uses, and equipped flag, and every add or
 * remove changes all three together. get_item checks capacity with getable_item, then spreads
 * stackable items over partly filled slots before opening new ones. equip and unequip set the base
 * class's additional AP or DP. Using the equipped sword or shield wears it down and records its id
 * when it breaks. The memento stores the lists, broken ids and extra HP, with the base state as a
 * child.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CIBPlayerCharacter : CIBCharacter
{
		public CIBPlayerCharacter()
		{
		}

		/// <summary>
		/// Index i of items, itimes and eqp describes the same slot, so the three lists must keep
		/// equal length.
		/// </summary>
		List<int> items = new List<int>();

		List<int> itimes = new List<int>();

		List<bool> eqp = new List<bool>();

		/// <summary>
		/// Item table used for lookups. init_player sets it, and set_memento resets it to
		/// IBData.item.
		/// </summary>
		CIBItemDataManager idm;
		/// <summary>
		/// Extra max HP currently added on top of the base max HP.
		/// </summary>
		int addhp;

		/// <summary>
		/// Ids of the last sword and shield that broke; -1 until one breaks.
		/// </summary>
		private int brokenswd = -1;
		private int brokenshd = -1;
		private int brokenitm = -1;

		/// <summary>
		/// With 3 slots this is 20 + 12 + 4 + 12 + 4 + 3 + 4 = 59 bytes.
		/// </summary>
		private int memento_size ()
		{
				return 4 * 5 + 4 * items.Count + 4 + 4 * itimes.Count + 4 + eqp.Count + 4;
		}

		private bool item_outofrange (int index)
		{
				return index < 0 || (items.Count <= index);
		}

		public void init_player (CIBItemDataManager itemdatamanager, int max_hp, int atackp, int defencep)
		{
				init_character (max_hp, atackp, defencep);
				idm = itemdatamanager;
		}

		public void arrange_item ()
		{
				// Sorts slots by id with larger stacks first, repacks stackable items into as few
				// slots as possible, and drops slots left empty. All three lists are replaced by
				// new instances.
				List<iteminfo> infos = iteminfo.get_info (this.items, this.itimes, this.eqp);
				iteminfo.merge_iinfo (ref infos);
				iteminfo.get_itemdata (out items, out itimes, out eqp, infos, -1);
		}

		public bool is_full ()
		{
				// Compares the slot count, so each slot counts once regardless of its stack size.
				return this.itimes.Count == IBCONST.POSSESS_MAX;
		}

		public int count_empty (int item_id = -1)
		{

				// Looks the item up in IBData.item rather than idm.
				CIBItemData item = IBData.item.item (item_id);

				if (item == null)
						return IBCONST.POSSESS_MAX - items.Count;
				if (!item.item_bandable ())
						return IBCONST.POSSESS_MAX - items.Count;


				// For a stackable item this counts units: the free room in matching slots plus a
				// full stack per empty slot. With stack size 5, POSSESS_MAX 10 and 4 slots, one of
				// them holding 3 of this item, the result is 2 + 6 × 5 = 32.
				int res = 0;
				for (int i = 0; i < items.Count; i++) {
						if (this.items [i] == item_id)
								res += item.item_times () - this.itimes [i];
				}
				return res + (IBCONST.POSSESS_MAX - this.items.Count) * item.item_times ();
		}

		/// <summary>
		/// Unknown and non-stackable items only need a free slot. A stackable item fits when
		/// item_times is at most the room left in its partial slots plus one whole stack per free
		/// slot.
		/// </summary>
		public bool getable_item (int item_id, int item_times)
		{
				CIBItemData item = idm.item (item_id);
				if (item == null)
						return !is_full ();

				if (!item.item_bandable ())
						return !is_full ();

				//インベントリ未使用分にはもう床落ちしていたアイテムの余りが存在しているか確認
				int extra_possessible = 0;
				for (int i = 0; i < items.Count; i++) {
						if (this.items [i] != item_id)
								continue;
						if (item.item_times () <= this.itimes [i])
								continue;
						extra_possessible += item.item_times () - this.itimes [i];
				}
				extra_possessible += item.item_times () * (IBCONST.POSSESS_MAX - this.itimes.Count);
				return item_times <= extra_possessible;
		}

		/// <summary>
		/// Does nothing for an unknown id or when getable_item refuses. Stackable units first top
		/// up partial slots in list order, then spill into new slots of at most one stack each.
		/// With stack size 5 and one slot at 3, gaining 9 fills that slot to 5 and adds slots of 5
		/// and 2. A non-stackable item takes one new slot with item_times as its count.
		/// </summary>
		public void get_item (int item_id, int item_times)
		{
				CIBItemData item = idm.item (item_id);
				if (item == null)
						return;
				if (!getable_item (item_id, item_times))
						return;

				if (item.item_bandable ()) {
						for (int i = 0; i < items.Count; i++) {
								if (this.items [i] != item_id)
										continue;
								if (item.item_times () <= this.itimes [i])
										continue;
								if (item_times <= item.item_times () - this.itimes [i]) {
										this.itimes [i] += item_times;
										return;
								} else {
										item_times -= item.item_times () - this.itimes [i];
										this.itimes [i] = item.item_times ();
								}
						}
			
						while (true) {
								if (item_times <= item.item_times ()) {
										this.items.Add (item_id);
										this.itimes.Add (item_times);
										this.eqp.Add (false);
										break;
								} else {
										this.items.Add (item_id);
										this.itimes.Add (item.item_times ());
										this.eqp.Add (false);
										item_times -= item.item_times ();
								}
						}
						return;
				} else {
						this.items.Add (item_id);
						this.itimes.Add (item_times);
						this.eqp.Add (false);
						return;
				}
		}

		public void use_item (int index, int times = 1)
		{
				// A slot already at zero is left alone. Only a stackable slot that lands exactly
				// on zero is deleted; a non-stackable slot remains at zero.
				if (itimes [index] == 0)
						return;
				CIBItemData item = IBData.item.item (this.items [index]);

				itimes [index] -= times;
				if (itimes [index] == 0 && item.item_bandable ())
						delete_item (index);
		}
		
		/// <summary>
		/// An id of -1 deletes the slot. Otherwise the id and count are overwritten in place and
		/// the equipped flag is kept.
		/// </summary>
		public void set_item (int index, int item_id, int item_times)
		{
				if (item_id == -1) {
						delete_item (index);
						return;
				}
				this.items [index] = item_id;
				this.itimes [index] = item_times;
		}

		/// <summary>
		/// Returns -1 with no weapon equipped, otherwise the uses left. It returns 0 when the
		/// weapon breaks: the AP bonus is cleared, the id is stored in brokenswd, and the slot is
		/// removed, shifting later indices down.
		/// </summary>
		public int use_equiped_sword ()
		{
				int index = equipped_sword_index ();
				if (index == -1)
						return -1;
				this.itimes [index]--;
				if (itimes [index] == 0) {
						this.unequip (index);
						brokenswd = this.items [index];
						delete_item (index);
						return 0;
				} else {
						return this.itimes [index];
				}

		}

		
		/// <summary>
		/// Same as the sword path, but clears the DP bonus and records the id in brokenshd.
		/// </summary>
		public int use_equiped_shield ()
		{
				int index = equipped_shield_index ();
				if (index == -1)
						return -1;
				this.itimes [index]--;
				if (itimes [index] == 0) {
						this.unequip (index);
						brokenshd = this.items [index];
						delete_item (index);
						return 0;
				} else {
						return this.itimes [index];
				}
		
		}
		

		/// <summary>
		/// Out-of-range indices are ignored. Removing a slot shifts later slots down by one, so any
		/// held index past it becomes stale.
		/// </summary>
		public void delete_item (int index)
		{
				if (item_outofrange (index))
						return;
				this.items.RemoveAt (index);
				this.itimes.RemoveAt (index);
				this.eqp.RemoveAt (index);
		}

		public int num_items ()
		{
				return this.items.Count;
		}

		/// <summary>
		/// Gives -1 for an out-of-range index, while times gives 0.
		/// </summary>
		public int item_id (int index)
		{
				if (item_outofrange (index))
						return -1;
				return this.items [index];
		}

		public int times (int index)
		{
				if (item_outofrange (index))
						return 0;
				return this.itimes [index];
		}

		/// <summary>
		/// Sums counts over every slot with this id, whether the item stacks or not.
		/// </summary>
		public int times_byid (int item_id)
		{
				int res = 0;
				for (int i = 0; i < this.items.Count; i++) {
						if (this.items [i] != item_id)
								continue;
						res += this.itimes [i];
				}
				return res;
		}

		public void equip (int index)
		{
				// Only weapons and shields change anything. A previously equipped item of the same
				// kind is unequipped first, so equip leaves at most one of each kind flagged. The
				// new AP or DP replaces the old bonus instead of adding to it.
				CIBItemData item = idm.item (this.items [index]);
				int prev_equipition;
				if (item.is_type_weapon ()) {
						prev_equipition = this.equipped_sword_index ();
						if (prev_equipition != -1)
								this.unequip (prev_equipition);
						CIBWeaponData weapon = (CIBWeaponData)item;
						this.set_addition_ap (weapon.item_AP ());

				} else if (item.is_type_shield ()) {
						prev_equipition = this.equipped_shield_index ();
						if (prev_equipition != -1)
								this.unequip (prev_equipition);
						CIBShieldData shield = (CIBShieldData)item;
						this.set_addition_dp (shield.item_DP ());
				} else
						return;
				eqp [index] = true;
		}

		public void unequip (int index)
		{
				// Resets the bonus for the item's kind to 0. Any other kind returns without
				// touching eqp.
				CIBItemData item = idm.item (this.items [index]);

				if (item.is_type_weapon ()) {
						this.set_addition_ap (0);
				} else if (item.is_type_shield ()) {
						this.set_addition_dp (0);
				} else
						return;
				eqp [index] = false;
		}

		public bool is_equipped (int index)
		{
				return this.eqp [index];
		}

		public bool is_equippable (int index)
		{
				CIBItemData item = idm.item (this.items [index]);
				return (item.is_type_weapon () || item.is_type_shield ());
		}

		private int equipped_sword_index ()
		{
				// Returns the first flagged slot holding a weapon, or -1 if there is none.
				for (int i = 0; i < this.items.Count; i++) {
						if (!this.eqp [i])
								continue;
						CIBItemData item = idm.item (this.items [i]);
						if (item.is_type_weapon ())
								return i;
				}

				return -1;
		}

		private int equipped_shield_index ()
		{
				for (int i = 0; i < this.items.Count; i++) {
						if (!this.eqp [i])
								continue;
						CIBItemData item = idm.item (this.items [i]);
						if (item.is_type_shield ())
								return i;
				}
				
				return -1;
		}

		public int broken_sword ()
		{
				return brokenswd;
		}
		public int broken_shield ()
		{
				return brokenshd;
		}
		

		public int equipped_sword ()
		{
				int index = this.equipped_sword_index ();
				if (index == -1)
						return -1;
				else
						return this.items [index];
		}

		public int equipped_shield ()
		{
				int index = this.equipped_shield_index ();
				if (index == -1)
						return -1;
				else
						return this.items [index];
		}

		public bool is_mineable ()
		{
				// Mining and cutting depend only on the equipped weapon; both give false when no
				// weapon is equipped.
				int index = this.equipped_sword_index ();

				if (index == -1)
						return false;
				return this.idm.item (this.items [index]).is_mineable ();
		
		}

		public bool is_cuttable ()
		{
				int index = this.equipped_sword_index ();
				if (index == -1)
						return false;
				return this.idm.item (this.items [index]).is_cuttable ();
		}

		public void set_additionalhp (int additional_hp)
		{
				// Removes the previous bonus before adding the new one, so repeating a call does
				// not stack. With max 100 and addhp 5, a new value of 8 goes through 95 and ends
				// at 103.
				this.set_maxhp (this.HP_MAX () - this.addhp);
				this.addhp = additional_hp;
				this.set_maxhp (this.HP_MAX () + this.addhp);
		}

		public int count_item (int itemid, bool unused_only = false)
		{
				// Stackable items count units. Other items count slots, and with unused_only,
				// slots that are equipped or below full uses are skipped.
				CIBItemData item = IBData.item.item (itemid);
				if (item == null)
						return 0;

				int count = 0;
				if (item.item_bandable ()) {
						for (int i = 0; i < items.Count; i++) {
								if (items [i] == itemid)
										count += itimes [i];
						}
				} else {
						for (int i = 0; i < items.Count; i++) {
								if (items [i] != itemid)
										continue;
								if (unused_only) {
										if (is_equipped (i))
												continue;
										if (itimes [i] < item.item_times ())
												continue;
								}
								count++;
						}
				}
				return count;
		}

		/// <summary>
		/// Stores the flags as bytes for the memento. get_boolarray treats only a byte of 1 as
		/// true.
		/// </summary>
		private byte[] get_bytearray (bool[] boolarray)
	{
				byte[] bytearray = new byte[boolarray.Length];
				for (int i = 0; i < boolarray.Length; i++)
						bytearray [i] = boolarray [i] ? (byte)1 : (byte)0;
				return bytearray;
		}

		private bool[] get_boolarray (byte[] bytearray)
	{
				bool[] boolarray = new bool[bytearray.Length];
				for (int i = 0; i < bytearray.Length; i++)
						boolarray [i] = bytearray [i] == 1;
				return boolarray;
		}


		public CMemento get_memento ()
		{
				CMemento newmemento = new CMemento ();
				int index = 0;
				newmemento.init (memento_size ());
				// Write order: tag, brokenswd, brokenshd, brokenitm, addhp, items, itimes, eqp
				// bytes, then the base state as a child. set_memento reads back in this same
				// order.
				newmemento.push_data (10001, ref index);
				newmemento.push_data (brokenswd, ref index);
				newmemento.push_data (brokenshd, ref index);
				newmemento.push_data (brokenitm, ref index);
				newmemento.push_data (addhp, ref index);
				newmemento.push_data (items.ToArray(), ref index, true);
	            newmemento.push_data (itimes.ToArray(), ref index, true);
				newmemento.push_data (get_bytearray (eqp.ToArray()), ref index, true);
				newmemento.push_child (base.get_memento ());
		
				return newmemento;
		}

		public int set_memento (CMemento m)
		{
				if (!valid_memento (m))
						return -1;
				int index = 0;
				int size;
				int cindex = 0;
				int additionalhp = 0;
				// The first int is the tag. The extra-HP field is read only when the tag is 10001;
				// a lower tag leaves it at 0.
				m.pop_data (out size, ref index);
				m.pop_data (out brokenswd, ref index);
				m.pop_data (out brokenshd, ref index);
				m.pop_data (out brokenitm, ref index);
				this.addhp = 0;
				if (size == 10001) {
						m.pop_data (out additionalhp, ref index);
				}
				this.items.Clear ();
				this.items.AddRange (m.pop_intarray (ref index, -1));
				this.itimes.Clear ();
				this.itimes.AddRange (m.pop_intarray (ref index, -1));
				this.eqp.Clear ();
				this.eqp.AddRange (get_boolarray (m.pop_bytearray (ref index, -1)));
				base.set_memento (m.pop_child (ref cindex));
				this.idm = IBData.item;
				// The restored base max HP already includes the saved extra HP, so it is
				// subtracted here first. addhp was zeroed above, so set_additionalhp removes
				// nothing before adding it back.
				this.set_maxhp (this.HP_MAX () - additionalhp);
				this.set_additionalhp (additionalhp);
		
				return 0;
		}

		public bool valid_memento (CMemento m)
		{
				// Accepts any tag up to and including 10001.
				return m.get_int (0) <= 10001;
		}

}
