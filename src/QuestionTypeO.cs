/*
 * A question variant with one input object plus display elements. Its finalize resolves the three
 * question clips, the input's picture and each element's picture by name from the inherited maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeO : QuestionBase
{
    /// <summary>
    /// Created by the field initializer, so finalize can read InputObject.Picture without a null
    /// check on InputObject itself.
    /// </summary>
    public TypeOInput InputObject = new TypeOInput();
    public List<ElementOType> Elements = new List<ElementOType>();
    /// <summary>
    /// Kept as a string and not resolved by finalize.
    /// </summary>
    public string AnswerValue;

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];
        InputObject.Picture.sprite = Pictures[InputObject.Picture.name];

        for (int i = 0; i < Elements.Count; i++)
        {
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];
        }
    }

    [System.Serializable]
    public class ElementOType
    {
        public MetaSprite Picture;
        public Vector2 Position;

    }

    [System.Serializable]
    public class TypeOInput
    {
        public MetaSprite Picture;
        public Vector2 Position;

    }

}
