/*
 * Lenient conversion extensions on string that return a fallback (0, false or null) where parsing
 * would throw. Decimal parsing turns every comma into a point and then parses with en-US, so "3,5"
 * and "3.5" both give 3.5.
 */
using System;
using System.Globalization;
using System.Text;

namespace Presentation_App.Helpers
{
    public static class StringExtensions
    {

        /// <summary>
        /// A null string converts to 0, and text that is not an integer, such as "12.5", also ends
        /// in 0, so a real zero and a failure look the same.
        /// </summary>
        public static int ToInt(this string str)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch (Exception)
            {

            }
            return 0;
        }

        public static double ToDouble(this string str)
        {
            try
            {
                // Thousands separators break this: "1,234.5" becomes "1.234.5", which fails to
                // parse and returns 0. A null string also ends in 0 by way of the caught
                // exception.
                str = str.Replace(",", ".");
                return Convert.ToDouble(str, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception)
            {

            }
            return 0;
        }
        public static double? ToDoubleNullable(this string str)
        {
            try
            {
                str = str.Replace(",", ".");
                return Convert.ToDouble(str, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception)
            {

            }
            return null;
        }

        public static float ToFloat(this string str)
        {
            try
            {
                str = str.Replace(",", ".");
                return Convert.ToSingle(str, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception)
            {

            }
            return 0;
        }

        public static float? ToFloatNullable(this string str)
        {
            try
            {
                str = str.Replace(",", ".");
                return Convert.ToSingle(str, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// A null string still gives 0 rather than null, because Convert.ToInt32 maps null to 0.
        /// </summary>
        public static int? ToIntNullable(this string str)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Normalises integer text, for example "007" becomes "7"; text that is not an integer
        /// gives null.
        /// </summary>
        public static string ToIntString(this string str)
        {
            try
            {
                return Convert.ToInt32(str).ToString() ?? "";
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Trimmed and compared case-insensitively; only "1" and "true" count as true, and
        /// everything else, null included, is false.
        /// </summary>
        public static bool ToBool(this string str)
        {
            if (str == null) return false;
            str = str.ToUpper().Trim();
            return (str == "1" || str == "TRUE");
        }

        /// <summary>
        /// Null input gives false, not null; null comes back only for unrecognised text such as
        /// "yes".
        /// </summary>
        public static bool? ToBoolNullable(this string str)
        {

            if (str == null) return false;
            str = str.ToUpper().Trim();
            if (str == "0" || str == "FALSE") return false;
            if (str == "1" || str == "TRUE") return true;
            return null;
        }

        /// <summary>
        /// DateTime.Parse follows the current culture, so the same text can parse to different
        /// dates on different devices.
        /// </summary>
        public static DateTime? ToDateTimeNullable(this string str)
        {
            if(string.IsNullOrEmpty(str)) return null;
            try
            {
                return DateTime.Parse(str);
            }
            catch(Exception)
            {
                return null;
            }

        }


        public static byte[] ToByteArray(this string str)
        {
            return new UTF8Encoding().GetBytes(str);
        }

    }
}
