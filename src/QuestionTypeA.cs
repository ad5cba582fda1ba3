/*
 * A question variant whose finalize turns stored asset names into loaded media. Each sound and
 * sprite slot is filled by looking up its own name in the Voices or Pictures maps inherited from
 * QuestionBase.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeA : QuestionBase
{
    public List<TypeAElement> Elements = new List<TypeAElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];

        // For each element, three names are resolved: its picture, its click sound and its click
        // picture.
        for(int i = 0; i < Elements.Count; i++)
        {
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];

            Elements[i].OnClickSound.clip = Voices[Elements[i].OnClickSound.name];

            Elements[i].OnClickPicture.sprite = Pictures[Elements[i].OnClickPicture.name];
        }
    }

    /// <summary>
    /// Per-element data. Position, the flags and OnClickAnimation are plain values that finalize
    /// does not touch.
    /// </summary>
    [System.Serializable]
    public class TypeAElement
    {
        public MetaSprite Picture;
        public Vector2 Position;
        public bool IsButton;
        public bool IsAnswer;

        public MetaVoice OnClickSound;
        public MetaSprite OnClickPicture;
        public int OnClickAnimation;
    }

}
