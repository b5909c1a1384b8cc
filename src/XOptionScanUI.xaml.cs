/*
 * Provides the scan options panel. Apply and OK each show a message box, Default does nothing, and
 * button1 tells the system's event object that the recognition-parameter option changed.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSAScanWzd
{
    /// <summary>
    /// XOptionScanUI.xaml 的交互逻辑
    /// </summary>
    public partial class XOptionScanUI : UserControl
    {
        public XOptionScanUI(object lparam)
        {
            InitializeComponent();
        }

        public void OnBtnApply()
        {
            MessageBox.Show("oNaPPLY");
        }

        public void OnBtnOK()
        {
            MessageBox.Show("OnBtnOK");
        }

        public void OnBtnDefault()
        {
        }
        /// <summary>
        /// Fetched through WSSystem.GetSystem on every access rather than stored in a field.
        /// </summary>
        private WSBSystem.WSSystem WSystem
        {
            get { return WSBSystem.WSSystem.GetSystem(); }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button is passed as the sender.
            WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.E_OPTION_RECOG_PARAM);
        }
    }
}
