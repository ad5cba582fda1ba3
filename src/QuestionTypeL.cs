/*
 * A question variant whose finalize resolves the question, true and wrong clips and each element's
 * picture, click sound and click picture by their own names from the inherited Voices and Pictures
 * maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeL : QuestionBase
{
    public List<TypeLElement> Elements = new List<TypeLElement>();

    /// <summary>
    /// A plain serialized count; finalize does not read it.
    /// </summary>
    public int AnswerCount;

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];

        for(int i = 0; i < Elements.Count; i++)
        {
            // All three media names must resolve for every element, buttons or not.
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];

            Elements[i].OnClickSound.clip = Voices[Elements[i].OnClickSound.name];

            Elements[i].OnClickPicture.sprite = Pictures[Elements[i].OnClickPicture.name];
        }
    }

    [System.Serializable]
    public class TypeLElement
    {
        public MetaSprite Picture;
        public Vector2 Position;
        public bool IsButton;

        public MetaVoice OnClickSound;
        public MetaSprite OnClickPicture;
        public int OnClickAnimation;
    }

}
