/*
 * A question variant whose finalize resolves the question, true and wrong clips, then each
 * element's picture, click sound and click picture. Each one is looked up by its own name in the
 * inherited Voices and Pictures maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeC : QuestionBase
{
    public List<TypeCElement> Elements = new List<TypeCElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];

        // Every element needs all three names resolvable, whether or not it is a button.
        for(int i = 0; i < Elements.Count; i++)
        {
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];

            Elements[i].OnClickSound.clip = Voices[Elements[i].OnClickSound.name];

            Elements[i].OnClickPicture.sprite = Pictures[Elements[i].OnClickPicture.name];
        }
    }

    [System.Serializable]
    public class TypeCElement
    {
        public MetaSprite Picture;
        public Vector2 Position;
        public bool IsButton;
        public bool IsAnswer;

        /// <summary>
        /// AnswerIndex and the two animation numbers are plain data that finalize leaves as they
        /// are.
        /// </summary>
        public int AnswerIndex;

        public MetaVoice OnClickSound;
        public MetaSprite OnClickPicture;
        public int OnTrueClickAnimation;
        public int OnWrongClickAnimation;


    }

}
