/*
 * Models a wall as a centre line between two points with a thickness in millimetres, and draws it
 * as a filled band around that line. The band's four corners from getband are used for drawing,
 * hit testing and the bounding box. CalWallMinLength computes a clear length by checking every
 * other wall of the current house and pulling each touching end back by half the thickness of the
 * thickest non-parallel wall it meets. Walls persist as an object element with a nested wall
 * element that holds start, end, width and style.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using ScenseBase;

namespace CYNENORWall
{
    public class WallStyle
    {
        // "外墙" 外墙，"内墙" 内墙
        public string m_name = "外墙";
    }

    // 墙：起点、终点（轴线）、厚度、样式
    public class Wall : DrawObject
    {
        private PointH m_startPt = new PointH();
        private PointH m_endPt = new PointH();
        private float m_width = 240;
        private WallStyle m_wallstyle = new WallStyle();
        /// <summary>
        /// Null until CalWallMinLength runs; moving or loading the wall does not recompute them.
        /// </summary>
        private PointH m_clearStart = null;
        private PointH m_clearEnd = null;

        public Wall(Scene sc, string name)
            : base(sc, name)
        {
            ClassName = "Wall";
            settype(Object_Type.OBJECT_WALL);
        }

        public PointH getStartpoint()
        {
            return m_startPt;
        }

        public PointH getEndpoint()
        {
            return m_endPt;
        }

        public WallStyle getwallstyle()
        {
            return m_wallstyle;
        }

        #region 净长

        // 净长：与其他墙相接的一端，沿墙收进那道墙厚度的一半
        public void CalWallMinLength()
        {
            m_clearStart = PullIn(m_startPt, m_endPt);
            m_clearEnd = PullIn(m_endPt, m_startPt);
        }

        private PointH PullIn(PointH end, PointH other)
        {
            float half = 0;
            foreach (DrawObject o in m_scene.getcurhouse().getWallList(true))
            {
                Wall w = o as Wall;
                // Skips this wall and any wall whose direction differs by nearly 0 or π, where the
                // sine of the angle is under 0.01, so collinear continuations add no pull-in.
                if (w == this || Math.Abs(Math.Sin(CalTool.Get2LineAngle(m_startPt, m_endPt, w.m_startPt, w.m_endPt))) < 0.01)
                    continue;
                // The end must be within 1 mm of the other wall's line and, by the triangle-sum
                // test, within about 1 mm of lying between its endpoints, so ends at corners and T
                // junctions both count.
                if (CalTool.GetLengthPtToLine(w.m_startPt, w.m_endPt, end) < 1 &&
                    CalTool.GetLineLength(w.m_startPt, end) + CalTool.GetLineLength(end, w.m_endPt) < CalTool.GetLineLength(w.m_startPt, w.m_endPt) + 1)
                {
                    // The thickest qualifying wall wins. Example: a wall from (0,0) to (3000,0)
                    // whose start touches a 240 mm crossing wall gets half = 120 and a clear start
                    // of (120,0).
                    half = Math.Max(half, w.m_width / 2);
                }
            }
            float len = (float)CalTool.GetLineLength(end, other);
            return new PointH(end.X + (other.X - end.X) * half / len, end.Y + (other.Y - end.Y) * half / len);
        }

        public PointH Get_ClearStart()
        {
            return m_clearStart;
        }

        public PointH Get_ClearEnd()
        {
            return m_clearEnd;
        }

        #endregion

        // 墙体的四个角
        private PointF[] getband()
        {
            float len = (float)CalTool.GetLineLength(m_startPt, m_endPt);
            // (nx, ny) is the normal (−dy, dx) scaled to half the thickness. For (0,0)→(1000,0) at
            // 240 this gives (0,120) and corners (0,120), (1000,120), (1000,−120), (0,−120). A
            // zero-length wall collapses to its axis point.
            float nx = len == 0 ? 0 : -(m_endPt.Y - m_startPt.Y) * m_width / 2 / len;
            float ny = len == 0 ? 0 : (m_endPt.X - m_startPt.X) * m_width / 2 / len;
            return new PointF[]
            {
                new PointF(m_startPt.X + nx, m_startPt.Y + ny),
                new PointF(m_endPt.X + nx, m_endPt.Y + ny),
                new PointF(m_endPt.X - nx, m_endPt.Y - ny),
                new PointF(m_startPt.X - nx, m_startPt.Y - ny)
            };
        }

        public override void draw()
        {
            // The Graphics exists only inside Scene.draw, so calling draw at any other time does
            // nothing.
            m_g = m_scene.getGraphics();
            if (m_g == null)
                return;
            PointF[] band = getband();
            m_g.FillPolygon(isSelected() ? new SolidBrush(m_selectcolor) : Brushes.Gray, band);
            // A pen width of 0 draws one device pixel wide, whatever the scale transform.
            m_g.DrawPolygon(new Pen(Color.Black, 0), band);
        }

        // 端点附近为 HIT_POINT（m_hitpoint 为该端点），墙体上为 HIT_SIDE
        public override Hitinfo isHit(PointH p, float w = 10, bool bAddSelect = true)
        {
            Hitinfo hit = new Hitinfo();
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(getband());
            // Endpoints are tested before the band, start first, so a click near an end reports
            // HIT_POINT even inside the band. m_hitpoint is the wall's own endpoint object, not a
            // copy.
            if (CalTool.GetLineLength(p, m_startPt) <= w)
            {
                hit.m_hitpoint = m_startPt; hit.m_hitstate = HIT_STATE.HIT_POINT; hit.m_hitobject = this;
            }
            else if (CalTool.GetLineLength(p, m_endPt) <= w)
            {
                hit.m_hitpoint = m_endPt; hit.m_hitstate = HIT_STATE.HIT_POINT; hit.m_hitobject = this;
            }
            else if (path.IsVisible(p))
            {
                hit.m_hitpoint = p; hit.m_hitstate = HIT_STATE.HIT_SIDE; hit.m_hitobject = this;
            }
            return hit;
        }

        public override RectangleF getRect()
        {
            List<PointH> pts = new List<PointH>();
            foreach (PointF p in getband())
                pts.Add(new PointH(p.X, p.Y));
            return cal.check(pts);
        }

        public override void Move(PointH center, PointH p)
        {
            // Translates both ends by p − center and replaces the point objects, so references
            // returned earlier by getStartpoint, getEndpoint or a hit no longer follow the wall.
            m_startPt = new PointH(m_startPt.X + p.X - center.X, m_startPt.Y + p.Y - center.Y);
            m_endPt = new PointH(m_endPt.X + p.X - center.X, m_endPt.Y + p.Y - center.Y);
        }

        public override bool loadfromxml(XmlNode Module)
        {
            LoadBaseXml((XmlElement)Module);
            XmlElement xe = (XmlElement)Module.SelectSingleNode("wall");
            m_startPt = PointTool.getPoint("start", xe);
            m_endPt = PointTool.getPoint("end", xe);
            // Invariant culture keeps the decimal separator a dot, matching savetoxml.
            m_width = float.Parse(xe.GetAttribute("width"), System.Globalization.CultureInfo.InvariantCulture);
            m_wallstyle.m_name = xe.GetAttribute("style");
            return true;
        }

        public override XmlNode savetoxml(XmlDocument outdoc)
        {
            XmlElement xe = outdoc.CreateElement("object");
            SavetBaseXml(xe);
            XmlElement wallxe = outdoc.CreateElement("wall");
            xe.AppendChild(wallxe);
            wallxe.SetAttribute("start", PointTool.getPoint(m_startPt));
            wallxe.SetAttribute("end", PointTool.getPoint(m_endPt));
            wallxe.SetAttribute("width", m_width.ToString(System.Globalization.CultureInfo.InvariantCulture));
            wallxe.SetAttribute("style", m_wallstyle.m_name);
            return xe;
        }
    }
}
