/*
 * A single-element question whose finalize resolves the question clip and two sprites, the picture
 * and the button picture, each by its own name from the inherited maps.
 */
using UnityEngine;
using CleverKid;

public class QuestionTypeZ : QuestionBase
{
    public TypeZElement element;

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];

        element.Picture.sprite = Pictures[element.Picture.name];
        element.ButtonPicture.sprite = Pictures[element.ButtonPicture.name];
    }

    [System.Serializable]
    public class TypeZElement
    {
        public MetaSprite Picture;
        public Vector2 PicturePosition;
        public MetaSprite ButtonPicture;
        public Vector2 ButtonPicturePosition;
        /// <summary>
        /// A plain string kept on the element; finalize does not read it.
        /// </summary>
        public string OnClickLink;
    }

}
