/*
 * A question variant whose finalize fills the question, true-answer and wrong-answer clips and
 * each element's sprites by looking up their own names in the inherited Voices and Pictures maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeB : QuestionBase
{
    public List<TypeBElement> Elements = new List<TypeBElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];

        // Elements carry no sounds, so only the two sprites are resolved per element.
        for(int i = 0; i < Elements.Count; i++)
        {
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];
            Elements[i].OnSelectedPicture.sprite = Pictures[Elements[i].OnSelectedPicture.name];
        }
    }

    [System.Serializable]
    public class TypeBElement
    {
        public MetaSprite Picture;
        public Vector2 Position;

        public MetaSprite OnSelectedPicture;

        /// <summary>
        /// Plain integer ids; finalize does not read them.
        /// </summary>
        public int ElementID;
        public int DestinationElementID;
    }

}
