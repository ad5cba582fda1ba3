using UnityEngine;

namespace CleverKid
{
    /// <summary>A voice named by a question; the clip is filled once the file is loaded.</summary>
    public struct MetaVoice
    {
        public string name;
        public AudioClip clip;

        public MetaVoice(string name)
        {
            this.name = name;
            clip = null;
        }
    }
}
