namespace WSBSystem
{
    public enum OptionID { E_OPTION_SCAN, E_OPTION_RECOG_PARAM }

    /// <summary>
    /// A page of the options window: the host shows OptionUI under OptionCaption and forwards
    /// Apply, OK and Default to it.
    /// </summary>
    public class WSOption
    {
        public WSOption(object lParam)
        {
        }

        public object OptionUI { get; set; }
        public string OptionCaption { get; set; }
        public OptionID UFuncID { get; set; }

        public virtual void OnApply()
        {
        }

        public virtual void OnOK()
        {
        }

        public virtual void OnDefault()
        {
        }
    }
}
