/*
 * Shared value types for the scene: object-type and hit-state enums, the millimetre point PointH
 * with value equality, the Hitinfo record that Scene chains into a list of hits, and small holders
 * for the dimension-line font settings.
 */
using System.Drawing;

namespace ScenseBase
{
    // 对象类型，尺寸线 Dimensions 与 OBJECT_TEXTLINE 是同一个值
    public enum Object_Type
    {
        OBJECT_WALL = 1,
        OBJECT_TEXTLINE,
        /// <summary>
        /// Both names carry the same value, so either one matches objects typed as text lines.
        /// </summary>
        Dimensions = OBJECT_TEXTLINE
    }

    public enum HIT_STATE
    {
        HIT_NONE = 0,
        HIT_POINT,
        HIT_ENDPOINT,
        HIT_SIDE
    }

    public enum MOUSE_TYPE
    {
        MOUSE_NONE = 0,
        MOUSE_LEFT,
        MOUSE_RIGHT
    }

    public enum Mirror_Type
    {
        VERTICAL = 0,
        HORIZONTAL
    }

    // 点，单位毫米，Y 向下
    public class PointH
    {
        public float X;
        public float Y;

        public PointH()
        {
        }

        public PointH(float x, float y)
        {
            X = x;
            Y = y;
        }

        public PointH Clone()
        {
            return new PointH(X, Y);
        }

        /// <summary>
        /// Lets a PointH be passed to GDI+ calls and anywhere CalTool expects a PointF.
        /// </summary>
        public static implicit operator PointF(PointH p)
        {
            return new PointF(p.X, p.Y);
        }

        /// <summary>
        /// Compares coordinates exactly rather than references; two nulls are equal, and null never
        /// equals a point.
        /// </summary>
        public static bool operator ==(PointH a, PointH b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(PointH a, PointH b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as PointH;
        }

        public override int GetHashCode()
        {
            // Built from the same X and Y that == compares, so points that compare equal produce
            // the same hash.
            return X.GetHashCode() ^ (Y.GetHashCode() * 31);
        }
    }

    // 点击信息，多个点击用 m_next 连接
    public class Hitinfo
    {
        public PointH m_hitpoint = null;
        public HIT_STATE m_hitstate = HIT_STATE.HIT_NONE;
        public DrawObject m_hitobject = null;
        /// <summary>
        /// The next hit in the chain that Scene.isHit builds; null ends the chain.
        /// </summary>
        public Hitinfo m_next = null;
    }

    public class FrameStyle
    {
        // 尺寸线文字，单位毫米，随图纸缩放
        public Font m_TextLineFont = new Font(FontFamily.GenericSansSerif, 200, GraphicsUnit.World);
    }

    public class SystemInfo
    {
        public FrameStyle m_FrameStyle = new FrameStyle();
    }

    public class ClickMessage
    {
        public string optype = "";
    }
}
