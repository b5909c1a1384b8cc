/*
 * Defines a button that carries a recognition parameter, a flag for whether recognition is
 * running, and an index that serves as its text form.
 */
using System;
using System.Windows.Controls;
using WSBSystem;

namespace WSAScanWzd
{
    public class XRecogBtn:Button
    {
        XRecogParam m_Param;
        bool m_bRecoging = false;
        public XRecogParam Param
        {
            get { return m_Param; }
            set { m_Param = value; }
        }

        public bool IsRecoging
        {
            get { return m_bRecoging; }
            set { m_bRecoging = value; }
        }

        /// <summary>
        /// The index alone is the string form, so index 3 gives "3".
        /// </summary>
        public override string ToString()
        {
            return Index.ToString();
        }

        public int Index { get; set; }
    }
}
