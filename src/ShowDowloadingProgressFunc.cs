/// <summary>
/// Progress of a district download: title is "Downloading", "Download Finished" or "Error".
/// </summary>
public delegate void ShowDowloadingProgressFunc(int zid, int did, string title, int currentIndex, int recievedBytes, int totalBytes, int contentCount);
