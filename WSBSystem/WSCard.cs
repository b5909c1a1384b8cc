using WSBKernel;

namespace WSBSystem
{
    /// <summary>
    /// What the wizard hands on for one card to be recognized, and how that went.
    /// </summary>
    public class XRecogParam
    {
        public string FrontFile { get; set; }
        public string BackFile { get; set; }
        public WRECOG_CharSet FrontCharset { get; set; }
        public WRECOG_CharSet BackCharset { get; set; }
        public int CateID { get; set; }
        public int LabelID { get; set; }
        public bool Success { get; set; }
        public ulong RecogID { get; set; }
    }

    /// <summary>
    /// A card of the collection, made from its recognition param.
    /// </summary>
    public class WSCard
    {
        internal WSCard(XRecogParam param)
        {
            FrontFile = param.FrontFile;
            BackFile = param.BackFile;
            FrontCharset = param.FrontCharset;
            BackCharset = param.BackCharset;
            CateID = param.CateID;
            LabelID = param.LabelID;
        }

        public string FrontFile { get; }
        public string BackFile { get; }
        public WRECOG_CharSet FrontCharset { get; }
        public WRECOG_CharSet BackCharset { get; }
        public int CateID { get; }
        public int LabelID { get; }
    }
}
