// Stand-in for the card scanner and its scan manager, a device that is not part of this project.
// It scans from a folder of card images (WSB_SCAN_DIR, by default "ScanCards" in the user's
// documents): the folder exists = the scanner is connected, a scan takes the first image out of it,
// and an image put into it is a card put into the scanner. It posts what happens, as the scan
// manager does, to the window last set with SetSecondardCaller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using WSBUtility;

namespace WSBScan
{
    public class WSScan
    {
        public enum SCAN_MSG { SCAN_STATUS, PRE_SCAN_RESPONSE, SCAN_RESPONSE, SET_SCANER_RESPONSE, SCANNER_NAME }
        public enum SCAN_STATUS { SCAN_IMAGE_REDY, SCAN_SCANNING, SCAN_NOTCONNECT, SCAN_CONNECTED }
        public enum XPRE_SCAN_RTN_VALUE { PRESCAN_SUCCESS = 0, PRESCAN_NO_CARD = 1 }
        public enum XSCAN_RTN_VALUE { SCANRV_SUCCESS = 0, SCANRV_READ_FAILED = 1 }

        public WSScan()
        {
            m_strFolder = Environment.GetEnvironmentVariable("WSB_SCAN_DIR");
            if (string.IsNullOrEmpty(m_strFolder))
                m_strFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ScanCards");
        }

        /// <summary>
        /// The window that gets the scan messages; IntPtr.Zero stops the posting. The folder is
        /// watched from the first call on.
        /// </summary>
        public void SetSecondardCaller(IntPtr hWnd)
        {
            lock (m_Lock)
            {
                m_hWnd = hWnd;
                if (m_Timer == null)
                {
                    m_bConnected = IsScannerConnect();
                    m_rImages = GetImages();
                    m_Timer = new Timer(WatchFolder, null, 500, 500);
                }
            }
        }

        public bool IsScannerConnect()
        {
            return Directory.Exists(m_strFolder);
        }

        public string GetMachineName()
        {
            return "Folder " + Path.GetFileName(m_strFolder);
        }

        public string GetScanedCard()
        {
            return m_strScanedCard;
        }

        /// <summary>
        /// The scan area of the window is not drawn on: the image is only taken out of the folder.
        /// </summary>
        public void ScanCardOnWnd(int hWnd, int x1, int y1, int x2, int y2)
        {
            lock (m_Lock)
            {
                string strImage = GetImages().FirstOrDefault();
                if (strImage == null)
                {
                    Post(SCAN_MSG.PRE_SCAN_RESPONSE, (int)XPRE_SCAN_RTN_VALUE.PRESCAN_NO_CARD);
                    return;
                }
                Post(SCAN_MSG.PRE_SCAN_RESPONSE, (int)XPRE_SCAN_RTN_VALUE.PRESCAN_SUCCESS);
                string strTaken = Path.Combine(Path.GetTempPath(), "WSBScan", DateTime.Now.Ticks + "_" + Path.GetFileName(strImage));
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strTaken));
                    File.Move(strImage, strTaken);
                    m_strScanedCard = strTaken;
                    Post(SCAN_MSG.SCAN_RESPONSE, (int)XSCAN_RTN_VALUE.SCANRV_SUCCESS);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Post(SCAN_MSG.SCAN_RESPONSE, (int)XSCAN_RTN_VALUE.SCANRV_READ_FAILED);
                }
            }
        }

        private List<string> GetImages()
        {
            try
            {
                return Directory.GetFiles(m_strFolder)
                    .Where(f => s_Exts.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.Ordinal).ToList();
            }
            catch (IOException)
            {
                return new List<string>();
            }
        }

        private void WatchFolder(object state)
        {
            lock (m_Lock)
            {
                bool bConnected = IsScannerConnect();
                List<string> rImages = GetImages();
                if (bConnected != m_bConnected)
                    Post(SCAN_MSG.SCAN_STATUS, (int)(bConnected ? SCAN_STATUS.SCAN_CONNECTED : SCAN_STATUS.SCAN_NOTCONNECT));
                else if (rImages.Except(m_rImages).Any())
                    Post(SCAN_MSG.SCAN_STATUS, (int)SCAN_STATUS.SCAN_IMAGE_REDY);
                m_bConnected = bConnected;
                m_rImages = rImages;
            }
        }

        private void Post(SCAN_MSG msg, int nValue)
        {
            if (m_hWnd == IntPtr.Zero)
                return;
            if (m_nRegMsg == 0)
                m_nRegMsg = Win32.RegisterWindowMessage("SCANMANGERX");
            PostMessage(m_hWnd, m_nRegMsg, (IntPtr)(int)msg, (IntPtr)nValue);
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private static readonly string[] s_Exts = { ".jpg", ".jpeg", ".png", ".bmp" };
        private readonly object m_Lock = new object();
        private readonly string m_strFolder;
        private IntPtr m_hWnd = IntPtr.Zero;
        private int m_nRegMsg = 0;
        private string m_strScanedCard;
        private Timer m_Timer;
        private bool m_bConnected;
        private List<string> m_rImages;
    }
}
