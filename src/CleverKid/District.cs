using System.Collections.Generic;

namespace CleverKid
{
    /// <summary>A district of a zone with its stored questions.</summary>
    public class District
    {
        public List<int> QIDS = new List<int>();
        public List<Question> question = new List<Question>();
    }
}
