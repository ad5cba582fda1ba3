/*
 * Wraps the game server's HTTP endpoints in blocking static calls and defines the JSON shapes sent
 * to and read from them. Each public method of WebDataService builds a query string or JSON body
 * from its arguments and sends it to the base held in serverAddress. It parses the reply with
 * Unity's JsonUtility into one of the data classes declared here, and sometimes maps that onto an
 * app type such as UserAccount or Question. serverAddress is the only shared state; every call
 * builds and disposes its own request objects and waits on `.Result` or `GetResponse`, so it
 * blocks the calling thread. Every public method except GetChangeLog catches its own exceptions,
 * logs them and returns a fallback such as 0, false, null, an empty string or a default object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Reply of the GetStatus endpoint. JsonUtility fills public fields whose names match the JSON keys
/// exactly. It cannot fill a DateTime, so the timestamp arrives as text in LastUpdateRaw and
/// FixTime copies it into LastUpdate.
/// </summary>
[Serializable]
public class StatusInfo
{
   public List<int> CounterZone;
   public int Version;
   public int SubVersion;
   public DateTime LastUpdate;
   public string LastUpdateRaw;
    public bool ForceUpdate;
    public bool HasError;

    /// <summary>
    /// Must run after deserialization and before LastUpdate is read. The raw text must match the
    /// pattern exactly, with a literal T and no fractional seconds or offset. Any other shape
    /// throws FormatException and a null value throws ArgumentNullException. Both callers here
    /// catch these exceptions and return 0.
    /// </summary>
    public void FixTime()
    {
        System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
        LastUpdate = DateTime.ParseExact(LastUpdateRaw, "yyyy-MM-ddTHH:mm:ss", provider);
    }
}

/// <summary>
/// Wire shape of one question as returned by GetQuestionsByLQID. GetQuestions maps it field by
/// field onto Question, so renaming a field here breaks that mapping and the JSON binding.
/// </summary>
[Serializable]
public class IQuestion
{
    public int QID;
    public string OrginalQID;
    public int Zone;
    public int District;
    public int Arrange;
    public int Type;
    public int Version;
    public string Context;
    public string ResSize;
}

/// <summary>
/// JsonUtility cannot parse a bare top-level JSON array, so question lists travel wrapped in an
/// object with a single List key.
/// </summary>
[Serializable]
public class ListIQuestion
{
    public List<IQuestion> List;
}

/// <summary>
/// Request body for GetQuestions, which serializes as an object whose List key holds the array of
/// ids.
/// </summary>
[Serializable]
public class ListQID
{
    public List<int> List;
}

/// <summary>
/// One page of the change log. GetChangeLog keeps requesting pages while hasNextPage is true and
/// collects QID from each page.
/// </summary>
[Serializable]
public class ChangedData
{
    public List<int> QID;
    public int CountChange;
    public bool hasNextPage;
    public bool hasError;
}

/// <summary>
/// Reply of SignOnTellNumber. ParentSignIn reads IsNew to pick between a full account and an
/// account holding only the two ids, and for a known user it uses ChildName[0].
/// </summary>
[Serializable]
public class UserSign
{
    public int UPID;
    public int UCID;
    public bool IsNew;
    public List<string> ChildName;
} 

/// <summary>
/// Reply of SyncAnswer; NotSaved carries the ids the server reports as not stored.
/// </summary>
[Serializable]
public class ResAns
{
    public bool HasError;
    public List<int> NotSaved;  
}

/// <summary>
/// One answer record as sent to SyncAnswer. The timing fields hold TimeSpan text and DateTime holds
/// a formatted timestamp; all of them are built in SendUserAnswerLog.
/// </summary>
[Serializable]
public class IAnswerChild
{
    public int LogID;
    public string OrginalQID;
    public int QID;
    public int TryNumber;
    public int FailNumber;
    public int WinNumber;
    public string ClickedObject;
    public string DateTime;
    public string AnsTiming;
    public string KeepAlive;
}

/// <summary>
/// Reply of SignUp, holding only the two ids that ParentSignUp copies into the new account.
/// </summary>
[Serializable]
public class UserInfo
{
    public int UPID;
    public int UCID;
}

/// <summary>
/// Request body for SyncAnswer: the answer records plus the two user ids they belong to.
/// </summary>
[Serializable]
public class Ans
{
    public List<IAnswerChild> LIAnswer;
    public int UPID;
    public int UCID;
}

/// <summary>
/// Reply of CheckSubscribe. GetSubscribtionInfo returns a fresh instance on failure (RemainingDay
/// 0, Status 0, Description null), so callers cannot tell that apart from a real zero reply.
/// </summary>
[Serializable]
public class UserSubscribeInfo
{
    public int RemainingDay;
    public int Status;
    public string Description;
} 

/// <summary>
/// Reply of IncreasedSubscribeBazar, deserialized as-is by PurchaseSubscribtionBazaar.
/// </summary>
public class BazaarPurchaseResult
{
    public bool BoolValue;
    public int ConsumptionState;
    public int PurchaseState;
    public string DeveloperPayload;
    public string PurchaseTime;
    public string Error;
    public string ErrorDescription;
    public string SaveToDBStatus;
}

/// <summary>
/// Reply of GetDiscountCode; percentage is read as an integer.
/// </summary>
public class DiscountCode
{
    public string Code;
    public int percentage;
    public string PackageName;
}
    

public static class WebDataService
{
    /// <summary>
    /// Base URI for every request. The environment variable wins when set, otherwise the built-in
    /// fallback is used.
    /// </summary>
    static string serverAddress = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://203.0.113.10:4433/";



    /// <summary>
    /// Returns SubVersion from the GetStatus reply. A non-success status, a network error, a parse
    /// error or a FixTime failure all yield 0, so callers treat 0 as "unknown".
    /// </summary>
    public static int GetSubVersion(int userID)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync("CleverKidMain/CleverKid/GetStatus?UID=" + userID).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    // FixTime runs before returning even though only SubVersion is used, so a
                    // malformed timestamp also makes this method return 0.
                    StatusInfo info = JsonUtility.FromJson<StatusInfo>(jsonstring);                    
                    info.FixTime();
                    return info.SubVersion;
                }
                else
                {
                    Debug.Log("GetSubVersion status code = false");
                    return 0;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return 0;
        }
    }

    /// <summary>
    /// Same GetStatus request as GetSubVersion but returns Version. It also yields 0 on any
    /// failure, including a bad timestamp in FixTime.
    /// </summary>
    public static int GetServerVersion(int userID)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync("CleverKidMain/CleverKid/GetStatus?UID=" + userID).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    StatusInfo info = JsonUtility.FromJson<StatusInfo>(jsonstring);
                    info.FixTime();
                    return info.Version;
                }
                else
                {
                    Debug.Log("GetSubVersion status code = false");
                    return 0;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return 0;
        }
    }

    

    /// <summary>
    /// Fetches one page of changed question ids for a client version, with pages numbered from 0.
    /// It returns null on a non-success status or any exception.
    /// </summary>
    private static ChangedData GetChangeLogPaging(int uid, int clientVersion, int page)
    {

        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The three values are appended unescaped; they are all integers, so no escaping
                // is needed.
                HttpResponseMessage response = client.GetAsync("CleverKidMain/CleverKid/GetChangeLog?UID=" + uid + "&ClientVersion=" + clientVersion + "&Page=" + page).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    return JsonUtility.FromJson<ChangedData>(jsonstring);
                }
                else
                {
                    Debug.Log("GetChangeLogPaging status code = false");
                    return null;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return null;
        }
}

    /// <summary>
    /// Collects the changed question ids across all pages, starting at page 0 and following
    /// hasNextPage. Note the argument order: the version comes first here but second in
    /// GetChangeLogPaging. This method has no try block, so exceptions raised while reading a page
    /// result reach the caller.
    /// </summary>
    public static List<int> GetChangeLog(int clientSubversion, int userID)
    {
        List<int> _qids = new List<int>();

        // The subversion is passed as the ClientVersion query value.
        ChangedData chdata = GetChangeLogPaging(userID, clientSubversion, 0);
        _qids.AddRange(chdata.QID);
        bool nextpage = chdata.hasNextPage;
        int pageindex = 1;
        while (nextpage)
        {
            chdata = GetChangeLogPaging(userID, clientSubversion, pageindex);
            _qids.AddRange(chdata.QID);
            nextpage = chdata.hasNextPage;
            pageindex++;
        }
        // Removes duplicates while keeping first-seen order. For example, pages [3,5] and [5,7]
        // give [3,5,7]. Contains scans the list, so the cost grows with the square of the id
        // count.
        List<int> noduplicate = new List<int>();
        foreach (int i in _qids)
        {
            if (!noduplicate.Contains(i))
                noduplicate.Add(i);
        }
        return noduplicate;
    }



    /// <summary>
    /// Asks the server how much subscription time this parent has left. The token is sent as a
    /// query value without escaping.
    /// </summary>
    public static UserSubscribeInfo GetSubscribtionInfo(int upid,string token)
    {

        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/CheckSubscribe?UPID=" + upid+"&Token="+token).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    return JsonUtility.FromJson<UserSubscribeInfo>(jsonstring);
                }
                else
                {
                    Debug.Log("Check subscribtion info got problem");
                    return new UserSubscribeInfo();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return new UserSubscribeInfo();
        }
    }


    /// <summary>
    /// Looks up a discount code. It returns null when the status is not successful, when the body
    /// is empty, or when anything throws, and only the exception message is logged.
    /// </summary>
    public static DiscountCode CheckCouponValidation(string coupon)
    {        
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/GetDiscountCode?Code=" + coupon).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    // An empty body means the server sent no code record, so null is returned
                    // instead of handing "" to the JSON parser.
                    if (jsonstring != "")
                    {
                        return JsonUtility.FromJson<DiscountCode>(jsonstring);
                    }
                    else
                    {
                        Debug.Log("Problem in CheckCoupon result!");
                        return null;
                    }

                }
                else
                {
                    Debug.Log("Problem in Connection!");
                    return null;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }
    
    /// <summary>
    /// Starts a one-product purchase and returns one of three results: a payment URL, "BadCode"
    /// when the server rejects the coupon, or "" when there is no URL or the request fails.
    /// </summary>
    public static string PurchaseSubscribtion(int upid, string token,string coupon)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Product is fixed to YekSal; the coupon and token go into the query unescaped.
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/IncreasedSubscribeZarinpal?UID=" + upid + "&Product=YekSal"+"&Token="+ token + "&Code="+coupon).Result;

                if (response.IsSuccessStatusCode)
                {
                    string URL = response.Content.ReadAsStringAsync().Result;
                    
                    if (URL != "")
                    {
                        // Sentinel replies are checked before any cleanup. NoCode and ForBazar
                        // both map to BadCode, and NoURL maps to the same empty string as a
                        // failure.
                        switch (URL)
                        {
                            case "NoCode":
                                return "BadCode";
                            case "ForBazar":
                                return "BadCode";
                            case "NoURL":
                                return "";
                        }
                        URL = URL.Replace("\\", "").Replace('"', ' ').Trim().TrimStart(new char[] { 'h', 't', 't', 'p', 's', ':', '/', '/' });
                        URL = "http://" + URL;
                    }
                    return URL;
                }
                else
                {
                    Debug.Log("Check subscribtion info got problem");
                    return "";
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return "";
        }

    }

    /// <summary>
    /// Records a Bazaar purchase and returns the server's result, or null on a non-success status
    /// or any exception.
    /// </summary>
    public static BazaarPurchaseResult PurchaseSubscribtionBazaar(int upid, string token, string packageName)
    {

        try
        {
           using (var client = new HttpClient())
            {
                
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // packageName from the caller is sent as the Product value, while the PackageName
                // query value is fixed to the app's own id.
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/IncreasedSubscribeBazar?UID=" + upid + "&Product=" + packageName + "&Token=" + token + "&PackageName=com.example.kidsapp").Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    return  JsonUtility.FromJson<BazaarPurchaseResult>(jsonstring);                 
                }
                else
                {
                    Debug.Log("Check bazaar subscribtion info got problem");
                    return null;
                }
            }
        
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return null;
        }
    }

    /// <summary>
    /// Registers a parent with one child and returns a local account marked FirstTime. age is not
    /// sent; it is stored only in the returned account.
    /// </summary>
    public static UserAccount ParentSignUp(string name, string family, bool gender, int age, DateTime birthdate, string tellnumber)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Names are URI-escaped. Gender is sent as True or False from bool.ToString, and
                // the birth date is sent as yyyy-MM-dd.
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/SignUp?TellNumber="+tellnumber+"&ChildName="+Uri.EscapeDataString(name)+"&ChildFamilyName="+Uri.EscapeDataString(family)+"&Gender="+ gender.ToString()+ "&Birthdate="+birthdate.ToString("yyyy-MM-dd")).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    UserInfo info = JsonUtility.FromJson<UserInfo>(jsonstring);
                    // Only the two ids come from the server; every other account field is copied
                    // from the arguments.
                    if (info != null)
                        return new UserAccount()
                    {
                        UPID = info.UPID,
                        UCID = info.UCID,
                        BirthDate = birthdate,
                        Age = age,
                        ChildFamilyName = family,
                        ChildGender = gender,
                        ChildName = name,
                        TellNumber = tellnumber,
                        FirstTime = true
                    };
                else return null;
                }
                else
                {

                    Debug.Log("ParentSignUp status code = false");
                    return null;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return null;
        }


    }


    /// <summary>
    /// Signs in by phone number. It returns a full account for a known user, an account holding
    /// only UPID and UCID when the server reports a new user, and null on failure.
    /// </summary>
    public static UserAccount ParentSignIn(string tellnumber)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/SignOnTellNumber?TellNumber=" + tellnumber).Result;

                if (response.IsSuccessStatusCode)
                {
                    string jsonstring = response.Content.ReadAsStringAsync().Result;
                    UserSign result = JsonUtility.FromJson<UserSign>(jsonstring);
                    // For a known user only the first child name is kept. An empty ChildName list
                    // throws here and the method returns null; the other profile fields get blanks
                    // or defaults.
                    if (!result.IsNew)
                        return new UserAccount()
                        {
                            UPID = result.UPID,
                            UCID = result.UCID,
                            ChildName = result.ChildName[0],
                            ChildFamilyName = "",
                            TellNumber = tellnumber,
                            BirthDate = new DateTime(),
                            ChildGender = false,
                            FirstTime = false
                        };
                    else
                    {
                        // A new user gets only the ids; the remaining fields keep UserAccount's
                        // defaults.
                        UserAccount acc = new UserAccount() { UPID = result.UPID, UCID = result.UCID };
                        Debug.Log("is new user, ToString : " + acc.ToString());
                        return acc;
                    }
                }
                else
                {
                    Debug.Log("ParentSignin status code = false");
                    return null;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return null;
        }
    }

    /// <summary>
    /// Downloads full question records for the given ids and converts them to Question objects. It
    /// returns null on any failure.
    /// </summary>
    public static List<Question> GetQuestions(List<int> qids)
    {
        try
        {
            using (var client = new HttpClient())
            {
                ListQID qid = new ListQID() { List = qids };
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(serverAddress + "/CleverKidMain/CleverKid/GetQuestionsByLQID"));
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                // JsonUtility turns the wrapper into an object holding the id array under List,
                // encoded as UTF-8.
                var jsData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(qid));

                var stream = httpWebRequest.GetRequestStream();
                stream.Write(jsData, 0, jsData.Length);
                stream.Close();
                // GetResponse throws WebException for an error status, so a server error reaches
                // the catch and the method returns null.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    var list = JsonUtility.FromJson<ListIQuestion>(result);
                    List<Question> qlist = new List<Question>();
                    // Type is cast directly to CleverKid.QuestionType, so the server's numbers
                    // must match that enum's values. Context is stored as XML and ResSize as
                    // ResourcesSize.
                    foreach (var q in list.List)
                        qlist.Add(new Question() { DID = q.District, ZID = q.Zone, QID = q.QID, OriginalID = q.OrginalQID, Arrange = q.Arrange, Type = (CleverKid.QuestionType)q.Type, Version = q.Version, XML = q.Context, ResourcesSize = q.ResSize });
                    return qlist;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("GetQuestions error" + ex.Message);
            return null;
        }
    }


    /// <summary>
    /// Sends an activation code and returns the server's boolean. The body must parse with
    /// Boolean.Parse, so any text other than true or false throws and the method returns false.
    /// </summary>
    public static bool  ActivateUser(int upid,string code)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync("CleverKidAccount/Account/ActiveUser?UPID=" +upid+"&Code="+code).Result;

                if (response.IsSuccessStatusCode)
                {
                    // Only the message is logged on failure, not the stack trace.
                    return Boolean.Parse(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    Debug.Log("ActivateUser status code = false");
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Uploads the parents' extra profile and report preferences and returns the server's boolean.
    /// A failed request, a non-boolean body or an invalid year all return false.
    /// </summary>
    public static bool SendReportRequest(int upid, string mothername, string fathername, string address, string mothereducation, string fathereducation, int reportmethod, int reportperiod, int reporttype, int motherbirthdate, int fatherbirthdate)
    {
        try
        {
            using (var client = new HttpClient())
            {
                // Birth years become the first day of that year in yyyy-MM-dd form. A year outside
                // 1 to 9999, such as 0, makes the DateTime constructor throw, so the call returns
                // false without sending anything. Text fields are URI-escaped, while the integers
                // are not.
                string request = "CleverKidAccount/Account/UpdateUserParentExtraInfo?UPID="+upid+"&NameMother="+ Uri.EscapeDataString(mothername) +"&NameFather="+ Uri.EscapeDataString(fathername) +"&AddressString="+ Uri.EscapeDataString(address)+ "&EducationMother="+ Uri.EscapeDataString(mothereducation) +"&EducationFather="+ Uri.EscapeDataString(fathereducation) +"&ReportingMethod="+ reportmethod +"&ReportingPeriod="+ reportperiod +"&ReportingType="+ reporttype + "&BirthDateMother=" + new DateTime(motherbirthdate, 1, 1).ToString("yyyy-MM-dd") + "&BirthDateFatehr=" + new DateTime(fatherbirthdate, 1, 1).ToString("yyyy-MM-dd");
                client.BaseAddress = new Uri(serverAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync(request).Result;
                if (response.IsSuccessStatusCode)
                {
                    return Boolean.Parse(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    Debug.Log("SendReportRequest status code = false");
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Converts local answer logs into IAnswerChild records, posts them with the user ids, and
    /// returns the server's report of which logs were saved. It returns null on any failure.
    /// </summary>
    public static ResAns SendUserAnswerLog(List<QuestionLogs> qlogs, int uPID, int uCID)
    {
        try
        {
            List<IAnswerChild> answers = new List<IAnswerChild>();
            foreach (var q in qlogs)
            {
                // A null choice is replaced with "" on the caller's own log object, so this call
                // changes the list it was given.
                q.ChoiceName = q.ChoiceName == null ? "" : q.ChoiceName;
                // TimeToAnswer and TimeToFirstInteract are read as minutes: 1.5 becomes 00:01:30
                // via TimeSpan.ToString. The date uses the same pattern that StatusInfo.FixTime
                // parses, and Fails, FinishedSuccessfully and ChoiceName fill FailNumber,
                // WinNumber and ClickedObject.
                answers.Add(new IAnswerChild() { LogID = q.LogID, QID=q.QID,TryNumber = q.Tries, AnsTiming = System.TimeSpan.FromMinutes(q.TimeToAnswer).ToString(), KeepAlive = System.TimeSpan.FromMinutes(q.TimeToFirstInteract).ToString(), DateTime = q.Date.ToString("yyyy-MM-ddTHH:mm:ss"),FailNumber = q.Fails,OrginalQID = q.OrginalQID, WinNumber = q.FinishedSuccessfully,ClickedObject=q.ChoiceName});
            }
            Ans ans = new Ans() { LIAnswer = answers, UCID = uCID, UPID = uPID };
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(serverAddress + "/CleverKidAnswer/Answer/SyncAnswer"));
            httpWebRequest.Accept = "application/json";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            var jsData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(ans));
            var stream = httpWebRequest.GetRequestStream();
            stream.Write(jsData, 0, jsData.Length);
            stream.Close();
            // An error status throws WebException here, so only a successful reply is parsed into
            // ResAns.
            var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                var result = streamReader.ReadToEnd();
                return JsonUtility.FromJson<ResAns>(result);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            return null;
        }
    }
}
