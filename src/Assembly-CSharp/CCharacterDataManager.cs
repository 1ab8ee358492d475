/*
 * Loads character records from CSV text into a list and answers lookups by position, by id, and by
 * dungeon and layer. Dungeon queries keep records passing is_living and an optional caller
 * predicate, and the random pick draws from that filtered list.
 */
using System;
using System.Collections.Generic;

public class CCharacterDataManager {

		public CCharacterDataManager ()
		{
		}

		private List<CCharacterData> chars = new List<CCharacterData> ();

		/// <summary>
		/// Linear scan returning the first match's position, so with duplicate ids the earliest row
		/// wins; -1 means not found.
		/// </summary>
		private int get_index (int id)
		{
				for (int i = 0; i < chars.Count; i++) {
						if (chars [i].id () == id)
								return i;
				}
				return -1;
		}

		public void init (string csv_content)
		{
				// Clearing first makes a second init replace the list rather than append to it.
				chars.Clear ();
				csv.CCSVReader csv = new csv.CCSVReader ();
				csv.load_csv (csv_content);
				CCharacterData character;
				// Starting at 1 means row 0 is never read as a record; rows blank in column 0 or 3
				// are dropped.
				for (int row = 1; row < csv.num_row (); row++) {
						if (csv.cell (0, row) == string.Empty)
								continue;
						if (csv.cell (3, row) == string.Empty)
								continue;
						character = new CCharacterData ();
						character.init (csv, row);
						chars.Add (character);
				}
		}

		public CCharacterData character (int index)
		{
				return chars [index];
		}

		public int num_character ()
		{
				return chars.Count;
		}

		public CCharacterData character_byid (int id)
		{
				int index = get_index (id);
				if (index == -1)
						return null;

				return chars [index];
		}

		public void get_characterdata (ref List<CCharacterData> character_list, int dungeon_id, int layer)
		{
				character_list = get_characterdata (dungeon_id, layer, null);
		}

		public List<CCharacterData> get_characterdata (int dungeon_id, int layer, Func<CCharacterData, bool> target = null)
		{
				List<CCharacterData> res = new List<CCharacterData> ();
				// A null predicate becomes accept-all, so only is_living decides.
				if (target == null)
						target = (CCharacterData c) => {
								return true;
						};
				res.Clear ();
				foreach (CCharacterData ch in chars) {
						if (ch.is_living (dungeon_id, layer) && target (ch))
								res.Add (ch);
				}
				return res;
		}
	
		public CCharacterData pop_characterdata_rand (int dungeon_id, int layer, Func<CCharacterData, bool> target = null)
		{
				List<CCharacterData> characters = get_characterdata (dungeon_id, layer, target);
				return characters [IBRAND.rand (0, characters.Count - 1)];
		}
	
}
