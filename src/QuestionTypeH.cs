/*
 * A question variant whose finalize resolves the question and true-answer clips and each element's
 * picture by name from the inherited maps. No wrong-answer clip is resolved here.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeH : QuestionBase
{
    public List<TypeHElement> Elements = new List<TypeHElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];

        for(int i = 0; i < Elements.Count; i++)
        {
            // TruePosition and CurrentPosition are not read by finalize.
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];
        }
    }

    [System.Serializable]
    public class TypeHElement
    {
        public MetaSprite Picture;
        public Vector2 Position;
        public bool IsButton;

        public int TruePosition;
        public int CurrentPosition;

    }

}
