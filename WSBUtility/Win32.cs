using System.Runtime.InteropServices;

namespace WSBUtility
{
    /// <summary>
    /// Calls into user32; nothing here runs until a caller uses it.
    /// </summary>
    public static class Win32
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);
    }
}
