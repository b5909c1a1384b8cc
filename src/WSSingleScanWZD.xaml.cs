/*
 * Drives a scanner dialog that captures the front, and optionally the back, of a card into two
 * image slots and queues each completed card for recognition. Scanner events arrive as a
 * registered window message and are handled in WndProc. A successful scan stores the path from
 * WScan.GetScanedCard in m_strFrontFile or m_strBackFile, and those two fields drive IsCurrFront,
 * IsNeedToRecog, the frame highlight and the delete buttons. m_bScanning is set through
 * ChangeScanStatus before a scan starts and cleared when its response arrives; it gates the
 * buttons and whether responses are accepted. Completed cards become XRecogBtn entries in spQuene
 * and leave the queue when OnCardInserted reports their recognition ID, while closing only hides
 * the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

using WSBScan;
using WSBSystem;
using WSBUtility;
using WSBKernel;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace WSAScanWzd
{
    /// <summary>
    /// Interaction logic for WSSingleScanWZD.xaml
    /// </summary>
    public partial class WSSingleScanWZD : Window
    {
        #region property area
        /// <summary>
        /// Counts the cards whose recognition OnCardInserted has reported, not the cards still
        /// waiting in the queue.
        /// </summary>
        public ulong NumofRecog
        {
            get { return (ulong)m_rInsertedList.Count; }
        }
        #endregion

        #region method area

        #region constructer
        public WSSingleScanWZD()
        {
            m_rInsertedList = new List<XRecogParam>();
            InitializeComponent();
        }
        #endregion

        #region window event area
        /// <summary>
        /// The native window handle exists only from this point, so the message hook, the
        /// registered message ID and the secondary-caller registration are set up here rather than
        /// in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = (HwndSource)HwndSource.FromVisual(this);
            source.AddHook(new HwndSourceHook(WndProc));

            WindowInteropHelper wih = new WindowInteropHelper(this);

            m_hWnd = wih.Handle;
            // Registering by name returns the same message ID in every process that registers the
            // same string, and WndProc matches scanner notifications against it; until this line
            // runs, m_nRegMsg is 0.
            m_nRegMsg = Win32.RegisterWindowMessage("SCANMANGERX");

            WScan.SetSecondardCaller(m_hWnd);
        }


        /// <summary>
        /// Each access goes through WSSystem.GetSystem() instead of a stored reference.
        /// </summary>
        private WSSystem WSystem
        {
            get
            {
                return WSSystem.GetSystem();
            }
        }

        private WSScan WScan
        {
            get
            {
                return WSSystem.GetSystem().GetScan();
            }
        }

        /// <summary>
        /// For the registered message, wParam carries the notification kind and lParam its status
        /// or result code. handled is never set and IntPtr.Zero is returned, so every message,
        /// scanner ones included, continues to default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            
            if (msg == m_nRegMsg)
            {
                WSScan.SCAN_MSG scMsg = (WSScan.SCAN_MSG)((Int32)wParam);

                switch (scMsg)
                {
                    case WSScan.SCAN_MSG.SCAN_STATUS:
                        {

                            switch ((WSScan.SCAN_STATUS)((Int32)lParam))
                            {
                                case WSScan.SCAN_STATUS.SCAN_IMAGE_REDY:
                                    // With auto-scan on, a ready image runs Scan() with no button
                                    // press, which queues a complete card and starts the next
                                    // scan.
                                    if (IsAutoScan)
                                    {
                                        Scan();
                                    }
                                    break;
                                case WSScan.SCAN_STATUS.SCAN_SCANNING:
                                    break;
                                case WSScan.SCAN_STATUS.SCAN_NOTCONNECT:
                                // Both connection changes re-run CheckScanner, which refreshes the
                                // machine label and the scan and calibrate buttons.
                                case WSScan.SCAN_STATUS.SCAN_CONNECTED:
                                    CheckScanner();
                                    break;
                            }
                        }
                        break;


                    case WSScan.SCAN_MSG.PRE_SCAN_RESPONSE:
                        {
                            WSScan.XPRE_SCAN_RTN_VALUE presr = (WSScan.XPRE_SCAN_RTN_VALUE)((Int32)lParam);

                            // A pre-scan result is acted on only while a scan started by this
                            // window is pending. Values above zero end the scanning state and show
                            // the code. Zero leaves the scan running and waits for SCAN_RESPONSE.
                            if (m_bScanning)
                            {
                                if (presr > 0)
                                {
                                    ChangeScanStatus(false);
                                    ShowPreCheckError(presr);
                                }
                            }
                            else
                            {
                                // A response that arrives with no pending scan is only logged.
                                WSystem.WriteLog("ScanWizard", LOG_LEVEL.LV_WARNING, "iscan respone error " + scMsg.ToString() + "  " + presr.ToString());
                            }
                        }
                        break;

                    case WSScan.SCAN_MSG.SCAN_RESPONSE:
                        {
                            WSScan.XSCAN_RTN_VALUE scanrv = (WSScan.XSCAN_RTN_VALUE)((Int32)lParam);
                            if (m_bScanning)
                            {
                                // Every scan response, success or not, ends the scanning state
                                // first, so the buttons are re-enabled even when an error box
                                // follows.
                                ChangeScanStatus(false);

                                switch (scanrv)
                                {
                                    case WSScan.XSCAN_RTN_VALUE.SCANRV_SUCCESS:
                                        {
                                            // IsCurrFront is read before the path is stored,
                                            // because storing the front path can flip it. In
                                            // double-sided mode with both slots empty it is true,
                                            // and once the front is set it becomes false, which
                                            // moves the highlight and the next scan to the back.
                                            bool bFront = IsCurrFront;
                                            if (bFront)
                                            {
                                                m_strFrontFile = WScan.GetScanedCard();
                                            }
                                            else
                                                m_strBackFile = WScan.GetScanedCard();

                                            LoadJpgFile(bFront);

                                            // Read after the store, IsCurrFront now names the side
                                            // the next scan will fill.
                                            IndicateScanTo(IsCurrFront);

                                            UpdateDelBtnStatus();
                                        }
                                        break;
                                    default:
                                        ShowScanRtnError(scanrv);
                                        break;

                                }
                            }
                            else
                            {
                                WSystem.WriteLog("ScanWizard", LOG_LEVEL.LV_WARNING, "iscan respone error " + scMsg.ToString() + "  " + scanrv.ToString());
                            }
                        }
                        break;

                    case WSScan.SCAN_MSG.SET_SCANER_RESPONSE:
                        break;

                    case WSScan.SCAN_MSG.SCANNER_NAME:
                        break;
                }
            }

            return IntPtr.Zero;
        }

        private void ShowScanRtnError(WSScan.XSCAN_RTN_VALUE xrv)
        {
            MessageBox.Show(xrv.ToString());
        }

        private void ShowPreCheckError(WSScan.XPRE_SCAN_RTN_VALUE psrv)
        {
            MessageBox.Show(psrv.ToString());
        }
        #endregion



        #region loading method
        /// <summary>
        /// Returns true only when the side's path is non-empty and the file exists and loads. A
        /// path to a missing file clears that side's image. A null or empty path returns false and
        /// leaves the image untouched.
        /// </summary>
        private bool LoadJpgFile(bool bFront)
        {
            string strImageFile = null;
            if (bFront)
                strImageFile = m_strFrontFile;
            else
                strImageFile = m_strBackFile;

            if (strImageFile != null && strImageFile.Length != 0)
            {
                if (bFront)
                {
                    rctFront.InvalidateVisual();
                    if (strImageFile.Length > 0)
                    {
                        if (System.IO.File.Exists(strImageFile))
                        {
                            // The whole file is read into a byte array and decoded from a
                            // MemoryStream, so the loaded image does not keep the scan file open.
                            System.IO.BinaryReader bf = new System.IO.BinaryReader(System.IO.File.Open(strImageFile, System.IO.FileMode.Open));
                            try
                            {
                                System.IO.FileInfo fi = new System.IO.FileInfo(strImageFile);
                                byte[] data = bf.ReadBytes((int)fi.Length);
                                bf.Close();
                                BitmapImage bmpimage = new BitmapImage();
                                bmpimage.BeginInit();
                                bmpimage.StreamSource = new System.IO.MemoryStream(data);

                                bmpimage.EndInit();
                                bmpimage.CacheOption = BitmapCacheOption.OnLoad;
                                imgFront.Stretch = Stretch.Uniform;
                                imgFront.Source = bmpimage;
                                return true;
                            }
                            finally
                            {
                                if (bf != null)
                                    bf.Dispose();
                            }
                        }
                        else
                        {
                            imgFront.Source = null;
                        }
                    }
                    else
                    {
                        imgFront.Source = null;
                    }
                }
                else
                {
                    // Mirrors the front branch, using rctBack and imgBack.
                    rctBack.InvalidateVisual();
                    if (strImageFile.Length > 0)
                    {
                        if (System.IO.File.Exists(strImageFile))
                        {
                            System.IO.BinaryReader bf = new System.IO.BinaryReader(System.IO.File.Open(strImageFile, System.IO.FileMode.Open));
                            try
                            {
                                System.IO.FileInfo fi = new System.IO.FileInfo(strImageFile);
                                byte[] data = bf.ReadBytes((int)fi.Length);
                                bf.Close();
                                BitmapImage bmpimage = new BitmapImage();
                                bmpimage.BeginInit();
                                bmpimage.StreamSource = new System.IO.MemoryStream(data);

                                bmpimage.EndInit();
                                bmpimage.CacheOption = BitmapCacheOption.OnLoad;
                                imgBack.Stretch = Stretch.Uniform;
                                imgBack.Source = bmpimage;
                                return true;
                            }
                            finally
                            {
                                if (bf != null)
                                    bf.Dispose();
                            }
                        }
                        else
                        {
                            imgBack.Source = null;
                        }
                    }
                    else
                    {
                        imgBack.Source = null;
                    }
                }


                return false;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region windows function area
        /// <summary>
        /// Closing is always cancelled, so the window survives to be reused; it is only hidden, and
        /// only when no scan is pending.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            if(!m_bScanning)
                HideDlg();
        }

        private void LoadCateSetting()
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both frame positions are taken relative to the window once, at load.
            Point pt = rctFront.TransformToVisual(this).Transform(new Point(0, 0));
            m_rctFrontImage = new Rect(pt, new Size(rctFront.Width, rctFront.Height));

            pt = rctBack.TransformToVisual(this).Transform(new Point(0, 0));
            m_rectBackImage = new Rect(pt, new Size(rctBack.Width, rctBack.Height));

            // m_bInitSuccess stays false until all the setup below completes.
            // Window_IsVisibleChanged checks it, so a hide before loading finishes does not save
            // settings from half-initialized controls.
            m_bInitSuccess = false;

            WScan.SetSecondardCaller(m_hWnd);

            LoadCateSetting();
            InitLanguageSetting();
            InitSetting();
            InitCtrlString();

            m_bInitSuccess = true;
        }

        /// <summary>
        /// Both combo boxes receive the same character sets in the kernel set's order, so index idx
        /// refers to the same entry in each. The selection is the entry whose uID equals the
        /// project's stored front or back language; with no match, the selection is left as it was.
        /// </summary>
        private void InitLanguageSetting()
        {
            
            for (int idx = 0; idx < WSystem.GetKernelSet().LangCount;idx++ )
            {
                combFront.Items.Add(WSystem.GetKernelSet()[idx]);
                combBack.Items.Add(WSystem.GetKernelSet()[idx]);
                if (WSystem.GetCurrProject().LangFront == WSystem.GetKernelSet()[idx].uID)
                {
                    combFront.SelectedIndex = idx;
                }
                if (WSystem.GetCurrProject().LangBack == WSystem.GetKernelSet()[idx].uID)
                {
                    combBack.SelectedIndex = idx;
                }
            }

        }

        /// <summary>
        /// Runs each time the window is shown again and re-selects the project's languages among
        /// the items already present, instead of adding them a second time.
        /// </summary>
        private void ReloadLanguageSetting()
        {
            foreach (WSCharSet cs in combFront.Items)
            {
                if (cs.uID == WSystem.GetCurrProject().LangFront)
                {
                    combFront.SelectedItem = cs;
                }
            }
            foreach (WSCharSet cs in combBack.Items)
            {
                if (cs.uID == WSystem.GetCurrProject().LangBack)
                {
                    combBack.SelectedItem = cs;
                }
            }
        }

        private void InitCtrlString()
        {
            IndicateScanTo(true);
            UpdateDelBtnStatus();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Flags are stored as bool.ToString() text, which InitSetting compares against
        /// true.ToString(). The languages go back to the project from the selected combo entries.
        /// </summary>
        private void SaveSetting()
        {
            
            WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "IsAutoScan", IsAutoScan.ToString());
            WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "DoubleSide", IsDoubleSide.ToString());

            WSystem.GetCurrProject().LangFront = GetCharSet(true);
            WSystem.GetCurrProject().LangBack = GetCharSet(false);
        }

        /// <summary>
        /// Called once, from Window_Loaded. A missing IsAutoScan entry defaults to off and a
        /// missing DoubleSide entry defaults to on, and each default is written back so the next
        /// read finds a value.
        /// </summary>
        private void InitSetting()
        {
            string strValue = "";
            WSystem.GetCurrProject().GetSettingValue("Scan.setting", "Scan", "IsAutoScan", out strValue);

            if (strValue != null && strValue.Length != 0)
            {
                // Any stored text other than true.ToString() counts as off.
                if (strValue== true.ToString())
                {
                    chkAutoScan.IsChecked = true;
                    btnScan.IsEnabled = false;
                }
                else
                {
                    chkAutoScan.IsChecked = false;
                    btnScan.IsEnabled = true;

                }
            }
            else
            {
                chkAutoScan.IsChecked = false;
                btnScan.IsEnabled = true;
                WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "IsAutoScan", false.ToString());
            }


            WSystem.GetCurrProject().GetSettingValue("Scan.setting", "Scan", "DoubleSide", out strValue);
            if (strValue != null && strValue.Length != 0)
            {
                if (strValue == true.ToString())
                {
                    chkBack.IsChecked = true;
                    grBack.IsEnabled = true;
                    chkBack.IsEnabled = true;
                    rctBackFramInside.Visibility = Visibility.Visible;

                }
                else
                {
                    chkBack.IsChecked = false;
                    grBack.IsEnabled = false;
                    chkBack.IsEnabled = true;
                    rctBackFramInside.Visibility = Visibility.Hidden;

                }
            }
            else
            {
                chkBack.IsChecked = true;
                grBack.IsEnabled = true;
                chkBack.IsEnabled = true;

                WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "DoubleSide", true.ToString());
            }

            // Subscribed once, here. CloseDlg removes it with a new delegate, which works because
            // delegates with the same target and method compare equal.
            WSSystem.GetSystem().GetEvent().OnCardInserted += new WSEvent.EventCard(OnCardInserted);

            CheckScanner();
        }

        /// <summary>
        /// Moves the first queued button whose RecogID equals the event's ulRecogID into
        /// m_rInsertedList. The test does not use the loop's card, so it repeats once per card in
        /// e.rCardList, and an empty card list removes nothing.
        /// </summary>
        void OnCardInserted(object sender, CardEventArgs e)
        {
            
            foreach (XRecogBtn xbtn in spQuene.Children)
            {
                bool bFind = false;
                foreach(WSCard card in e.rCardList)
                {
                    if (xbtn.Param.RecogID == e.ulRecogID)
                    {
                        m_rInsertedList.Add(xbtn.Param);
                        // After the removal, break ends the inner loop and bFind then ends the
                        // outer foreach, so the Children collection is never enumerated again once
                        // it has changed.
                        spQuene.Children.Remove(xbtn);
                        bFind = true;
                        break;
                    }
                }
                if (bFind)
                    break;
            }

            UpdateCount();
            CheckQueneToRecog();
        }

        /// <summary>
        /// Scan is enabled only when idle with auto-scan off, and calibrate only when idle.
        /// </summary>
        void UpdateScanOpt()
        {
            if (m_bScanning)
            {
                btnScan.IsEnabled = false;
                btnCalibrate.IsEnabled = false;
                
            }
            else
            {
                btnCalibrate.IsEnabled = true;
                if (chkAutoScan.IsChecked == true)
                {
                    btnScan.IsEnabled = false;
                
                }
                else
                {
                    btnScan.IsEnabled = true;
                }
            }
        }

        void CheckScanner()
        {
            if (WScan.IsScannerConnect())
            {
                labCnt.Content = WScan.GetMachineName();
                UpdateScanOpt();
            }
            else
            {
                // While the scanner is disconnected, both buttons stay off whatever the scanning
                // or auto-scan state.
                labCnt.Content = "Not Connect";
                btnScan.IsEnabled = false;
                btnCalibrate.IsEnabled = false;
                
            }
        }
        /// <summary>
        /// Turning on double-sided mode recomputes the highlighted side, since a present front with
        /// an empty back now sends the next scan to the back.
        /// </summary>
        private void chkBack_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = e.Source as CheckBox;
            grBack.IsEnabled = (bool)cb.IsChecked;
            IndicateScanTo(IsCurrFront);
            rctBackFramInside.Visibility = Visibility.Visible;
        }

        private void chkBack_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = e.Source as CheckBox;
            grBack.IsEnabled = (bool)cb.IsChecked;
            // In single-sided mode only the front is ever scanned, so the highlight is forced
            // there.
            IndicateScanTo(true);
            rctBackFramInside.Visibility = Visibility.Hidden;
        }


        private void chkAutoScan_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = e.Source as CheckBox;
            if(cb.IsChecked==true)
            {
                btnScan.IsEnabled = false;
            }
            else
            {
                btnScan.IsEnabled = true;
            }
        }

        /// <summary>
        /// Turning auto-scan off goes through CheckScanner, so the scan button comes back only when
        /// a scanner is connected.
        /// </summary>
        private void chkAutoScan_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = e.Source as CheckBox;
            if (cb.IsChecked == true)
            {
                btnScan.IsEnabled = false;
            }
            else
            {
                CheckScanner();
            }
        }

        /// <summary>
        /// The only place m_bScanning changes. It refreshes the delete, scan and calibrate buttons
        /// from the new value, and disables exchange and close while a scan is pending, so the
        /// slots cannot be swapped or the window hidden mid-scan.
        /// </summary>
        private void ChangeScanStatus(bool bScanning)
        {
            m_bScanning = bScanning;
            UpdateDelBtnStatus();
            UpdateScanOpt();
            if (m_bScanning)
            {
                btnExchange.IsEnabled = false;
                btnClose.IsEnabled = false;
            }
            else
            {
                btnExchange.IsEnabled = true;
                btnClose.IsEnabled = true;
            }
        }

        /// <summary>
        /// Passes the target frame in device pixels. The start is the frame's window-relative
        /// origin scaled by the DPI factors M11 and M22, and the end adds the scaled ActualWidth
        /// and ActualHeight. At factor 1.5, a frame at (20, 40) sized 200 by 120 gives start (30,
        /// 60) and end (330, 240).
        /// </summary>
        private void ScanSide(bool bFront)
        {
            if (bFront)
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                Point posFS = rctFront.TransformToVisual(this).Transform(new Point(0, 0));
                posFS.X = posFS.X * source.CompositionTarget.TransformToDevice.M11; posFS.Y = posFS.Y * source.CompositionTarget.TransformToDevice.M22;


                Point posFE = imgFront.TransformToVisual(this).Transform(new Point(rctFront.ActualWidth, rctFront.ActualHeight));
                posFE.X = rctFront.ActualWidth * source.CompositionTarget.TransformToDevice.M11 + posFS.X ; posFE.Y =  rctFront.ActualHeight * source.CompositionTarget.TransformToDevice.M22 + posFS.Y;
                // The scanning flag is set before the request so that WndProc accepts the response
                // message.
                ChangeScanStatus(true);
                WScan.ScanCardOnWnd((int)m_hWnd, (int)posFS.X, (int)posFS.Y, (int)posFE.X, (int)posFE.Y);
            }
            else
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                Point posFS = rctBack.TransformToVisual(this).Transform(new Point(0, 0));
                posFS.X = posFS.X * source.CompositionTarget.TransformToDevice.M11; posFS.Y = posFS.Y * source.CompositionTarget.TransformToDevice.M22;


                Point posFE = imgBack.TransformToVisual(this).Transform(new Point(rctBack.ActualWidth, rctBack.ActualHeight));
                posFE.X = rctBack.ActualWidth * source.CompositionTarget.TransformToDevice.M11 + posFS.X; posFE.Y = rctBack.ActualHeight * source.CompositionTarget.TransformToDevice.M22 + posFS.Y;
                ChangeScanStatus(true);
                WScan.ScanCardOnWnd((int)m_hWnd, (int)posFS.X, (int)posFS.Y, (int)posFE.X, (int)posFE.Y);

            }
        }

        private void CheckQueneToRecog()
        {
        }

        /// <summary>
        /// Queues the current card only when its needed sides are present, or when bForce is set
        /// for a lone side. The param copies the file paths before DeleteImage clears them. In
        /// single-sided mode the back path is empty, though a back charset is still taken.
        /// </summary>
        private void AddCurrCardToReg(bool bForce=false)
        {
            if (IsNeedToRecog || bForce)
            {
                XRecogParam param = new XRecogParam();

                param.FrontFile = m_strFrontFile;
                if (IsDoubleSide)
                {
                    param.BackFile = m_strBackFile;
                }
                else
                    param.BackFile = "";

                param.FrontCharset = GetCharSet(true);
                param.BackCharset = GetCharSet(false);
                param.CateID = WSystem.GetGlobalObj().CardCollection.GetCurrentAddCategoryID();
                param.LabelID = WSystem.GetGlobalObj().CardCollection.GetCurrentLabel();
                param.Success = false;

                // Clearing the slots makes IsCurrFront true again, so the next scan starts a new
                // card at the front.
                DeleteImage(true);

                if (IsDoubleSide)
                {
                    DeleteImage(false);
                }


                XRecogBtn xrbtn = new XRecogBtn();
                xrbtn.Background = new SolidColorBrush(Colors.LightBlue);
                xrbtn.Width = 30;
                xrbtn.Param = param;
                // m_nIdx starts at 1 and increases once per queued card, giving each button a
                // running number.
                xrbtn.Index = m_nIdx;m_nIdx++;
                xrbtn.Content = xrbtn.ToString();
                // RecogID comes from AutoRecogCardtoDB, and OnCardInserted later matches this
                // value to remove the button.
                xrbtn.Param.RecogID = WSystem.AutoRecogCardtoDB(param);

                spQuene.Children.Add(xrbtn);

                IndicateScanTo(IsCurrFront);

                UpdateDelBtnStatus();
            }
        }

        /// <summary>
        /// Queues first, then scans. In double-sided mode with front and back present, the card is
        /// queued, the slots are cleared and the front is scanned; with only the front present,
        /// nothing is queued and the back is scanned.
        /// </summary>
        private void Scan()
        {
            AddCurrCardToReg(false);
            ScanSide(IsCurrFront);

        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            Scan();
        }

        /// <summary>
        /// if read two sides
        /// </summary>
        private bool IsDoubleSide
        {
            get
            {
                return (bool)chkBack.IsChecked;
            }
        }


        /// <summary>
        /// IsAutoScan
        /// </summary>
        private bool IsAutoScan
        {
            get
            {
                return (bool)chkAutoScan.IsChecked;
            }
        }


        /// <summary>
        /// A side counts as present when its path is non-null and non-empty; whether the file
        /// exists is not checked.
        /// </summary>
        private bool IsImageExist(bool bFront)
        {
            if (bFront)
            {
                if (m_strFrontFile != null && m_strFrontFile.Length > 0)
                    return true;
                else return false;
            }
            else
            {
                if (m_strBackFile != null && m_strBackFile.Length > 0)
                    return true;
                else return false;
            }

        }

        /// <summary>
        /// show if current front scaning
        /// </summary>
        private bool IsCurrFront
        {
            // Returns false in one case only: double-sided mode with the front present and the
            // back missing. Every other combination, including single-sided mode, sends the scan
            // to the front.
            get
            {
                if (IsDoubleSide)
                {
                    if (IsImageExist(true))
                    {
                        if (IsImageExist(false))
                            return true;
                        else return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }

            }
        }


        /// <summary>
        /// A card is complete with both sides in double-sided mode, or with the front alone in
        /// single-sided mode.
        /// </summary>
        private bool IsNeedToRecog
        {
            get
            {
                if (IsDoubleSide)
                {
                    if (IsImageExist(true) && IsImageExist(false))
                        return true;
                    else return false;
                }
                else
                {
                    if(IsImageExist(true))
                        return true;
                    else return false;
                }
            }
        }

        /// <summary>
        /// Casts the selected item of the requested combo to WSCharSet, so that combo needs a
        /// selection.
        /// </summary>
        private WRECOG_CharSet GetCharSet(bool bFront)
        {
            if (bFront)
                return ((WSCharSet)combFront.SelectedItem).uID;
            else
                return ((WSCharSet)combBack.SelectedItem).uID;
        }

        /// <summary>
        /// The blue frame marks the side the next scan fills. Single-sided mode always highlights
        /// the front, whatever bFront says.
        /// </summary>
        private void IndicateScanTo(bool bFront)
        {
            if (IsDoubleSide)
            {
                if (bFront)
                {
                    rctFrontFrame.Stroke = new SolidColorBrush(Colors.Blue);
                    rctBackFrame.Stroke = new SolidColorBrush(Colors.LightGray);
                }
                else
                {

                    rctFrontFrame.Stroke = new SolidColorBrush(Colors.LightGray);
                    rctBackFrame.Stroke = new SolidColorBrush(Colors.Blue);
                }

            }
            else
            {
                rctFrontFrame.Stroke = new SolidColorBrush(Colors.Blue);
                rctBackFrame.Stroke = new SolidColorBrush(Colors.LightGray);
            }
        }

        /// <summary>
        /// While scanning, both delete buttons are off; otherwise each is on only when its side
        /// holds an image path.
        /// </summary>
        private void UpdateDelBtnStatus()
        {
            if (m_bScanning)
            {
                btnBackBin.IsEnabled = false;
                btnFrontBin.IsEnabled = false;
            }
            else
            {
                btnFrontBin.IsEnabled = IsImageExist(true);

                btnBackBin.IsEnabled = IsImageExist(false);
            }
        }

        private void UpdateCount()
        {
            btnRecoged.Content = NumofRecog.ToString();
        }

        /// <summary>
        /// The path is cleared at once, so IsCurrFront, IsNeedToRecog and the delete buttons treat
        /// the side as empty while the 500 ms fade is still running.
        /// </summary>
        private void DeleteImage(bool bFront)
        {
            DoubleAnimation da;
            if (bFront)
            {
                m_strFrontFile = null;

                da = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500));
                da.Completed += new EventHandler(ImageFrontDispear);
                // HoldEnd keeps the opacity at 0 until the completion handler clears the
                // animation. That handler restores the base opacity of 1 and removes the source,
                // unless a new image was scanned into the side meanwhile.
                da.FillBehavior = FillBehavior.HoldEnd;

                imgFront.BeginAnimation(UIElement.OpacityProperty, da);

            }
            else
            {
                m_strBackFile = null;

                da = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500));
                da.Completed += new EventHandler(ImageBackDispear);
                da.FillBehavior = FillBehavior.HoldEnd;
                imgBack.BeginAnimation(UIElement.OpacityProperty, da);
            }
        }

        void ImageFrontDispear(object sender, EventArgs e)
        {
            // Passing null removes the animation, so the next image loaded into this control is
            // fully visible. An image scanned into this side during the fade keeps its source.
            imgFront.BeginAnimation(UIElement.OpacityProperty, null);
            if (!IsImageExist(true))
                imgFront.Source = null;
        }

        /// <summary>
        /// Same cleanup as ImageFrontDispear, for the back image.
        /// </summary>
        void ImageBackDispear(object sender, EventArgs e)
        {
            imgBack.BeginAnimation(UIElement.OpacityProperty, null);
            if (!IsImageExist(false))
                imgBack.Source = null;
        }
        #endregion

        #region ctrl method area
        /// <summary>
        /// After a confirmed delete, the highlight and the delete buttons are recomputed from the
        /// now-empty slot.
        /// </summary>
        private void btnFrontBin_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult ret = MessageBox.Show("Sure to delete?", "Vertify", MessageBoxButton.YesNo);
            if (ret == MessageBoxResult.Yes)
            {
                DeleteImage(true);
                IndicateScanTo(IsCurrFront);
                UpdateDelBtnStatus();
            }
        }

        private void btnBackBin_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult ret = MessageBox.Show("Sure to delete?", "Vertify", MessageBoxButton.YesNo);
            if (ret == MessageBoxResult.Yes)
            {
                DeleteImage(false);
                IndicateScanTo(IsCurrFront);
                UpdateDelBtnStatus();
            }
        }

        /// <summary>
        /// Swaps the two slots with an animation. Copies of each image are laid over the real ones
        /// and the real images are hidden. Over 300 ms the front copy slides 200 units right and
        /// the back copy 200 units left; the actual swap happens in ImgMoveFrontEnd. The overlay
        /// images are created on first use and reused later.
        /// </summary>
        private void btnExchange_Click(object sender, RoutedEventArgs e)
        {
            if (m_imgFtB == null)
            {
                m_imgFtB = new Image();
                grFront.Children.Add(m_imgFtB);
            }

            m_imgFtB.Margin = imgFront.Margin;
            m_imgFtB.Source = imgFront.Source;

            imgFront.Visibility = Visibility.Hidden;

            MoveFront(m_imgFtB, 200);

            if (m_imgBtF == null)
            {
                m_imgBtF = new Image();
                grBack.Children.Add(m_imgBtF);
            }

            m_imgBtF.Margin = imgBack.Margin;
            m_imgBtF.Source = imgBack.Source;

            imgBack.Visibility = Visibility.Hidden;

            MoveBack(m_imgBtF, -200);
        }

        /// <summary>
        /// A new TranslateTransform on each call makes every slide start from offset 0. HoldEnd
        /// keeps the overlay at its end position, where nothing shows because its source is cleared
        /// when the animation completes.
        /// </summary>
        public void MoveFront(Image target, double newX)
        {
            TranslateTransform trans = new TranslateTransform();
            target.RenderTransform = trans;
            DoubleAnimation anim1 = new DoubleAnimation(0, newX, TimeSpan.FromMilliseconds(300));
            anim1.FillBehavior = FillBehavior.HoldEnd;
            anim1.Completed += new EventHandler(ImgMoveFrontEnd);
            trans.BeginAnimation(TranslateTransform.XProperty, anim1);

        }

        /// <summary>
        /// Swaps the image sources and the file paths together, so each displayed image stays
        /// paired with the field that drives the scan state. It then shows the front again and
        /// recomputes the highlight and the delete buttons.
        /// </summary>
        void ImgMoveFrontEnd(object sender, EventArgs e)
        {
            ImageSource src = imgFront.Source;
            imgFront.Source = imgBack.Source;
            imgBack.Source = src;
            imgFront.Visibility = Visibility.Visible;
            m_imgFtB.Source = null;
            m_imgFtB.Margin = imgFront.Margin;
            String strTemp = m_strBackFile;
            m_strBackFile = m_strFrontFile;
            m_strFrontFile = strTemp;
            IndicateScanTo(IsCurrFront);
            UpdateDelBtnStatus();
        }

        public void MoveBack(Image target, double newX)
        {
            TranslateTransform trans = new TranslateTransform();
            target.RenderTransform = trans;
            DoubleAnimation anim1 = new DoubleAnimation(0, newX, TimeSpan.FromMilliseconds(300));
            anim1.FillBehavior = FillBehavior.HoldEnd;
            anim1.Completed += new EventHandler(ImgMoveBackEnd);
            trans.BeginAnimation(TranslateTransform.XProperty, anim1);

        }

        /// <summary>
        /// Only shows the back image again and empties its overlay; ImgMoveFrontEnd does the swap
        /// once, for both sides.
        /// </summary>
        void ImgMoveBackEnd(object sender, EventArgs e)
        {
            imgBack.Visibility = Visibility.Visible;
            m_imgBtF.Source = null;
            m_imgBtF.Margin = imgBack.Margin;
            
        }


        /// <summary>
        /// Undoes the registrations made in OnSourceInitialized and InitSetting when the window is
        /// actually closed.
        /// </summary>
        private void CloseDlg()
        {
            WScan.SetSecondardCaller(IntPtr.Zero);
            WSSystem.GetSystem().GetEvent().OnCardInserted -= new WSEvent.EventCard(OnCardInserted);
        }
        /// <summary>
        /// A complete card is queued automatically; in double-sided mode a lone side is queued only
        /// after the user confirms. When something was queued, hiding waits 500 ms, the same length
        /// as the fade that DeleteImage starts.
        /// </summary>
        private void HideDlg()
        {
            bool bDelay = false;
            if(IsNeedToRecog)
            {
                AddCurrCardToReg(false);
                bDelay = true;
            }
            else
            {
                // Reached only when the card is incomplete, so in double-sided mode exactly one
                // side is present when this test passes.
                if( (IsDoubleSide&&IsImageExist(true)) || (IsDoubleSide && IsImageExist(false)) )
                {
                    MessageBoxResult mbr = MessageBox.Show("Does current one side card image recog to one record?", "Please vertify", MessageBoxButton.YesNo);
                    if (mbr == MessageBoxResult.Yes)
                    {
                        AddCurrCardToReg(true);
                        bDelay = true;
                    }
                }
                
            }

            if (bDelay)
            {
                DispatcherTimer dtmr = new DispatcherTimer();
                dtmr.Tick += new EventHandler(TimerToClseWnd);
                dtmr.Interval = TimeSpan.FromMilliseconds(500);
                dtmr.Start();
            }
            else
                Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The timer fires once: it hides the window and stops itself.
        /// </summary>
        private void TimerToClseWnd(object sender, EventArgs e)
        {
            DispatcherTimer dtmr = sender as DispatcherTimer;
            Visibility = Visibility.Hidden;
            dtmr.Stop();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            HideDlg();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CloseDlg();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hiding saves the settings, but only once Window_Loaded has finished, and detaches the
        /// window from the scanner. Showing it again reloads the languages and scanner state and
        /// reattaches m_hWnd.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.OldValue && !(bool)e.NewValue)
            {
                if (m_bInitSuccess)
                    SaveSetting();

                WScan.SetSecondardCaller(IntPtr.Zero);

            }
            if (!(bool)e.OldValue && (bool)e.NewValue)
            {
                ReloadLanguageSetting();
                CheckScanner();
                LoadCateSetting();

                WScan.SetSecondardCaller(m_hWnd);
            }

        }
        #endregion
        #endregion

        #region data area
        /// <summary>
        /// Set true at the end of Window_Loaded.
        /// </summary>
        private bool m_bInitSuccess;
        /// <summary>
        /// Window handle, valid from OnSourceInitialized on; it is also passed to ScanCardOnWnd.
        /// </summary>
        private IntPtr m_hWnd = IntPtr.Zero;
        private int m_nRegMsg = 0;
        private int m_nIdx = 1;
        /// <summary>
        /// True from a scan request until its response arrives; see ChangeScanStatus.
        /// </summary>
        private bool m_bScanning = false;

        /// <summary>
        /// Path of each side's scanned image. Null or empty means the side is empty, and these
        /// fields drive IsCurrFront, IsNeedToRecog and the delete buttons.
        /// </summary>
        private string m_strFrontFile;
        private string m_strBackFile;
        
        /// <summary>
        /// Parameters of the cards whose recognition was reported; its count is NumofRecog.
        /// </summary>
        private List<XRecogParam> m_rInsertedList;
        
        private Rect m_rctFrontImage;
        private Rect m_rectBackImage;

        /// <summary>
        /// Overlay images for the exchange animation, created on first use and kept as children of
        /// grFront and grBack.
        /// </summary>
        private Image m_imgFtB;
        private Image m_imgBtF;
#endregion
    }
}
