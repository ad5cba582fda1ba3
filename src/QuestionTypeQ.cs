/*
 * A question variant whose finalize resolves only the question clip, with no true or wrong clip.
 * It then resolves each element's picture, click sound and click picture by their own names from
 * the inherited maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeQ : QuestionBase
{
    public List<TypeQElement> Elements = new List<TypeQElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];

        for(int i = 0; i < Elements.Count; i++)
        {
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];

            // Click sounds are resolved for every element, answers or not.
            Elements[i].OnClickSound.clip = Voices[Elements[i].OnClickSound.name];

            Elements[i].OnClickPicture.sprite = Pictures[Elements[i].OnClickPicture.name];
        }
    }

    [System.Serializable]
    public class TypeQElement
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
