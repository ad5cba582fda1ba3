// Stand-in for the game's server: question bank, accounts with printed SMS codes, answer logs, report info, unpaid billing and resource files over HTTP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>One answer log as the client sends it (IAnswerChild), with the parent and child it came from.</summary>
    public class AnswerLog
    {
        public int UPID;
        public int UCID;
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

    public class Server
    {
        const int PageSize = 5;
        const string TypeLetters = "ABCDEFGHILMNOPQRZ"; // the client's QuestionType order; anything else is Unknown (17)
        static readonly string[] ResourceAttributes =
        {
            "QSoundID", "QTrueAnswerSoundID", "QWrongAnswerSoundID", "PictureID", "OnClickSound", "OnClickPicture",
            "OnSelectPicture", "TruePathPictureID", "OnFinishedPicture", "OnTruePointHitSound", "OnWrongPointHitSound",
            "OnPathFinishedSound", "OnTrueDragSound", "OnWrongDragSound", "ButtonPictureID"
        };

        class Question { public int QID, Zone, District, Arrange, Type, Version; public string OriginalID, Context, ResSize; }
        class Child { public int UCID; public string Name, FamilyName, Gender, Birthdate; }
        class Parent { public int UPID; public string TellNumber, Code; public List<Child> Children = new List<Child>(); }
#pragma warning disable CS0649 // filled by the JSON reader
        class AnsBody { public List<AnswerLog> LIAnswer; public int UPID; public int UCID; }
        class QidList { public List<int> List; }
#pragma warning restore CS0649

        readonly object gate = new object();
        readonly string resourcesDir;
        readonly Dictionary<int, Question> questions = new Dictionary<int, Question>();
        readonly List<int> changeLog = new List<int>(); // QIDs of each change, oldest first
        readonly List<int> changeVersions = new List<int>(); // version of each change
        readonly string lastUpdate;
        readonly List<Parent> parents = new List<Parent>();
        readonly List<AnswerLog> answerLogs = new List<AnswerLog>();
        readonly List<Dictionary<string, string>> reportRequests = new List<Dictionary<string, string>>();
        readonly Random random = new Random();
        readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        HttpListener listener;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>The Version that GetStatus reports (the client shows the force-update popup when it is newer than its own).</summary>
        public int AppVersion { get; set; } = 1;
        /// <summary>Billing answers: RemainingDay of CheckSubscribe, the Zarinpal payment link (null = "NoURL"), discount codes with their percentage.</summary>
        public int SubscriptionDays { get; set; }
        public string PaymentUrl { get; set; }
        public Dictionary<string, int> DiscountCodes { get; } = new Dictionary<string, int>();
        /// <summary>Where requests and SMS codes are printed; set to TextWriter.Null to silence.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        public List<AnswerLog> AnswerLogs { get { lock (gate) return new List<AnswerLog>(answerLogs); } }
        /// <summary>Query parameters of each UpdateUserParentExtraInfo call.</summary>
        public List<Dictionary<string, string>> ReportRequests { get { lock (gate) return new List<Dictionary<string, string>>(reportRequests); } }

        public Server(string dataDir, int port)
        {
            Port = port;
            resourcesDir = Path.GetFullPath(Path.Combine(dataDir, "resources"));

            var bank = XDocument.Load(Path.Combine(dataDir, "questions.xml")).Root;
            lastUpdate = (string)bank.Attribute("LastUpdate");
            foreach (var change in bank.Element("ChangeLog").Elements("Change"))
                foreach (var qid in ((string)change.Attribute("QIDs")).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                {
                    changeLog.Add(int.Parse(qid));
                    changeVersions.Add((int)change.Attribute("Version"));
                }
            foreach (var q in bank.Elements("Q"))
            {
                var xml = q.Element("Question");
                var question = new Question
                {
                    QID = (int)q.Attribute("QID"), Zone = (int)q.Attribute("Zone"), District = (int)q.Attribute("District"),
                    Arrange = (int)q.Attribute("Arrange"), OriginalID = (string)xml.Attribute("QID"),
                    Type = TypeIndex((string)xml.Attribute("QType")),
                    Context = xml.ToString(), ResSize = ResourcesSize(xml)
                };
                var versions = changeVersions.Where((v, i) => changeLog[i] == question.QID).ToList();
                if (versions.Count == 0) throw new InvalidDataException("question " + question.QID + " is in no change");
                question.Version = versions.Max();
                questions.Add(question.QID, question);
            }
            foreach (var qid in changeLog)
                if (!questions.ContainsKey(qid)) throw new InvalidDataException("change names unknown question " + qid);

            var accounts = Path.Combine(dataDir, "accounts.xml");
            if (File.Exists(accounts))
                foreach (var p in XDocument.Load(accounts).Root.Elements("Parent"))
                    parents.Add(new Parent
                    {
                        UPID = (int)p.Attribute("UPID"), TellNumber = (string)p.Attribute("TellNumber"),
                        Children = p.Elements("Child").Select(c => new Child
                        {
                            UCID = (int)c.Attribute("UCID"), Name = (string)c.Attribute("Name"), FamilyName = (string)c.Attribute("FamilyName"),
                            Gender = (string)c.Attribute("Gender"), Birthdate = (string)c.Attribute("Birthdate")
                        }).ToList()
                    });
        }

        /// <summary>The last SMS code issued to the parent with this number, or null.</summary>
        public string LastCode(string tellNumber)
        {
            lock (gate) return parents.FirstOrDefault(p => p.TellNumber == tellNumber)?.Code;
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; } // stopped
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        void Serve(HttpListenerContext context)
        {
            int status = 200;
            string contentType = "application/json; charset=utf-8";
            byte[] body;
            string path = "";
            try
            {
                string raw = context.Request.RawUrl;
                int mark = raw.IndexOf('?');
                path = Uri.UnescapeDataString((mark < 0 ? raw : raw.Substring(0, mark)).TrimStart('/'));
                var query = ParseQuery(mark < 0 ? "" : raw.Substring(mark + 1));
                string requestBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();

                if (path.StartsWith("CleverKidResources/", StringComparison.Ordinal))
                {
                    string file = Path.GetFullPath(Path.Combine(resourcesDir, path.Substring("CleverKidResources/".Length)));
                    if (file.StartsWith(resourcesDir + Path.DirectorySeparatorChar) && File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                        contentType = file.EndsWith(".png") ? "image/png" : file.EndsWith(".ogg") ? "audio/ogg" : "application/octet-stream";
                    }
                    else { status = 404; body = new byte[0]; }
                }
                else
                {
                    string text;
                    lock (gate) text = Answer(context.Request.HttpMethod, path, query, requestBody, ref contentType);
                    if (text == null) { status = 404; text = ""; }
                    body = Encoding.UTF8.GetBytes(text);
                }
            }
            catch (Exception ex)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(ex.Message);
                contentType = "text/plain; charset=utf-8";
            }
            lock (gate) Log.WriteLine(context.Request.HttpMethod + " /" + path + " -> " + status);
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { } // the client went away
        }

        /// <summary>The answer to one API call, or null for an unknown path. Called under the lock.</summary>
        string Answer(string method, string path, Dictionary<string, string> q, string body, ref string contentType)
        {
            string Arg(string name) => q.TryGetValue(name, out var v) ? v : "";
            int IntArg(string name) => int.TryParse(Arg(name), out var v) ? v : 0;
            const string plain = "text/plain; charset=utf-8";

            switch (method + " " + path)
            {
                case "GET CleverKidMain/CleverKid/GetStatus":
                    return Json(new
                    {
                        CounterZone = Enumerable.Range(0, 7).Select(z => questions.Values.Count(x => x.Zone == z)).ToList(),
                        Version = AppVersion,
                        SubVersion = questions.Values.Max(x => x.Version),
                        LastUpdateRaw = lastUpdate,
                        ForceUpdate = false,
                        HasError = false
                    });

                case "GET CleverKidMain/CleverKid/GetChangeLog":
                    {
                        int clientVersion = IntArg("ClientVersion"), page = IntArg("Page");
                        var newer = changeLog.Where((qid, i) => changeVersions[i] > clientVersion).ToList();
                        return Json(new
                        {
                            QID = newer.Skip(page * PageSize).Take(PageSize).ToList(),
                            CountChange = newer.Count,
                            hasNextPage = (page + 1) * PageSize < newer.Count,
                            hasError = false
                        });
                    }

                case "POST CleverKidMain/CleverKid/GetQuestionsByLQID":
                    {
                        var ids = JsonConvert.DeserializeObject<QidList>(body, jsonSettings)?.List ?? new List<int>();
                        var list = ids.Where(questions.ContainsKey).Select(id => questions[id]).Select(x => new
                        {
                            x.QID, OrginalQID = x.OriginalID, x.Zone, x.District, x.Arrange, x.Type, x.Version, x.Context, x.ResSize
                        }).ToList();
                        return Json(new { List = list });
                    }

                case "GET CleverKidAccount/Account/SignOnTellNumber":
                    {
                        var parent = parents.FirstOrDefault(p => p.TellNumber == Arg("TellNumber"));
                        if (parent == null)
                            return Json(new { UPID = 0, UCID = 0, IsNew = true, ChildName = new List<string>() });
                        SendCode(parent);
                        return Json(new
                        {
                            parent.UPID,
                            UCID = parent.Children.Count > 0 ? parent.Children[0].UCID : 0,
                            IsNew = false,
                            ChildName = parent.Children.Select(c => c.Name).ToList()
                        });
                    }

                case "GET CleverKidAccount/Account/SignUp":
                    {
                        var parent = parents.FirstOrDefault(p => p.TellNumber == Arg("TellNumber"));
                        if (parent == null)
                        {
                            parent = new Parent { UPID = parents.Select(p => p.UPID).DefaultIfEmpty(0).Max() + 1, TellNumber = Arg("TellNumber") };
                            parents.Add(parent);
                        }
                        var child = new Child
                        {
                            UCID = parents.SelectMany(p => p.Children).Select(c => c.UCID).DefaultIfEmpty(0).Max() + 1,
                            Name = Arg("ChildName"), FamilyName = Arg("ChildFamilyName"), Gender = Arg("Gender"), Birthdate = Arg("Birthdate")
                        };
                        parent.Children.Add(child);
                        SendCode(parent);
                        return Json(new { parent.UPID, child.UCID });
                    }

                case "GET CleverKidAccount/Account/ActiveUser":
                    {
                        var parent = parents.FirstOrDefault(p => p.UPID == IntArg("UPID"));
                        contentType = plain;
                        return parent != null && parent.Code != null && parent.Code == Arg("Code") ? "true" : "false";
                    }

                case "GET CleverKidAccount/Account/UpdateUserParentExtraInfo":
                    reportRequests.Add(q);
                    contentType = plain;
                    return "true";

                case "POST CleverKidAnswer/Answer/SyncAnswer":
                    {
                        AnsBody ans;
                        try { ans = JsonConvert.DeserializeObject<AnsBody>(body, jsonSettings); }
                        catch (JsonException) { ans = null; }
                        if (ans == null || ans.LIAnswer == null)
                            return Json(new { HasError = true });
                        var notSaved = new List<int>();
                        foreach (var log in ans.LIAnswer)
                        {
                            if (log == null) continue;
                            if (!questions.ContainsKey(log.QID)) { notSaved.Add(log.LogID); continue; }
                            log.UPID = ans.UPID;
                            log.UCID = ans.UCID;
                            answerLogs.Add(log);
                        }
                        return notSaved.Count == 0 ? Json(new { HasError = false }) : Json(new { HasError = false, NotSaved = notSaved });
                    }

                case "GET CleverKidAccount/Account/CheckSubscribe":
                    return Json(new
                    {
                        RemainingDay = SubscriptionDays,
                        Status = SubscriptionDays > 0 ? 1 : 0,
                        Description = SubscriptionDays > 0 ? "subscribed" : "no subscription"
                    });

                case "GET CleverKidAccount/Account/GetDiscountCode":
                    return DiscountCodes.TryGetValue(Arg("Code"), out var percentage)
                        ? Json(new { Code = Arg("Code"), percentage, PackageName = "YekSal" })
                        : "";

                case "GET CleverKidAccount/Account/IncreasedSubscribeZarinpal":
                    contentType = plain;
                    if (Arg("Code") != "" && !DiscountCodes.ContainsKey(Arg("Code"))) return "NoCode";
                    return string.IsNullOrEmpty(PaymentUrl) ? "NoURL" : PaymentUrl;

                case "GET CleverKidAccount/Account/IncreasedSubscribeBazar":
                    return Json(new
                    {
                        BoolValue = false, ConsumptionState = 0, PurchaseState = 0, DeveloperPayload = "", PurchaseTime = "",
                        Error = "NotPurchased", ErrorDescription = "the billing stand-in sells nothing", SaveToDBStatus = ""
                    });
            }
            return null;
        }

        void SendCode(Parent parent)
        {
            parent.Code = random.Next(10000, 100000).ToString(CultureInfo.InvariantCulture);
            Log.WriteLine("SMS to " + parent.TellNumber + ": " + parent.Code);
        }

        /// <summary>The client's QuestionType value of a QType letter: TypeA=0 ... TypeZ=16, Unknown=17.</summary>
        static int TypeIndex(string letter) =>
            letter != null && letter.Length == 1 && TypeLetters.IndexOf(letter[0]) >= 0 ? TypeLetters.IndexOf(letter[0]) : TypeLetters.Length;

        static string Json(object value) => JsonConvert.SerializeObject(value);

        static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                result[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }

        /// <summary>&lt;ResourcesSize&gt; listing every non-empty picture and voice name of the question, sized from its file.</summary>
        string ResourcesSize(XElement question)
        {
            var names = question.DescendantsAndSelf().Attributes().Where(a => ResourceAttributes.Contains(a.Name.LocalName))
                .Select(a => a.Value).Where(v => v != "").Distinct();
            var sizes = new XElement("ResourcesSize");
            foreach (var name in names)
            {
                string file = Path.Combine(resourcesDir, ResourcePath(name));
                if (!File.Exists(file)) throw new FileNotFoundException("resource " + name + " of question " + (string)question.Attribute("QID") + " is missing", file);
                sizes.Add(new XElement("File", new XAttribute("name", name), new XAttribute("size", new FileInfo(file).Length)));
            }
            return sizes.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The file of a resource name under resources/, as the client's LocalDataService.GetFolderPath lays it out.</summary>
        static string ResourcePath(string name)
        {
            if (name.Length < 2 || (name[1] != 'V' && name[1] != 'S' && name[1] != 'P'))
                throw new InvalidDataException("not a picture or voice name: " + name);
            string ext = name[1] == 'P' ? ".png" : ".ogg";
            string folder = "";
            if (name[0] == 'G')
            {
                if (name[1] == 'V' && name.Length == 6 && (name[2] == 'T' || name[2] == 'F')) folder = "G/V/" + name[2] + "/";
                else if (name[1] == 'P' && name.Length == 8) folder = "G/P/" + name.Substring(2, 2) + "/";
                else if (name[1] == 'S' && name.Length == 7) folder = "G/S/" + name.Substring(2, 2) + "/";
            }
            else if (name[0] == 'U')
            {
                if (name[1] == 'V' && name.Length == 13) folder = "U/V/" + name.Substring(2, 8) + "/";
                else if (name[1] == 'P' && name.Length == 12) folder = "U/P/";
            }
            return folder + name + ext;
        }
    }
}
