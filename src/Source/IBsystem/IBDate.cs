/////////////////////////////////////
//
//
// IBDATE
//
//
/////////////////////////////////////

/// 依頼人-依頼システム中の日付変換ユーティリティメソッド。
public static class IBDATE {
    /// 週,曜日を日付に変換する。
    public static int adate(int week, int day) {
        // No range check on day, so week 1 day 9 gives 16, the same value as week 2 day 2.
        return week * 7 + day;
    }

    /// 週,曜日を日付の差に変換する。
    public static int diff_days(int week_from, int day_from, int week_to, int day_to) {
        int fromadate   = adate(week_from, day_from);
        int toadate     = adate(week_to, day_to);
        // Positive when the "to" date is later, e.g. (1,5) to (2,1) gives 15 - 12 = 3.
        return toadate - fromadate;
    }

    /// 日付を週に変換
    public static int week(int adate) {
        return adate / 7;
    }

    /// 日付を曜日に変換
    public static int day(int adate) {
        // C# remainder keeps the sign, so adate -1 gives week 0 and day -1.
        return adate % 7;
    }

    /// 日付の加算
    public static int add_adate(int adate, int num_days) {
        return adate + num_days;
    }

    /// 指定週, 曜日, num_daysだけ未来に移動した週, 曜日を返す
    public static void put_date_forward(ref int week, ref int day, int num_days) {
        // Going through the absolute day lets a day overflow carry into the week: week 1 day 5
        // plus 3 days is 15, which is week 2 day 1.
        int adate = IBDATE.adate(week, day);
        adate = IBDATE.add_adate(adate, num_days);
        week = IBDATE.week(adate);
        day = IBDATE.day(adate);
    }
};


/////////////////////////////////////
//
//
// CIBDate
//
//
/////////////////////////////////////

/// @class CIBDate
/// @brief システム中で用いられる日付を保持するクラス。
public class CIBDate {
    /// <summary>
    /// Absolute day count in the same week*7+day encoding as IBDATE.adate.
    /// </summary>
    private int adt = 0;

    public CIBDate() {}
    /// メメント容量
    private int  memento_size(){ return 8; }

    /// 初期化を行う。
    public void init(int adate = 0) {
        adt = adate;
    }

    /// 週を返す。
    public int week() {
        return adt / 7;
    }

    /// 曜日を返す。
    public int day() {
        return adt % 7;
    }

    /// 日付を返す。
    public int adate() {
        return adt;
    }

    /// 現在の日付に指定日数を加える。
    public void turn_calendar(int days = 1) {
        adt += days;
    }

    /// 引数で指定した日付と現在の日付の日数の差を返す。
    public int find_remainder(int adate) {
        // Sign is the reverse of diff_days: positive when the held date is after the argument.
        return adt - adate;
    }

    /// 現在の日付が引数で指定した日付より後かどうか
    public bool greater_than(int adate) {
        // Strict comparison, so for equal dates both greater_than and less_than return false.
        return adate < adt;
    }

    /// 現在の日付が引数で指定した日付より前かどうか
    public bool less_than(int adate) {
        return adt < adate;
    }

    public CMemento get_memento() {
        CMemento m = new CMemento();
        int now = 0;
        m.init(memento_size());
        // The 10000 marker goes first so that valid_memento can find it at index 0, and
        // set_memento must pop in this same order.
        m.push_data(10000, ref now);

        m.push_data(adt, ref now);

        return m;
    }

    public int set_memento(CMemento m) {
        if (!valid_memento(m)) {
            return -1;
        }

        int now = 0;
        int dummy;

        // The marker is popped only to move now past it to adt.
        m.pop_data(out dummy, ref now);

        m.pop_data(out adt, ref now);
        return 0;
    }

    public bool valid_memento(CMemento m) {
        return (10000 == m.get_int(0));
    }
}
