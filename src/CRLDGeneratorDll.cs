/*
 * Wraps a native dungeon generator: allocate a handle array (10 entries for the alpine dungeon, 15
 * otherwise), let native code initialize it, then generate every handle in one call with 256
 * tries. Next, for each handle, read its rooms, paths and the positions along each path into
 * arrays sized by the native count queries. Each handle's data becomes one
 * CRogueLikeDangeonGenerator of fixed 40 by 30 size, and the handles are closed at the end. The
 * call order is init, generate, read, close.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Fields are marshalled in declaration order, so lkdg_get_room fills them by position; reordering
/// them would scramble the room data.
/// </summary>
public struct dg_room
{
	public int x;
	public int y;
	public int hv_x;
	public int hv_y;
	public int width;
	public int height;
	public int id;
	public int isnode;
	public int isrect;

	/// <summary>
	/// Unless isrect is 1, a room narrows by two cells per row, one from each side: for x=5,
	/// width=10 and row 2, the width is 6, the left edge 7 and the right edge 12, while a
	/// rectangular room keeps 5 to 14.
	/// </summary>
	public int _width(int room_y)
	{
		return (isrect != 1) ? width - room_y * 2 : width;
	}
	public int _x_left(int room_y)
	{
		return (isrect != 1) ? x + room_y : x;
	}
	public int _x_right(int room_y)
	{
		return _x_left(room_y) + _width(room_y) - 1;

	}
}

public static class CRLDGeneratorDll
{
	[DllImport("liblksysm")]
	public static extern int verify_ibkey(string key);

	[DllImport("liblksysm")]
	public static extern int lkdg_init(int[] handles, int dungeon_id, int randseed);
	[DllImport("liblksysm")]
	public static extern int lkdg_init_mountain(int[] handles, int randseed);
	[DllImport("liblksysm")]
	public static extern int lkdg_close(int[] handles, int count_handles);
	[DllImport("liblksysm")]
	public static extern int lkdg_generate(int[] handles, int count_handles, int try_times);

	[DllImport("liblksysm")]
	public static extern int lkdg_count_rooms(int handle);
	[DllImport("liblksysm")]
	public static extern int lkdg_get_room(int handle, [In, Out] dg_room[] rooms, int size);

	[DllImport("liblksysm")]
	public static extern int lkdg_count_paths(int handle);
	[DllImport("liblksysm")]
	public static extern int lkdg_get_path(int handle, [In, Out] dg_path[] path, int size);
	[DllImport("liblksysm")]
	public static extern int lkdg_get_pathpos(int handle, int roomid_from, int roomid_to,
		[In, Out] dg_pos[] pos, int size);

	[DllImport("liblksysm")]
	public static extern int lkdg_get_map(int handle, byte[] map, int width, int height);
	[DllImport("liblksysm")]
	public static extern int lkdg_randseed(int handle);

	private static int num_handle = 15;
	private static int num_handle_mountain = 10;
	public static int width = 40;
	public static int height = 30;

	/// <summary>
	/// The native code fills the handle array allocated here, so its length fixes how many dungeons
	/// are generated.
	/// </summary>
	public static int lkdg_init(out int[] handles, int dungeon_id, int randseed, bool key_verified)
	{
		handles = new int[num_handle];
		return lkdg_init(handles, dungeon_id, randseed);
	}
	public static int lkdg_init_mountain(out int[] handles, int randseed, bool key_verified)
	{
		handles = new int[num_handle_mountain];
		return lkdg_init_mountain(handles, randseed);
	}

	/// <summary>
	/// The buffer is sized from the native room count, and that same size is passed back as the
	/// limit.
	/// </summary>
	public static int lkdg_get_room(int handle, out dg_room[] rooms)
	{
		rooms = new dg_room[lkdg_count_rooms(handle)];
		return lkdg_get_room(handle, rooms, rooms.Length);
	}

	public static int lkdg_get_path(int handle, out dg_path[] path)
	{
		path = new dg_path[lkdg_count_paths(handle)];
		return lkdg_get_path(handle, path, path.Length);
	}

	/// <summary>
	/// The buffer length comes from the path's own length field, not from a separate count query.
	/// </summary>
	public static int lkdg_get_pathpos(int handle, out dg_pos[] pos, dg_path path)
	{
		pos = new dg_pos[path.length];
		return lkdg_get_pathpos(handle, path.roomid_from, path.roomid_to, pos, pos.Length);
	}

	public static List<CRogueLikeDangeonGenerator> generate_dungeons(
		int dungeon_id, int randseed, bool key_verified = true)
	{
		List<CRogueLikeDangeonGenerator> dgs = new List<CRogueLikeDangeonGenerator>();

		int[] handles;
		int ret;
		if (dungeon_id == IBDungeon.ALPINE)
		{
			ret = lkdg_init_mountain(out handles, randseed, key_verified);
		}
		else
		{
			ret = lkdg_init(out handles, dungeon_id, randseed, key_verified);
		}
		// An initialization result of -1 returns null instead of a list.
		if (ret == -1) return null;

		ret = lkdg_generate(handles, handles.Length, 256);
		dg_room[] rooms;
		dg_path[] path;
		dg_pos[][] posses;
		// Each handle yields one generator, so the list holds 10 entries for ALPINE and 15
		// otherwise.
		for (int i = 0; i < handles.Length; i++)
		{
			ret = lkdg_get_room(handles[i], out rooms);
			ret = lkdg_get_path(handles[i], out path);

			posses = new dg_pos[path.Length][];
			for (int j = 0; j < path.Length; j++)
			{
				ret = lkdg_get_pathpos(handles[i], out posses[j], path[j]);
			}
			dgs.Add(new CRogueLikeDangeonGenerator(rooms, path, posses, width, height));
		}

		// Handles are closed only after every read above has used them.
		ret = lkdg_close(handles, handles.Length);
		return dgs;
	}
}
