using UnityEngine;
using System.Collections.Generic;

// スプライトのコマ送りアニメーション（キャラクタ、背景タイル）
// 時間はOnUpdateの呼び出し回数（フレーム）で数える
public class CSpriteAnimation : MonoBehaviour
{
	Dictionary<int,List<Sprite>> anims = new Dictionary<int,List<Sprite>>(); // アニメーションIDごとのスプライト
	Dictionary<int,int> intervals = new Dictionary<int,int>(); // アニメーションIDごとのキーフレーム間隔
	int interval_default; // 既定のキーフレーム間隔
	int id; // 再生中のアニメーションID
	int index; // 再生中のコマ
	int loop; // 最後のコマから最初のコマへ戻った回数
	int frame; // 今のコマを表示したフレーム数
	SpriteRenderer sr;

	public void init(int keyframe_interval)
	{
		anims.Clear();
		intervals.Clear();
		interval_default = keyframe_interval;
		id = -1;
		index = 0;
		loop = 0;
		frame = 0;
		sr = GetComponent<SpriteRenderer>();
	}

	// アニメーションの登録 リストは呼び出し側で使い回されるので複製する
	public void pushback_sprite(int animid, List<Sprite> sprites, int keyframe_interval = -1)
	{
		anims[animid] = new List<Sprite>(sprites);
		// A keyframe_interval of -1 means the default interval passed to init is used.
		intervals[animid] = (keyframe_interval == -1) ? interval_default : keyframe_interval;
	}

	// アニメーションの開始 start_index -1 : 今のコマを続ける
	public void play(int animid, int start_index = -1)
	{
		if (start_index >= 0)
		{
			index = start_index;
			frame = 0;
			loop = 0;
		}
		else if (animid != id)
		{
			// When switching animations without a start index, the current frame index is kept and
			// is reset to 0 only if it is past the new animation's length.
			if (index >= anims[animid].Count)
			{
				index = 0;
			}
			loop = 0;
		}
		id = animid;
		sr.sprite = anims[id][index];
	}

	public int animid()
	{
		return id;
	}

	public int sprite_index()
	{
		return index;
	}

	public int loop_count()
	{
		return loop;
	}

	// 1フレーム進める
	public void OnUpdate()
	{
		frame++;
		// Each sprite stays for intervals[id] calls, so with an interval of 4 and 3 sprites, loop
		// goes up once every 12 calls. play must run first because id is -1 after init and
		// intervals[-1] would throw KeyNotFoundException.
		if (frame < intervals[id])
		{
			return;
		}
		frame = 0;
		index++;
		if (index >= anims[id].Count)
		{
			index = 0;
			loop++;
		}
		sr.sprite = anims[id][index];
	}
}
