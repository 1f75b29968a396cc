using System;
using System.Collections.Generic;

namespace BRALAZO
{
    // 可在面向 COM 的互操作性的編碼專案中使用此類別，若要基於正向開發的考量 --> 直接採用 [ComVisble(false)] (不給 COM)
    // --> 便於 ToStrEx, ToInt 轉換後 Parsing 
    /// <summary>
    /// 組件指令&例外殊常等 EM_STR, EM_INT 轉換類
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EnumEx
    {
        /// <summary>
        /// Per-type lookup caches keyed by the type's hash code; each inner map is built once by
        /// AddEnumType and only read afterwards.
        /// </summary>
        private static Dictionary<int, Dictionary<string, Enum>> _Str2EmDict = new Dictionary<int, Dictionary<string, Enum>>();
        private static Dictionary<int, Dictionary<Enum, string>> _Em2StrDict = new Dictionary<int, Dictionary<Enum, string>>();

        /// <summary>
        /// 組成 EnumType 所需之 Dict, ex: enum print{1,2} , Dict<print, Dict<"print.I", print.I>>, dict< print, print.I >
        /// </summary>
        /// <param name="emType"></param>
        /// <returns></returns>
        static int AddEnumType(Type emType)
        {
            // Type hash code is the cache key, so both dictionaries share the same key for one
            // enum type.
            int typeKey = emType.GetHashCode();

            // 避免重覆加入
            if (!_Str2EmDict.ContainsKey(typeKey))
            {
                var str2EmDict = new Dictionary<string, Enum>() ;
                var em2StrDict = new Dictionary<Enum, string>();

                // Enum values sharing one number collapse to one entry in em2StrDict, since Enum
                // equality compares value; the last name read wins.
                foreach (var em in Enum.GetValues(emType))
                {
                    Enum e = (Enum)em;
                    string eStr = em.ToString();

                    str2EmDict[eStr] = e;
                    em2StrDict[e] = eStr;
                }

                // Both maps are stored together, so a key present in _Str2EmDict is always present
                // in _Em2StrDict.
                _Str2EmDict[typeKey] = str2EmDict;
                _Em2StrDict[typeKey] = em2StrDict;
            }

            return typeKey;
        }

        /// <summary>
        /// 此敘述為可客製化用，轉換 Enum to Str value_ex
        /// </summary>
        /// <param name="em"></param>
        /// <returns></returns>
        public static string ToStrEx(this Enum em)
        {
            // 确认是否存在 enumEx
            int typeKey = AddEnumType(em.GetType());

            // Throws KeyNotFoundException for a value with no named member, such as a combined
            // flag value.
            return _Em2StrDict[typeKey][em];
        }

        /// <summary>
        /// 此敘述為可客製化用，轉換 Enum to int index_ex
        /// </summary>
        /// <param name="em"></param>
        /// <returns></returns>
        public static int ToInt(this Enum em)
        {
            return Convert.ToInt32(em);
        }

        /// <summary>
        /// 此敘述為可客製化用，轉換 String to Enum value_ex
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Enum ToEnumEx(this string str, Type emType)
        { 
            int typeKey = AddEnumType(emType);

            // Lookup is case-sensitive and exact; an unknown or differently cased name throws
            // KeyNotFoundException.
            return _Str2EmDict[typeKey][str];
        }// ToEnumEx
    } // c.s
}
