/*
 * Connects Unity scene code to local storage and to web calls. Most public coroutines follow one
 * pattern: they run a single blocking LocalDataService or WebDataService call on a thread-pool
 * worker through an async delegate, copy its return value into a matching public ...Result field
 * from the completion callback, and yield with WaitWhile until a local flag clears. A caller
 * therefore yields on the coroutine and reads the field afterwards. District resource downloads
 * work differently: they use a static queue whose head is the download in progress, an
 * IsDownloading flag guarded by the queue's lock, and a worker that dequeues its own item and
 * starts the next one when it finishes. Question loading reads rows on a worker, then hands off
 * through Dispatcher to a main-thread coroutine that builds sprites and audio clips.
 */
using CleverKid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Timers;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using System.Security.Cryptography;

public class DataService : MonoBehaviour
{
    /// <summary>
    /// Written only by CheckForceUpdate; it becomes false when the server query fails, so a failed
    /// check never forces an update.
    /// </summary>
    public bool ForceUpdate;
    public List<QuestionBase> GetQuestionsByDistrictResult;
    public List<DistrictState> GetDistrictsResult;
    public DistrictState GetDistrictResult;
    /// <summary>
    /// Static, so every DataService instance shares it. The head item is the download currently
    /// running: StartNextDownload only peeks, and the worker dequeues its own item when it ends.
    /// </summary>
    public static Queue<DownloadDistrict> downloadQueue = new Queue<DownloadDistrict>();
    public bool SyncUserSubVersionResult;
    public List<Zone> GetLevelsDataResult;
    /// <summary>
    /// Read and written under lock(downloadQueue) in StartNextDownload and at both exits of
    /// _getDistrictResources; true from the moment a worker is started until that worker dequeues.
    /// </summary>
    bool IsDownloading = false;
    public bool CheckDistrictDownloadedResult;
    public bool CheckQuestionTableResult;
    public int GetLogsCountResult;
    /// <summary>
    /// Private, unlike the other result fields, so callers of SendLogsToServer cannot read the
    /// outcome through this class.
    /// </summary>
    bool SendLogsToServerResult;
    public List<UserAccount> GetUserAccountsResult;
    public UserAccount SignInResult;
    public UserAccount GetSignUpResult;
    public DateTime GetNistTimeResult;
    public bool ActivateUserResult;
    public bool SendReportRequestResult;
    public UserSubscribeInfo UserSubscriptionResult;
    public DiscountCode CouponValidationResult;
    public string PurchaseSubscribtionURL;
    public BazaarPurchaseResult PurchaseSubscribtionBazzar;

    /// <summary>
    /// One queued request: zone and district ids plus the callback that receives progress reports;
    /// the callback is invoked from the download worker thread, not the main thread.
    /// </summary>
    public struct DownloadDistrict
    {
        public int zid;
        public int did;
        public ShowDowloadingProgressFunc progressFunction;
    }

    /// <summary>
    /// Returns object so one delegate type can carry bool, int, DateTime, lists and null; each
    /// completion callback unboxes or casts the value from EndInvoke.
    /// </summary>
    delegate object func();

    /// <summary>
    /// Registers this instance in Shared.DataService and initialises local storage before any
    /// coroutine here can touch it; DontDestroyOnLoad keeps the object and its queue alive across
    /// scene loads.
    /// </summary>
    void Awake()
    {
        Shared.DataService = this;
        LocalDataService.Initial();
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Compares the client build number with the server's, which is queried with the stored user's
    /// SubVersion; for example, client 12 against server 13 sets ForceUpdate to true.
    /// </summary>
    public IEnumerator CheckForceUpdate(int currentVersion)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            try
            {
                // GetUser()[0] throws when no local user exists; the catch below turns that, and
                // any web failure, into false.
                var serverVersion = WebDataService.GetServerVersion(LocalDataService.GetUser()[0].SubVersion);
                Debug.Log("Server version : " + serverVersion + ", Client Version : " + currentVersion);
                if (currentVersion < serverVersion)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Debug.LogError("Handled Error: " + ex);
                return false;
            }
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            ForceUpdate = (bool)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        // The flag is cleared on the worker thread, and WaitWhile re-checks it once per frame on
        // the main thread.
        yield return new WaitWhile(() => waiting);
    }

    /// <summary>
    /// Runs as a coroutine on the main thread because it creates Unity Sprite and AudioClip
    /// objects. For each question it replaces placeholder dictionary values with assets loaded from
    /// disk, then calls finalize.
    /// </summary>
    private IEnumerator _getQuesitonsByDistrictLoadResources()
    {
        for (int i = 0; i < GetQuestionsByDistrictResult.Count; i++)
        {
            // The keys are copied first because assigning Pictures[resource] while enumerating the
            // dictionary's own Keys would invalidate the enumerator.
            var pictureKeys = new List<string>(GetQuestionsByDistrictResult[i].Pictures.Keys);
            foreach (var resource in pictureKeys)
            {
                // Yields one frame per picture key, which spreads the work over frames; the voice
                // loop below has no such yield.
                yield return null;
                if (LocalDataService.IsSpriteName(resource))
                {
                    // A file is loaded only when IsFileExist accepts it against the size recorded
                    // in FileSizes; a key missing from FileSizes throws here, and nothing in this
                    // coroutine catches that.
                    if (LocalDataService.IsFileExist(resource, GetQuestionsByDistrictResult[i].FileSizes[resource]))
                    {
                        using (var www = new WWW("file:///" + LocalDataService.GetFilePath(resource)))
                        {
                            yield return www;
                            try
                            {
                                // The sprite spans the whole texture with its pivot at the
                                // bottom-left corner (0,0); a failed decode is logged and the old
                                // dictionary value is kept.
                                var sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                                GetQuestionsByDistrictResult[i].Pictures[resource] = sprite;
                            }
                            catch (Exception)
                            {
                                Debug.Log("load sprite error: " + resource);
                            }
                        }
                    }
                    else
                    {
                        // Missing files are only noted in the question's info text; the question
                        // keeps its placeholder for that key.
                        GetQuestionsByDistrictResult[i].info += resource + " nist\n";
                    }
                }
            }
            var voiceKeys = new List<string>(GetQuestionsByDistrictResult[i].Voices.Keys);
            foreach (var resource in voiceKeys)
            {
                if (LocalDataService.IsVoiceName(resource))
                {
                    if (LocalDataService.IsFileExist(resource, GetQuestionsByDistrictResult[i].FileSizes[resource]))
                    {
                        using (var www = new WWW("file:///" + LocalDataService.GetFilePath(resource)))
                        {
                            yield return www;
                            try
                            {
                                var audioClip = www.GetAudioClipCompressed();
                                GetQuestionsByDistrictResult[i].Voices[resource] = audioClip;
                            }
                            catch (Exception)
                            {
                                Debug.Log("load voice error: " + resource);
                            }
                        }
                    }
                    else
                    {
                        GetQuestionsByDistrictResult[i].info += resource + " nist\n";
                    }
                }
            }
            // Called once per question, after both its pictures and its voices have been
            // processed.
            GetQuestionsByDistrictResult[i].finalize();
        }
        // Clearing this releases the WaitWhile in GetQuesitonsByDistrict.
        WaitForLoadResources = false;
    }

    bool WaitForLoadResources = true;
    /// <summary>
    /// Fills GetQuestionsByDistrictResult for one district and completes only after both the
    /// database read and the asset loading pass have finished.
    /// </summary>
    public IEnumerator GetQuesitonsByDistrict(int zid, int did)
    {
        bool waiting = true;
        new func(delegate
        {
            // Reset on the worker, but the field already starts true, so the WaitWhile below
            // cannot pass before the worker has run.
            WaitForLoadResources = true;
            GetQuestionsByDistrictResult = new List<QuestionBase>();
            // A question that fails to read, or a failed query, is logged and the questions read
            // so far still go to the resource pass, which clears WaitForLoadResources.
            try
            {
                var qtable = LocalDataService.DBGetQuestionsByDistrict(zid, did);
                // Questions are ordered by Arrange, so list position matches play order whatever
                // order the database returns.
                qtable = qtable.OrderBy(x => x.Arrange).ToList();
                for (int i = 0; i < qtable.Count; i++)
                {
                    var question = QuestionBase.ParseXML(qtable[i].XML);
                    question.QID = qtable[i].QID;
                    question.FileSizes = QuestionBase.ParseResourcesSizeXML(qtable[i].ResourcesSize);
                    question.info = "";
                    // info starts with the question's OriginalID; the resource pass appends a line
                    // for each file it cannot find.
                    question.info += qtable[i].OriginalID + "\n";
                    var t = new List<string>();
                    t.AddRange(question.Pictures.Keys);
                    t.AddRange(question.Voices.Keys);
                    // Empty keys are dropped, so the existence check below skips entries with no
                    // file name.
                    t.RemoveAll(x => x == "");
                    try
                    {
                        for (int j = 0; j < t.Count; j++)
                        {
                            // Only logs missing files; a key absent from FileSizes throws, the
                            // inner catch logs the QID, and the question is still added.
                            if (!LocalDataService.IsFileExist(t[j], question.FileSizes[t[j]]))
                            {
                                Debug.LogError(t[j] + " does not exist!");
                            }
                        }
                    }
                    catch (Exception ex) { Debug.Log("QID: " + question.QID + "   " + ex.Message); }

                    GetQuestionsByDistrictResult.Add(question);
                }
            }
            catch (Exception ex) { Debug.LogError("Handled Error: " + ex); }

            // StartCoroutine must run on the Unity main thread, so the call is queued through
            // Dispatcher instead of being made from this worker.
            Dispatcher.Instance.Invoke(() => StartCoroutine(_getQuesitonsByDistrictLoadResources()));
            return null;
        }).BeginInvoke(delegate { waiting = false; }, null);
        // Both conditions are needed: waiting clears when the worker returns, while
        // WaitForLoadResources clears only when the main-thread asset pass has finished.
        yield return new WaitWhile(() => waiting || WaitForLoadResources);
    }

    /// <summary>
    /// Synchronous; it runs the database queries on the calling thread and returns one state per
    /// district, in list order.
    /// </summary>
    public List<DistrictState> GetDistricts(int zid)
    {
        var currentPos = LocalDataService.DBGetCurrentDistrictPosition(zid);
        var result = new List<DistrictState>();
        var districts = LocalDataService.DBGetDistricts(zid);
        // For zone 4 only, two entries with DIDs 18 and 19 are appended with IsDownloaded false
        // and a progress list of {-1}, and the list is then re-sorted by DID.
        if (zid == 4)
        {
            for (int i = 18; i <= 19; i++)
            {
                var q = new List<int>() { -1 }.ToList();
                districts.Add(new DistrictProgress(4, i, false, q));
            }
            districts = districts.OrderBy(x => x.DID).ToList();
        }
        for (int i = 0; i < districts.Count; i++)
        {
            var state = new DistrictState();
            // This tests list positions 18 and 19, not DIDs. Those positions get NotPass and
            // NotDownloaded without a state query; every other position asks the database using
            // the zone's current position.
            if (zid == 4 && i >= 18 && i <= 19)
            {
                state.passState = PassState.NotPass;
                state.downloadState = DownloadState.NotDownloaded;
            }
            else
            {
                state.passState = LocalDataService.DBGetDistrictState(zid, districts[i].DID, currentPos);
                state.downloadState = districts[i].IsDownloaded ? DownloadState.Downloaded : DownloadState.NotDownloaded;
            }
            result.Add(state);
        }
        GetDistrictsResult = result;
        return result;
    }

    /// <summary>
    /// Single-district version of GetDistricts, with no zone-4 additions; it is synchronous and
    /// also stores its result in GetDistrictResult.
    /// </summary>
    public DistrictState GetDistrict(int zid, int did)
    {
        var currentPos = LocalDataService.DBGetCurrentDistrictPosition(zid);
        var result = new DistrictState();
        var district = LocalDataService.DBGetDistrict(zid, did);
        result.passState = LocalDataService.DBGetDistrictState(zid, did, currentPos);
        result.downloadState = district.IsDownloaded ? DownloadState.Downloaded : DownloadState.NotDownloaded;
        GetDistrictResult = result;
        return result;
    }

    /// <summary>
    /// Applies server question changes when the server's SubVersion is newer than the stored
    /// user's. It then saves the new SubVersion and rebuilds district states; failures are logged
    /// and the stored SubVersion stays as it was.
    /// </summary>
    public IEnumerator UpdateQuestions()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            try
            {
                var userAccounts = LocalDataService.GetUser();
                var serverSubVersion = WebDataService.GetSubVersion(userAccounts[0].SubVersion);
                Debug.Log("Server SubVersion: " + serverSubVersion + "  User Subversion: " + userAccounts[0].SubVersion);
                if (serverSubVersion > userAccounts[0].SubVersion)
                {
                    // The change log is requested from the user's current SubVersion, so only
                    // changes after it are fetched.
                    var changeLog = WebDataService.GetChangeLog(userAccounts[0].SubVersion, userAccounts[0].UCID);
                    var updates = WebDataService.GetQuestions(changeLog);
                    // Sorting by ZID, DID, then Arrange makes the renumbering below deterministic.
                    // For example, two matching zone-5 rows are visited in that order and become
                    // zone 4, DIDs 9 and 10.
                    updates = updates.OrderBy(x => x.ZID).ThenBy(x => x.DID).ThenBy(x => x.Arrange).ToList();
                    int nextDid = 9;
                    for (int i = 0; i < updates.Count; i++)
                    {
                        // Only zone-5 rows whose OriginalID contains digits, a capital E, and
                        // digits are moved; each match takes the next DID, starting at 9.
                        if (Regex.IsMatch( updates[i].OriginalID , @"[0-9]+E[0-9]+")  && updates[i].ZID == 5)
                        {
                            updates[i].DID = nextDid;
                            updates[i].ZID = 4;
                            nextDid++;
                        }
                    }
                    LocalDataService.DBAddQuestions(updates);
                    // The SubVersion is saved only after DBAddQuestions returns; if the insert
                    // throws, the same range is requested again on the next run.
                    userAccounts[0].SubVersion = serverSubVersion;
                    Shared.TempSubversion = serverSubVersion;
                    LocalDataService.AddUser(userAccounts[0]);
                    // District states are rebuilt because the inserted questions can change which
                    // districts exist and their progress.
                    LocalDataService.DBInitialDistrictStates();
                    LocalDataService.InitialDistrictState();
                    Debug.Log("QuestionsUpdated");
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("Handled Error: " + ex);
                return false;
            }
        });
        // The returned bool is discarded; callers only learn that the coroutine has finished.
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    /// <summary>
    /// Synchronous. It copies Shared.TempSubversion into the stored user and reports the outcome
    /// through SyncUserSubVersionResult; any exception, including a missing user, yields false.
    /// </summary>
    public void SyncUserSubVersion()
    {
        try
        {
            var userAccounts = LocalDataService.GetUser();
            userAccounts[0].SubVersion = Shared.TempSubversion;
            LocalDataService.AddUser(userAccounts[0]);
            Debug.Log("User Account subversion synced");
            SyncUserSubVersionResult = true;
        }
        catch (Exception ex)
        {
            Debug.LogError("Handled Error: " + ex);
            SyncUserSubVersionResult = false;
        }
    }

    /// <summary>
    /// Has no try/catch: an exception from the query is rethrown by EndInvoke inside the callback.
    /// </summary>
    public IEnumerator GetLevelsData()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return LocalDataService.DBGetLevelsData();
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            GetLevelsDataResult = (List<Zone>)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    delegate void _getDistrictResourcesDelegate(DownloadDistrict download);
    /// <summary>
    /// Runs on a worker thread for the item at the head of downloadQueue. It downloads every file
    /// the district's questions reference that is not already present at its recorded size, reports
    /// progress, and on success or failure releases the queue and starts the next download.
    /// </summary>
    void _getDistrictResources(DownloadDistrict download)
    {
        IsDownloading = true;
        var questions = LocalDataService.DBGetQuestionsByDistrict(download.zid, download.did);
        Dictionary<string, long> resources = new Dictionary<string, long>();
        for (int i = 0; i < questions.Count; i++)
        {
            // Files shared by several questions are counted once; the first recorded size for a
            // key wins.
            var fileSizes = QuestionBase.ParseResourcesSizeXML(questions[i].ResourcesSize);
            for (int j = 0; j < fileSizes.Count; j++)
            {
                if (!resources.ContainsKey(fileSizes.ElementAt(j).Key))
                {
                    resources.Add(fileSizes.ElementAt(j).Key, fileSizes.ElementAt(j).Value);
                }
            }
        }
        var downloadedBytes = 0L;
        // totalBytes covers every referenced file, including files already on disk;
        // downloadedBytes grows only by files fetched in this run.
        var totalBytes = 0L;
        for (int i = 0; i < resources.Count; i++)
        {
            totalBytes += resources.ElementAt(i).Value;
        }
        for (int i = 0; i < resources.Count; i++)
        {
            if (!LocalDataService.IsFileExist(resources.ElementAt(i).Key, resources.ElementAt(i).Value))
            {
                // Up to three attempts per file. A thrown exception moves on to the next attempt,
                // and an attempt counts as successful only if the file then exists at its recorded
                // size.
                for (int n = 0; n < 3; n++)
                {
                    try
                    {
                        DownloadManager.DownloadFile(resources.ElementAt(i).Key);
                        long d;
                        // GetActiveDownload is polled every 100 ms, and each poll reports bytes
                        // done as this file's progress plus the sizes of files already finished.
                        // For example, 300 bytes into the second file, after a 1000-byte first
                        // file, reports 1300.
                        while (DownloadManager.GetActiveDownload(out d))
                        {
                            download.progressFunction(download.zid, download.did, "Downloading", i, (int)(d + downloadedBytes), (int)totalBytes, resources.Count);
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (LocalDataService.IsFileExist(resources.ElementAt(i).Key, resources.ElementAt(i).Value))
                    {
                        break;
                    }
                }
                // After three failed attempts the whole district is abandoned: the queue is
                // released, the next download starts, progress is recorded, and the callback
                // receives "Error" with full totals.
                if (!LocalDataService.IsFileExist(resources.ElementAt(i).Key, resources.ElementAt(i).Value))
                {
                    // Dequeue removes this item, which is still the head because StartNextDownload
                    // never removed it; the flag is cleared under the same lock so a waiting call
                    // can start the next item.
                    lock (downloadQueue)
                    {
                        IsDownloading = false;
                        downloadQueue.Dequeue();
                    }
                    StartNextDownload();
                    LocalDataService.DBUpdateProgress(download.zid, download.did);
                    download.progressFunction(download.zid, download.did, "Error", resources.Count, (int)totalBytes, (int)totalBytes, resources.Count);
                    return;
                }
                downloadedBytes += resources.ElementAt(i).Value;
            }
        }
        // On success, "Download Finished" is reported before the queue is released and before
        // DBUpdateProgress runs.
        download.progressFunction(download.zid, download.did, "Download Finished", resources.Count, (int)totalBytes, (int)totalBytes, resources.Count);
        lock (downloadQueue)
        {
            IsDownloading = false;
            downloadQueue.Dequeue();
        }
        LocalDataService.DBUpdateProgress(download.zid, download.did);
        StartNextDownload();
    }

    /// <summary>
    /// Enqueues a district request and tries to start it immediately; if a download is already
    /// running, the request waits until the worker finishes and calls StartNextDownload.
    /// </summary>
    public void ADDDownloadDistrictResources(int zid, int did, ShowDowloadingProgressFunc showProgFunc)
    {
        DownloadDistrict download = new DownloadDistrict
        {
            zid = zid,
            did = did,
            progressFunction = showProgFunc
        };
        lock (downloadQueue) downloadQueue.Enqueue(download);
        StartNextDownload();
    }

    /// <summary>
    /// The queue and the IsDownloading check are locked, and the flag is set before the worker
    /// starts, so calls in quick succession or from different threads start one download at a time.
    /// </summary>
    public void StartNextDownload()
    {
        lock (downloadQueue)
        {
            if (downloadQueue.Count > 0 && !IsDownloading)
            {
                IsDownloading = true;
                // The head is passed by value through Peek and left in the queue so it still marks
                // the running download; the empty completion callback means EndInvoke is never
                // called.
                new _getDistrictResourcesDelegate(_getDistrictResources).BeginInvoke(downloadQueue.Peek(), delegate (IAsyncResult p)
                {
                }, null);
            }
        }
    }

    /// <summary>
    /// Uses the result of DBUpdateProgress as the downloaded flag for the district.
    /// </summary>
    public IEnumerator CheckDistrictDownloaded(int zid, int did)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return LocalDataService.DBUpdateProgress(zid, did);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            CheckDistrictDownloadedResult = (bool)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator CheckQuestionTable()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            if (LocalDataService.CheckQuestionTable())
            {
                return true;
            }
            else
            {
                return false;
            }
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            CheckQuestionTableResult = (bool)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    /// <summary>
    /// Stores logs through the worker and only signals completion; no result field is set.
    /// </summary>
    public IEnumerator AddQuestionLog(List<QuestionLogs> logs)
    {
        bool waiting = true;
        new func(delegate
        {
            LocalDataService.AddQuestionsLog(logs);
            return null;
        }).BeginInvoke(delegate
        {
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator GetLogsCount()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            // The count comes from loading the full log list and measuring it.
            return LocalDataService.GetQuestionLogs().Count;
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            GetLogsCountResult = (int)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }
    
    /// <summary>
    /// Uploads all stored question logs for the first local user and removes from local storage the
    /// ones the server accepted; the outcome goes to the private SendLogsToServerResult.
    /// </summary>
    public IEnumerator SendLogsToServer()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            try
            {
                List<int> notSaved = new List<int>();
                List<UserAccount> user = LocalDataService.GetUser();
                // With no local user, nothing is sent and the result is false.
                if (user.Count == 0)
                {
                    Debug.Log("Problem in getting users data!!");
                    return false;
                }
                List<QuestionLogs> log = LocalDataService.GetQuestionLogs();
                if (log.Count > 0)
                {
                    Debug.Log("Sending User Logs...");
                    Debug.Log("Logs Count: " + log.Count);
                    // The server reply carries an error flag and NotSaved, a list of LogIDs it did
                    // not store; a null NotSaved with no error means everything was stored.
                    ResAns res = WebDataService.SendUserAnswerLog(log , user[0].UPID, user[0].UCID);
                    Debug.Log("Sending log finished");
                    notSaved = res.NotSaved;
                    if (res.HasError != true && notSaved == null)
                    {
                        Debug.Log("Logs sent successfully!");
                        if (LocalDataService.GetQuestionLogs().Count > 0)
                        {
                            // Logs are cleared only if the re-read still finds some.
                            LocalDataService.ClearLogs();
                        }
                        return true;
                    }
                    else if (notSaved != null)
                    {
                        Debug.Log("Not saved logs count:" + notSaved.Count);
                        // Walks backwards so removals do not shift unvisited items. For example,
                        // with LogIDs 1, 2, 3 and NotSaved [2], log ends as 1 and 3; those are
                        // deleted and 2 stays for a later send.
                        for (int i = log.Count - 1; i >= 0; i--)
                        {
                            if (notSaved.Contains(log[i].LogID))
                            {
                                log.Remove(log[i]);
                            }
                        }
                        LocalDataService.DeleteSavedLogs(log);
                        // A partial save still reports false even though the saved logs were
                        // removed.
                        return false;
                    }
                    else
                    {
                        Debug.Log("Sending logs failed!!!:");
                        return false;
                    }
                }
                // Nothing to send counts as success.
                return true;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                return false;
            }
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            SendLogsToServerResult = (bool)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator GetUserAccounts()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return LocalDataService.GetUser();
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            GetUserAccountsResult = (List<UserAccount>)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }


    public IEnumerator SignIn(string tellnumber)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            // Has no try/catch, so a web failure is rethrown by EndInvoke inside the callback.
            return WebDataService.ParentSignIn(tellnumber);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            SignInResult = (UserAccount)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator SignUp(string name , string family , bool gender , int age ,DateTime birthdate , string tellnumber)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return WebDataService.ParentSignUp(name, family, gender, age, birthdate, tellnumber);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            GetSignUpResult = (UserAccount)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    /// <summary>
    /// Fetches the current UTC time from a web server's HTTP Date response header; on failure it
    /// logs the error and leaves GetNistTimeResult at its previous value.
    /// </summary>
    public IEnumerator GetNistTime()
    {
        bool waiting = true;
        func f = new func(delegate
        {
            try
            {
                var request = (HttpWebRequest)HttpWebRequest.Create("http://www.microsoft.com");
                using (var response = request.GetResponse())
                {
                    // The header uses the RFC 1123 form, for example "Tue, 05 Mar 2024 10:20:30
                    // GMT"; AssumeUniversal marks the parsed value as UTC.
                    return DateTime.ParseExact(response.Headers["date"], "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
                return null;
            }

        }
        );
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            var result = f.EndInvoke(asyncResult);
            // The worker returns null on failure and a boxed DateTime on success, so the cast runs
            // only for a real value.
            if (result != null)
            {
                GetNistTimeResult = (DateTime)result;
            }
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    /// <summary>
    /// Sends the activation code for the account's UPID; only after the server accepts it is the
    /// user saved locally.
    /// </summary>
    public IEnumerator ActivateUser(UserAccount account , string code)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            try
            {
                if (WebDataService.ActivateUser(account.UPID,code))
                {
                    // Saves Shared.UserData, not the account parameter, so that shared value must
                    // already hold the user being activated.
                    return LocalDataService.AddUser(Shared.UserData);
                }
                return false;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                return false;
            }
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            ActivateUserResult = (bool)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator SendReportRequest(int upid, string mothername, string fathername, string address, string mothereducation, string fathereducation, int reportmethod, int reportperiod, int reporttype , int motherbirthdate, int fatherbirthdate)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return WebDataService.SendReportRequest(upid , mothername, fathername, address, mothereducation, fathereducation, reportmethod, reportperiod, reporttype,motherbirthdate,fatherbirthdate);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            SendReportRequestResult = (bool)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public bool LogOut()
    {
        // Synchronous; returns whatever DeleteUser reports.
        return LocalDataService.DeleteUser();
    }

    public IEnumerator CheckUserSubscriptionStatus(int upid)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            // Each call sends a new 8-letter lowercase token from TokGenerator together with the
            // user id.
            var UTID = TokGenerator(8, true);
            return WebDataService.GetSubscribtionInfo(upid, UTID);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            UserSubscriptionResult = (UserSubscribeInfo)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator CheckCouponValidation(string coupon)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return WebDataService.CheckCouponValidation(coupon);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            CouponValidationResult = (DiscountCode)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator PurchaseSubscribtion(int upid, string coupon)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            // A new token is generated for each purchase request; the server's reply is stored as
            // a string in PurchaseSubscribtionURL.
            var UTID = TokGenerator(8, true);
            return WebDataService.PurchaseSubscribtion(upid,UTID,coupon);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            PurchaseSubscribtionURL = (string)f.EndInvoke(asyncResult);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    public IEnumerator PurchaseSubscribtionBazaar(int upid, string token,string packageName)
    {
        bool waiting = true;
        func f = new func(delegate
        {
            return WebDataService.PurchaseSubscribtionBazaar(upid,token,packageName);
        });
        f.BeginInvoke(delegate (IAsyncResult asyncResult)
        {
            PurchaseSubscribtionBazzar = (BazaarPurchaseResult)f.EndInvoke(asyncResult);
            // Logged from the worker thread once the cast to BazaarPurchaseResult has succeeded.
            Debug.Log("server response" + PurchaseSubscribtionBazzar);
            waiting = false;
        }, null);
        yield return new WaitWhile(() => waiting);
    }

    /// <summary>
    /// Builds a string of size random letters A–Z from a cryptographic random source, lowercased
    /// when lowerCase is set; size 0 gives an empty string.
    /// </summary>
    public string TokGenerator(int size, bool lowerCase)
    {
        StringBuilder builder = new StringBuilder();
        char ch;
        using (var rng = new RNGCryptoServiceProvider())
        {
            byte[] buffer = new byte[1];
            for (int i = 0; i < size; i++)
            {
                do
                {
                    rng.GetBytes(buffer);
                } while (buffer[0] >= 234);
                // 65 is 'A', so byte 27 gives 27 % 26 = 1 and the letter 'B'.
                ch = Convert.ToChar(65 + buffer[0] % 26);
                builder.Append(ch);
            }
        }

        if (lowerCase)
            return builder.ToString().ToLower();

        return builder.ToString();
    }
}
