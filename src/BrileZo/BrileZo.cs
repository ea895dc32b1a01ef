/*
 * Defines a byte-backed enum marking text lines with or without arrows.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BrileZo
{
    /// <summary>
    /// Members start at 1, so the default value 0 names none.
    /// </summary>
    public enum TEXTLINE_TYPE : byte
    {
        TEXTLINE_ARROW = 1,     // 带箭头
        TEXTLINE_NO_ARROW = 2     // 不带箭头
    }

}
