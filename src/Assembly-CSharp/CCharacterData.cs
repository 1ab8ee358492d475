/// <summary>
/// Holds one character's definition, read from a single CSV row. init copies columns 0 and 2–18
/// into the fields, then fetches the display name and outline from the text dictionary using keys
/// built from the id. Most methods are plain getters. dungeon_living and is_living read the four
/// min/max layer pairs, and dungeon_living treats a min of -1 as absent from that dungeon.
/// </summary>
public class CCharacterData {
		private string cname;
		private string coutline;
		private string cimg;
		private int cid;
		private ECharacterType ctype;
		private float canimspeed;
		private int chp;
		private int cap;
		private	int cdp;
		private	EAITYPE aitype;
		private int afork;
		private int ditem;
		private int mmin;
		private int mmax;
		private int fmin;
		private int fmax;
		private int cmin;
		private int cmax;
		private	int amin;
		private int amax;


		public CCharacterData ()
		{
		}

		/// <summary>
		/// Column 1 is never read. ctype and aitype are cast straight from integers, so a cell
		/// value with no named enum member still produces an enum value. cname and coutline stay
		/// null until this runs.
		/// </summary>
		public void init (csv.CCSVReader csv, int row)
		{
				cid = csv.si_cell (0, row);
				ctype = (ECharacterType)csv.si_cell (2, row);
				cimg = csv.s_cell (3, row);
				canimspeed = csv.sf_cell (4, row);
				chp = csv.si_cell (5, row);
				cap = csv.si_cell (6, row);
				cdp = csv.si_cell (7, row);
				aitype = (EAITYPE)csv.si_cell (8, row);
				afork = csv.si_cell (9, row);
				ditem = csv.si_cell (10, row);
				mmin = csv.si_cell (11, row);
				mmax = csv.si_cell (12, row);
				fmin = csv.si_cell (13, row);
				fmax = csv.si_cell (14, row);
				cmin = csv.si_cell (15, row);
				cmax = csv.si_cell (16, row);
				amin = csv.si_cell (17, row);
				amax = csv.si_cell (18, row);

				// The key is the prefix followed by the decimal id, so id 12 looks up
				// "character_name_12" and "character_outline_12".
				cname = csvdictionary.CCSVDictionary.value ("character_name_" + cid);
				coutline = csvdictionary.CCSVDictionary.value ("character_outline_" + cid);
		}

		public int id ()
		{
				return cid;
		}

		public string name ()
		{
				return cname;
		}

		public string outline ()
		{
				return coutline;
		}

		/// <summary>
		/// Joins the labels of every dungeon whose min layer is not -1 with commas, always in mine,
		/// forest, clock tower, alpine order. With only forest and alpine set, the result is the
		/// forest label, a comma, then the alpine label. When all four are -1 the result is an
		/// empty string.
		/// </summary>
		public string dungeon_living ()
		{
				string res = string.Empty;
				if (mmin != -1)
						res += IBTEXT.DUNGEON_MINE;
				if (fmin != -1) {
						if (res != string.Empty)
								res += ",";
						res += IBTEXT.DUNGEON_FOREST;
				}
				if (cmin != -1) {
						if (res != string.Empty)
								res += ",";
						res += IBTEXT.DUNGEON_CTOWER;
				}
				if (amin != -1) {
						if (res != string.Empty)
								res += ",";
						res += IBTEXT.DUNGEON_ALPINE;
				}

				return res;
		}

		public string dropitem_str ()
		{
				// Resolves the drop item id through the global item table on each call.
				return IBData.item.item (ditem).item_name ();
		}

		public ECharacterType type ()
		{
				return ctype;
		}

		public string img ()
		{
				return cimg;
		}
		public float animation_speed ()
		{
				return canimspeed;
		}

		public int HP ()
		{
				return chp;
		}

		public int AP ()
		{
				return cap;
		}

		public int DP ()
		{
				return cdp;
		}

		public EAITYPE ai_type ()
		{
				return aitype;
		}

		public int at_fork ()
		{
				return afork;
		}

		public int dropitem ()
		{
				return ditem;
		}

		public int minlayer_mine ()
		{
				return mmin;
		}

		public int maxlayer_mine ()
		{
				return mmax;
		}

		public int minlayer_forest ()
		{
				return fmin;
		}

		public int maxlayer_forest ()
		{
				return fmax;
		}

		public int minlayer_clock ()
		{
				return cmin;
		}

		public int maxlayer_clock ()
		{
				return cmax;
		}

		public int minlayer_alpine ()
		{
				return amin;
		}

		public int maxlayer_alpine ()
		{
				return amax;
		}

		/// <summary>
		/// Inclusive range test on the pair for the given dungeon: mmin 3 and mmax 5 accept mine
		/// layers 3, 4 and 5. Any other dungeon id gives false.
		/// </summary>
		public bool is_living (int dungeon_id, int layer)
		{
				if (dungeon_id == IBDungeon.MINE)
						return mmin <= layer && layer <= mmax;
				if (dungeon_id == IBDungeon.FOREST)
						return fmin <= layer && layer <= fmax;
				if (dungeon_id == IBDungeon.CLOCKTOWER)
						return cmin <= layer && layer <= cmax;
				if (dungeon_id == IBDungeon.ALPINE)
						return amin <= layer && layer <= amax;
				
				return false;
		}

}
