/*
 * Shortens a string for WPF display by summing glyph advance widths. When the string does not fit,
 * it keeps the string's start and end around a suffix. Room is reserved next to the text for the
 * application resource string ChangePosition. The out parameter reports the full untruncated text
 * width plus that reserved width, for use in layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Utils.Helpers
{
    public class StrHelper
    {
        public static string Trim(string source, string suffix, double width, Typeface face, double fontsize, out double SyncFolderPositionWidth)
        {
            double sourceWidth = 0.0, changePositionWidth = 0.0;
            if (string.IsNullOrEmpty(source))
            {
                SyncFolderPositionWidth = 0.0;
                return "";
            }

            string leftString = "";
            string rightString = "";

            GlyphTypeface glyphTypeface;
            // FindResource below throws if the application has no ChangePosition resource. When
            // the face is null or has no glyph typeface, all widths stay 0 and both parts stay
            // empty, so the method returns just the suffix with an out width of 0.
            if (face != null && face.TryGetGlyphTypeface(out glyphTypeface))
            {

                // 基础元素 "更改位置"
                string changePositionStr = Application.Current.FindResource("ChangePosition") as string;
                if (!string.IsNullOrEmpty(changePositionStr))
                {
                    // Each width is the glyph's advance width, in em units, times fontsize. A
                    // character missing from the map leaves glyphIndex at 0 and is measured as
                    // glyph 0.
                    foreach (var item in changePositionStr)
                    {
                        ushort glyphIndex;
                        glyphTypeface.CharacterToGlyphMap.TryGetValue(item, out glyphIndex);
                        changePositionWidth += (glyphTypeface.AdvanceWidths[glyphIndex] * fontsize);
                    }
                }
                // 计算目录名长度
                if (!string.IsNullOrEmpty(source))
                {
                    foreach (var item in source)
                    {
                        ushort glyphIndex;
                        glyphTypeface.CharacterToGlyphMap.TryGetValue(item, out glyphIndex);
                        sourceWidth += (glyphTypeface.AdvanceWidths[glyphIndex] * fontsize);
                    }
                }
                // 如果是小于目标长度则返回全部
                if (sourceWidth <= (width - changePositionWidth))
                {
                    // The out width is the same sum that the truncating paths report, so callers
                    // always get the full text width plus the reserved width.
                    SyncFolderPositionWidth = sourceWidth + changePositionWidth;
                    return source;

                }
                else
                {
                    double targetUseWidth = width;  // 可以放置按钮的总宽
                    if (glyphTypeface != null)
                    {

                        double changePositionStrAdvanceWidths = 0.0;    // 已截取部分的总长
                        double sufSuffixWidth = 0.0;                  // 省略提示符 总长

                        // 计算省略提示符总长
                        if (!string.IsNullOrEmpty(suffix))
                        {
                            foreach (var item in suffix)
                            {
                                ushort glyphIndex;
                                glyphTypeface.CharacterToGlyphMap.TryGetValue(item, out glyphIndex);
                                sufSuffixWidth += (glyphTypeface.AdvanceWidths[glyphIndex] * fontsize);
                            }
                        }

                        // What is left after the suffix and reserved width is split evenly between
                        // the two ends. For example, width 200, suffix 12 and reserved 40 give
                        // (200 − 12 − 40) / 2 = 74 per side.
                        targetUseWidth = (targetUseWidth - sufSuffixWidth - changePositionWidth) / 2;

                        // 计算前面的长度
                        if (targetUseWidth > 0)
                        {
                            changePositionStrAdvanceWidths = 0;

                            string strleft = string.Empty;
                            foreach (var item in source)
                            {
                                ushort glyphIndex;
                                glyphTypeface.CharacterToGlyphMap.TryGetValue(item, out glyphIndex);
                                double tempWidth = (glyphTypeface.AdvanceWidths[glyphIndex] * fontsize);
                                // The loop stops at the first character that would push the
                                // running width past the side budget. The left part is therefore
                                // the longest prefix that fits, within 74 in the example above.
                                if ((changePositionStrAdvanceWidths + tempWidth) > targetUseWidth)
                                {
                                    leftString = strleft;
                                    break;
                                }
                                strleft += item;
                                changePositionStrAdvanceWidths += tempWidth;
                            }
                        }
                        else
                        {
                            // With no room left for text, only the suffix is returned, or a
                            // literal "..." when width does not exceed the suffix's width. The out
                            // width is still the full text width.
                            SyncFolderPositionWidth = (sourceWidth + changePositionWidth);
                            if (width > sufSuffixWidth)
                                return suffix;
                            else
                                return "...";
                        }

                        // The right part is measured from the end of the text by walking the
                        // reversed string.
                        string reverse = Daoxu(source);

                        // 计算右侧长度
                        if (targetUseWidth > 0)
                        {
                            changePositionStrAdvanceWidths = 0;

                            string strleft = string.Empty;
                            foreach (var item in reverse)
                            {
                                ushort glyphIndex;
                                glyphTypeface.CharacterToGlyphMap.TryGetValue(item, out glyphIndex);
                                double tempWidth = (glyphTypeface.AdvanceWidths[glyphIndex] * fontsize);
                                if ((changePositionStrAdvanceWidths + tempWidth) > targetUseWidth)
                                {
                                    rightString = strleft;
                                    break;
                                }
                                // Prepending each character restores the original order. For
                                // "abcdef" with room for two characters, the right part is "ef".
                                strleft = item.ToString() + strleft;
                                changePositionStrAdvanceWidths += tempWidth;
                            }
                        }
                        else
                        {
                            SyncFolderPositionWidth = (sourceWidth + changePositionWidth);
                            if (width > sufSuffixWidth)
                                return suffix;
                            else
                                return "...";
                        }

                    }
                }
            }
            // Execution reaches this point after both ends have been cut, or when no glyph
            // typeface was available.
            SyncFolderPositionWidth = (sourceWidth + changePositionWidth);


            return leftString + suffix + rightString;
        }

        /// <summary>
        /// Reverses the string char by char, so the right side can be walked from its end.
        /// </summary>
        private static string Daoxu(string data)
        {
            return string.Concat(data.ToCharArray().Reverse());
        }
    }
}
