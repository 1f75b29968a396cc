/*
 * Holds shared constants: integer profile slots as static readonly fields, a static table from
 * endpoint type numbers to short labels, and event data carrying one endpoint ID.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BRALAZO
{
    /// <summary>
    /// ComVisible(false) keeps the type out of COM type export and registration even when the
    /// assembly is COM visible.
    /// </summary>
    [ComVisible(false)]
    public struct ProfileIndex
    {
        public static readonly int Movie = 0;
        public static readonly int Music = 1;
        public static readonly int Game = 2;
        public static readonly int Voice = 3;
        public static readonly int User1 = 4;
        public static readonly int Auto = 5;
        public static readonly int Off = 6;
    }

    [ComVisible(false)]
    public class DBMappings
    {
        public DBMappings() { }

        // https://msdn.microsoft.com/en-us/library/windows/desktop/dd370809(v=vs.85).aspx
        public static readonly Dictionary<uint, string> EndpointMapping = new Dictionary<uint, string>
        {
            {1, "internal_speaker" },
            {3, "headphone_port" },
            {10, "other" },
            {9, "hdmi" },
        };

    }

    [ComVisible(false)]
    public class DatabaseUpdatedEventArgs : System.EventArgs
    {
        public int EndpointID { get; set; }
    }
}; // namespace Bralazo;
