using UnityEngine;

//
// CUIVScrollBar の初期化方法
// 
// (1)コードを簡略化するため、
// Scroll Barの親に CUIVScrollBar スクリプトを割り当て、ヒエラルキーを以下のとおりにした前提で記述する。
//
//     + Scroll Bar (CUIVScrollBar)
//         - Knob
//         - Rail
//
// CUIVScrollBarスクリプトの knob_goname（デフォルトは"Knob"）と
// rail_goname（デフォルトは"Rail"）の値が上記と同じなら、
// この通りに作ると他の対策は不要
// 
// (2)コールバックを利用したイベントは、とりあえず考慮しない。
//

public class CUIVScrollBar : MonoBehaviour {

	//掴める部分
	private GameObject goknob;

	//溝
	private GameObject gorail;

	//Anchoredで設定したツマミの座標を格納する変数
	private RectTransform rectknob;

	//Anchoredで設定した溝の座標を格納する変数
	private RectTransform rectrail;

	//全体においてどの位置に現在位置を示すツマミがいるか
	private int pos;
	//注視しているページ数
	private int ps;
	//全体のページ数
	private int pc;
	//溝のサイズ
	private float h;

	//ツマミのオブジェクト名
	public string knob_goname = "Knob";
	
	//溝のオブジェクト名
	public string rail_goname = "Rail";

	public CUIVScrollBar(){

	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	public void init(int page_count, int page_size){
		
		pos = 0;
		pc = page_count;
		ps = page_size;

		//パーツが正しくないとおかしなことになるときがあるため全体が注視部分の大きさより小さい時用
		if(pc < ps){

			pc = ps;

		}

		goknob = this.transform.FindChild (knob_goname).gameObject;
		gorail = this.transform.FindChild (rail_goname).gameObject;

		//CUIVScrollBar コンポーネントが付いたオブジェクト内の名前が rail_goname にあるものとする。
		//本来GetComponentはAwake()やStart()で行うべき処理であるが
		//CUIVScrollBar コンポーネント利用者が、利用者がprefabをインスタンス化した後に
		//init() を呼び出すとは限らないことを加味して、ここで取得する。
		rectrail = gorail.GetComponent<RectTransform>();
		//CUIVScrollBar コンポーネント利用者が、利用者がprefabをインスタンス化した後に
		//init() を呼び出すとは限らないことを加味して、ここで取得する。
		rectknob = goknob.GetComponent<RectTransform>();

		h = rectrail.rect.height;


		rectknob.sizeDelta = new Vector2 (rectknob.sizeDelta.x, h * ps / pc);



	}

	//現在の表示ページは何ページ目を基点とした表示位置か
	//ツマミの位置を変更	
	public void set_pos(int page_pos){

		//注視している範囲を超えていたら反映させない
		if (page_pos < 0 || (pc - ps + 1) <= page_pos) {

			return;

		}

		//現在位置ページを設定
		this.pos = page_pos;

		//ツマミが表示されている座標を更新する
		this.rectknob.position = new Vector2 (this.rectknob.position.x, this.rectrail.position.y - h *  pos / pc);


	}

	public void set_visible(bool flag){

		//表示
		this.gameObject.SetActive (flag);

	}

	public bool is_visible(){
		return this.gameObject.activeSelf;
	}

	public int page_pos(){
		return pos;
	}

	//スクロールできる最大ページ数
	public int page_pos_max(){

		//全体のページから注視しているページを引いた値がスクロールできる最大値
		return pc - ps;

	}

	//作られたページ数というか作られた分割数のようなもの
	public int page_count(){
		return pc;
	}

	//注視しているページ数というか注視しているつまみの分割数のようなもの
	public int page_size(){
		return ps;
	}

}
