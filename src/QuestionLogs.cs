/*
 * SQLite row for one answer record, filled by LogSystem.CommitLogs from its in-memory buffer.
 * LogID is assigned by the database on insert.
 */
using System;
using SQLite;


public class QuestionLogs
{

    [PrimaryKey, AutoIncrement]
    public int LogID { get; set; }

    public int QID { get; set; }

    public string OrginalQID { get; set; }

    public int Tries { get; set; }

    public int Fails { get; set; }


    public int Corrects { get; set; }

    public int FinishedSuccessfully { get; set; }

    public string ChoiceName { get; set; }

    public DateTime Date { get; set; }

    /// <summary>
    /// Both times are stored as minutes in a double; for example, 90 seconds is 1.5.
    /// </summary>
    public double TimeToAnswer { get; set; }

    public double TimeToFirstInteract { get; set; }


    /// <summary>
    /// Same defaults as the QLog constructor in LogSystem.
    /// </summary>
    public QuestionLogs()
    {
        QID = -1;
        OrginalQID = "-1";
        Tries = 0;
        Fails = 0;
        Corrects = 0;
        FinishedSuccessfully = 0;
        ChoiceName = "";
        Date = DateTime.Now;
        TimeToAnswer = 0;
        TimeToFirstInteract = 0;
    }



}
