/*
 * Names the three download stages that a DistrictState's downloadState field can hold.
 */
namespace CleverKid
{
    public enum DownloadState { NotDownloaded, Downloading, Downloaded }
}
