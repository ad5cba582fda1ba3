/*
 * SQLite row holding, for each zone, its current district number.
 */
using SQLite;


public class DistrictPositions
{
    [PrimaryKey]
    public int ZID { get; set; }

    public int CurrentDID { get; set; }


}
