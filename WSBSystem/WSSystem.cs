using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using WSBKernel;
using WSBScan;

namespace WSBSystem
{
    public enum LOG_LEVEL { LV_WARNING }

    /// <summary>
    /// The one system of the program: scanner, events, kernel charsets, the current project and
    /// its cards. Its folder (the project's settings and the log) is WSB_PROJECT_DIR, by default
    /// "WSAScanWzd" in the user's local application data.
    /// </summary>
    public class WSSystem
    {
        private static readonly Lazy<WSSystem> s_System = new Lazy<WSSystem>(() => new WSSystem());

        public static WSSystem GetSystem()
        {
            return s_System.Value;
        }

        private WSSystem()
        {
            string strFolder = Environment.GetEnvironmentVariable("WSB_PROJECT_DIR");
            if (string.IsNullOrEmpty(strFolder))
                strFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WSAScanWzd");
            m_Project = new WSProject(strFolder);
            m_strLogFile = Path.Combine(strFolder, "WSSystem.log");
        }

        public WSScan GetScan()
        {
            return m_Scan;
        }

        public WSEvent GetEvent()
        {
            return m_Event;
        }

        public WSKernelSet GetKernelSet()
        {
            return m_KernelSet;
        }

        public WSProject GetCurrProject()
        {
            return m_Project;
        }

        public WSGlobalObj GetGlobalObj()
        {
            return m_GlobalObj;
        }

        public void WriteLog(string strModule, LOG_LEVEL level, string strText)
        {
            lock (m_LogLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_strLogFile));
                File.AppendAllText(m_strLogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} [{2}] {3}{4}",
                    DateTime.Now, level, strModule, strText, Environment.NewLine));
            }
        }

        /// <summary>
        /// Returns the card's recognition id at once. The card is inserted afterwards, posted to the
        /// caller's SynchronizationContext (a worker thread where there is none), so OnCardInserted
        /// reaches the caller on its own thread once it has stored the id.
        /// </summary>
        public ulong AutoRecogCardtoDB(XRecogParam param)
        {
            ulong ulRecogID = (ulong)Interlocked.Increment(ref m_lRecogID);
            SynchronizationContext ctx = SynchronizationContext.Current ?? new SynchronizationContext();
            ctx.Post(delegate { InsertCard(param, ulRecogID); }, null);
            return ulRecogID;
        }

        private void InsertCard(XRecogParam param, ulong ulRecogID)
        {
            List<WSCard> rCardList = new List<WSCard>();
            if (File.Exists(param.FrontFile))
            {
                WSCard card = new WSCard(param);
                m_GlobalObj.CardCollection.Add(card);
                rCardList.Add(card);
                param.Success = true;
            }
            else
            {
                WriteLog("System", LOG_LEVEL.LV_WARNING, "card " + ulRecogID + " not inserted, front image missing: " + param.FrontFile);
            }
            m_Event.NotifyCardInserted(this, new CardEventArgs { ulRecogID = ulRecogID, rCardList = rCardList });
        }

        private readonly WSScan m_Scan = new WSScan();
        private readonly WSEvent m_Event = new WSEvent();
        private readonly WSKernelSet m_KernelSet = new WSKernelSet();
        private readonly WSGlobalObj m_GlobalObj = new WSGlobalObj();
        private readonly WSProject m_Project;
        private readonly string m_strLogFile;
        private readonly object m_LogLock = new object();
        private long m_lRecogID = 0;
    }

    public class WSGlobalObj
    {
        public WSCardCollection CardCollection { get; } = new WSCardCollection();
    }

    /// <summary>
    /// The cards of the program, and the category and label that new cards go into.
    /// </summary>
    public class WSCardCollection
    {
        public int GetCurrentAddCategoryID()
        {
            return m_nCurrentCategoryID;
        }

        public int GetCurrentLabel()
        {
            return m_nCurrentLabel;
        }

        internal void Add(WSCard card)
        {
            lock (m_rCards)
                m_rCards.Add(card);
        }

        private readonly List<WSCard> m_rCards = new List<WSCard>();
        private int m_nCurrentCategoryID = 0;
        private int m_nCurrentLabel = 0;
    }
}
