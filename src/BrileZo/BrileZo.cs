using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BrileZo
{
    public enum TEXTLINE_TYPE : byte
    {
        TEXTLINE_ARROW = 1,     // 앞에 화살표가 있는 것
        TEXTLINE_NO_ARROW = 2     // 화살표가 없는 것
    }

}
