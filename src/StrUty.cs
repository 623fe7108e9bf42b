/*
 * Converts date strings between Gregorian and Japanese era forms, maps code values to Japanese
 * labels, splits names, addresses and postcodes, and offers small value helpers for strings, XML
 * elements, Base64 and CSV lines. Many methods swallow exceptions and return an empty string, an
 * empty list, false or a default instead of throwing. The date converters share one pattern: strip
 * separators, let the sentinels "00000000", "99999999" and "99991231" through unchanged, then try
 * one or more parses. The period checks at the end call GetSeirekiORCA, which yields fixed
 * eight-digit yyyyMMdd strings with "00000000" and "99999999" for missing ends, so plain string
 * comparison orders them like dates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace BulkConfirm
{
    /// <summary>
    /// Holds no fields, so its methods share no state and can be called in any order.
    /// </summary>
    internal static class StrUty
    {
        #region "文字操作"
        #region "西暦 → 和暦"
        /// <summary>
        /// 西暦　→　和暦
        /// </summary>
        /// <param name="sDate">日付文字列(yyyymmdd対応)</param>
        /// <returns></returns>
        public static string GetWareki(string sDate)
        {
            // Gives "" for anything it cannot read. For example, "2020/03/15" becomes "20200315"
            // and then "令和02年03月15日".
            string sResult = "";
            try
            {
                // Removes '-', '.' and '/', so "2020-03-15", "2020.03.15" and "2020/03/15" all
                // become "20200315". A null input throws here and the catch returns "".
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "");
                // The sentinels come back as bare digits instead of being converted. Without this
                // check, "99991231", which is a real date, would be returned as an era date.
                if (sDate == "00000000" || sDate == "99999999" || sDate == "99991231")
                {
                    sResult = sDate;
                    return sResult;
                }

                //和暦への変換
                var item = new CultureInfo("ja-JP", true);
                // The Japanese calendar is set on a new culture instance, so "gg" gives the era
                // name and "yy" the year within the era. The current culture is not changed.
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                // A null provider means the current culture is used, but the exact "yyyyMMdd"
                // pattern still rejects impossible dates such as "20200230". Those leave the
                // result as "".
                if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    // A date earlier than the Japanese calendar's supported range makes ToString
                    // throw, and the catch turns that into "".
                    sResult = td.ToString("ggyy年MM月dd日", item);
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion
        #region "西暦 → 和暦(アルファベット)"
        /// <summary>
        /// 西暦　→　和暦(アルファベット)
        /// </summary>
        /// <param name="sDate">日付文字列(yyyymmdd対応)</param>
        /// <returns>和暦(M,T,S,H,R)</returns>
        public static string GetWarekiAlphaOrg(string sDate)
        {
            // Uses unpadded year, month and day, so the width varies: "20200315" gives "R 2.3.15"
            // and "20201001" gives "R 2.10.1". GetWarekiAlpha is the fixed-width variant.
            string sResult = "";
            try
            {
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "");
                if (sDate == "00000000" || sDate == "99999999" || sDate == "99991231")
                {
                    sResult = sDate;
                    return sResult;
                }

                //和暦への変換
                var item = new CultureInfo("ja-JP", true);
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    // Only the five listed era names are turned into letters; any other era name
                    // stays in kanji.
                    sResult = td.ToString("gg y.M.d", item).Replace("明治", "M").Replace("大正", "T").Replace("昭和", "S").Replace("平成", "H").Replace("令和", "R");
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion
        #region "年月取得"
        /// <summary>
        /// 年月取得(yyyy年MM月)
        /// </summary>
        /// <param name="sDate">日付文字列(yyyymm以上)</param>
        /// <returns></returns>
        public static string GetNengetu(string sDate)
        {
            // Needs at least six characters after the separators are removed. "2020-03" and
            // "2020-03-15" both give "2020年03月", because only the first six characters are used.
            string sResult = "";
            try
            {
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "");
                // int.Parse works as a digit check here. Non-numeric text, or a value beyond int
                // range, throws and the catch returns "".
                if (sDate.Length >= 6 && int.Parse(sDate) >= 0)
                {
                    sResult = string.Format("{0}年{1}月", sDate.Substring(0, 4), sDate.Substring(4, 2));
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion

        #region "西暦取得"
        /// <summary>
        /// 西暦取得
        /// </summary>
        /// <param name="sDate">日付文字列(yyyyMMdd、ggyyMMdd対応)</param>
        /// <returns>日付(yyyy-MM-dd)</returns>
        public static string GetSeirekiOrg(string sDate, string sFormat = "yyyy-MM-dd")
        {
            // Tries the parses in a fixed order and returns the first success in sFormat. The
            // order is the kanji era form, then the compact era form, then eight-digit Gregorian,
            // then general parsing. Unreadable input gives "".
            string sResult = "";
            try
            {
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "");
                if (sDate == "00000000" || sDate == "99999999" || sDate == "99991231")
                {
                    sResult = sDate;
                    return sResult;
                }

                var item = new CultureInfo("ja-JP", true);
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();

                // Reads strings such as "令和02年03月15日" through the Japanese-calendar culture, so
                // the era year becomes a Gregorian year before formatting.
                if (DateTime.TryParseExact(sDate, "ggyy年MM月dd日", item, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    // The result is the parsed date written in sFormat. With the default format,
                    // the era example above gives "2020-03-15".
                    sResult = td.ToString(sFormat);
                }
                else if (DateTime.TryParseExact(sDate, "gyyMMdd", item, System.Globalization.DateTimeStyles.None, out DateTime td2))
                {
                    sResult = td2.ToString(sFormat);
                }
                else if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td3))
                {
                    sResult = td3.ToString(sFormat);
                }
                else if (DateTime.TryParse(sDate, out DateTime td10))
                {
                    // The last attempt uses the current culture's general parsing, so odd input
                    // may be accepted or rejected depending on the machine's culture settings.
                    sResult = td10.ToString(sFormat);
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion

        #region "西暦 → 和暦(アルファベット)"
        /// <summary>
        /// 西暦　→　和暦(アルファベット)
        /// </summary>
        /// <param name="sDate">日付文字列(yyyymmdd対応)</param>
        /// <returns>和暦(M,T,S,H,R)</returns>
        public static string GetWarekiAlpha(string sDate)
        {
            // Produces a fixed-width era string with a one-letter era and leading zeros replaced
            // by spaces. For example, "20200315" gives "R 2. 3.15".
            string sResult = "";
            try
            {
                // Spaces become zeros before parsing, so a space-padded eight-digit date such as
                // "2020 315" is read as "20200315".
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "").Replace(" ", "0");
                if (sDate == "00000000" || sDate == "99999999" || sDate == "99991231")
                {
                    sResult = sDate;
                    return sResult;
                }

                //和暦への変換
                var item = new CultureInfo("ja-JP", true);
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    sResult = td.ToString("ggyy.MM.dd", item).Replace("明治", "M").Replace("大正", "T").Replace("昭和", "S").Replace("平成", "H").Replace("令和", "R");
                    // Intermediate "ggyy.MM.dd" output after the era letter swap, such as
                    // "R02.03.15", puts the year tens digit at index 1, the month tens digit at 4
                    // and the day tens digit at 7. Each check swaps one character for one space,
                    // so the later indexes stay valid. The trace for the example is "R02.03.15",
                    // then "R 2.03.15", then "R 2. 3.15"; index 7 holds '1', so the day is kept.
                    if (sResult.Substring(1, 1) == "0")
                    {
                        sResult = sResult.Substring(0, 1) + " " + sResult.Substring(2);
                    }
                    if (sResult.Substring(4, 1) == "0")
                    {
                        sResult = sResult.Substring(0, 4) + " " + sResult.Substring(5);
                    }
                    if (sResult.Substring(7, 1) == "0")
                    {
                        sResult = sResult.Substring(0, 7) + " " + sResult.Substring(8);
                    }
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion

        #region "西暦 → 和暦(アルファベット) ORCA用"
        /// <summary>
        /// 西暦　→　和暦(アルファベット)(ORCA用)
        /// </summary>
        /// <param name="sDate">日付文字列(yyyymmdd対応)</param>
        /// <returns>和暦(M,T,S,H,R)</returns>
        public static string GetWarekiAlphaORCA(string sDate, string sDefault = "")
        {
            // Works like GetWarekiAlpha, but empty input uses sDefault, and "99991231" is reported
            // as "99999999".
            string sResult = "";
            try
            {
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "").Replace(" ", "0");
                // This check runs after spaces have become zeros, so only input that is empty or
                // holds other whitespace, such as tabs, switches to sDefault. A null sDate throws
                // at the first Replace, so it gives "" rather than sDefault.
                if (IsEmpty(sDate))
                {
                    sDate = sDefault;
                }
                // "99991231" is folded into "99999999", so callers see a single far-future marker.
                if (sDate == "99991231")
                {
                    sDate = "99999999";
                }
                // Applies to sDefault too: a default of "00000000" or "99999999" is returned as
                // is, while a default that is a real date is converted like any other input.
                if (sDate == "00000000" || sDate == "99999999")
                {
                    sResult = sDate;
                    return sResult;
                }

                //和暦への変換
                var item = new CultureInfo("ja-JP", true);
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    // Produces the same fixed-width blanking as GetWarekiAlpha: the leading zeros
                    // of year, month and day at indexes 1, 4 and 7 become spaces.
                    sResult = td.ToString("ggyy.MM.dd", item).Replace("明治", "M").Replace("大正", "T").Replace("昭和", "S").Replace("平成", "H").Replace("令和", "R");
                    if (sResult.Substring(1, 1) == "0")
                    {
                        sResult = sResult.Substring(0, 1) + " " + sResult.Substring(2);
                    }
                    if (sResult.Substring(4, 1) == "0")
                    {
                        sResult = sResult.Substring(0, 4) + " " + sResult.Substring(5);
                    }
                    if (sResult.Substring(7, 1) == "0")
                    {
                        sResult = sResult.Substring(0, 7) + " " + sResult.Substring(8);
                    }
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion
        #region "西暦取得 (2019/04/17 string.Format("{0:D8}"で8桁保障の場合、-があると8桁保障にならない為、置換ベースに変更)"
        /// <summary>
        /// 西暦取得(2019/04/17 string.Format("{0:D8}"で8桁保障の場合、-があると8桁保障にならない為、置換ベースに変更) 
        /// </summary>
        /// <param name="sDate">日付文字列(yyyyMMdd、gyyMMdd(M,T,S,H,R、1～5)対応)</param>
        /// <returns>日付(yyyy-MM-dd)</returns>
        public static string GetSeireki(string sDate, string sFormat = "yyyy-MM-dd")
        {
            // Accepts eight-digit Gregorian dates, kanji era dates and seven-character era codes,
            // and returns the date in sFormat. Unreadable input gives "".
            string sResult = "";
            try
            {
                // Spaces become zeros, so GetWarekiAlpha output reads back: "R 2. 3.15" becomes "R
                // 2 315" and then "R020315".
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "").Replace(" ", "0");
                if (sDate == "00000000" || sDate == "99999999" || sDate == "99991231")
                {
                    sResult = sDate;
                    return sResult;
                }

                // A seven-character input is taken as one era code followed by yy, MM and dd. The
                // code may be a letter, M/T/S/H/R, or a digit from 1 to 5.
                if (sDate.Length == 7)
                {
                    switch (sDate.Substring(0, 1))
                    {
                        case "M":
                        case "1":
                            //明 治
                            sDate = string.Format("{0}{1}年{2}月{3}日", "明治", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "T":
                        case "2":
                            //大　正
                            sDate = string.Format("{0}{1}年{2}月{3}日", "大正", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "S":
                        case "3":
                            //昭　和
                            sDate = string.Format("{0}{1}年{2}月{3}日", "昭和", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "H":
                        case "4":
                            //平　成
                            sDate = string.Format("{0}{1}年{2}月{3}日", "平成", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "R":
                        case "5":
                            //令　和
                            sDate = string.Format("{0}{1}年{2}月{3}日", "令和", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        // An unrecognised first character leaves the seven characters unchanged,
                        // so they go on to the Gregorian and general parses.
                        default:
                            break;
                    }
                }

                var item = new CultureInfo("ja-JP", true);
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();

                // Catches both the rebuilt era codes and kanji era input that already came in that
                // form.
                if (DateTime.TryParseExact(sDate, "ggyy年MM月dd日", item, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    sResult = td.ToString(sFormat);
                }
                else if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td2))
                {
                    // Handles plain eight-digit Gregorian input, such as "20200315".
                    sResult = td2.ToString(sFormat);
                }
                else if (DateTime.TryParse(sDate, out DateTime td10))
                {
                    // General parsing with the current culture is the last attempt, so its results
                    // can depend on the machine's culture settings.
                    sResult = td10.ToString(sFormat);
                }
            }
            catch
            {
                sResult = "";
            }
            return sResult;
        }
        #endregion

        #region "西暦取得 (string.Format("{0:D8}"で8桁保障の場合、-があると8桁保障にならない為、置換ベースに変更)"
        /// <summary>
        /// 西暦取得(ORCA用、string.Format("{0:D8}"で8桁保障の場合、-があると8桁保障にならない為、置換ベースに変更) 
        /// </summary>
        /// <param name="sDate">日付文字列(yyyyMMdd、gyyMMdd(M,T,S,H,R、1～5)対応)</param>
        /// <returns>日付(yyyyMMdd)</returns>
        public static string GetSeirekiORCA(string sDate, string sDefault = "")
        {
            // A variant of GetSeireki with a fixed yyyyMMdd output and the same sDefault and
            // "99991231" handling as GetWarekiAlphaORCA. Its results are equal-length digit
            // strings, which the period checks compare as text.
            string sResult = "";
            // No separators are used, so "2020-03-15" and "R020315" both come back as "20200315".
            string sFormat = "yyyyMMdd";
            try
            {
                sDate = sDate.Replace("-", "").Replace(".", "").Replace("/", "").Replace(" ", "0");
                // Only empty or non-space-whitespace input uses sDefault. The period checks pass
                // "00000000" for a missing start and "99999999" for a missing end.
                if (IsEmpty(sDate))
                {
                    sDate = sDefault;
                }
                if (sDate == "99991231")
                {
                    sDate = "99999999";
                }
                if (sDate == "00000000" || sDate == "99999999")
                {
                    sResult = sDate;
                    return sResult;
                }

                // Expands seven-character era codes in the same way as GetSeireki: "H310430"
                // becomes "平成31年04月30日".
                if (sDate.Length == 7)
                {
                    switch (sDate.Substring(0, 1))
                    {
                        case "M":
                        case "1":
                            //明 治
                            sDate = string.Format("{0}{1}年{2}月{3}日", "明治", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "T":
                        case "2":
                            //大　正
                            sDate = string.Format("{0}{1}年{2}月{3}日", "大正", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "S":
                        case "3":
                            //昭　和
                            sDate = string.Format("{0}{1}年{2}月{3}日", "昭和", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "H":
                        case "4":
                            //平　成
                            sDate = string.Format("{0}{1}年{2}月{3}日", "平成", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        case "R":
                        case "5":
                            //令　和
                            sDate = string.Format("{0}{1}年{2}月{3}日", "令和", sDate.Substring(1, 2), sDate.Substring(3, 2), sDate.Substring(5, 2));
                            break;
                        default:
                            break;
                    }
                }

                var item = new CultureInfo("ja-JP", true);
                item.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();

                // Uses the same parse order as GetSeireki: the kanji era form, then eight-digit
                // Gregorian, then general parsing.
                if (DateTime.TryParseExact(sDate, "ggyy年MM月dd日", item, System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    sResult = td.ToString(sFormat);
                }
                else if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime td2))
                {
                    sResult = td2.ToString(sFormat);
                }
                else if (DateTime.TryParse(sDate, out DateTime td10))
                {
                    sResult = td10.ToString(sFormat);
                }
            }
            catch
            {
                // On failure the result is "", which sorts before every digit string when the
                // caller compares periods.
                sResult = "";
            }
            return sResult;
        }
        #endregion

        #region "日付チェック"
        /// <summary>
        /// 日付チェック
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static bool IsDate(string sValue)
        {
            bool bResult = false;

            try
            {
                // Sentinel inputs pass through GetSeireki unchanged, so "00000000", "99999999"
                // and "99991231" count as valid dates here.
                string sDate = GetSeireki(sValue, "yyyy-MM-dd");
                // GetSeireki returns "" for anything it cannot read, so an empty result means the
                // input is not a date.
                if (IsEmpty(sDate))
                {
                    return false;
                }

                if (sDate == "00000000" || sDate == "99999999" || sDate == "99991231")
                {
                    return true;
                }

                // Any other result is in yyyy-MM-dd form, and TryParse confirms it reads as a
                // date.
                bResult = DateTime.TryParse(sDate, out DateTime tmp);
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        #endregion

        #region "GetHankaku"
        /// <summary>
        /// 　半角取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <param name="iLength"></param>
        /// <param name="iStart"></param>
        /// <returns></returns>
        public static string GetHankaku(string sStr, int iLength = 0, int iStart = 0)
        {
            // Converts full-width characters to half-width and then optionally cuts a slice. For
            // example, "ＡＢＣＤＥ" with iLength 3 and iStart 1 gives "BCD".
            string sResult = Microsoft.VisualBasic.Strings.StrConv(sStr, Microsoft.VisualBasic.VbStrConv.Narrow, 0);
            if (iStart < 0)
            {
                iStart = 0;
            }
            // A slice is taken only when the text is longer than iLength; otherwise iStart is
            // ignored and the whole text is returned. If iStart plus iLength runs past the end,
            // Substring throws and nothing here catches it.
            if (iLength != 0 && sResult.Length > iLength)
            {
                sResult = sResult.Substring(iStart, iLength);
            }
            return sResult;
        }
        #endregion
        #region "GetZenkaku"
        /// <summary>
        /// 全角取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <param name="iLength"></param>
        /// <param name="iStart"></param>
        /// <returns></returns>
        public static string GetZenkaku(string sStr, int iLength = 0, int iStart = 0)
        {
            // Mirrors GetHankaku, but widens half-width characters, with the same slicing rules.
            string sResult = Microsoft.VisualBasic.Strings.StrConv(sStr, Microsoft.VisualBasic.VbStrConv.Wide, 0);
            if (iStart < 0)
            {
                iStart = 0;
            }
            if (iLength != 0 && sResult.Length > iLength)
            {
                sResult = sResult.Substring(iStart, iLength);
            }
            return sResult;
        }
        /// <summary>
        /// カタカナに変換
        /// </summary>
        /// <param name="sStr"></param>
        /// <param name="iLength"></param>
        /// <param name="iStart"></param>
        /// <returns></returns>
        public static string GetKatakana(string sStr, int iLength = 0, int iStart = 0)
        {
            // Converts hiragana to katakana, with the same slicing rules as GetHankaku.
            string sResult = Microsoft.VisualBasic.Strings.StrConv(sStr, Microsoft.VisualBasic.VbStrConv.Katakana, 0);
            if (iStart < 0)
            {
                iStart = 0;
            }
            if (iLength != 0 && sResult.Length > iLength)
            {
                sResult = sResult.Substring(iStart, iLength);
            }
            return sResult;
        }
        /// <summary>
        /// Converts to hiragana after first widening the text, so half-width katakana become
        /// full-width katakana before the hiragana conversion. The slicing rules are the same as in
        /// GetHankaku.
        /// </summary>
        public static string GetHiragana(string sStr, int iLength = 0, int iStart = 0)
        {
            string sResult = Microsoft.VisualBasic.Strings.StrConv(GetZenkaku(sStr), Microsoft.VisualBasic.VbStrConv.Hiragana, 0);
            if (iStart < 0)
            {
                iStart = 0;
            }
            if (iLength != 0 && sResult.Length > iLength)
            {
                sResult = sResult.Substring(iStart, iLength);
            }
            return sResult;
        }
        #endregion
        #region "QkanGetName"
        /// <summary>
        /// 氏名の分割
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static List<string> QkanGetName(string sStr)
        {
            List<string> lstRet = new List<string>();
            try
            {
                sStr = sStr.Replace("　", " ");
                string[] sName = sStr.Split(' ');
                foreach (string str in sName)
                {
                    lstRet.Add(str);
                }
            }
            catch
            {
                lstRet = new List<string>();
            }
            return lstRet;
        }
        /// <summary>
        /// Reads a list entry by index without throwing. An index past the end gives "", and a
        /// negative index or a null list throws inside the try, which also gives "".
        /// </summary>
        public static string GetArrayValue(List<string> lstStr, int index)
        {
            string sRet = "";
            try
            {
                if (lstStr.Count > index)
                {
                    sRet = lstStr[index];
                }
            }
            catch
            {
                sRet = "";
            }
            return sRet;
        }
        #endregion
        #region "QkanGetAddress"
        /// <summary>
        /// 住所の分割
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static List<string> QkanGetAddress(string sStr)
        {
            // Returns up to three parts in order: the prefecture, the municipality and the
            // remainder.
            List<string> lstRet = new List<string>();
            try
            {
                //都道府県抽出
                try
                {
                    // Matches two or three characters followed by 都, 道, 府 or 県. The lazy optional
                    // third character lets "東京都" and "北海道" match with two characters, and "神奈川県"
                    // with three.
                    Match m = Regex.Match(sStr, @"...??[都道府県]");
                    lstRet.Add(m.Value);
                    // If nothing matched, m.Value is empty, and Replace throws for an empty search
                    // string. The inner catch swallows this, so the list starts with "" and the
                    // address is left whole. Replace removes every occurrence of the matched text,
                    // not only the first.
                    sStr = sStr.Replace(m.Value, "");
                }
                catch
                {
                    //処理なし
                }

                //市区町村抽出
                Match n = Regex.Match(sStr, @"(?:旭川|伊達|石狩|盛岡|奥州|田村|南相馬|那須塩原|東村山|武蔵村山|羽村|十日町|上越|富山|野々市|大町|蒲郡|四日市|姫路|大和郡山|廿日市|下松|岩国|田川|大村)市|.+?郡(?:玉村|大町|.+?)[町村]|.+?市.+?区|.+?[市区町村]");
                lstRet.Add(n.Value);
                // When no municipality matches, Replace throws on the empty value, and the outer
                // catch discards the whole list, so the caller gets an empty list.
                sStr = sStr.Replace(n.Value, "");

                //後は番地そのま追加
                lstRet.Add(sStr);
            }
            catch
            {
                lstRet = new List<string>();
            }
            return lstRet;
        }
        #endregion
        #region "QkanGetZip"
        /// <summary>
        /// 郵便ｺｰﾄﾞ
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static List<string> QkanGetZip(string sStr)
        {
            // Splits a postcode into its first three and next four digits after removing hyphens,
            // so "123-4567" gives ["123", "4567"]. Anything after the seventh character is
            // ignored, and shorter input gives an empty list.
            List<string> lstRet = new List<string>();
            try
            {
                sStr = sStr.Replace("-", "");
                if (sStr.Length >= 7)
                {
                    lstRet.Add(sStr.Substring(0, 3));
                    lstRet.Add(sStr.Substring(3, 4));
                }
            }
            catch
            {
                lstRet = new List<string>();
            }
            return lstRet;
        }
        #endregion
        #region "GetQkanHokenType"
        /// <summary>
        /// 保険タイプ取得
        /// </summary>
        /// <param name="sHoken"></param>
        /// <param name="sKbn"></param>
        /// <returns></returns>
        public static string GetQkanHokenType(string sHoken, string sKbn)
        {
            // Returns "1" unless a rule below applies, and also when anything throws.
            string sRet = "1";
            try
            {
                //医療扶助は3
                if (sKbn == "A1")
                {
                    // An sKbn of "A1" decides the type before sHoken is looked at, so sHoken may
                    // then be null or empty.
                    sRet = "3";
                    return sRet;
                }

                //5桁 国保          / 6桁->国保
                //6桁 健保＋法別番号 / 67 後期 / 39 退職
                sHoken = sHoken.Trim();
                // Length is checked before the prefixes, so a five- or six-character number
                // starting with "67" or "39" is still type "2".
                if (sHoken.Length == 5 || sHoken.Length == 6)
                {
                    sRet = "2";
                }
                else if (sHoken.Substring(0, 2) == "67")
                {
                    // Numbers of any other length are classified by their first two characters:
                    // "67123456" gives "4", "39123456" gives "5", and other values stay "1".
                    sRet = "4";
                }
                else if (sHoken.Substring(0, 2) == "39")
                {
                    sRet = "5";
                }
            }
            catch
            {
                // A trimmed number shorter than two characters, other than the length cases above,
                // makes Substring throw, so it lands here as "1". A null sHoken does the same.
                sRet = "1";
            }
            return sRet;
        }
        #endregion
        #region "GetQkanHonKzkType"
        /// <summary>
        /// 本家区分
        /// </summary>
        /// <param name="sKbn"></param>
        /// <param name="sClass"></param>
        /// <returns></returns>
        public static string GetQkanHonKzkType(string sKbn, string sClass)
        {
            // A non-empty sKbn is returned unchanged and untrimmed. Only when it is blank is the
            // code derived from sClass.
            string sRet = "1";
            try
            {
                if (NotEmpty(sKbn))
                {
                    sRet = sKbn;
                }
                else
                {
                    // These are the same B codes that GetGtTekiyoKbn names. B01 to B03 become "5",
                    // B04 to B10 become "4", and any other class, including null, becomes "1".
                    switch (sClass)
                    {
                        case "B01":
                        case "B02":
                        case "B03":
                            sRet = "5";
                            break;
                        case "B04":
                        case "B05":
                        case "B06":
                        case "B07":
                        case "B08":
                        case "B09":
                        case "B10":
                            sRet = "4";
                            break;
                        default:
                            sRet = "1";
                            break;

                    }
                }
            }
            catch
            {
                sRet = "1";
            }
            return sRet;
        }
        #endregion
        #endregion
        #region "Split処理"
        /// <summary>
        /// Split処理
        /// </summary>
        /// <param name="sStr">対象文字列</param>
        /// <param name="iIndex">戻り値Index</param>
        /// <returns></returns>
        public static string GetSplit(string sStr, int iIndex)
        {
            // Splits on any of the listed separator characters and returns the requested field.
            // For example, "2020/03/15" with index 1 gives "03". An index past the end gives "",
            // and empty fields between adjacent separators count as fields.
            string sRet = "";
            char[] cChk = { ' ', ',', '.', ':', '/', '-', '|'};
            //split指定時
            string[] strSplit = sStr.Split(cChk);
            if (strSplit.Length > iIndex)
            {
                sRet = strSplit[iIndex];
            }
            return sRet;
        }
        #endregion
        #region "性別"
        /// <summary>
        /// 性別を日本語に
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetSex(string sStr)
        {
            // Unknown codes give "". GetSexCode maps any unknown label to "3", so a round trip of
            // unknown input ends as "未設定".
            string sRet = "";
            switch (sStr)
            {
                case "1":
                    sRet = "男";
                    break;
                case "2":
                    sRet = "女";
                    break;
                case "3":
                    sRet = "未設定";
                    break;
            }
            return sRet;
        }
        /// <summary>
        /// 性別を日本語からコードに
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetSexCode(string sStr)
        {
            // Any text other than exactly "男" or "女", including null or padded text, becomes "3".
            string sRet = "";
            switch (sStr)
            {
                case "男":
                    sRet = "1";
                    break;
                case "女":
                    sRet = "2";
                    break;
                default:
                    sRet = "3";
                    break;
            }
            return sRet;
        }
        #endregion
        #region "診療タイプ"
        /// <summary>
        /// 診療タイプを日本語に
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetSinryo(string sStr)
        {
            // Codes must be two characters with a leading zero: "1" is not "01" and gives "".
            string sRet = "";
            switch (sStr)
            {
                case "01":
                    sRet = "入院";
                    break;
                case "02":
                    sRet = "入院外";
                    break;
                case "03":
                    sRet = "歯科";
                    break;
                case "04":
                    sRet = "調剤";
                    break;
                case "05":
                    sRet = "訪問看護";
                    break;
                default:
                    sRet = "";
                    break;
            }
            return sRet;
        }
        #endregion
        #region "併用区分"
        /// <summary>
        /// 併用区分取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetHeiyo(string sStr)
        {
            // Unknown codes give "不明" here, while some other lookups in this class return ""
            // instead.
            string sRet = "";
            switch (sStr)
            {
                case "01":
                    sRet = "単独";
                    break;
                case "02":
                    sRet = "併用";
                    break;
                default:
                    sRet = "不明";
                    break;
            }
            return sRet;
        }
        #endregion
        #region "有無コード"
        /// <summary>
        /// 有無コード取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetUmu(string sStr)
        {
            // Uses the same two-character codes as GetHeiyo, with "不明" for anything else.
            string sRet = "";
            switch (sStr)
            {
                case "01":
                    sRet = "あり";
                    break;
                case "02":
                    sRet = "なし";
                    break;
                default:
                    sRet = "不明";
                    break;
            }
            return sRet;
        }
        #endregion
        #region "保険区分"
        /// <summary>
        /// 保険区分取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetHokenKbn(string sStr)
        {
            // Unknown codes give "". The "A1" code is the same value that GetQkanHokenType treats
            // as a separate type.
            string sRet = "";
            switch (sStr)
            {
                case "01":
                    sRet = "被保険者証（一般）";
                    break;
                case "02":
                    sRet = "被保険者証（退職）";
                    break;
                case "03":
                    sRet = "短期被保険者証（一般）";
                    break;
                case "04":
                    sRet = "短期被保険者証（退職）";
                    break;
                case "05":
                    sRet = "被保険者資格証明書";
                    break;
                case "06":
                    sRet = "特例退職被保険者証";
                    break;
                case "07":
                    sRet = "自衛官診療証";
                    break;
                case "A1":
                    sRet = "医療扶助";
                    break;
                default:
                    sRet = "";
                    break;
            }
            return sRet;
        }
        #endregion
        /// <summary>
        /// 資格有効性区分取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetValidity(string sStr)
        {
            // Unknown codes are passed through as the label, and the empty string has its own
            // label. A null input matches no case and is returned as null through the default
            // branch.
            string sRet = "";
            switch (sStr)
            {
                case "1":
                    sRet = "有効";
                    break;
                case "2":
                    sRet = "無効";
                    break;
                case "3":
                    sRet = "無効（新しい資格あり）";
                    break;
                case "4":
                    sRet = "該当資格なし";
                    break;
                case "5":
                    sRet = "複数該当";
                    break;
                case "6":
                    sRet = "有効（未登録）";
                    break;
                case "":
                    sRet = "不明なエラー";
                    break;
                default:
                    sRet = sStr;
                    break;
            }
            return sRet;
        }
        #region "区分コードの取得"
        /// <summary>
        /// 区分コード値の取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetQkanKbn(string sStr)
        {
            // Turns the one-character codes "1" to "5" into labels, and anything else into "不明".
            string sRet = "";
            switch (sStr)
            {
                case "1":
                    sRet = "社保";
                    break;
                case "2":
                    sRet = "国保";
                    break;
                case "3":
                    sRet = "公費";
                    break;
                case "4":
                    sRet = "退職";
                    break;
                case "5":
                    sRet = "後期";
                    break;
                default:
                    sRet = "不明";
                    break;
            }
            return sRet;
        }
        /// <summary>
        /// 本家区分取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetQkanHonKzkKbn(string sStr)
        {
            // Codes "4" and "5" are the values that GetQkanHonKzkType derives from the B classes.
            string sRet = "";
            switch (sStr)
            {
                case "1":
                    sRet = "本人";
                    break;
                case "2":
                    sRet = "家族";
                    break;
                case "3":
                    sRet = "６歳";
                    break;
                case "4":
                    sRet = "高一";
                    break;
                case "5":
                    sRet = "高7";
                    break;
                default:
                    sRet = "不明";
                    break;
            }
            return sRet;
        }
        /// <summary>
        /// 未就学有無取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetMisyugaku(string sStr)
        {
            string sRet = "";
            // Only the exact string "1" yields the label; everything else gives "".
            if (sStr == "1")
            {
                sRet = "未就学該当";
            }
            else
            {
                sRet = "";
            }
            return sRet;
        }
        #endregion
        #region "適用区分区分コード値の取得"
        /// <summary>
        /// 適用区分区分コード値の取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetGtKbn(string sStr)
        {
            // Unknown codes give "".
            string sRet = "";
            switch (sStr)
            {
                case "01":
                    sRet = "限度額適用区分認定証";
                    break;
                case "02":
                    sRet = "限度額適用・標準負担額減額認定証";
                    break;
                case "03":
                    sRet = "標準負担額減額認定証";
                    break;
                default:
                    sRet = "";
                    break;
            }
            return sRet;

        }
        /// <summary>
        /// 適用区分取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetGtTekiyoKbn(string sStr)
        {
            // The order of the cases does not matter; each code maps directly, and unknown codes
            // give "".
            string sRet = "";
            switch (sStr)
            {
                case "A01":
                    sRet = "ア";
                    break;
                case "A02":
                    sRet = "イ";
                    break;
                case "A03":
                    sRet = "ウ";
                    break;
                case "A04":
                    sRet = "エ";
                    break;
                case "A05":
                    sRet = "オ";
                    break;
                case "A06":
                    sRet = "オ（境）";
                    break;
                case "B01":
                    sRet = "現役並みⅢ";
                    break;
                case "B02":
                    sRet = "現役並みⅡ";
                    break;
                case "B03":
                    sRet = "現役並みⅠ";
                    break;
                case "B09":
                    sRet = "一般Ⅱ";
                    break;
                case "B10":
                    sRet = "一般Ⅰ";
                    break;
                case "B04":
                    sRet = "一般";
                    break;
                case "B05":
                    sRet = "低所得Ⅱ";
                    break;
                case "B06":
                    sRet = "低所得Ⅰ";
                    break;
                case "B07":
                    sRet = "低所得Ⅰ（老福）";
                    break;
                case "B08":
                    sRet = "低所得Ⅰ（境）";
                    break;
                default:
                    sRet = "";
                    break;
            }
            return sRet;
        }
        #endregion
        #region "特定疾病区分コード値の取得"
        /// <summary>
        /// 特定疾病区分コード値の取得
        /// </summary>
        /// <param name="sStr"></param>
        /// <returns></returns>
        public static string GetTsKbn(string sStr)
        {
            // Unknown codes give "".
            string sRet = "";
            switch (sStr)
            {
                case "1":
                    sRet = "人工透析を必要とする慢性腎不全";
                    break;
                case "2":
                    sRet = "先天性血液凝固因子障害（第VIII因子、第IX因子）";
                    break;
                case "3":
                    sRet = "血液凝固因子製剤の投与に起因するHIV感染症";
                    break;
                default:
                    sRet = "";
                    break;
            }
            return sRet;

        }
        #endregion
        #region "各値系"
        /// <summary>
        /// 空文字チェック
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static bool IsEmpty(string sValue)
        {
            // Treats null, "" and whitespace-only text as empty; for example, "  " gives true.
            // Several helpers here rely on this test.
            bool bRet = false;
            try
            {
                if (sValue != null)
                {
                    bRet = string.IsNullOrEmpty(sValue.Trim());
                }
                else
                {
                    bRet = true;
                }
            }
            catch
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Compares the trimmed ToString forms with a culture-aware, case-sensitive comparison, so
        /// 1 and "1 " count as equal. A null on either side throws inside the try and gives false,
        /// so two nulls are not the same.
        /// </summary>
        public static bool IsSame(object obj1, object obj2)
        {
            bool bRet = false;
            try
            {
                string chk1 = obj1.ToString().Trim();
                string chk2 = obj2.ToString().Trim();
                if (string.Compare(chk1, chk2) == 0)
                {
                    bRet = true;
                }
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Mirrors IsEmpty, so whitespace-only text counts as empty.
        /// </summary>
        public static bool NotEmpty(string sValue)
        {
            return !IsEmpty(sValue);
        }

        /// <summary>
        /// XElement.Value joins all descendant text, and the result is trimmed. A null element
        /// gives "".
        /// </summary>
        public static string GetValue(XElement elem)
        {
            string sRet = string.Empty;
            try
            {
                if (elem != null)
                {
                    sRet = elem.Value.Trim();
                }
            }
            catch
            {
                sRet = string.Empty;
            }
            return sRet;
        }

        /// <summary>
        /// A null element gives sDefault unchanged and untrimmed; only the catch path trims the
        /// default.
        /// </summary>
        public static string GetValue(XElement elem, string sDefault)
        {
            string sRet = sDefault;
            try
            {
                if (elem != null)
                {
                    sRet = elem.Value.Trim();
                }
            }
            catch
            {
                sRet = sDefault.Trim();
            }
            return sRet;
        }

        /// <summary>
        /// Takes the first element of the sequence. An empty sequence makes First throw, which
        /// gives "", and so does a null sequence.
        /// </summary>
        public static string GetValue(IEnumerable<XElement> elem)
        {
            string sRet = string.Empty;
            try
            {
                if (elem != null)
                {
                    sRet = elem.First().Value.Trim();
                }
            }
            catch
            {
                sRet = string.Empty;
            }
            return sRet;
        }

        /// <summary>
        /// 文字列→Bool型に変換
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static bool GetBool(string sValue)
        {
            // Only "1" after trimming is true; "true", "0", blank and null are all false.
            bool bRet = false;
            try
            {
                if (NotEmpty(sValue))
                {
                    bRet = ((sValue.Trim() == "1") ? true : false);
                }
            }
            catch
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// 文字列→Int型に変換
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static int GetInt(string sValue, int iDefault = 0)
        {
            // int.TryParse accepts surrounding whitespace and a sign, so " 12 " gives 12.
            // Overflowing or non-numeric text keeps iDefault.
            int iRet = iDefault;

            try
            {
                // TryParse writes its own variable, so a failed parse keeps iDefault.
                if (NotEmpty(sValue) && int.TryParse(sValue, out int iWork))
                {
                    iRet = iWork;
                }
            }
            catch
            {
                iRet = iDefault;
            }

            return iRet;
        }

        /// <summary>
        /// 日付文字列を yyyy/MM/dd に変換
        /// </summary>
        /// <param name="sDate"></param>
        /// <returns></returns>
        public static string GetDateValue(string sDate, string sDefault = "")
        {
            // Removes separators and formats the first eight characters as yyyy/MM/dd without
            // checking that they are digits. For example, "2020-03-15T10" gives "2020/03/15".
            // Shorter input gives sDefault, and a null sDate throws because this method has no
            // catch.
            string sRet = "";

            string work = sDate.Replace("/", "").Replace("-", "").Replace(".", "");

            if (work.Length >= 8)
            {
                sRet = work.Substring(0, 4) + "/" + work.Substring(4, 2) + "/" + work.Substring(6, 2);
            }
            else
            {
                sRet = sDefault;
            }

            return sRet;
        }

        /// <summary>
        /// csvファイル出力用
        /// </summary>
        /// <param name="values"></param>
        /// <param name="i"></param>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static string AppendLine(string[] values, int i = -1, string sValue = "")
        {
            // Builds one comma-joined line ending in "\n", without quoting values that contain
            // commas.
            StringBuilder sb = new StringBuilder();

            if (i > -1 && values.Length > i)
            {
                // This writes into the caller's array, so the replacement stays in values after
                // the call.
                values[i] = sValue;
            }

            foreach (string value in values)
            {
                // The comma test looks at the builder's length, not the position, so leading empty
                // values add no comma: {"", "b"} gives "b\n".
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(value);
            }
            sb.Append("\n");

            return sb.ToString();
        }

        /// <summary>
        /// Joins the two strings with CRLF only when sBase has content. For example, ("a", "b")
        /// gives "a\r\nb", while a blank or whitespace sBase is simply concatenated, whitespace
        /// included.
        /// </summary>
        public static string AppendString(string sBase, string sValue)
        {
            string sResult = "";
            if (NotEmpty(sBase))
            {
                sResult = string.Format("{0}\r\n{1}", sBase, sValue);
            }
            else
            {
                sResult = string.Format("{0}{1}", sBase, sValue);
            }

            return sResult;
        }

        /// <summary>
        /// Adds sValue as a final field. The same length-based comma rule applies, so if all values
        /// are empty, the line is just sValue and "\n".
        /// </summary>
        private static string AppendLine(string[] values, string sValue)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string value in values)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(value);
            }
            if (sb.Length > 0)
                sb.Append(",");

            sb.Append(sValue);
            sb.Append("\n");

            return sb.ToString();
        }

        /// <summary>
        /// base64エンコード
        /// </summary>
        /// <param name="sData"></param>
        /// <returns></returns>
        public static string ToBase64String(string sData, Encoding enc = null)
        {
            // Encodes the text's bytes in enc, or in UTF-8 when enc is null. A null sData throws
            // in GetBytes and gives "".
            string sRet = "";
            try
            {
                if (enc == null)
                {
                    enc = Encoding.UTF8;
                }
                sRet = Convert.ToBase64String(enc.GetBytes(sData));
            }
            catch
            {
                sRet = "";
            }
            return sRet;

        }

        /// <summary>
        /// base64デコード
        /// </summary>
        /// <param name="sData"></param>
        /// <returns></returns>
        public static string FromBase64String(string sData, Encoding enc = null)
        {
            // Decodes with enc, or with UTF-8 when enc is null; it must match the encoding used by
            // ToBase64String. Invalid Base64 or a null input gives "".
            string sRet = "";
            try
            {
                if (enc == null)
                {
                    enc = Encoding.UTF8;
                }
                sRet = enc.GetString(Convert.FromBase64String(sData));
            }
            catch
            {
                sRet = "";
            }
            return sRet;

        }

        /// <summary>
        /// 全角半角の違いを無視して2つの文字列を比較する
        /// </summary>
        /// <param name="strA">比較する文字列</param>
        /// <param name="strB">比較する文字列</param>
        /// <returns>等しいときはtrue、等しくないときはfalse</returns>
        public static bool IgnoreWidth(string strA, string strB)
        {
            // Uses the current culture and ignores only width, so "ＡＢＣ" equals "ABC" but "abc"
            // does not.
            bool bRet = false;

            if (CultureInfo.CurrentCulture.CompareInfo.Compare(strA, strB, CompareOptions.IgnoreWidth) == 0)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// 負担者番号、受給者番号、適用期間を比較して一致状況を返す
        /// </summary>
        /// <param name="onsKh"></param>
        /// <param name="orcaKh"></param>
        /// <returns></returns>
        public static int CheckSeiho(Kouhi onsKh, Kouhi orcaKh, bool bLogFlg)
        {
            // Returns 0 when the second argument's Class is not "012", and 1 when it is but
            // nothing matches. It returns 3 for matching numbers with the first period inside the
            // second, 2 for periods that only overlap, and -1 on an exception.
            int iRet = 0;

            try
            {
                // Both numbers from each side are lowered and narrowed, so width or case
                // differences do not block a match.
                string sOnsFutanNo = Microsoft.VisualBasic.Strings.StrConv(onsKh.FutanNo.Trim(), Microsoft.VisualBasic.VbStrConv.Lowercase | Microsoft.VisualBasic.VbStrConv.Narrow, 0);
                string sOnsJyukyushaNo = Microsoft.VisualBasic.Strings.StrConv(onsKh.JyukyushaNo.Trim(), Microsoft.VisualBasic.VbStrConv.Lowercase | Microsoft.VisualBasic.VbStrConv.Narrow, 0);

                // Missing dates become "00000000" or "99999999", so an absent start or end counts
                // as unbounded in the comparisons below.
                string sOnsStart = GetSeirekiORCA(onsKh.StartDate, "00000000");
                string sOnsEnd = GetSeirekiORCA(onsKh.EndDate, "99999999");

                string sOrcaFutanNo = Microsoft.VisualBasic.Strings.StrConv(orcaKh.FutanNo, Microsoft.VisualBasic.VbStrConv.Lowercase | Microsoft.VisualBasic.VbStrConv.Narrow, 0);
                string sOrcaJyukyushaNo = Microsoft.VisualBasic.Strings.StrConv(orcaKh.JyukyushaNo, Microsoft.VisualBasic.VbStrConv.Lowercase | Microsoft.VisualBasic.VbStrConv.Narrow, 0);

                string sOrcaStart = GetSeirekiORCA(orcaKh.StartDate, "00000000");
                string sOrcaEnd = GetSeirekiORCA(orcaKh.EndDate, "99999999");

                if (bLogFlg == true)
                {
                    TraceLog.Write(string.Format("{0}[{1}] {2}[{3}]", sOnsFutanNo, sOnsJyukyushaNo, sOrcaFutanNo, sOrcaJyukyushaNo));
                }
                // Only this class value takes part in the comparison; any other class leaves the
                // result at 0.
                if (orcaKh.Class == "012")
                {
                    iRet = 1;
                    // Result 3 needs both numbers to match and the second period to contain the
                    // first. For example, a first period of 20200401 to 20200930 inside a second
                    // period of 20200101 to 20210331 qualifies.
                    if ((sOnsFutanNo == sOrcaFutanNo) && (sOnsJyukyushaNo == sOrcaJyukyushaNo) && (string.Compare(sOrcaStart, sOnsStart) <= 0) && (string.Compare(sOrcaEnd, sOnsEnd) >= 0))
                    {
                        iRet = 3;
                        if (bLogFlg == true)
                        {
                            TraceLog.Write(string.Format("負担者番号 一致、受給者番号 一致、有効期限 範囲内"));
                        }
                    }
                    else if ((string.Compare(sOnsEnd, sOrcaStart) >= 0) && (string.Compare(sOnsStart, sOrcaEnd) <= 0))
                    {
                        // The overlap test is inclusive and ignores the numbers. For example, a
                        // first period from 20200401 with no end, against a second period of
                        // 20200101 to 20210331, is not contained but overlaps, so the result is 2.
                        iRet = 2;
                        if (bLogFlg == true)
                        {
                            TraceLog.Write(string.Format("適用期間重複 オン資適用期間{0}～{1} ORCA適用期間{2}～{3}", sOnsStart, sOnsEnd, sOrcaStart, sOrcaEnd));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a null number or a null argument, is reported as -1 and
                // logged only when bLogFlg is set.
                iRet = -1;
                if (bLogFlg == true)
                {
                    TraceLog.Write("負担者番号、受給者番号チェックエラー", e);
                }

            }
            return iRet;
        }

        /// <summary>
        /// Returns true when the two periods share at least one day, compared as yyyyMMdd strings
        /// with missing ends unbounded. A period ending 20200331 overlaps one starting 20200331.
        /// </summary>
        public static bool QkanCheckKikan(QkanHoken qknHkn, HokenInfo hi)
        {
            bool bRet = false;
            try
            {
                string sQkanStart = GetSeirekiORCA(qknHkn.StartDate, "00000000");
                string sQkanEnd = GetSeirekiORCA(qknHkn.EndDate, "99999999");
                string sShikakuFrom = GetSeirekiORCA(hi.ShikakuFrom, "00000000");
                string sShikakuTo = GetSeirekiORCA(hi.ShikakuTo, "99999999");

                // Two periods overlap when each one ends on or after the other's start. An
                // unreadable date converts to "", which sorts before every digit string.
                if ((string.Compare(sQkanEnd, sShikakuFrom) >= 0) && (string.Compare(sQkanStart, sShikakuTo) <= 0))
                {
                    bRet = true;
                }
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Runs the same inclusive overlap test as the QkanHoken overload on a QkanKouhi period.
        /// </summary>
        public static bool QkanCheckKikan(QkanKouhi qknKhi, HokenInfo hi)
        {
            bool bRet = false;
            try
            {
                string sQkanStart = GetSeirekiORCA(qknKhi.StartDate, "00000000");
                string sQkanEnd = GetSeirekiORCA(qknKhi.EndDate, "99999999");
                string sShikakuFrom = GetSeirekiORCA(hi.ShikakuFrom, "00000000");
                string sShikakuTo = GetSeirekiORCA(hi.ShikakuTo, "99999999");

                if ((string.Compare(sQkanEnd, sShikakuFrom) >= 0) && (string.Compare(sQkanStart, sShikakuTo) <= 0))
                {
                    bRet = true;
                }
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Copies the numbers and the period from the result into a Kouhi with Class "012", the
        /// value CheckSeiho needs before it compares. Dates are stored in yyyy-MM-dd form, or as a
        /// sentinel when the source held one. A failure returns an empty Kouhi.
        /// </summary>
        public static Kouhi SetKouhiData(FujoResult fjr)
        {
            Kouhi knh = new Kouhi();
            try
            {
                knh.FutanNo = fjr.FutansyaNo;
                knh.JyukyushaNo = fjr.JukyusyaNo;
                knh.Class = "012";
                knh.Name = "生活保護";
                knh.StartDate = BulkConfirm.StrUty.GetSeireki(fjr.ShikakuFrom, "yyyy-MM-dd");
                knh.EndDate = BulkConfirm.StrUty.GetSeireki(fjr.ShikakuTo, "yyyy-MM-dd");
            }
            catch
            {
                knh = new Kouhi();
            }
            return knh;
        }

        /// <summary>
        /// Swaps index 1 and index 3 and leaves every other index unchanged, so applying it twice
        /// gives the original index.
        /// </summary>
        public static int GetPtlistIndex(int index)
        {
            int iRet = index;

            switch(index)
            {
                case 1:
                    iRet = 3;
                    break;
                case 3:
                    iRet = 1;
                    break;
            }

            return iRet;
        }
        #endregion
    }
}
