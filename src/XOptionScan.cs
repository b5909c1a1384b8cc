/*
 * Defines the scan page of the options dialog. The constructor builds an XOptionScanUI from the
 * same parameter, hands it to the base as the page's content, and sets the page's caption and
 * function ID.
 */
using System;
using System.Windows.Controls;
using WSBSystem;

namespace WSAScanWzd
{
    public class XOptionScan:WSOption
    {
        private XOptionScanUI m_OptionUI;
        public XOptionScan(Object lParam):base(lParam)
        {
            m_OptionUI = new XOptionScanUI(lParam);
            this.OptionUI = m_OptionUI;
            this.OptionCaption = "Scan";
            this.UFuncID = OptionID.E_OPTION_SCAN;
        }

        /// <summary>
        /// Apply, OK and Default all delegate to the panel's matching handlers.
        /// </summary>
        public override void OnApply()
        {
            m_OptionUI.OnBtnApply();
        }

        public override void OnOK()
        {
            m_OptionUI.OnBtnOK();
        }
        public override void OnDefault()
        {
            m_OptionUI.OnBtnDefault();
        }
    }
}
