/*
 * A question variant whose finalize resolves the question, true and wrong clips and each element's
 * picture by name from the inherited Voices and Pictures maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeF : QuestionBase
{
    public List<TypeFElement> Elements = new List<TypeFElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];

        // Only the picture is resolved per element; the state numbers are not read here.
        for(int i = 0; i < Elements.Count; i++)
        {
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];
        }
    }

    [System.Serializable]
    public class TypeFElement
    {
        public MetaSprite Picture;
        public Vector2 Position;
        public bool IsButton;

        public int TrueState;
        public int CurrentState;

    }

}
