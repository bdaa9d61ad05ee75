/*
 * Converts between flat character offsets in a string and line indexes. Lines are separated by
 * Environment.NewLine, and each separator counts toward the offsets.
 */
using System;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    public static class StringExtension
    {
        /// <summary>
        /// 从字符串中根据字符串索引得到字符在文档中的位置
        /// </summary>
        /// <param name="contextStr">字符串</param>
        /// <param name="charIndex">字符索引</param>
        /// <returns>字符在文档中的行位置</returns>
        public static int GetLineIndexFromCharacterIndex(this string contextStr, int charIndex)
        {
            int result = -1;
            // An offset equal to the string's length is still accepted; a negative or longer one
            // returns -1.
            if (charIndex < 0 || contextStr.Length < charIndex)
            {
                return result;
            }

            string[] strings = contextStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int charIndexCount = 0;
            for (int i = 0; i < strings.Length; i++)
            {
                result = i;
                charIndexCount += strings[i].Length;
                if (charIndexCount >= charIndex)
                {
                    break;
                }
                charIndexCount += Environment.NewLine.Length;
            }
            return result;
        }

        /// <summary>
        /// 从字符串中根据位置得到字符最大的字符索引
        /// </summary>
        /// <param name="contextStr">字符串</param>
        /// <param name="lineIndex">所在文档中的行索引</param>
        /// <returns>得到最大的字符索引</returns>
        public static int GetCharacterIndexFromLineIndex(this string contextStr, int lineIndex)
        {
            int charIndex = 0;
            if (lineIndex < 0)
            {
                return charIndex;
            }
            string[] lines = contextStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // A negative or too-large line index falls back to 0, the same result as the first
            // line.
            if (lineIndex > (lines.Length - 1))
            {
                return charIndex;
            }
            lineIndex--;
            for (; lineIndex >= 0; lineIndex--)
            {
                charIndex = charIndex + lines[lineIndex].Length + Environment.NewLine.Length;
            }
            return charIndex;
        }
    }
}
