/*
 * SQLite row recording whether one district of one zone has been passed, keyed by a single integer
 * built from the zone and district numbers.
 */
using SQLite;


public class DistrictPassState
{

    [PrimaryKey]
    public int QID { get; set; } // QID = ZID * 1000 + DID

    public int ZID { get; set; }

    public int DID { get; set; }


    public bool IsPassed { get; set; }
    /// <summary>
    /// The parameterless constructor leaves every id at -1 and the district not passed.
    /// </summary>
    public DistrictPassState()
    {
        ZID = -1;
        DID = -1;
        IsPassed = false;
        QID = -1;

    }
    public DistrictPassState(int zid, int did)
    {
        ZID = zid;
        DID = did;
        IsPassed = false;
        // The key packs both numbers. For example, zone 3 and district 12 give 3 * 1000 + 12 =
        // 3012, which stays unique only while DID is between 0 and 999.
        QID = ((ZID * 1000) + DID);
    }
    public DistrictPassState(int zid, int did , bool isPassed)
    {
        ZID = zid;
        DID = did;
        IsPassed = isPassed;
        QID = ((ZID * 1000) + DID);
    }

    public override string ToString()
    {
        return "ZID : " + ZID + "         DID : " + DID + "         IPassed : " + IsPassed.ToString();
    }


}
