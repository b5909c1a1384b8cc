// Stand-in for the card-recognition kernel, a native engine that is not part of this project:
// it only lists the charsets that the kernel recognizes.
using System.Collections.Generic;

namespace WSBKernel
{
    public enum WRECOG_CharSet
    {
        CS_ENGLISH,
        CS_CHINESE_SIMPLIFIED,
        CS_CHINESE_TRADITIONAL,
        CS_JAPANESE,
    }

    public class WSCharSet
    {
        public WRECOG_CharSet uID;
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The charsets of the kernel, in the order the charset boxes list them.
    /// </summary>
    public class WSKernelSet
    {
        private List<WSCharSet> m_rCharSets = new List<WSCharSet>
        {
            new WSCharSet { uID = WRECOG_CharSet.CS_ENGLISH, Name = "English" },
            new WSCharSet { uID = WRECOG_CharSet.CS_CHINESE_SIMPLIFIED, Name = "Chinese (Simplified)" },
            new WSCharSet { uID = WRECOG_CharSet.CS_CHINESE_TRADITIONAL, Name = "Chinese (Traditional)" },
            new WSCharSet { uID = WRECOG_CharSet.CS_JAPANESE, Name = "Japanese" },
        };

        public int LangCount
        {
            get { return m_rCharSets.Count; }
        }

        public WSCharSet this[int idx]
        {
            get { return m_rCharSets[idx]; }
        }
    }
}
