using System.Collections.Generic;

namespace CleverKid
{
    /// <summary>A zone of the map; its index in Shared.Zones is its ZID.</summary>
    public class Zone
    {
        public List<District> Districts = new List<District>();
    }
}
