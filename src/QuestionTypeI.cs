/*
 * A drag-style question variant. Its finalize resolves the question, true and wrong clips, then
 * each element's picture and its true-drag and wrong-drag sounds, each looked up by its own name
 * in the inherited Voices and Pictures maps.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeI : QuestionBase
{
    public List<TypeIElement> Elements = new List<TypeIElement>();

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];
        WrongAnswer.clip = Voices[WrongAnswer.name];

        for(int i = 0; i < Elements.Count; i++)
        {
            // Every element needs both drag sound names resolvable, whatever its Type value.
            Elements[i].Picture.sprite = Pictures[Elements[i].Picture.name];
            Elements[i].OnTrueDragSound.clip = Voices[Elements[i].OnTrueDragSound.name];
            Elements[i].OnWrongDragSound.clip = Voices[Elements[i].OnWrongDragSound.name];
        }
    }

    [System.Serializable]
    public class TypeIElement
    {
        /// <summary>
        /// Ids, type, positions and animation numbers are plain data; finalize touches only the
        /// media slots.
        /// </summary>
        public int ElementID;
        public int Type;
        public MetaSprite Picture;
        public Vector2 Position;
        public Vector2 FinalPosition;
        public MetaVoice OnTrueDragSound;
        public MetaVoice OnWrongDragSound;
        public int OnTrueDragAnimation;
        public int OnWrongDragAnimation;
        public int DropableElementID;
    }

}
