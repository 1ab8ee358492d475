/*
 * Stores rows of client, content and an integer state in three parallel lists; push_back fills
 * them, accessors read them by index, and init empties them.
 */
using System.Collections.Generic;

/** @brief 期限あともう少しクエストリストデータ
* 表示としてはミッションと同じだが、ミッションは全て完了チェックまで行われ、
* また時間経過でリストから外れることはない。
* こちらは期限になったらリストから外れ、日付ごとにTOWNストラテジーでみつけてはUIに渡すという
* 処理が生じるためミッションリストとは別のリソースになる。
*/
class CIBBraveGameManagerStrategy_Town_DeadlineMissions
{
	List<string> clients = new List<string>();
	List<string> contents = new List<string>();
	/// <summary>
	/// The three lists share positions; the index accessors throw for any position at or past
	/// num_content().
	/// </summary>
	List<int> states = new List<int>();

	/** @brief 初期化（同時にクリア）
	*/
	public void init()
	{
		this.clients.Clear();
		this.contents.Clear();
		this.states.Clear();
	}

	/** @brief 末尾に追加
	*/
	public void push_back(string client, string content, int state)
	{
		this.clients.Add(client);
		this.contents.Add(content);
		this.states.Add(state);
	}

	// 数を取得
	public int num_content()
	{
			return this.contents.Count;
	}

	// 依頼人取得
	public string client(int index)
	{
			return this.clients[index];
	}

	// 内容取得
	public string content(int index)
	{
			return this.contents[index];
	}

	// 状態取得
	public int state(int index)
	{
			return this.states[index];
	}

}
