using System;
using System.Collections.Generic;

namespace CleverKid
{
    /// <summary>
    /// State shared by every scene: the persistent services, the signed-in account, the zones and the
    /// player's current choice of zone and district.
    /// </summary>
    public static class Shared
    {
        public static DataService DataService;
        public static SceneLoader SceneLoader;
        public static UserAccount UserData = new UserAccount();
        public static List<Zone> Zones = new List<Zone>();

        /// <summary>-1 until a zone has been chosen in this run.</summary>
        public static int SelectedZoneID = -1;
        public static int SelectedDistrictID;
        public static int PreviousDistrictID;
        public static int LastDistrictIndex;

        public static bool Music = true;
        public static GameSetting gameSetting = new GameSetting(true);
        public static int TempSubversion;

        /// <summary>One flag per zone: the district map's intro has not been shown in this run.</summary>
        public static bool[] IsZoneFirstTime = { true, true, true, true, true, true };
        public static bool CharacterIsMoving;
        public static SelectDistrictManager selectDistrictManager;

        public static TimeSpan AppStart;
        public static DateTime CurrentDateTime;
    }
}
