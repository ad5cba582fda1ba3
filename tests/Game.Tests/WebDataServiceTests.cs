/*
 * Calls WebDataService and DataService directly against Bank.Server, with no scene running. The
 * tests cover version and change-log queries, question download, and sign-in and sign-up with
 * activation codes the server records. They also cover report and answer-log posting, billing
 * results, and the fallback each call returns once the server is stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WebDataServiceTests
{
    /// <summary>
    /// The same server the scene tests use; stopping it requires restarting it in finally.
    /// </summary>
    static readonly GameServer.Server Server = Bank.Server;

    [Fact]
    public void StatusChangeLogAndQuestions()
    {
        Assert.Equal(2, WebDataService.GetSubVersion(0));
        Assert.Equal(1, WebDataService.GetServerVersion(0));
        var ids = WebDataService.GetChangeLog(0, 1);
        Assert.Equal(16, ids.Count);
        Assert.Equal(ids.Distinct(), ids);
        // From version 1, only ids 102 and 122 have changed.
        Assert.Equal(new[] { 102, 122 }, WebDataService.GetChangeLog(1, 1));
        var questions = WebDataService.GetQuestions(new List<int> { 102, 501 });
        // Id 102 comes back as 100A01 and id 501 as 500E01.
        Assert.Equal(new[] { "100A01", "500E01" }, questions.Select(q => q.OriginalID));
        Assert.Equal(5, questions[1].ZID);
        Assert.NotEmpty(QuestionBase.ParseResourcesSizeXML(questions[0].ResourcesSize));
    }

    [Fact]
    public void SignInSignUpAndActivation()
    {
        var known = WebDataService.ParentSignIn("09121234567");
        Assert.True(known.UPID > 0 && known.UCID > 0 && !known.FirstTime);
        Assert.False(WebDataService.ActivateUser(known.UPID, "00000"));
        // A wrong code is refused; LastCode reads the code the server issued for this number.
        Assert.True(WebDataService.ActivateUser(known.UPID, Server.LastCode("09121234567")));

        // A random number, most likely unknown to the server, so signing in first gives a UPID of
        // zero or less.
        var number = "0935" + new System.Random().Next(1000000, 9999999);
        Assert.True(WebDataService.ParentSignIn(number).UPID <= 0);
        var created = WebDataService.ParentSignUp("سارا", "", true, 0, new DateTime(2018, 3, 1), number);
        Assert.True(created.UPID > 0 && created.UCID > 0);
        Assert.True(WebDataService.ActivateUser(created.UPID, Server.LastCode(number)));
        Assert.False(WebDataService.ParentSignIn(number).UPID <= 0);
    }

    [Fact]
    public void ReportInfoAndAnswerLogsAreStored()
    {
        Assert.True(WebDataService.SendReportRequest(1, "مریم", "علی", "تهران", "a", "b", 0, 1, 2, 1360, 1358));
        Assert.Contains(Server.ReportRequests, r => r["NameMother"] == "مریم");

        var logs = new List<QuestionLogs> { new QuestionLogs { LogID = 41, QID = 102, OrginalQID = "100A01", Tries = 2, FinishedSuccessfully = 1 } };
        var saved = WebDataService.SendUserAnswerLog(logs, 1, 1);
        Assert.False(saved.HasError);
        // NotSaved is null when every log was kept; adding QID 99999, which the server does not
        // know, returns that log's id, 42.
        Assert.Null(saved.NotSaved);
        Assert.Contains(Server.AnswerLogs, l => l.LogID == 41 && l.TryNumber == 2);
        logs.Add(new QuestionLogs { LogID = 42, QID = 99999 });
        Assert.Equal(new[] { 42 }, WebDataService.SendUserAnswerLog(logs, 1, 1).NotSaved);
    }

    [Fact]
    public void BillingAnswersUnpaidThroughDataService()
    {
        var data = new DataService();
        Bank.Run(data.CheckUserSubscriptionStatus(1));
        Assert.Equal(0, data.UserSubscriptionResult.RemainingDay);
        Bank.Run(data.CheckCouponValidation("SPRING"));
        // The coupon is not valid, so no result is set and the purchases below come back unpaid.
        Assert.Null(data.CouponValidationResult);
        Bank.Run(data.PurchaseSubscribtion(1, ""));
        Assert.Equal("", data.PurchaseSubscribtionURL);
        Bank.Run(data.PurchaseSubscribtion(1, "SPRING"));
        Assert.Equal("BadCode", data.PurchaseSubscribtionURL);
        Bank.Run(data.PurchaseSubscribtionBazaar(1, "token", "YekSal"));
        Assert.False(data.PurchaseSubscribtionBazzar.BoolValue);
    }

    [Fact]
    public void UnreachableServerGivesTheFallbacks()
    {
        // While the server is stopped, each call returns 0, null or false instead of throwing.
        Server.Stop();
        try
        {
            Assert.Equal(0, WebDataService.GetSubVersion(0));
            Assert.Null(WebDataService.ParentSignIn("09121234567"));
            Assert.False(WebDataService.ActivateUser(1, "12345"));
            Assert.Null(WebDataService.GetQuestions(new List<int> { 102 }));
            Assert.Null(WebDataService.SendUserAnswerLog(new List<QuestionLogs>(), 1, 1));
            Assert.Equal(0, WebDataService.GetSubscribtionInfo(1, "t").RemainingDay);
        }
        finally { Server.Start(); }
    }

    [Fact]
    public void NetworkTimeKeepsTheLastGoodValueWithoutNetwork()
    {
        // The preset time stands for the last good value, which GetNistTime keeps when it gets no
        // network answer.
        var data = new DataService { GetNistTimeResult = new DateTime(2026, 1, 2) };
        Bank.Run(data.GetNistTime());
        Assert.Equal(new DateTime(2026, 1, 2), data.GetNistTimeResult);
    }
}
