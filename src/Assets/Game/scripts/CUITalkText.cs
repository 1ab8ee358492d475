/*
 * Typewriter-style talk box: talk splits the text into pages of numlines lines, and OnUpdate
 * reveals the current page one text element per charint seconds, padding it with newlines and
 * reporting each step and the page end to IUITalkText_Notify. talk_continue moves to the next page
 * and talk_all shows the rest of the current one at once. Showing and hiding run through
 * CUIUpDownBox, whose callbacks activate the text and children; init must run first and the owner
 * calls OnUpdate each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

//切り替えを表現する次行を表現する矢印マーク
public class CUITalkText : MonoBehaviour , IUIUpDownBox_Notify {

	//本体オブジェクト
	private GameObject gotext;

	//次行を表現する矢印マーク
	private GameObject gonext;

	//テキスト
	private UnityEngine.UI.Text maintext;
	
	//子要素のオブジェクト
	private List<GameObject> children = new List<GameObject>();

	//上下を表示管理するオブジェクト
	private CUIUpDownBox updown = new CUIUpDownBox();

	//上下を表示管理イベントの通知先
	private IUIUpDownBox_Notify udntfy;

	//会話イベントの通知先
	private IUITalkText_Notify ttntfy;

	//テキストのオブジェクト名
	public  string textgoname = "Text";

	//次行を表現する矢印マークのオブジェクト名
	public string nextgoname = "Next";
	
	//割り込んでいるかどうか
	private bool blinking;

	//文章の配列
	private List<string> contents = new List<string>();
	/// <summary>
	/// Whole unsplit text from the last talk, returned by talk_content; clear does not reset it.
	/// </summary>
	private string content = string.Empty;

	//文字の配列のインデックス候補
	private int pos = -1;

	//次の文字を出すまでの時間(秒で指定)
	private float charint = 1.0f;

	//文字の配列のインデックスを算出するための元の時間
	private float stime;

	//テキストエリアに表示すべき行数
	private int numlines;

	//文章のインデックス
	private int talkindex;

	public CUITalkText(){
	}


	// Use this for initialization
	void Start () {
	
	}

	//子要素を表示管理
	void show_children(bool visible){
		foreach (GameObject go in this.children) {
			go.SetActive(visible);
		}
	}

	//子要素を追加
	public void pushback_child(GameObject go){

		//子要素の状態を合せる
		go.SetActive(gotext.activeSelf);

		//子要素郡に追加
		children.Add(go);

	}

	//一行カウント
	int count_line(string str){
		
		// Counts Environment.NewLine occurrences plus one, so an empty string is one line and text
		// with two newlines is three.
		int index_posto = 0;
		int count_line = 1;
		int index;
		while(true){
			
			index = str.IndexOf(System.Environment.NewLine , index_posto);
			
			if(index == -1){
				//改行がなければ一行
				return count_line;
			}
			
			//相手がいたら行数を増やす
			count_line += 1;
			
			//次の検索文字の設定
			index_posto = index +System.Environment.NewLine.Length;
		}
	}

	//行数を増やす
	void append_newlinecode(ref string dest){

		// Pads to numlines lines: with numlines 3, "ab" gains two newlines; text already at or
		// over numlines is left as it is.
		int line_count = count_line(dest);

		//行数が足りなかったら改行で追加
		for(int i = line_count ; i < this.numlines ; i++){
			dest = dest + System.Environment.NewLine;
		}

	}

	//文章の配列を作る
	void set_contents(string str){

		// Appends pages to contents, cutting after every numlines-th newline and dropping that
		// newline; with numlines 2 and lines a, b, c the pages are a+newline+b and c padded with
		// one newline. Because it appends, talk clears contents first.
		int index_postf = 0;
		int index_posto = 0;
		int count_line = 0;
		string resault;

		//文全体を記録
		content = str;

		while(true){

		index_posto = str.IndexOf(System.Environment.NewLine , index_posto);
			
			if(index_posto == -1){
				//最後の文章
				resault = str.Substring(index_postf);
				
				//行数を足りない改行で補う
				append_newlinecode(ref resault);

				contents.Add(resault);
				break;
			}

			count_line += 1;

			if (this.numlines <= count_line) {

				//numlines分の文章を追加
				resault = str.Substring(index_postf,index_posto - index_postf);
				
				// A page that would be empty ends the split here, so any text after that point is
				// not added as a page.
				if(resault == string.Empty){
					//最後の文章
					break;
				}
				
				contents.Add (resault);

				//行数リセット
				count_line = 0;

				//次回検索開始位置を記録
				index_postf = index_posto + System.Environment.NewLine.Length;
			}
			
			//次回検索開始位置を記録
			index_posto += System.Environment.NewLine.Length;
				
		}


	}

	//次の文章も表示する条件か
	public bool is_continue(){
		//次の文字群があったら次の文は必ず表示する
		return talkindex < contents.Count - 1;
	}

	// Update is called once per frame
	public void OnUpdate(){

		//上下を表示管理する処理
		updown.OnUpdate ();

		if (-1 == pos) {
			return;
		}

		//経過時間から、表示すべき文の位置を算出
		int calc_pos = ((int)((Time.timeSinceLevelLoad - stime) / charint));

		if (calc_pos <= pos) {
			return ;
		}

		// StringInfo counts text elements, so a surrogate pair or combining sequence is revealed
		// as one character.
		StringInfo si = new StringInfo (contents [talkindex]);

		//文字数を超えないようにする
		if (si.LengthInTextElements < calc_pos) {
			calc_pos = si.LengthInTextElements;
		}

		pos = calc_pos;

		//文を取得
		string str = pos == 0 ? string.Empty : si.SubstringByTextElements(0 , pos);

		//次に出す文字を取得
		string last_strelem = pos == 0 ? string.Empty : si.SubstringByTextElements(pos - 1 , 1);

		//配列の状態では、停止時点で、末尾に改行が足りない可能性があるので、足りない改行を補う
		//これがないと最後に改行があったと仮定した場合に上方向への文字数オーバーを検知できない
		//改行は準備できている文字に領域を占有させるため、先に足す
		append_newlinecode(ref str);

		//表示
		maintext.text = str;

		//テキストを続けて読む文章があるかどうかを取得
		bool isnext = is_continue();

		//会話イベント
		if (ttntfy != null) {
		
			// Called once per advancing frame with only the newest element, even if several
			// elements were revealed in that frame.
			ttntfy.CUITalkText_OnTalking(last_strelem);

		}

		//最後の一文字まで表示したら
		if (si.LengthInTextElements <= pos) {

			//文法追加するかどうか
			if(isnext){
				//文章目送り
				gonext.SetActive(true);
			}else{
				gonext.SetActive(false);
			}


			//インデックスを初期化
			pos = -1;

			//会話イベント
			if (ttntfy != null) {
			
				ttntfy.CUITalkText_OnTalkFinished(isnext);
				
			}
			
		}
	}


	//初期化
	public void init(float charinterval ,int num_lines , IUIUpDownBox_Notify updown_notify = null , IUITalkText_Notify talk_notify = null){
		
		//既に初期化されていたら
		if (maintext != null) {
			// A second init is ignored, so the interval, line count and notify targets from the
			// first call stay in effect.
			return;
			
		}
		
		//gotextを取得
		gotext = gameObject.transform.FindChild(textgoname).gameObject;

		//gonextを取得		
		gonext = gameObject.transform.FindChild(nextgoname).gameObject;
		
		//maintextを取得
		maintext = gotext.GetComponent<UnityEngine.UI.Text> ();
		
		//gotext,gonextを隠す
		gotext.SetActive (false);
		gonext.SetActive(false);
		
		//子要素も隠す
		show_children (false);
		
		//上下を表示管理する処理を初期化
		updown.init (gameObject, 0.25f, this);
		
		//イベント通知先を覚えておく
		udntfy = updown_notify;

		//会話イベント通知先を覚えておく
		ttntfy = talk_notify;
		
		//通常の表示状態
		blinking = false;

		//文章はカラ
		pos = -1;

		charint = charinterval;

		numlines = num_lines;
	}
	
	
	//テキストを更新
	public void talk(string text){

		//前の文章を消す
		clear ();

		//文章作成	
		set_contents (text);

		//1文字目から始める
		pos = 0;

		//間隔で次の文をめくる時間を計算するため
		stime = Time.timeSinceLevelLoad;

		//文章最初のインデックスを選択
		talkindex = 0;

	}

	//テキストの続きを表示
	public void talk_continue(){

		//次の文章を読めないのなら何もせず終了
		if (!is_continue()) {
			return;
		}

		//次の文章目送り表示OFF
		gonext.SetActive (false);

		//次の文章に
		talkindex += 1;
		
		//1文字目から始める
		pos = 0;
		
		//間隔で次の文をめくる時間を計算するため
		stime = Time.timeSinceLevelLoad;

	}

	/// <summary>
	/// Shows the whole current page, padding included, and raises OnTalkFinished even when nothing
	/// was being revealed; the arrow shows only if another page follows.
	/// </summary>
	public void talk_all(){

		//次の文章を読めるかどうか
		bool isnext = is_continue ();

		//次を読むかどうかの知らせ
		if (isnext) {
			
			//文章目送り
			gonext.SetActive(true);

			//最後まで表示
			maintext.text = contents [talkindex];

		} else {
			
			gonext.SetActive(false);

			//最後まで表示
			maintext.text = contents [talkindex];
		}

		//全て表示しているのでインデックスの存在する必要はない
		pos = -1;

		//会話イベント
		if (ttntfy != null) {
			ttntfy.CUITalkText_OnTalkFinished(isnext);
			
		}
		
	}


	//テキストを削除
	public void clear(){

		contents.Clear ();

		//次の文章追加表示もOFF
		gonext.SetActive (false);

		//全て表示しているのでインデックスの存在する必要はない
		pos = -1;

		//次にめくる文章も0
		talkindex = 0;
		
		//表示もOFF
		maintext.text = string.Empty;

	}


	//表示しているか
	public void set_visible(bool flag , bool no_anim = false){


		//最後まで表示
		if(state() == EUITalkText_State.Talking) talk_all ();

		blinking = false;
		updown.set_visible(flag,no_anim);
		if (!flag) {
			gotext.SetActive (false);
			show_children(false);
		}

	}

	//点滅する
	public void blink(){
		
		//最後まで表示
		if(state() == EUITalkText_State.Talking) talk_all();

		//素早く隠れる
		updown.set_animtime(0.25f);
		// set_visible clears blinking, so the flag is raised afterwards; CUIUpDownBox_OnHide then
		// sees it and shows the box again, and OnVisible restores the 0.5 s anim time.
		set_visible(false);

		//フラグを立てる
		blinking = true;
		
	}

	//状態
	public EUITalkText_State state(){
		// Talking wins while characters remain to reveal; otherwise more pages mean
		// WaitForContinue, and a finished last page or no text means Silent.
		if (pos != -1 ) {
			//文章が流れている状態
			return EUITalkText_State.Talking;
		} if (is_continue ()) {
			//文章がある程度表示され、送ってほしい状態
			return EUITalkText_State.WaitForContinue;
		}else{
			//読む文章がない状態
			return EUITalkText_State.Silent;
		}

	}

	//表示状態
	public EVisibleState visible_state(){
		return updown.visible_state ();
	}

	//会話内容を取得
	public string talk_content(){
		return this.content;
	}

	//インタフェイス IUIUpDownBox_Notify の実装
	public void CUIUpDownBox_OnVisible(bool no_anim,object from){
		
		if (blinking) {
			//0.5秒に戻す
			blinking = false;
			updown.set_animtime (0.5f);
		}
		
		//本体も表示する
		gotext.SetActive(true);
		
		//子要素も表示する
		show_children (true);
		
		//通知
		if (udntfy != null) {
			udntfy.CUIUpDownBox_OnVisible(no_anim,this);
		}
		
	}
	
	//インタフェイス IUIUpDownBox_Notify の実装
	public void CUIUpDownBox_OnHide(bool no_anim,object from){

		// During a blink the hide is not passed on; set_visible(true) resets blinking, so it is
		// set again here and cleared by OnVisible once the box is shown.
		if (blinking) {
			
			//表示する
			set_visible(true);
			blinking = true;
			
		} else {
			//ntfyがnullでなければ、OnHide()を呼び出す
			if (udntfy != null) {
				udntfy.CUIUpDownBox_OnHide(no_anim,this);
			}
		}
	
	}

}
