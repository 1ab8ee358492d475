/*
 * Fills CUIIconList item slots from item data, turns start times into animation ratios, and drives
 * two widgets. CIBUIMainMessage shows queued messages one per animation step by rotating three
 * text lines and easing them one line spacing back to their home positions. CIBUIDramDigit writes
 * an integer one digit per registered text and shakes the digits after an animated change. Both
 * need init or register_digittext first, then an OnUpdate call each frame, with stime -1 meaning
 * idle.
 */
using UnityEngine;
using System.Collections.Generic;

//ゲーム内UI表示関数
public static class IBUI{

	//所持アイテムリストのアイテムをセットする
	public static void set_itemlist(CUIIconList iconlist , int index , int item_id , int item_times , bool equiped = false){

		//プレイヤーが持つアイテムをセットする 
		//アイテム情報取得
		CIBItemData data = IBData.item.item (item_id);

		//アイテム情報が取れなかったら
		if (data == null) {
			//アイテム画像をなしに変更
			iconlist.set_item(index , null , string.Empty);

			//個数テキストをカラっぽに
			iconlist.set_subitem(index , "TextTimes" , string.Empty);

			// An unknown id leaves the slot with no sprite and an empty count; returning here
			// keeps the casts and lookups below away from null data.
			return;
		}
		
		//customize画面では装備しているかどうかの情報が必要なので、equiped==trueなら装備品であることを伝える
		if (equiped) {
			
			//武器の場合
			if (data.is_type_weapon ()) {
				
				//武器キャストして取得したイメージを取ったアイテムに差し替える
				CIBWeaponData data_w = (CIBWeaponData)data;
				
				//アイコンを設定
				iconlist.set_item (index, IBSPRITE.icon_item [data_w.item_equip_icon ()], data.item_name ());
				
			} else {
				
				//盾キャストして取得したイメージを取ったアイテムに差し替える
				CIBShieldData data_s = (CIBShieldData)data;
				
				//アイコンを設定
				iconlist.set_item (index, IBSPRITE.icon_item [data_s.item_equip_icon ()], data.item_name ());
				
			}		
			
		} else {
			
			//特にアイテムの状態の見た目の状態を変えないのなら
			iconlist.set_item(index , IBSPRITE.icon_item [data.item_image()] , data.item_name ());
			
		}
		
		//個数テキスト更新
		iconlist.set_subitem (index, "TextTimes", "/" + (item_times == 0 ? "--" : string.Format("{0,2}",item_times)));
		
	}

	/// <summary>
	/// Returns elapsed time over animtime with no clamping: animtime 0.5 started at 2.0 and read at
	/// 2.25 gives 0.5, and read at 3.0 gives 2.0, so callers must check for values past 1.
	/// </summary>
	public static float rate_animtime(float animtime  , float startedtime){

		//経過時間を割合にする
		return (Time.timeSinceLevelLoad - startedtime) / animtime;

	}

	/// <summary>
	/// Ease-out of that ratio: 0 gives 0, 0.5 gives about 0.707, 1 gives 1, and past 1 the sine
	/// falls again.
	/// </summary>
	public static float rate_animtime_sin(float animtime  , float startedtime){

		//割合を sin で補間する
		return Mathf.Sin(rate_animtime(animtime , startedtime) * Mathf.PI / 2);

	}

	//時間が経過したかどうか
	public static bool is_passed(float animtime , float startedtime){
		// Reads Time.time rather than Time.timeSinceLevelLoad, so startedtime must come from
		// Time.time; the test is strict, so exactly animtime elapsed returns false.
		return animtime < (Time.time - startedtime);
	}

}

//メッセージ表示時に上に上がる青い四角の部分
public class CIBUIMainMessage {

	//メッセージを表示するオブジェクト
	private GameObject mtxt1;
	private GameObject mtxt2;
	private GameObject mtxt3;

	//上に上がる青い四角の部分のオブジェクト
	private GameObject parent;

	//メッセージを表示するオブジェクトの座標計算するための要素
	private RectTransform rt1;
	private RectTransform rt2;
	private RectTransform rt3;

	//メッセージを表示するオブジェクトのテキスト
	private UnityEngine.UI.Text txt1;
	private UnityEngine.UI.Text txt2;
	private UnityEngine.UI.Text txt3;

	//メッセージを表示するオブジェクトの座標の起点
	private float orgx;
	private float orgy1;
	private float orgy2;
	private float orgy3;

	//テキスト一行分の間隔
	private float orgyd;

	//表示するメッセージ
	private List<string> msgs = new List<string>();

	//アニメ開始時刻（アニメ中でなければ -1）
	private float stime = -1;
	private float animtime = 0.5f;



	//最新のメッセージを表示、過去のメッセージを移動
	private void show_nextmessage(string message){

		//後ろ３本を前のオブジェクトと入れ替える
		//オブジェクトの非表示位置座標の計算結果を基に入れ替え

		//入れ替え
		GameObject temp_go = mtxt3;
		// The oldest line object is reused for the new message and the others move down one slot;
		// all three triples rotate in the same order so each index keeps one object's parts.
		mtxt3 = mtxt2;
		mtxt2 = mtxt1;
		mtxt1 = temp_go;

		RectTransform temp_rt = rt3;
		rt3 = rt2;
		rt2 = rt1;
		rt1 = temp_rt;

		UnityEngine.UI.Text temp_txt = txt3;
		txt3 = txt2;
		txt2 = txt1;
		txt1 = temp_txt;

		//表示座標をセット
		rt1.position = new Vector3 (orgx, orgy1 - orgyd, 0);
		
		//テキストをセット
		txt1.text = message;

		//現在時刻を記録
		stime = Time.timeSinceLevelLoad;

	}

	//表示するメッセージ追加
	public void pushback_mainmessage(string message){

		//メッセージを後ろに追加
		msgs.Add (message);

	}


	//メッセージ後始末
	public void clear_mainmessage(){

		//メッセージ消去
		msgs.Clear ();

		//テキスト表示も消す
		txt1.text = string.Empty;
		txt2.text = string.Empty;
		txt3.text = string.Empty;

	}

	//メッセージを表示するオブジェクトを初期化
	public void init( GameObject window , GameObject maintext1 , GameObject maintext2 , GameObject maintext3){

		parent = window;

		//オブジェクトを記録
		mtxt1 = maintext1;
		mtxt2 = maintext2;
		mtxt3 = maintext3;

		
		//四角を取得
		rt1 = mtxt1.GetComponent<RectTransform>();
		rt2 = mtxt2.GetComponent<RectTransform>();
		rt3 = mtxt3.GetComponent<RectTransform>();

		//テキストを取得
		txt1 = mtxt1.GetComponent<UnityEngine.UI.Text>();
		txt2 = mtxt2.GetComponent<UnityEngine.UI.Text>();
		txt3 = mtxt3.GetComponent<UnityEngine.UI.Text>();
		
		//座標起点を取得
		orgx = rt1.position.x;
		// Home positions are captured once, so the objects must be at their rest layout when init
		// runs; spacing comes from the first gap only, e.g. orgy1 100 and orgy2 70 give orgyd 30.
		orgy1 = rt1.position.y;
		orgy2 = rt2.position.y;
		orgy3 = rt3.position.y;

		//テキスト一行分の間隔をセット
		orgyd = orgy1 - orgy2;

	}

	//表示するかどうかを外部から操作
	public void set_visible(bool visible){

		//メッセージ枠表示
		parent.SetActive(visible);

	}


	// Update is called once per frame
	public void OnUpdate () {

		//テキストを送る中なのかの判別
		if (stime < 0) {

			//表示待ちのメッセージがなければ
			if(msgs.Count == 0){
				return ;
			}

			//メッセージ流す
			show_nextmessage(msgs[0]);

			//流したテキストは削除
			msgs.RemoveAt(0);
		}

		//割合を出す
		float a = (Time.timeSinceLevelLoad - stime) / animtime;
		// Once the ratio passes 1 the step ends without moving the lines this frame; the next
		// queued message, if any, starts on the following call.
		if (1 < a) {

			//テキスト送り終了
			stime = -1;
			return;
		}

		//割合からどれくらい表示座標を動かしたいか
		float d = orgyd * Mathf.Sin(a * Mathf.PI/2);

		//テキスト送りをする
		rt1.position = new Vector3 (orgx, orgy1 + (orgyd - d), 0);
		// All three lines share the offset orgyd - d, easing from one line spacing to 0: with
		// orgyd 30 and a 0.5, d is about 21.2, leaving each line about 8.8 from home.
		rt2.position = new Vector3 (orgx, orgy2 + (orgyd - d), 0);
		rt3.position = new Vector3 (orgx, orgy3 + (orgyd - d), 0);


	}

}

/// <summary>
/// The i-th registered text shows digit i, ones first: set_text writes value % 10 then divides by
/// 10, so 472 on three texts shows 2, 7, 4, and higher digits beyond the text count are dropped.
/// </summary>
public class  CIBUIDramDigit{

	//値
	private int val;

	//座標の起点
	private float orgy;

	//ダメージの桁用のオブジェクト
	private List<GameObject> dgts = new List<GameObject>();
	
	//次のダメージの桁用のオブジェクト
	private List<GameObject> dgtns = new List<GameObject>();

	//ダメージの桁用の座標
	private List<RectTransform> rts = new  List<RectTransform>();

	//次のダメージの桁用の座標
	private List<RectTransform> rtns = new  List<RectTransform>();

	//ダメージの桁用の表示
	private List<UnityEngine.UI.Text> txs = new List<UnityEngine.UI.Text>();

	//次のダメージの桁用の表示
	private List<UnityEngine.UI.Text> txns = new List<UnityEngine.UI.Text>();

	//表示アニメの速さ
	private float animtime = 1.0f;

	//アニメ開始
	private float stime = -1;


	public CIBUIDramDigit(){	
	}


	//テキストにキャラクターの値をセットする
	private void set_text(int value){

		//桁数分の文字を生成
		for (int i = 0; i < txs.Count; i++) {
			
			//キャラクターの値を一桁目、十桁目、百桁目と取り出す
			int num = value % 10;
			
			//キャラクターの値の一桁目、十桁目、百桁目と表示する
			txs[i].text = num.ToString();
			
			//次の桁を表示計算に使用する変数に割る
			value /= 10;
			
		}

	}

	// Use this for initialization
	public void init(){

	} 

	//ダメージの桁の表示を設定	
	public void register_digittext(GameObject dgt , GameObject dgt_next){

		//ダメージ数のオブジェクト一式
		dgts.Add (dgt);
		// Registration order fixes the digit place, the first call being the ones digit; orgy is
		// read from the first digit, so all digits share its rest y.
		dgtns.Add(dgt_next);
		rts.Add(dgt.GetComponent<RectTransform> ());
		rtns.Add(dgt_next.GetComponent<RectTransform> ());
		txs.Add(dgt.GetComponent<UnityEngine.UI.Text>());
		txns.Add(dgt_next.GetComponent<UnityEngine.UI.Text>());	
		
		//とりあえず起点だけ記録
		orgy = rts [0].position.y;

	}

	//ダメージの桁の表示更新
	public void set_value(int value , bool quickly = false){

		//値を覚えておく
		val = value;

		//キャラのダメージ表示を瞬時に変更
		if (quickly) {

			//更新
			set_text(value);

		}else{

			//アニメをスタート時刻を記録
			stime = Time.timeSinceLevelLoad;
			
			//桁の表示を更新
			set_text(value);

		}

	}

	//変更後の値を強制に表示、ただしアニメーションは通常通りにさせる	
	public void set_value(){

		//順当にデジットを表示
		set_value (val , true);

	}

	//値を加算
	public void add_value(int add_value  , bool quickly = false){

		//値を再設定
		set_value (val + add_value, quickly);

	}

	// Update is called once per frame
	public void OnUpdate () {

		//アニメ中でない場合
		if (stime < 0) {
			return;
		}

		//割合を求める
		float a = (Time.timeSinceLevelLoad - stime) / animtime;

		if (1.0f <= a) {

			//オブジェクトを所定の位置に設定
			for(int i = 0 ; i < rts.Count;i++){
				rts[i].position = new Vector3 (rts[i].position.x, orgy, 0);
			}

			//アニメ停止
			stime = -1;

		} else {
		
			float rate;

			// With animtime 1, digit i starts 0.09375·i s late and runs 0.75 s, e.g. at 0.375 s
			// digit 1 has rate 0.375; digits from index 3 would end after 1 s, so the snap above
			// cuts them short.
			for (int i = 0; i < rts.Count; i++) {

				//桁ごとに少しずつずらして動かすための計算
				rate = (Time.timeSinceLevelLoad - stime) / (animtime * 0.75f) - 0.125f * i;

				if(rate < 0){
					rate = 0;
				}else if(1.0f < rate){
					rate = 1.0f;
				}

				//テキストオブジェクトアニメ処理
				//減衰する sin 波で上下に揺らす
				rts [i].position = new Vector3 (
					rts [i].position.x,
					orgy + Mathf.Sin (rate * 2 * Mathf.PI * 3) * 8 * (1 - rate),
					0);
	
			}
		}

	}

}
