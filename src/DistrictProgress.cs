/*
 * SQLite row tracking a district's download state and its question ids. The ids are stored as one
 * comma-separated string, which GetQIDS parses back into a list.
 */
using System;
using System.Collections.Generic;
using SQLite;

public class DistrictProgress
{
    [PrimaryKey]
    public int ID { get; set; } // ID = ZID * 1000 + DID


    public int ZID { get; set; }

    public int DID { get; set; }


    public bool IsDownloaded { get; set; }
    public string QIDS { get; set; }


    /// <summary>
    /// QIDS is left null here, so it must be set before GetQIDS is called.
    /// </summary>
    public DistrictProgress()
    {
        ZID = -1;
        DID = -1;
        ID = -1;
        IsDownloaded = false;

    }

    public DistrictProgress(int zid, int did,bool isDownloaded,List<int> qids)
    {
        ZID = zid;
        DID = did;
        // Same key packing as the pass state: zone 2 and district 5 give 2005.
        ID = ((ZID * 1000) + DID);
        IsDownloaded = isDownloaded;
        // Each id is followed by a comma, so ids 4 and 9 give "4,9," with a trailing comma.
        QIDS = "";
        foreach(int item in qids)
        {
            this.QIDS += item.ToString() + ",";
        }


    }

    public List<int> GetQIDS()
    {
        List<int> res = new List<int>();
        // The trailing comma yields an empty last piece, which TryParse rejects, so it is skipped
        // along with any other non-numeric piece.
        List<string> resStr = new List<string>(QIDS.Split(','));
        foreach(string item in resStr)
        {
            int insertTemp = 0;
            if(int.TryParse(item, out insertTemp))
            {
                res.Add(insertTemp);
            }
        }
        return res;
    }



}
