/*
 * A path-style question. Its finalize resolves the question and true-answer clips, the main
 * picture, three hit/finish sounds, and then every path's two sprites and every point's sprite,
 * each by its own name. No wrong-answer clip is resolved for this type.
 */
using System.Collections.Generic;
using UnityEngine;
using CleverKid;

public class QuestionTypeR : QuestionBase
{
    public List<TypeRPathElement> Pathes = new List<TypeRPathElement>();
    public MetaSprite Picture;
    public Vector2 PicturePosition;

    public MetaVoice OnTruePointHitSound;
    public MetaVoice OnWrongPointHitSound;
    public MetaVoice OnPathFinishedSound;

    public override void finalize()
    {
        QuestionSound.clip = Voices[QuestionSound.name];
        TrueAnswer.clip = Voices[TrueAnswer.name];

        Picture.sprite = Pictures[Picture.name];

        // The three event sounds belong to the question as a whole, not to each path.
        OnTruePointHitSound.clip = Voices[OnTruePointHitSound.name];
        OnWrongPointHitSound.clip = Voices[OnWrongPointHitSound.name];
        OnPathFinishedSound.clip = Voices[OnPathFinishedSound.name];


        // Paths first, then their points. For example, one path with four points resolves 2 + 4 =
        // 6 sprites.
        for(int i = 0; i < Pathes.Count; i++)
        {
            Pathes[i].TruePathPicture.sprite = Pictures[Pathes[i].TruePathPicture.name];
            Pathes[i].OnFinishedPicture.sprite = Pictures[Pathes[i].OnFinishedPicture.name];

            for (int j = 0; j < Pathes[i].Points.Count; j++)
            {
                Pathes[i].Points[j].Picture.sprite = Pictures[Pathes[i].Points[j].Picture.name];
            }
        }
    }

    [System.Serializable]
    public class TypeRPathElement
    {
        //Path
        public int PathIndex;
        public Vector2 PathPosition;
        public MetaSprite TruePathPicture;

        //Finished
        public Vector2 FinishedPosition;
        public MetaSprite OnFinishedPicture;

        /// <summary>
        /// Each path owns its points, which the inner loop walks.
        /// </summary>
        public List<TypeRPointElement> Points = new List<TypeRPointElement>();
    }

    [System.Serializable]
    public class TypeRPointElement
    {
        /// <summary>
        /// The point stores a PathIndex of its own as well; finalize reads neither index.
        /// </summary>
        public int PathIndex;
        public int PointIndex;
        public Vector2 Position;
        public MetaSprite Picture;
    }

}
