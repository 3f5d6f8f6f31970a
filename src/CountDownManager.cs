/*
 * Runs a timer that shows its value on UI Text labels. The constructors store a starting count, a
 * display format, the target labels and an end callback. RegisterTriggerTime then renders the
 * starting value and hands CountDown to TimeManager as a repeating tick. Each tick moves m_allTime
 * by m_intervalTime, re-renders through SwitchTimeFormat (which picks one Show method that builds
 * the text and writes it to the labels) and runs any callbacks registered for that value. When the
 * count reaches its limit, the end callback runs and the tick unregisters itself. m_allTime is the
 * state every method shares, and the splitting formatters read it as seconds.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public class CountDownManager
{
    /// <summary>
    /// Runs when the garbage collector finalizes the manager; m_textList refers to the list passed
    /// to the constructor, so clearing it empties that list for its owner as well.
    /// </summary>
    ~CountDownManager()
    {
        if (m_textList != null)
        {
            m_textList.Clear();
            m_textList = null;
        }
        m_callbackList.Clear();
        m_callbackList = null;
    }

    private TimeCallBack m_callBack;
    private TimeFormat m_timeFormat;

    private List<Text> m_textList = null;
    private Text m_text;
    /// <summary>
    /// Current count: counting down subtracts m_intervalTime per tick and counting up adds it.
    /// </summary>
    private int m_allTime;
    /// <summary>
    /// Target for counting up; only the endtime constructor sets it, the others leave it at 0.
    /// </summary>
    private int m_endTime;//停止时间
    /// <summary>
    /// Callbacks keyed by the exact m_allTime value at which they run; each list runs once and is
    /// then removed.
    /// </summary>
    private Dictionary<int, List<TimeCallBack>> m_callbackList = new Dictionary<int, List<TimeCallBack>>();

    /// <summary>
    /// Step applied per tick, taken from the truncated interval passed to RegisterTriggerTime.
    /// </summary>
    private int m_intervalTime = 1; //倒计时时间
    /// <summary>
    /// 0 counts down; any other value counts up.
    /// </summary>
    private int m_isUpDown = 0; //是否是倒计时
    
    /// <summary>
    /// 得到现在的时间
    /// </summary>
    public int getNowTime()
    {
        return m_allTime;
    }
    #region 显示文字
    //天
    private string StrDay = "天";
    //小时
    private string StrHour = "时";
    //分
    private string StrMinute = "分";
    //秒
    private string StrSecond = "秒";
    //显示格式
    private string m_StrFormat = "{0}";

    //字母显示分
    private string StrZMMinute = "m";
    //字母显示秒
    private string StrZMSecond = "s";
    #endregion

    //构造过程
    public CountDownManager(int time, Text text, TimeFormat timeformat, TimeCallBack callback, int isUpDown = 0)
    {
        m_timeFormat = timeformat;
        m_allTime = time;
        m_text = text;
        m_callBack = callback;
        m_isUpDown = isUpDown;
    }

    /// <summary>
    /// Adds a wrapper format: string.Format puts the time text into its {0} slot, so "Left {0}"
    /// gives "Left 01:02:05".
    /// </summary>
    public CountDownManager(int time, Text text, TimeFormat timeformat, TimeCallBack callback, string strFormat, int isUpDown = 0)
    {
        m_timeFormat = timeformat;
        m_allTime = time;
        m_text = text;
        m_callBack = callback;
        m_StrFormat = strFormat;
        m_isUpDown = isUpDown;
    }

    /// <summary>
    /// Only overload that sets m_endTime, which matters only when isUpDown is nonzero.
    /// </summary>
    public CountDownManager(int time, Text text, TimeFormat timeformat, TimeCallBack callback, int endtime, int isUpDown = 0)
    {
        m_endTime = endtime;
        m_timeFormat = timeformat;
        m_allTime = time;
        m_text = text;
        m_callBack = callback;
        m_isUpDown = isUpDown;
    }

    /// <summary>
    /// Writes to every label in textList and leaves m_text null, so SetLabelValue takes its list
    /// branch.
    /// </summary>
    public CountDownManager(int time, List<Text> textList, TimeFormat timeformat, TimeCallBack callback, string strFormat, int isUpDown = 0)
    {
        m_timeFormat = timeformat;
        m_allTime = time;
        m_textList = textList;
        m_callBack = callback;
        m_StrFormat = strFormat;
        m_isUpDown = isUpDown;
    }

    public void RegisterTriggerTime(string key, float intervalTime)
    {
        // The float is truncated for the step, so 2.7 gives a step of 2, while TimeManager still
        // gets the full 2.7 as its period.
        m_intervalTime = (int)intervalTime;
        // Renders the starting value now so the label is correct before the first tick.
        SwitchTimeFormat();
        // Registers CountDown under a key, which UnRegisterTriggerTime(string) can later remove.
        TimeManager.GetManager().RegisterTriggerTime(key, intervalTime, true, CountDown, false);
    }
    public void RegisterTriggerTime(float intervalTime)
    {
        m_intervalTime = (int)intervalTime;
        SwitchTimeFormat();
        TimeManager.GetManager().RegisterTriggerTime(intervalTime, true, CountDown, false);
    }
    /// <summary>
    /// Adds a callback for when the count, after a tick, equals secondTime exactly; only the
    /// counting-down branch checks these. With a start of 10 and a step of 3 the values seen are 7,
    /// 4, 1, -2, so a key of 5 never runs.
    /// </summary>
    public void RegisterTriggerTime(int secondTime, TimeCallBack callback)
    {
        // A repeated secondTime appends to the existing list rather than replacing it.
        if (m_callbackList.ContainsKey(secondTime))
        {
            List<TimeCallBack> list = null;
            m_callbackList.TryGetValue(secondTime, out list);
            list.Add(callback);
        }
        else
        {
            List<TimeCallBack> list = new List<TimeCallBack>();
            list.Add(callback);
            m_callbackList.Add(secondTime, list);
        }
    }
    public void UnRegisterTriggerTime(string key)
    {
        TimeManager.GetManager().UnRegisterTriggerTime(key);
    }
    public void UnRegisterTriggerTime()
    {
        // Removes by the CountDown delegate; CountDown calls this form itself when it finishes.
        TimeManager.GetManager().UnRegisterTriggerTime(CountDown);
    }

    private void CountDown()
    {
        if (m_isUpDown == 0)
        {
            m_allTime -= m_intervalTime;
            SwitchTimeFormat();
            // Checks the value after the step, so the starting value itself is never matched.
            if (m_callbackList.Count > 0 && m_callbackList.ContainsKey(m_allTime))
            {
                List<TimeCallBack> list = null;
                m_callbackList.TryGetValue(m_allTime, out list);
                foreach (var item in list)
                {
                    item();
                }
                m_callbackList.Remove(m_allTime);
            }

            // Clearing m_callBack after the call stops the final callback from firing twice even
            // if another tick arrives before the unregister takes effect; without a callback the
            // timer still stops at zero.
            if (m_allTime <= 0)
            {
                // The <= test ends the count when the step overshoots zero: 5 with a step of 2
                // goes 3, 1, -1.
                if (m_callBack != null)
                {
                    m_callBack();
                }
                m_callBack = null;
                UnRegisterTriggerTime();
            }
        }
        else
        {
            m_allTime += m_intervalTime;
            SwitchTimeFormat();
            // Counting up stops only when a callback is set and the count reaches m_endTime; with
            // m_endTime left at 0, any non-negative count meets it on the first tick.
            if (m_allTime >= m_endTime && m_callBack != null)
            {
                m_callBack();
                UnRegisterTriggerTime();
            }
        }
    }
    /// <summary>
    /// 显示倒计时方式
    /// </summary>
    /// <param name="sb"></param>
    private void SetLabelValue(StringBuilder sb)
    {
        // A single Text takes precedence; the constructors set either m_text or m_textList, never
        // both.
        if (m_text != null)
        {
            m_text.text = string.Format(m_StrFormat, sb.ToString());
        }
        else if (m_textList == null)
        {
            // With neither a single text nor a text list, the timer unregisters itself.
            UnRegisterTriggerTime();
        }

        // An empty list writes nothing and, since it is not null, does not stop the timer.
        if (m_textList != null && m_textList.Count > 0)
        {
            for (int i = 0; i < m_textList.Count; i++)
            {
                m_textList[i].text = string.Format(m_StrFormat, sb.ToString());
            }
        }
    }

    /// <summary>
    /// 小时：分钟：秒
    /// </summary>
    private void ShowNoneHMS()
    {
        // Hours are not wrapped at 24: 3725 gives 01:02:05 and 90000 gives 25:00:00.
        int tHour = m_allTime / 3600;
        int tMinute = m_allTime % 3600 / 60;
        int tSecond = m_allTime % 60;

        // Pads single digits to two places; larger values pass through unchanged, so 100 hours
        // stays 100.
        string strHour = tHour > 9 ? tHour.ToString() : "0" + tHour;
        string strMinute = tMinute > 9 ? tMinute.ToString() : "0" + tMinute;
        string strSecond = tSecond > 9 ? tSecond.ToString() : "0" + tSecond;

        StringBuilder sb = new StringBuilder();

        sb.Append(strHour);
        sb.Append(":");
        sb.Append(strMinute);
        sb.Append(":");
        sb.Append(strSecond);

        SetLabelValue(sb);
    }
    /// <summary>
    /// 分钟：秒
    /// </summary>
    private void ShowNoneMS()
    {
        // Minutes are not wrapped at 60, so 3725 shows 62:05.
        int tMinute = m_allTime / 60;
        int tSecond = m_allTime % 60;

        string strMinute = tMinute > 9 ? tMinute.ToString() : "0" + tMinute;
        string strSecond = tSecond > 9 ? tSecond.ToString() : "0" + tSecond;

        StringBuilder sb = new StringBuilder();

        sb.Append(strMinute);
        sb.Append(":");
        sb.Append(strSecond);

        SetLabelValue(sb);
    }
    /// <summary>
    /// 秒
    /// </summary>
    private void ShowNoneS()
    {
        // Formats the raw count directly instead of going through SetLabelValue, so having no
        // labels does not unregister the timer here.
        if (m_text != null)
        {
            m_text.text = string.Format(m_StrFormat, m_allTime);
        }

        if (m_textList != null && m_textList.Count > 0)
        {
            for (int i = 0; i < m_textList.Count; i++)
            {
                m_textList[i].text = string.Format(m_StrFormat, m_allTime);
            }
        }
    }
    /// <summary>
    /// 天：小时
    /// </summary>
    private void ShowDH()
    {
        // Same as dividing by 86400; 90061 gives 1 day and 1 hour, and the leftover minutes are
        // dropped.
        int tDay = m_allTime / 3600 / 24;
        int tHour = m_allTime % 86400 / 3600;

        StringBuilder sb = new StringBuilder();
        sb.Append(tDay);
        sb.Append(StrDay);
        sb.Append(tHour);
        sb.Append(StrHour);

        SetLabelValue(sb);
    }
    /// <summary>
    /// 天：小时：分钟：秒
    /// </summary>
    private void ShowDHMS()
    {
        int tDay = m_allTime / 3600 / 24;
        int tHour = m_allTime % 86400 / 3600;
        int tMinute = m_allTime % 3600 / 60;
        int tSecond = m_allTime % 60;

        StringBuilder sb = new StringBuilder();

        // The day part is left out below one day, so 3725 shows 01:02:05, while 90061 shows 1 and
        // the day label, then 01:01:01.
        if (tDay > 0)
        {
            sb.Append(tDay);
            sb.Append(StrDay);
        }

        if (tHour < 10)
        {
            sb.Append("0");
        }
        sb.Append(tHour);
        sb.Append(":");

        if (tMinute < 10)
        {
            sb.Append("0");
        }
        sb.Append(tMinute);
        sb.Append(":");

        if (tSecond < 10)
        {
            sb.Append("0");
        }
        sb.Append(tSecond);

        SetLabelValue(sb);

    }


    /// <summary>
    /// 小时：分钟
    /// </summary>
    private void ShowHM()
    {
        // Numbers are not padded and seconds are dropped: 3725 gives 1 with the hour label, then 2
        // with the minute label.
        int tHour = m_allTime / 3600;
        int tMinute = m_allTime % 3600 / 60;

        StringBuilder sb = new StringBuilder();

        sb.Append(tHour);
        sb.Append(StrHour);
        sb.Append(tMinute);
        sb.Append(StrMinute);

        SetLabelValue(sb);
    }
    /// <summary>
    /// 小时：分钟：秒
    /// </summary>
    private void ShowHMS()
    {
        // 3725 yields 1, 2 and 5, each followed by its unit label.
        int tHour = m_allTime / 3600;
        int tMinute = m_allTime % 3600 / 60;
        int tSecond = m_allTime % 60;

        StringBuilder sb = new StringBuilder();

        sb.Append(tHour);
        sb.Append(StrHour);
        sb.Append(tMinute);
        sb.Append(StrMinute);
        sb.Append(tSecond);
        sb.Append(StrSecond);

        SetLabelValue(sb);
    }
    /// <summary>
    /// 分钟：秒
    /// </summary>
    private void ShowMS()
    {
        // Minutes are not wrapped, so 3725 gives 62 minutes and 5 seconds.
        int tMinute = m_allTime / 60;
        int tSecond = m_allTime % 60;

        StringBuilder sb = new StringBuilder();

        sb.Append(tMinute);
        sb.Append(StrMinute);
        sb.Append(tSecond);
        sb.Append(StrSecond);

        SetLabelValue(sb);
    }

    private void ShowZMMS()
    {
        // Same split as ShowMS with letter units: 125 gives 2m5s.
        int tMinute = m_allTime / 60;
        int tSecond = m_allTime % 60;

        StringBuilder sb = new StringBuilder();

        sb.Append(tMinute);
        sb.Append(StrZMMinute);
        sb.Append(tSecond);
        sb.Append(StrZMSecond);

        SetLabelValue(sb);
    }

    //根据传入的时间格式，选择处理时间格式
    private void SwitchTimeFormat()
    {
        // A TimeFormat value without a case updates no label.
        switch (m_timeFormat)
        {
            case TimeFormat.None_H_M_S:
                ShowNoneHMS();
                break;
            case TimeFormat.None_M_S:
                ShowNoneMS();
                break;
            case TimeFormat.None_S:
                ShowNoneS();
                break;
            case TimeFormat.H_M_S:
                ShowHMS();
                break;
            case TimeFormat.H_M:
                ShowHM();
                break;
            case TimeFormat.D_H:
                ShowDH();
                break;
            case TimeFormat.D_H_M_S:
                ShowDHMS();
                break;
            case TimeFormat.M_S:
                ShowMS();
                break;
            case TimeFormat.ZM_M_S:
                ShowZMMS();
                break;
        }
    }
}
