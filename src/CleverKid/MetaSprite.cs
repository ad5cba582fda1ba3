using UnityEngine;

namespace CleverKid
{
    /// <summary>A picture named by a question; the sprite is filled once the file is loaded.</summary>
    public struct MetaSprite
    {
        public string name;
        public Sprite sprite;

        public MetaSprite(string name)
        {
            this.name = name;
            sprite = null;
        }
    }
}
