/*
 * Owns every AI-controlled character in a slot list, where a slot's index is the character id
 * handed to callers. Dead slots are nulled and later reused, so a live character keeps its id.
 * Spawning runs from the batch create_rand through get_rand, which picks a data entry, to the
 * single create_rand. That calls get_create_pos_rand to find a tile, then create, which fills a
 * slot and calls init_ai. act clears zombies, then lets each character on the current floor act.
 * The memento saves one existence byte per slot plus one child per live character, in slot order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CIBAICharacterManager {
		public CIBAICharacterManager () {
		}
		/// <summary>
		/// A null entry is a free slot. Entries are nulled rather than removed, except by
		/// delete_all and set_memento, so indices stay stable.
		/// </summary>
		private List<CIBAICharacter> chars = new List<CIBAICharacter> ();

		/// <summary>
		/// Size of this memento's own data: a 4-byte tag, one flag byte per slot, and 4 more bytes.
		/// For example, 6 slots give 14. Child mementos are pushed separately.
		/// </summary>
		private int memento_size () {
				return 4 + chars.Count + 4;
		}
		/// <summary>
		/// Reuses the first null slot; if there is none, it appends a null slot. create fills the
		/// slot immediately afterwards.
		/// </summary>
		private int get_newindex ()
		{
				for (int i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								return i;
				}
				chars.Add (null);
				return chars.Count - 1;
		}
		/// <summary>
		/// Linear search over live slots; returns -1 when no character has that id.
		/// </summary>
		private int get_index (int character_id)
		{
				for (int i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								continue;
						if (chars [i].character_id () == character_id)
								return i;
				}
				return -1;
		}

		/// <summary>
		/// Null slots and zombies are never counted. When targetlayer is given, only characters
		/// whose layer is_equal to it are counted.
		/// </summary>
		public int count_character (int characterdata_id, CDungeonLayer targetlayer = null)
		{
				int i = 0;
				int res = 0;
				for (i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								continue;
						if (chars [i].is_zombie ())
								continue;
						if (characterdata_id == chars [i].characterdata ().id ()) {
								if (targetlayer == null)
										res++;
								else if (chars [i].exist_layer ().is_equal (targetlayer))
										res++;
						}
				}

				return res;
		}

		/// <summary>
		/// True when (x, y) lies in the 3×3 square centred on the outer gateway, or on the outer
		/// extra gateway when the layer has one. A gateway at (10, 4) rejects x 9–11 with y 3–5.
		/// </summary>
		private bool isby_outergateway (int x, int y, CDungeonLayer layer)
		{
				if (layer.x_outer_gateway () - 1 <= x && x <= layer.x_outer_gateway () + 1
						&& layer.y_outer_gateway () - 1 <= y && y <= layer.y_outer_gateway () + 1)
						return true;

				if (layer.is_exist_outer_exgateway ()) {
						if (layer.x_outer_exgateway () - 1 <= x && x <= layer.x_outer_exgateway () + 1
								&& layer.y_outer_exgateway () - 1 <= y && y <= layer.y_outer_exgateway () + 1)
								return true;
				}
				return false;
		}

		/// <summary>
		/// Same 3×3 test, applied only to the inner extra gateway and only when the layer has one.
		/// </summary>
		private bool isby_innnerexgateway (int x, int y, CDungeonLayer layer)
		{
				if (layer.is_exist_inner_exgateway ()) {
						if (layer.x_inner_exgateway () - 1 <= x && x <= layer.x_inner_exgateway () + 1
								&& layer.y_inner_exgateway () - 1 <= y && y <= layer.y_inner_exgateway () + 1)
								return true;
				}

				return false;
		}

		/// <summary>
		/// Tries up to trytimes random rooms and returns on the first tile that passes every check.
		/// If every try fails, x and y are set to -1, which create_rand treats as failure.
		/// </summary>
		private void get_create_pos_rand (out int x, out int y, CCharacterData characterdata, CDungeonLayer dungeonlayer, CIBCharacter player, int trytimes = 16)
		{
				CIBDungeonStructure dungeon;
				CIBDungeonRoom room;

				int i;
				int rand;

				int playerroomid = -1;

				dungeon = dungeonlayer.dungeonstructure ();
				//ゲートが作ったルートに出たら困るのでとりあえず回避
				room = dungeon.where_room (player.x (), player.y ());
				if (room != null)
						playerroomid = room.roomid;
				for (i = 0; i < trytimes; i++) {
						int id = IBRAND.rand (0, dungeon.num_room () - 1);
						room = dungeon.room (id);
						// Each rejected room uses up one try: node rooms, the player's room, rooms
						// that forbid this character type, and rooms with no paths.
						if (room.is_node)
								continue;
						if (room.roomid == playerroomid)
								continue;
						if (!dungeonlayer.is_spawnable (room.roomid, characterdata.type ()))
								continue;
						if (room.num_path () == 0)
								continue;
						if (characterdata.ai_type () == EAITYPE.SLEEPER) {
								//Spawn on roomin
								rand = IBRAND.rand (0, room.num_path () - 1);
								x = room.x_path_in (rand);
								y = room.y_path_in (rand);
						} else {
								//Others
								y = IBRAND.rand (room.top (), room.bottom ());
								x = IBRAND.rand (room.left (y - room.y), room.right (y - room.y));
						}

						// An impassable tile, or one within a tile of any gateway, is rejected and
						// also uses up a try.
						if (!dungeonlayer.is_passable (x, y, DGNL.PSBL_ANY)) {
								continue;
						}

						//階段付近かチェック
						if (isby_outergateway (x, y, dungeonlayer)) {
								continue;
						}

						//行き止まり付近かチェック
						if (isby_innnerexgateway (x, y, dungeonlayer)) {
								continue;
						}
						
						return;
				}
				x = -1;
				y = -1;
		}

		/// <summary>
		/// Returns the new slot id, or -1 when no position was found. No slot is allocated on
		/// failure.
		/// </summary>
		public int create_rand (CDungeonLayer layer, CCharacterData characterdata, CIBCharacter player)
		{
				int x, y;

				get_create_pos_rand (out x, out y, characterdata, layer, player);

				if (x == -1 || y == -1) {
						return -1;
				}

				return create (layer, characterdata, x, y);
		}

		/// <summary>
		/// Picks uniformly among the non-null entries; returns null when none are left.
		/// </summary>
		private CCharacterData get_rand (List<CCharacterData> characters)
		{
				List<CCharacterData> avails = characters.FindAll (
						delegate (CCharacterData character) {
								return character != null;
						});

				if (avails.Count == 0)
						return null;

				return avails [IBRAND.rand (0, avails.Count - 1)];
		}

		/// <summary>
		/// Fills characterid_list with the slot ids of up to count new characters. Both characters
		/// and charactercount are modified. Gang entries with a missing or zero count are nulled
		/// first, and each gang draw decrements its count. Non-gang entries can be drawn repeatedly
		/// and are never counted. A failed placement still uses up one of the count draws.
		/// </summary>
		public int create_rand (ref List<int> characterid_list, CDungeonLayer layer, ref List<CCharacterData> characters, ref Dictionary<int,int> charactercount, CIBCharacter player, int count)
		{
				//devil
				characterid_list.Clear ();
				// Alpine floors at or beyond the mountain limit skip the random loop entirely.
				// Nothing is added to characterid_list on this path.
				if (layer.dungeon_id () == IBDungeon.ALPINE && layer.floor () >= IBCONST.LAYER_MAX_MOUNTAIN) {
						Debug.Log ("devil created at " + (IBCONST.MAP_WIDTH / 2).ToString () + "," + (IBCONST.MAP_HEIGHT - IBCONST.DEVILROOM_PATH_LENGTH - IBCONST.DEVILROOM_HEIGHT + IBCONST.DEVILROOM_HEIGHT / 2).ToString ());

						if (charactercount.ContainsKey (99))
								create (layer, characters [0], IBCONST.MAP_WIDTH / 2, IBCONST.MAP_HEIGHT - 2 - IBCONST.DEVILROOM_PATH_LENGTH - IBCONST.DEVILROOM_HEIGHT + IBCONST.DEVILROOM_HEIGHT / 2);
						return 0;
				}

				CCharacterData character;
				//count_gangboss以下のとき、generateできるキャラが0になる恐れがあるので取り除いている
				
				int i = 0;
				for (; i < characters.Count; i++) {
						character = characters [i];
						if (character == null)
								continue;
						if (character.type () != ECharacterType.GANG)
								continue;
						if (charactercount.ContainsKey (character.id ()) && charactercount [character.id ()] != 0)
								continue;
						characters [i] = null;
				}
				
				i = 0;
				for (; i < count; i++) {
						character = get_rand (characters);
						if (character == null)
								continue;

						int res;
						if (character.type () == ECharacterType.GANG) {
								if (charactercount.ContainsKey (character.id ())) {
										charactercount [character.id ()]--;

										// With a count of 1, this draw drops it to 0, so the key
										// is removed and the entry nulled before placement. If
										// placement then fails, that quota is gone anyway.
										if (charactercount [character.id ()] == 0) {
												charactercount.Remove (character.id ());
												characters [characters.IndexOf (character)] = null;
										}

										res = create_rand (layer, character, player);
										if (res == -1)
												continue;
										characterid_list.Add (res);
								}
						} else {
								res = create_rand (layer, character, player);
								if (res == -1)
										continue;
								characterid_list.Add (res);
								//generateの数を絞らないように寄り道攻略で生成されたキャラクターはcharactercountで管理しない
						}
				}
				return 0;
		}

		/// <summary>
		/// The slot index becomes the character's id. The position is not checked here.
		/// </summary>
		public int create (CDungeonLayer layer, CCharacterData characterdata, int x, int y)
		{
				int newindex;

				CIBAICharacter newcharacter;

				newindex = get_newindex ();

				newcharacter = new CIBAICharacter ();
				newcharacter.init_ai (layer, characterdata, newindex, x, y);
				chars [newindex] = newcharacter;
				return newindex;
		}
		public void delete_all ()
		{
				chars.Clear ();
		}

		public void act (CDungeonLayer currentlayer, CIBCharacter player)
		{
				// Zombies are cleared first, so a character that died earlier does not act. Only
				// characters whose layer has the same floor number as currentlayer act.
				cleanup_zombie ();
				for (int i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								continue;
		
						if (chars [i].exist_layer ().floor () != currentlayer.floor ())
								continue;
						chars [i].act (currentlayer, player);
				}

		}

		/// <summary>
		/// Nulls zombie slots without shrinking the list, so other ids remain valid.
		/// </summary>
		public void cleanup_zombie ()
		{
				for (int i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								continue;
						if (!chars [i].is_zombie ())
								continue;
						chars [i] = null;
				}
		}

		/// <summary>
		/// Counts every slot, including empty ones.
		/// </summary>
		public int num_characterlist ()
		{
				return chars.Count;
		}

		/// <summary>
		/// Counts non-null slots, so zombies not yet cleared are included.
		/// </summary>
		public int get_character_exist_num ()
		{
				int i;
				int res = 0;
				for (i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								continue;
						res++;
				}

				return res;
		}

		/// <summary>
		/// Indexes the slot list directly. A freed slot gives null, and an id outside the list
		/// throws.
		/// </summary>
		public CIBAICharacter character (int character_id)
		{
				return chars [character_id];
		}

		/// <summary>
		/// Returns the first character, zombie or not, on an is_equal layer at (x, y), or null if
		/// there is none.
		/// </summary>
		public CIBAICharacter character (CDungeonLayer layer, int x, int y)
		{
				for (int i = 0; i < chars.Count; i++) {
						if (chars [i] == null)
								continue;
						if (!layer.is_equal (chars [i].exist_layer ()))
								continue;
						if (chars [i].x () == x && chars [i].y () == y) {
								return chars [i];
						}
				}
				
				return null;
		}

		/// <summary>
		/// Matches by floor number alone, unlike character(layer, x, y), which uses is_equal.
		/// </summary>
		public void get_characterid_list_in_layer (ref List<int> charid_list, int layer)
		{
				charid_list.Clear ();
				foreach (CIBAICharacter ch in chars) {
						if (ch == null)
								continue;
						if (ch.is_zombie ())
								continue;
						if ((ch.exist_layer ().floor () == layer))
								charid_list.Add (ch.character_id ());
				}
		}

		public
		void get_characterid_list (ref List<int> charid_list)
		{
				charid_list.Clear ();
				foreach (CIBAICharacter ch in chars) {
						if (ch == null)
								continue;
						if (ch.is_zombie ())
								continue;
						charid_list.Add (ch.character_id ());
				}
		}

		/// <summary>
		/// Writes the tag, then a 1/0 byte per slot, then one child per live slot in slot order.
		/// set_memento pairs each 1 byte with the next child, so this order must match.
		/// </summary>
		public CMemento get_memento ()
		{
				CMemento newmemento = new CMemento ();
				int index = 0;
				newmemento.init (memento_size ());
				newmemento.push_data (10000, ref index);
				byte[] charexists = new byte[chars.Count];
				for (int i = 0; i < charexists.Length; i++)
						charexists [i] = chars [i] != null ? (byte)1 : (byte)0;
				newmemento.push_data (charexists, ref index, true);
				foreach (CIBAICharacter c in chars) {
						if (c == null)
								continue;
						newmemento.push_child (c.get_memento ());
				}

				return newmemento;
		}

	public int set_memento (CDungeonManager dungeonmanager, CMemento m)
		{
				// Returns -1 when the tag doesn't match; the slot list is then left untouched.
				if (!valid_memento (m))
						return -1;
				int index = 0;
				int size;
				int cindex = 0;
				// This first int is the tag; it is read only to advance index.
				m.pop_data (out size, ref index);
				byte[] charexists;
				m.pop_data (out charexists, ref index, -1);
				chars.Clear ();
				// Rebuilds every slot from its flag, so each restored character keeps its original
				// index.
				foreach (byte charexist in charexists) {
						if (charexist == 0)
								chars.Add (null);
						else {
								CIBAICharacter ch = new CIBAICharacter ();
								ch.set_memento (dungeonmanager, m.pop_child (ref cindex));
								chars.Add (ch);
						}
				}

				return 0;
		}
		public bool valid_memento (CMemento m)
		{
				return (m.get_int (0) == 10000);
		}
}
