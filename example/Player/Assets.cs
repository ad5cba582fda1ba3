// The Player: the assets the scripts load with Resources.Load (prefabs, placeholder pictures and sounds), and the audio mixer.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Player
{
    static class Assets
    {
        public static readonly List<AudioMixer> Mixers = new List<AudioMixer>();
        public static AudioMixer Music;

        public static void Register()
        {
            Mixers.Clear();
            Mixers.Add(Music = new AudioMixer { name = "Music" });
            SelectDistrictScene.Prefabs();
            ShowQuestionScene.Prefabs();
        }

        /// <summary>A blank picture of a size in pixels.</summary>
        public static Sprite Sprite(string name, int width, int height)
        {
            var s = UnityEngine.Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        /// <summary>A silent sound of a length in seconds.</summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }
}
