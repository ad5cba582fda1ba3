namespace CleverKid
{
    /// <summary>How far a district is played and whether its pictures and voices are on the device.</summary>
    public struct DistrictState
    {
        public PassState passState;
        public DownloadState downloadState;
    }
}
