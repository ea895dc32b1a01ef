/*
 * Geometry helpers working in scene millimetres with Y pointing down, plus text formats for
 * persistence. CalTool measures angles, lengths, projections and distances without changing its
 * inputs. cal changes PointH objects in place for mirroring, swapping, rotation and orthogonal
 * snapping, and also computes bounding boxes. PointTool and RgbTool convert points and colours to
 * and from comma-separated strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace ScenseBase
{
    // 几何计算，角度为弧度，屏幕上逆时针为正
    public static class CalTool
    {
        // a 到 b 的方向角，[0, 2π)
        public static float GetLineAngle(PointF a, PointF b)
        {
            // The Y difference is reversed because screen Y grows downward: from (0,0) to
            // (0,−100), straight up, gives atan2(100,0) = π/2.
            double angle = Math.Atan2(a.Y - b.Y, b.X - a.X);
            if (angle < 0)
                angle += 2 * Math.PI;
            return (float)angle;
        }

        public static double GetLineLength(PointF a, PointF b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // p 到直线 ab 的垂足，bLine 为 true 时是无限长直线，否则是线段 ab 上的最近点
        public static PointH GetClosePt(PointF a, PointF b, PointF p, bool bLine)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            if (len2 == 0)
                return new PointH(a.X, a.Y);
            // t is the position of the projection along ab. For a(0,0), b(100,0), p(150,30), t is
            // 1.5, giving (150,0) on the line and (100,0) after clamping to the segment. A
            // zero-length ab returns a.
            double t = ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2;
            if (!bLine)
                t = Math.Max(0, Math.Min(1, t));
            return new PointH((float)(a.X + t * dx), (float)(a.Y + t * dy));
        }

        // p 到直线 ab 的距离
        public static float GetLengthPtToLine(PointF a, PointF b, PointF p)
        {
            double len = GetLineLength(a, b);
            if (len == 0)
                return (float)GetLineLength(a, p);
            // The cross-product magnitude over |ab| measures distance to the infinite line, so a
            // point beyond the segment's ends still gets its perpendicular distance.
            return (float)(Math.Abs((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X)) / len);
        }

        // 两线段方向的夹角，[0, π]，0 为同向
        public static float Get2LineAngle(PointF a1, PointF a2, PointF b1, PointF b2)
        {
            double angle = Math.Abs(GetLineAngle(a1, a2) - GetLineAngle(b1, b2));
            // Folds the difference into [0, π]: directions of 10° and 350° differ by 340°, which
            // is reported as 20°.
            if (angle > Math.PI)
                angle = 2 * Math.PI - angle;
            return (float)angle;
        }
    }

    // 对点的就地变换
    public static class cal
    {
        public static RectangleF check(List<PointH> pts)
        {
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (PointH p in pts)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        public static void mirror(PointH center, PointH pt, Mirror_Type type)
        {
            if (type == Mirror_Type.VERTICAL)
                pt.X = 2 * center.X - pt.X;
            else
                pt.Y = 2 * center.Y - pt.Y;
        }

        public static void SwapPoint(PointH a, PointH b)
        {
            // Swaps coordinates, not references, so callers holding either object see the change.
            PointH t = a.Clone();
            a.X = b.X;
            a.Y = b.Y;
            b.X = t.X;
            b.Y = t.Y;
        }

        // 绕 center 逆时针转 angle 度
        public static void Angle(PointH center, float angle, PointH pt)
        {
            double r = angle * Math.PI / 180;
            double dx = pt.X - center.X;
            double dy = pt.Y - center.Y;
            // angle is in degrees; with Y down, this formula turns counterclockwise on screen, so
            // (100,0) rotated 90 about the origin becomes (0,−100).
            pt.X = (float)(center.X + dx * Math.Cos(r) + dy * Math.Sin(r));
            pt.Y = (float)(center.Y - dx * Math.Sin(r) + dy * Math.Cos(r));
        }

        // 正交：把 pt 移到过 start 的水平线或竖直线上，取近者
        public static void GetOrathPoint(PointH start, PointH pt)
        {
            // Snaps to the vertical line when the Y offset is larger, and otherwise, ties
            // included, to the horizontal line: from (0,0), the point (30,200) becomes (0,200).
            if (Math.Abs(pt.X - start.X) < Math.Abs(pt.Y - start.Y))
                pt.X = start.X;
            else
                pt.Y = start.Y;
        }
    }

    // "x,y" 格式的点
    public static class PointTool
    {
        public static PointH getPoint(string attr, XmlElement xe)
        {
            // An absent attribute gives an empty string, which float.Parse rejects with
            // FormatException.
            string[] s = xe.GetAttribute(attr).Split(',');
            return new PointH(float.Parse(s[0], CultureInfo.InvariantCulture), float.Parse(s[1], CultureInfo.InvariantCulture));
        }

        public static string getPoint(PointH p)
        {
            return p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture);
        }
    }

    // "r,g,b" 格式的颜色
    public static class RgbTool
    {
        public static Color getColor(string s)
        {
            string[] c = s.Split(',');
            // Parses with the current culture. Alpha is neither read nor written, so colours
            // always come back opaque.
            return Color.FromArgb(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]));
        }

        public static string getColor(Color c)
        {
            return c.R + "," + c.G + "," + c.B;
        }
    }
}
