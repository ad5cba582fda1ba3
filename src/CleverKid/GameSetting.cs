using System;

namespace CleverKid
{
    /// <summary>The settings saved between runs.</summary>
    [Serializable]
    public class GameSetting
    {
        public bool Music;

        public GameSetting(bool music)
        {
            Music = music;
        }
    }
}
