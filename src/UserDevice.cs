/*
 * SQLite row linking a DID key to a UCID, both -1 until set.
 */
using SQLite;


public class UserDevice
{
    [PrimaryKey]
    public int DID { get; set; }

    public int UCID { get; set; }

    public UserDevice()
    {
        DID = -1;
        UCID = -1;

    }

}
