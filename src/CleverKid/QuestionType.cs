namespace CleverKid
{
    /// <summary>The question kinds named by the QType letter of a question's XML.</summary>
    public enum QuestionType
    {
        TypeA, TypeB, TypeC, TypeD, TypeE, TypeF, TypeG, TypeH, TypeI, TypeL, TypeM, TypeN, TypeO, TypeP, TypeQ, TypeR, TypeZ,
        Unknown
    }
}
