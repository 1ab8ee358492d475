/*
 * Wraps one System.Random shared by all callers for averaged uniform rolls, weighted index picks
 * and list shuffles; init must run before any draw, since rnd is unset until then.
 */
using System;
using System.Collections.Generic;

// 乱数関連

public static class IBRAND {
	// Unity組み込みRandomだと seed にかかわらず同じ乱数を返す。(検証用に seed に 1 を与えても乱数を返す・・。)
	// 商用の場合は、おそらくビルトインでOK
	static System.Random rnd;
	public static int init( int seed=-1 ){
		if( -1 == seed ){
			System.DateTime std = new System.DateTime(1900,1,1);
			System.DateTime now = System.DateTime.Now;
			TimeSpan ts = new TimeSpan( now.Ticks - std.Ticks );
			// Without a seed, ticks since 1900-01-01 modulo 2147483647 become the seed; it is
			// returned, so passing it back reproduces the sequence.
			seed = (int)(ts.Ticks % 2147483647);
		}
		rnd = new System.Random( seed );
		return seed;
	}

	// 一様乱数を取得( min 以上 max 以下の値)	　
	public static int	rand( int min, int max, int dicenum=1 ){
		int i;
		int buf = 0;
		if( max <= min ){ return min; }					// エラー
		if( dicenum <= 0 ){ return 0; }					// エラー
		for( i = 0; i < dicenum; i ++ ){
			// Next excludes its upper bound, hence max+1; draws are averaged with integer
			// division, e.g. 1–6 with draws 3 and 6 gives 9/2 = 4.
			buf += rnd.Next( min, max+1 );
		}
		return buf / dicenum;
	}


	// 重み付き乱数を取得( randprobabiritytable の 0以上 の添え字を返す。 )
	public static int	rand( int[] rate ){
		int weightsum = 0;
		foreach( int r in rate ){ weightsum += r; }
		int buf;
		// Example: rates {2,5,3} sum to 10; a draw of 6 becomes 4 after the first weight and -1
		// after the second, so index 1 is returned.
		buf = rand( 0, weightsum - 1, 1 );
		int ind = 0;
		foreach( int r in rate ){
			buf -= r;
			if( buf < 0 ){ return ind; }
			ind++;
		}
		return rate[ind-1];
	}

	// 重み付き乱数を取得
	public static int	rand( int[] rate, int[] vals ){
		return vals[ rand( rate ) ];
	}

	// 配列をシャッフル
	public static void	randsort( ref List<int> dest ){
		List<int> src = new List<int>( dest );
		int ind;
		for( int i = 0; i < dest.Count; i ++ ){
			ind = rand( 0, src.Count-1 );
			dest[i] = src[ind];
			src.RemoveAt( ind );
		}
	}
}
