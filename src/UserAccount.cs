/*
 * SQLite row for one stored account, holding the child's profile, version numbers, login and
 * subscription fields. The constructor gives a blank account, and ToString joins every field after
 * its name.
 */
using System;
using SQLite;


public class UserAccount
{
    [PrimaryKey]
    public int AccountID { get; set; }

    public int UPID { get; set; }

    public int UCID { get; set; }

    public string TellNumber { get; set; }

    public string ChildName { get; set; }

    public string ChildFamilyName { get; set; }

    public bool ChildGender { get; set; }

    public DateTime BirthDate { get; set; }

    public int Age { get; set; } 

    public int Version { get; set; }

    public int SubVersion { get; set; }

    public bool FirstTime { get; set; }

    public DateTime LastLoginDate { get; set; }

    public int SubsRemainingDays { get; set; }


    public UserAccount()
    {
        // AccountID defaults to 0, while the other ids default to -1.
        AccountID = 0;

        UPID = -1;
        UCID = -1;
        TellNumber = "";
        ChildName = "";
        ChildFamilyName = "";
        ChildGender = false;
        // new DateTime() equals DateTime.MinValue, the unset value used for both dates.
        BirthDate = new DateTime();
        Age = 0;
        Version = 0;
        SubVersion = 0;
        // A new account starts with FirstTime true and SubsRemainingDays at -1.
        FirstTime = true;
        LastLoginDate = new DateTime();
        SubsRemainingDays = -1;
    }

    public override string ToString()
    {
        // Names and values run together with no separators, for example
        // AccountID0UPID-1UCID-1TellNumber followed by the rest.
        return "AccountID"+AccountID+ "UPID" + UPID + "UCID" + UCID + "TellNumber" + TellNumber + "ChildName" + ChildName + "ChildFamilyName" + ChildFamilyName + "ChildGender" + ChildGender.ToString() + "BirthDate" + BirthDate + "Age" + Age + "Version" + Version + "SubVersion" + SubVersion + "FirstTime" + FirstTime.ToString()
            + "LastLoginDate" + LastLoginDate + "SubsRemainingDays" + SubsRemainingDays;
    }
}
