/*
 * Splits a profile name at its first underscore into a main and a sub part, or takes both parts
 * directly, and rebuilds the joined name with an underscore only when the sub part is non-empty.
 */
using System;

namespace BRALAZO
{
    /// <summary>
    /// 名稱操作工具子類
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ProfNameUtil
    {
        public ProfNameUtil(string main, string sub)
        {
            MainName = main;
            SubName = sub;
        }

        /// <summary>
        /// 單一字串拆分，MainProf_SubProf (check _ is existed), 預設通常 _後方無字元
        /// </summary>
        /// <param name="profileName"></param>
        public ProfNameUtil(string profileName)
        {
            int idx = profileName.IndexOf('_');

            // With no underscore, or one at index 0, neither property is set, so MainName, SubName
            // and FullName all stay null.
            if (idx > 0)
            {
                MainName = profileName.Substring(0, idx);
                // Example: "A_B_" gives SubName "B"; "A_" gives an empty SubName, so HasSubProfile
                // is false and FullName is "A".
                SubName = profileName.Substring(idx + 1).Trim('_');
            }
        }

        public string MainName { get; private set; }
        public string SubName { get; private set; }
        public bool HasSubProfile { get { return !string.IsNullOrEmpty(SubName); } }
        public string FullName
        {
            get { return HasSubProfile ? $"{MainName}_{SubName}" : MainName; }
        }
    }// c.s
}
