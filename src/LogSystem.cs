/*
 * Buffers per-question answer records in memory and flushes them, as a coroutine, into stored
 * QuestionLogs rows through the shared data service. That service is asked to send to the server
 * once more than ten rows are stored. Callers add records with SetAnswerLog and later run
 * CommitLogs with a coroutine runner. The time helpers supply the clock values the records carry.
 */
using static CleverKid.Shared;
using System;
using System.Collections;
using System.Collections.Generic;

public static class LogSystem
{

    /// <summary>
    /// Static buffer shared by all callers; records stay here until a CommitLogs run has stored
    /// them.
    /// </summary>
    public static List<QLog> questionLogs = new List<QLog>();

    public struct QLog
    {
        /// <summary>
        /// The parameter is unused. A call with no argument, new QLog(), gives the zeroed struct
        /// default instead, with null strings, so pass an argument to get these defaults.
        /// </summary>
        public QLog(int c = -1)
        {
            orginalqid = "-1";
            qid = -1;
            tries = 0;
            fails = 0;
            corrects = 0; finishedsuccessfully = 0;
            choicename = "";
            date = DateTime.Now;
            timetoanswer = TimeSpan.Zero;
            timeto_firstinteract = TimeSpan.Zero;
        }


        public string orginalqid;
        public int qid;
        public int tries;
        public int fails;
        public int corrects;
        public int finishedsuccessfully;
        public string choicename;
        public DateTime date;
        public TimeSpan timetoanswer;
        public TimeSpan timeto_firstinteract;


    }


    public static void SetAnswerLog(QLog qlog)
    {

        questionLogs.Add(qlog);

    }

    /// <summary>
    /// Stores the pending records, removes them only after the store call returns (records added
    /// meanwhile stay for the next commit), then sends to the server when more than 10 rows are
    /// stored.
    /// </summary>
    public static IEnumerator CommitLogs()
    {
        List<QuestionLogs> res = new List<QuestionLogs>();
        // Snapshot, so the loops below never enumerate questionLogs itself while it can change
        // across the yields.
        var pending = new List<QLog>(questionLogs);
        foreach (var item in pending)
        {
            // Both spans are stored in minutes. The first-interaction value is reduced by
            // AppStart's minutes from the shared static class.
            res.Add(new QuestionLogs() { QID = item.qid, OrginalQID = item.orginalqid, Corrects = item.corrects, Date = item.date, Fails = item.fails, FinishedSuccessfully = item.finishedsuccessfully, ChoiceName = item.choicename, TimeToAnswer = item.timetoanswer.TotalMinutes, TimeToFirstInteract = item.timeto_firstinteract.TotalMinutes- AppStart.TotalMinutes , Tries = item.tries });
        }
        if (res.Count > 0)
        {
            yield return CleverKid.Shared.DataService.AddQuestionLog(res);
            // List.Remove compares the structs field by field, so each snapshot entry removes one
            // equal record.
            foreach (var item in pending) questionLogs.Remove(item);
            yield return CleverKid.Shared.DataService.GetLogsCount();
            if (CleverKid.Shared.DataService.GetLogsCountResult > 10)
            {

                yield return CleverKid.Shared.DataService.SendLogsToServer();

            }
        }


    }

    public static TimeSpan GetCurrentTime()
    {


        // Only the time of day is returned; the date part is dropped.
        return System.DateTime.Now.TimeOfDay;
    }

    public static DateTime GetCurrentDate()
    {
        return System.DateTime.Now;
    }

    public static TimeSpan GetTimeToAnswer(TimeSpan questiontime)
    {
        TimeSpan currenttime = GetCurrentTime();

        // TimeSpan normalises negative parts. For example, 10:00:50 after 09:59:10 gives (1, -59,
        // 40), which is 1 minute 40 seconds.
        return new TimeSpan(currenttime.Hours - questiontime.Hours, currenttime.Minutes - questiontime.Minutes, currenttime.Seconds - questiontime.Seconds);
    }

}
