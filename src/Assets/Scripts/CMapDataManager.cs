/*
 * Holds map block definitions read from a CSV table, keyed by block id. init turns each data row
 * into a CMapBlockData with its stats, icon and four corner sprite sets. Callers then fetch blocks
 * by id, with a fallback to id 0, or by block type, dungeon and layer.
 */
using System.Collections.Generic;

// CMapDataManager:
// マップチップのデータ管理クラス
public class CMapDataManager
{
    /// <summary>
    /// Block id from column 0 mapped to its parsed definition.
    /// </summary>
    Dictionary<int, CMapBlockData> bddic = new Dictionary<int, CMapBlockData>();

    public void init(csv.CCSVReader csv)
    {
        // Starts at row 1, so row 0 is treated as a header. Rows with an empty first cell are
        // skipped.
        for(int row=1; row<csv.num_row(); row++)
        {
            if (csv.cell(0, row) == string.Empty)
                continue;

            CMapBlockData mapblockdata = new CMapBlockData();
            // Uses columns 1 to 3 and 5 to 7 here. int.Parse throws if any of those numeric cells
            // is empty or not a number.
            mapblockdata.init(int.Parse(csv.cell(0, row)), csv.cell(1, row), int.Parse(csv.cell(2, row)), int.Parse(csv.cell(3, row)), int.Parse(csv.cell(5, row)), int.Parse(csv.cell(6, row)), int.Parse(csv.cell(7, row)));
            mapblockdata.set_icon(int.Parse(csv.cell(8, row)), csv.cell(9, row));
            SMapBlockData_SpriteData ul;
            SMapBlockData_SpriteData ur;
            SMapBlockData_SpriteData dl;
            SMapBlockData_SpriteData dr;
            // Columns 11 to 30 form four groups of five, for the upper-left, upper-right,
            // lower-left and lower-right corners. The fields are set before being passed by ref
            // because C# requires that.
            ul.ver = int.Parse(csv.cell(11, row));
            ul.hor = int.Parse(csv.cell(12, row));
            ul.obtube = int.Parse(csv.cell(13, row));
            ul.acute = int.Parse(csv.cell(14, row));
            ul.flat = int.Parse(csv.cell(15, row));
            ur.ver = int.Parse(csv.cell(16, row));
            ur.hor = int.Parse(csv.cell(17, row));
            ur.obtube = int.Parse(csv.cell(18, row));
            ur.acute = int.Parse(csv.cell(19, row));
            ur.flat = int.Parse(csv.cell(20, row));
            dl.ver = int.Parse(csv.cell(21, row));
            dl.hor = int.Parse(csv.cell(22, row));
            dl.obtube = int.Parse(csv.cell(23, row));
            dl.acute = int.Parse(csv.cell(24, row));
            dl.flat = int.Parse(csv.cell(25, row));
            dr.ver = int.Parse(csv.cell(26, row));
            dr.hor = int.Parse(csv.cell(27, row));
            dr.obtube = int.Parse(csv.cell(28, row));
            dr.acute = int.Parse(csv.cell(29, row));
            dr.flat = int.Parse(csv.cell(30, row));
            mapblockdata.set_sprite(csv.cell(10, row), int.Parse(csv.cell(4, row)), ref ul, ref ur, ref dl, ref dr);
            // A later row with the same id replaces the earlier one instead of throwing.
            bddic[int.Parse(csv.cell(0, row))] = mapblockdata;
        }
    }

    public List<int> get_mapblockid_list()
    {
        return new List<int>(bddic.Keys);
    }

    public CMapBlockData mapblockdata_byblocktype(EBlockType block_type, int dungeon_id, int layer)
    {
        // If block_type is Mineral, do not search and compare. Return 'mineral' value immediately
        switch (block_type)
        {
            case EBlockType.Coal:          return bddic[(int)EBlockID.Coal4];
            case EBlockType.Iron:          return bddic[(int)EBlockID.Iron4];
            case EBlockType.Gold:          return bddic[(int)EBlockID.Gold4];
            case EBlockType.Mithril:          return bddic[(int)EBlockID.Mithril4];
            case EBlockType.Uranus:       return bddic[(int)EBlockID.Uranus4];
            default:
                // Returns the first entry matching dungeon, type and layer in the dictionary's
                // enumeration order, or null if none match.
                foreach(KeyValuePair<int, CMapBlockData> mapblockdata in bddic)
                {
                    if (dungeon_id != mapblockdata.Value.dungeon_id()) continue;
                    if (mapblockdata.Value.block_type() == block_type && mapblockdata.Value.is_included_layer(layer))
                    {
                        return mapblockdata.Value;
                    }
                }
                return null;
        }
    }
    
    /// <summary>
    /// An unknown id falls back to block 0. If id 0 is also absent, the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public CMapBlockData mapdata(int mapblockid)
    {
        if (!bddic.ContainsKey(mapblockid))
        {
            mapblockid = 0;
        }
            return bddic[mapblockid];
    }
}
