/*
 * Stores project settings as text files of bracketed sections and key=value lines in one folder,
 * one file for each file name a caller passes. Each read parses the whole file again. Each write
 * reads the file, changes one key and writes the whole file back, so nothing is cached, and a new
 * WSProject on the same folder sees every value that was saved. LangFront and LangBack are two
 * keys in the Lang section of Project.setting. Their value is written as the enum name and parsed
 * back on each get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WSBKernel;

namespace WSBSystem
{
    /// <summary>
    /// A project and its settings: files of sections and keys in the project's folder.
    /// </summary>
    public class WSProject
    {
        public WSProject(string strFolder)
        {
            m_strFolder = strFolder;
        }

        public WRECOG_CharSet LangFront
        {
            get { return GetLang("LangFront"); }
            set { SetSettingValue(LANG_FILE, LANG_SECTION, "LangFront", value.ToString()); }
        }

        public WRECOG_CharSet LangBack
        {
            get { return GetLang("LangBack"); }
            set { SetSettingValue(LANG_FILE, LANG_SECTION, "LangBack", value.ToString()); }
        }

        /// <summary>
        /// A key never saved gives null.
        /// </summary>
        public void GetSettingValue(string strFile, string strSection, string strKey, out string strValue)
        {
            Dictionary<string, string> rKeys;
            strValue = null;
            // If the file, the section or the key is missing, strValue keeps the null set just
            // above.
            if (ReadSetting(strFile).TryGetValue(strSection, out rKeys))
                rKeys.TryGetValue(strKey, out strValue);
        }

        public void SetSettingValue(string strFile, string strSection, string strKey, string strValue)
        {
            Dictionary<string, Dictionary<string, string>> rSections = ReadSetting(strFile);
            Dictionary<string, string> rKeys;
            // A section that does not exist yet is created, so the first write to an empty folder
            // works.
            if (!rSections.TryGetValue(strSection, out rKeys))
                rSections[strSection] = rKeys = new Dictionary<string, string>();
            rKeys[strKey] = strValue;

            // The file is rebuilt from the parsed sections. Lines the parser skipped, such as keys
            // placed before any section, are lost on the next write.
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> section in rSections)
            {
                sb.AppendLine("[" + section.Key + "]");
                foreach (KeyValuePair<string, string> key in section.Value)
                    sb.AppendLine(key.Key + "=" + key.Value);
            }
            // The folder may not exist before the first write, so it is created here.
            Directory.CreateDirectory(m_strFolder);
            File.WriteAllText(Path.Combine(m_strFolder, strFile), sb.ToString());
        }

        private Dictionary<string, Dictionary<string, string>> ReadSetting(string strFile)
        {
            Dictionary<string, Dictionary<string, string>> rSections = new Dictionary<string, Dictionary<string, string>>();
            string strPath = Path.Combine(m_strFolder, strFile);
            if (!File.Exists(strPath))
                return rSections;

            Dictionary<string, string> rKeys = null;
            foreach (string strLine in File.ReadAllLines(strPath))
            {
                string s = strLine.Trim();
                // The line is split at the first '=', so "a=b=c" gives key "a" and value "b=c".
                // Only the whole line is trimmed, so "a = b" gives key "a " and value " b".
                int nEqual = s.IndexOf('=');
                // Lines with no '=' or a leading '=' are ignored. Keys before the first section
                // header are also ignored. A repeated section or key keeps the last one read.
                if (s.StartsWith("[") && s.EndsWith("]"))
                    rSections[s.Substring(1, s.Length - 2)] = rKeys = new Dictionary<string, string>();
                else if (rKeys != null && nEqual > 0)
                    rKeys[s.Substring(0, nEqual)] = s.Substring(nEqual + 1);
            }
            return rSections;
        }

        /// <summary>
        /// A language never saved is the kernel's first charset.
        /// </summary>
        private WRECOG_CharSet GetLang(string strKey)
        {
            string strValue;
            WRECOG_CharSet cs;
            GetSettingValue(LANG_FILE, LANG_SECTION, strKey, out strValue);
            // TryParse fails on the null that an unsaved key gives. A name written by
            // value.ToString(), such as CS_JAPANESE, parses back.
            if (Enum.TryParse(strValue, out cs))
                return cs;
            // The fallback comes from the kernel set of the global system, even when this
            // WSProject was created on its own.
            return WSSystem.GetSystem().GetKernelSet()[0].uID;
        }

        private const string LANG_FILE = "Project.setting";
        private const string LANG_SECTION = "Lang";
        private readonly string m_strFolder;
    }
}
