/*
 * Keeps a local SQLite database and a folder of downloaded resources for a Unity game, behind
 * static helpers. Initial must run first: it sets the local root folder and the resource server
 * base, opens the shared connection, creates the tables, adds a default user when none is stored,
 * and loads the saved settings file. Resource names are mapped by their leading letters and length
 * to a folder, an extension and a download URL. The download checks use that mapping to compare
 * files on disk with the sizes each question lists. District progress, pass states and current
 * positions are rebuilt from, or updated against, the stored questions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CleverKid;
using SQLite;
using UnityEngine;
using System.Linq;

public static class LocalDataService
{
    /// <summary>
    /// Root folder with a trailing slash, set by Initial; local paths append folder, name and
    /// extension to it.
    /// </summary>
    private static string _fileRootPath;
    /// <summary>
    /// Base URL for resource downloads; the environment variable, when set, replaces the built-in
    /// default.
    /// </summary>
    private static string _serverURL;
    /// <summary>
    /// Connection used by every database method here; it stays null until Initial runs.
    /// </summary>
    private static SQLiteConnection _connection;

    /// <summary>
    /// Pairs one question ID with the downloaded flag of the progress row that listed it, so
    /// DBInitialDistrictStates can carry old flags over.
    /// </summary>
    public class DistrictData
    {
        public int QID;
        public bool IsDownload;

        public DistrictData()
        {
            // -1 marks that no question is assigned yet.
            QID = -1;
            IsDownload = false;
        }
    }

    public static void Initial()
    {
        _fileRootPath = Application.persistentDataPath + "/";
        _serverURL = Environment.GetEnvironmentVariable("GAME_RESOURCES_URL") ?? "http://203.0.113.10/CleverKidResources/";

        // ReadWrite with Create opens the existing database file or creates it on first launch.
        _connection = new SQLiteConnection(_fileRootPath + "CleverKidDB.db", SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
            
        // With sqlite-net, CreateTable keeps an existing table and its rows, so repeating these
        // calls on each start is harmless.
        _connection.CreateTable<DistrictProgress>();
        _connection.CreateTable<Question>();
        _connection.CreateTable<UserAccount>();
        _connection.CreateTable<QuestionLogs>();
        _connection.CreateTable<DistrictPositions>();
        _connection.CreateTable<DistrictPassState>();
        // Seeds one default account so GetUser returns a row after the first launch.
        if (_connection.Table<UserAccount>().Count() <= 0)
        {
            AddUser(new UserAccount());
            Debug.Log("UserAccount Counts <= 0");
        }

            
        LoadGameSetting();
    }

    /// <summary>
    /// Seeds each table only when it is empty. Pass states are derived from stored questions, so
    /// questions should be saved first: with no questions every zone has zero districts and only
    /// zone 4's two extra rows (DIDs 0 and 1) are created.
    /// </summary>
    public static void InitialDistrictState()
    {
        if (_connection.Table<DistrictPositions>().Count() <= 0)
        {
            InitialDistrictPositions();
            Debug.Log("DistrictPositions <= 0");
        }


        if (_connection.Table<DistrictPassState>().Count() <= 0)
        {
            InitialDistrictPassStates();
            Debug.Log("District Pass State <= 0");
        }
    }

    /// <summary>
    /// A file counts as present only when its length equals the expected size; a file of another
    /// length is deleted so it can be fetched again. For a name no pattern accepts, GetFilePath
    /// gives an empty path and the result is false.
    /// </summary>
    public static bool IsFileExist(string name, long size)
    {
        if (File.Exists(GetFilePath(name)))
        {
            if (new FileInfo(GetFilePath(name)).Length != size)
            {
                File.Delete(GetFilePath(name));
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The second character 'P' marks names that GetFileURL and GetFilePath give a .png extension.
    /// </summary>
    public static bool IsSpriteName(string name)
    {
        if (name.Length >= 1 && name[1] == 'P')
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The second character 'V' or 'S' marks names given an .ogg extension; this test runs before
    /// the sprite test.
    /// </summary>
    public static bool IsVoiceName(string name)
    {
        if (name.Length >= 1)
        {
            if (name[1] == 'V' || name[1] == 'S')
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds base + folder + name + extension, e.g. "GVT123" gives base + "G/V/T/GVT123.ogg".
    /// Names neither test accepts give an empty string.
    /// </summary>
    public static string GetFileURL(string name)
    {
        string type = "";
        if (IsVoiceName(name))
        {
            type = ".ogg";
        }
        else if (IsSpriteName(name))
        {
            type = ".png";
        }
        else
        {
            return "";
        }
        // When GetFolderPath matches no pattern it returns "", so the file sits directly under the
        // base.
        return _serverURL + GetFolderPath(name) + name + type;
    }

    /// <summary>
    /// Same layout as GetFileURL, but rooted at the local folder.
    /// </summary>
    public static string GetFilePath(string name)
    {
        string type = "";
        if (IsVoiceName(name))
        {
            type = ".ogg";
        }
        else if (IsSpriteName(name))
        {
            type = ".png";
        }
        else
        {
            return "";
        }
        // Creates the folder if missing (no effect when it exists), so the caller can write the
        // file straight away.
        Directory.CreateDirectory(_fileRootPath + GetFolderPath(name));

        return _fileRootPath + GetFolderPath(name) + name + type;
    }

    /// <summary>
    /// Chooses a folder from the first character (G or U), the second character and the exact
    /// length. Any other combination, including a right prefix with the wrong length, yields "".
    /// </summary>
    private static string GetFolderPath(string name)
    {
        if (name[0] == 'G')
        {
            if (name[1] == 'V')
            {
                if (name[2] == 'T')
                {
                    if (name.Length == 6)
                    {
                        return "G/V/T/";
                    }
                }
                else if (name[2] == 'F')
                {
                    if (name.Length == 6)
                    {
                        return "G/V/F/";
                    }
                }
            }
            else if (name[1] == 'P')
            {
                if ((name.Length == 8))
                {
                    // Characters 2 and 3 name the subfolder, e.g. "GP03abcd" (length 8) goes to
                    // "G/P/03/".
                    return "G/P/" + name.Substring(2, 2) + "/";
                }
            }
            else if (name[1] == 'S')
            {
                if (name.Length == 7)
                {
                    return "G/S/" + name.Substring(2, 2) + "/";
                }
            }

        }
        else if (name[0] == 'U')
        {
            if (name[1] == 'V')
            {
                if (name.Length == 13)
                {
                    // The eight characters after the prefix name the subfolder, e.g. a
                    // 13-character "UV12345678abc" goes to "U/V/12345678/".
                    return "U/V/" + name.Substring(2, 8) + "/";
                }
            }
            else if (name[1] == 'P')
            {
                if (name.Length == 12)
                {
                    return "U/P/";
                }
            }

        }
        return "";
    }

    //Question metods
    public static void DBInitialDistrictStates()
    {
        // Rebuilds the progress table from the questions: one row per distinct (ZID, DID) pair
        // listing its QIDs. The downloaded flag is kept only if old rows listed at least one of
        // those QIDs and all such entries were downloaded. E.g. QIDs 5 and 6 with 5 marked
        // downloaded and 6 not gives false; no old entry for either also gives false.
        var questionsArray = _connection.Table<Question>().ToList();
        var districtsArray = questionsArray.Select(x => new { x.ZID, x.DID }).Distinct();

        var dbDistrictsData = _connection.Table<DistrictProgress>().ToList();
        var qidsByDownloaded = new List<DistrictData>();
        for (var i = 0; i < dbDistrictsData.Count; i++)
        {
            var qids = dbDistrictsData[i].GetQIDS().ToList();
            for (var j = 0; j < qids.Count; j++)
            {
                qidsByDownloaded.Add(new DistrictData { QID = qids[j], IsDownload = dbDistrictsData[i].IsDownloaded });
            }
        }

        var districts = new List<DistrictProgress>();
        foreach (var item in districtsArray)
        {
            var thisItemQids = questionsArray
                .FindAll(x => x.ZID == item.ZID && x.DID == item.DID)
                .Select(x => x.QID)
                .ToList();

            var searchData = qidsByDownloaded.Where(x => thisItemQids.Contains(x.QID)).ToList();

            var allDownloaded = false;
            if (searchData.Count != 0)
            {
                allDownloaded = searchData.TrueForAll(x => x.IsDownload);
            }

            districts.Add(new DistrictProgress(item.ZID, item.DID, allDownloaded, thisItemQids));
        }

        // Clearing first drops districts that no longer have any questions.
        _connection.DeleteAll<DistrictProgress>();
        _connection.InsertAll(districts, "OR REPLACE");
    }

    /// <summary>
    /// Recomputes a district's downloaded flag from the files on disk, using the QIDs stored on its
    /// progress row or, if there is no row, the QIDs of its current questions. Each question's
    /// resources must all pass IsFileExist. The row is saved and the flag returned.
    /// </summary>
    public static bool DBUpdateProgress(int zid, int did)
    {
        var qustionsList = _connection.Table<Question>().ToList().FindAll(x => x.ZID == zid && x.DID == did);

        var districtData = _connection.Table<DistrictProgress>().Where(x => x.ZID == zid && x.DID == did)
            .FirstOrDefault();

        if (districtData == null)
        {
            districtData = new DistrictProgress(zid, did, false, qustionsList.Select(x => x.QID).ToList());
        }

        var qids = districtData.GetQIDS();

        var arr = new List<bool>();
        for (var i = 0; i < qids.Count; i++)
        {
            var q = qustionsList.Find(x => x.QID == qids[i]);
            arr.Add(IsResourcesDownloaded(q));
        }
        // Starts true, so a district with no QIDs counts as downloaded; the first missing question
        // clears it.
        districtData.IsDownloaded = true;
        for (var i = 0; i < arr.Count; i++)
        {
            if (arr[i] == false)
            {
                districtData.IsDownloaded = false;
                break;
            }
        }


        _connection.InsertOrReplace(districtData);
        return districtData.IsDownloaded;
    }

    /// <summary>
    /// Parses a name-to-size map from the question. Each missing file adds its size to the total,
    /// and the result is true only if that total stays at zero. E.g. A (100, present) and B (200,
    /// missing) gives 200, so false. A missing entry with size zero or less returns false at once.
    /// IsFileExist also deletes files whose size differs.
    /// </summary>
    private static bool IsResourcesDownloaded(Question question)
    {
        var dict = QuestionBase.ParseResourcesSizeXML(question.ResourcesSize);

        long totalSum = 0;

        for (var i = 0; i < dict.Count; i++)
        {
            if (!IsFileExist(dict.ElementAt(i).Key, dict.ElementAt(i).Value))
            {
                if (dict.ElementAt(i).Value <= 0)
                {
                    return false;
                }
                totalSum += dict.ElementAt(i).Value;
            }
        }

        return totalSum <= 0;
    }

    public static List<DistrictProgress> DBGetDistricts(int zid)
    {
        var districts = _connection.Table<DistrictProgress>().Where(x => x.ZID == zid).OrderBy(x => x.DID).ToList();
        // In zone 4, districts 18 and 19 are removed from the returned list; DBSetDistrictPass
        // skips over them too.
        if (zid == 4)
        {
            var hiddenDistricts = districts.Where((x) => x.DID >= 18 && x.DID <= 19);
            districts = districts.Except(hiddenDistricts).ToList();
        }

        return districts;
    }

    public static DistrictProgress DBGetDistrict(int zid, int did)
    {
        return _connection.Table<DistrictProgress>().Where(x => x.ZID == zid && x.DID == did).FirstOrDefault();
    }

    public static List<Question> DBGetQuestionsByDistrict(int zid, int did)
    {
        return _connection.Table<Question>().Where(x => x.ZID == zid && x.DID == did).ToList();
    }

    /// <summary>
    /// OR REPLACE overwrites stored rows whose primary key matches an incoming one instead of
    /// failing.
    /// </summary>
    public static void DBAddQuestions(List<Question> questions)
    {
        _connection.InsertAll(questions, "OR REPLACE");
    }

    /// <summary>
    /// Always builds seven zones, indexes 0 to 6, whatever ZIDs the questions hold. Districts keep
    /// the order in which each DID first appears among the questions, not sorted order. Each
    /// district gets its QIDs and the matching Question objects.
    /// </summary>
    public static List<Zone> DBGetLevelsData()
    {
        var zones = new List<Zone>();
        var questions = _connection.Table<Question>().ToList();
        var zIDS = questions.Select(q => q.ZID)
            .Distinct().ToList();
        zIDS.Sort();

        for (var i = 0; i < 7; i++)
        {
            var zone = new Zone();
            var DIDS = questions.Where(q => q.ZID == i).Select(q => q.DID).Distinct().ToList();
            for (var j = 0; j < DIDS.Count; j++)
            {
                var district = new District();
                var questionsbyDID = questions.Where(q => q.ZID == i && q.DID == DIDS[j]);
                var thisItemQids = questionsbyDID.Select(q => q.QID).ToList();
                district.QIDS.AddRange(thisItemQids);
                district.question.AddRange(questionsbyDID.ToList());
                zone.Districts.Add(district);
            }
            zones.Add(zone);
        }
        return zones;
    }

    // User metods
    public static List<UserAccount> GetUser()
    {
        try
        {
            return _connection.Table<UserAccount>().ToList();
        }
        catch (Exception e)
        {
            throw (e);
        }
    }

    /// <summary>
    /// Errors are logged and reported as false instead of thrown.
    /// </summary>
    public static bool AddUser(UserAccount userdata)
    {
        try
        {
            _connection.InsertOrReplace(userdata);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }
    }

    public static bool UpdateUserData(UserAccount userdata)
    {
        try
        {
            // Update finds the row by primary key; errors give false.
            _connection.Update(userdata);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }
    }

    public static bool DeleteUser()
    {
        try
        {
            _connection.DeleteAll<UserAccount>();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// True when at least one question is stored; all rows are loaded to count them.
    /// </summary>
    public static bool CheckQuestionTable()
    {
        if (_connection.Table<Question>().ToList().Count > 0)
        {
            return true;
        }
        return false;
    }

    //QuestionLogs metods

    public static void AddQuestionsLog(List<QuestionLogs> logs)
    {
        // Unlike the question and state inserts, no OR REPLACE is passed here.
        _connection.InsertAll(logs);
    }

    public static List<QuestionLogs> GetQuestionLogs()
    {
        return _connection.Table<QuestionLogs>().ToList();
    }

    public static void ClearLogs()
    {
        _connection.DeleteAll<QuestionLogs>();
    }

    /// <summary>
    /// Deletes by LogID, one call per log.
    /// </summary>
    public static void DeleteSavedLogs(List<QuestionLogs> savedlogs)
    {
        foreach (var log in savedlogs)
        {
            _connection.Delete<QuestionLogs>(log.LogID);
        }
    }

    #region DistrictState Methods
    /// <summary>
    /// One position row per zone 0 to 6, each starting at district 0.
    /// </summary>
    public static void InitialDistrictPositions()
    {
        var list = new List<DistrictPositions>();
        list.Add(new DistrictPositions() { ZID = 0, CurrentDID = 0 });
        list.Add(new DistrictPositions() { ZID = 1, CurrentDID = 0 });
        list.Add(new DistrictPositions() { ZID = 2, CurrentDID = 0 });
        list.Add(new DistrictPositions() { ZID = 3, CurrentDID = 0 });
        list.Add(new DistrictPositions() { ZID = 4, CurrentDID = 0 });
        list.Add(new DistrictPositions() { ZID = 5, CurrentDID = 0 });
        list.Add(new DistrictPositions() { ZID = 6, CurrentDID = 0 });

        _connection.InsertAll(list, "OR REPLACE");
    }

    /// <summary>
    /// Rows use the index j, not stored DIDs. Zone 4 gets two extra rows, so with 18 districts it
    /// gets DIDs 0 to 19, covering the hidden 18 and 19.
    /// </summary>
    public static void InitialDistrictPassStates()
    {
        var passStates = new List<DistrictPassState>();
        var zones = DBGetLevelsData();
        for (int i = 0; i < zones.Count; i++)
        {
            var length = zones[i].Districts.Count;
            if (i == 4)
            {
                length += 2;
            }
            for (int j = 0; j < length; j++)
            {
                passStates.Add(new DistrictPassState(i, j, false));
            }

        }

        _connection.InsertAll(passStates, "OR REPLACE");
    }

    public static int GetZoneDPSCount(int zid)
    {
        var Count = _connection.Table<DistrictPassState>().Where(x => x.ZID == zid && x.IsPassed == true).Count();
        Debug.Log("GetZoneDPSCount in zone " + zid + " is: " + Count);
        return Count;
    }

    public static void UpdateDistrictPassStates(List<DistrictPassState> dps)
    {
        _connection.InsertAll(dps, "OR REPLACE");
        Debug.Log("DistrictPassStates Updated!");
    }

    /// <summary>
    /// Expects InitialDistrictState to have seeded a row for this zone.
    /// </summary>
    public static int DBGetCurrentDistrictPosition(int zid)
    {
        return _connection.Table<DistrictPositions>().Where(d => d.ZID == zid).FirstOrDefault().CurrentDID;
    }

    /// <summary>
    /// Marks the district passed, then moves the zone's current position. Finishing district 17 in
    /// zone 4 jumps to 20, past the hidden 18 and 19. Otherwise it advances by one unless did is
    /// the last district of the zone at Shared.SelectedZoneID, not zid: with 10 districts,
    /// finishing 9 leaves it unchanged. Both rows must already exist.
    /// </summary>
    public static void DBSetDistrictPass(int zid, int did)
    {

        var districtPassState = _connection.Table<DistrictPassState>().Where(x => x.ZID == zid && x.DID == did).FirstOrDefault();
        districtPassState.IsPassed = true;
        _connection.Update(districtPassState);

        var positions = _connection.Table<DistrictPositions>().Where(x => x.ZID == zid).FirstOrDefault();

        if (zid == 4 && did == 17)
        {
            positions.CurrentDID = 20;
        }
        else if (did < Shared.Zones[Shared.SelectedZoneID].Districts.Count - 1)
        {
            positions.CurrentDID = did + 1;
        }
        _connection.Update(positions);
    }

    /// <summary>
    /// Being current takes precedence over being passed; a missing pass-state row counts as not
    /// passed.
    /// </summary>
    public static PassState DBGetDistrictState(int zid, int did, int currentDistrict)
    {
        var districtPassState = _connection.Table<DistrictPassState>().Where(x => x.ZID == zid && x.DID == did).FirstOrDefault();
        if (districtPassState == null)
            districtPassState = new DistrictPassState(zid, did, false);

        if (did == currentDistrict)
            return PassState.Current;
        else if (districtPassState.IsPassed)
            return PassState.Pass;
        else
            return PassState.NotPass;
    }

    #endregion

    #region GameSetting Methods

    /// <summary>
    /// Only the music value is written, as JSON.
    /// </summary>
    public static void SaveGameSetting()
    {
        GameSetting g = new GameSetting(Shared.Music);
        string jsonSt = JsonUtility.ToJson(g);
        // The file sits inside the persistent data folder; LoadGameSetting uses the same path.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "gameSetting"), jsonSt);

        Debug.Log("GameSetting Saved");
    }
    /// <summary>
    /// With no saved file, the values in Shared stay as they are.
    /// </summary>
    public static void LoadGameSetting()
    {
        if (File.Exists(Path.Combine(Application.persistentDataPath, "gameSetting")))
        {
            string jsonSt = File.ReadAllText(Path.Combine(Application.persistentDataPath, "gameSetting"));
            Debug.Log("GameSetting Loaded");
            GameSetting g = JsonUtility.FromJson<GameSetting>(jsonSt);
            Shared.gameSetting = g;
            Shared.Music = g.Music;
        }
    }

    #endregion
}
