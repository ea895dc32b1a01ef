/*
 * Models a dimension annotation between two points, pushed sideways toward a third placement
 * point. It draws extension lines, a dimension line split around its label, and optional
 * arrowheads. Only startPt, endPt and positionPt are inputs: DimSetting, DimSelect and
 * SetOneDimension derive every other point, the angle, the length and the label from them, and
 * draw, isHit and getRect rely on that result. Move, mirror, clone and ActCommand("init") rebuild
 * through DimSetting, while rotate turns the derived points in place. XML persistence stores only
 * the inputs and style, so the derived geometry has to be rebuilt after loading.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using ScenseBase;
using CYNENORWall;

namespace BrileZo
{
    /// <summary>
    /// The three defining points live in m_dimstart1Pt, m_dimend1Pt and m_positionPt; every other
    /// PointH field is derived and is overwritten on each rebuild.
    /// </summary>
    public class TextLine : DrawObject
    {
        #region 成员变量

        /// <summary>
        /// Label font, read from the scene's frame style on each rebuild and null until the first
        /// one.
        /// </summary>
        private Font m_font;
        /// <summary>
        /// Value 1 makes CustomText the label; any other value shows the measured length.
        /// </summary>
        private int m_autotextstring = 0;
        private string m_customtext = "";
        /// <summary>
        /// Exposed as Visible; when false, draw returns before drawing anything.
        /// </summary>
        private bool m_textlineshow = true;
        /// <summary>
        /// When true, draw places showtxt over the label point instead of painting the text.
        /// </summary>
        public bool m_IsAddTxtLine = false;
        /// <summary>
        /// Each instance owns one TextBox, hidden at first and added to the scene's drawing panel
        /// by the constructor.
        /// </summary>
        public TextBox showtxt = new TextBox();
        /// <summary>
        /// Label that is drawn; each rebuild overwrites it, so a value set through Text lasts only
        /// until the next rebuild.
        /// </summary>
        private string m_text;
        /// <summary>
        /// Associated wall, stored by setWall and returned by getWall.
        /// </summary>
        private CYNENORWall.Wall m_wall = null;
        /// <summary>
        /// Saved and loaded as the linecolor attribute.
        /// </summary>
        private Color m_lineColor = Color.FromArgb(0, 0, 255);
        private float m_linewidth = 1;
        /// <summary>
        /// Backing field of startPt, the first measured point.
        /// </summary>
        private PointH m_dimstart1Pt = new PointH();
        /// <summary>
        /// Outer end of the first extension line, which overshoots the dimension line by
        /// m_TextLineMod when there is an offset.
        /// </summary>
        private PointH m_dimstart2Pt = new PointH();
        /// <summary>
        /// Backing field of endPt, the second measured point.
        /// </summary>
        private PointH m_dimend1Pt = new PointH();
        /// <summary>
        /// Outer end of the second extension line, built the same way as m_dimstart2Pt.
        /// </summary>
        private PointH m_dimend2Pt = new PointH();
        /// <summary>
        /// Backing field of positionPt; its offset from the measured line decides the side and
        /// distance of the dimension line.
        /// </summary>
        private PointH m_positionPt = new PointH();
        /// <summary>
        /// Angle of start to end in degrees; it turns the label and orients the arrowheads.
        /// </summary>
        private float m_rotation = 0f;
        /// <summary>
        /// Start-to-end length; while it is zero, draw skips the object.
        /// </summary>
        private float m_distance = 0;
        /// <summary>
        /// Ends of the dimension line, each one being a measured point shifted by the placement
        /// offset.
        /// </summary>
        private PointH m_linePt1 = new PointH();
        private PointH m_linePt2 = new PointH();
        /// <summary>
        /// Each arrow segment runs from a dimension-line end toward the label midpoint and stops
        /// half the text width short of it.
        /// </summary>
        private PointH m_arrowstart1Pt = new PointH();
        private PointH m_arrowend1Pt = new PointH();
        private PointH m_arrowstart2Pt = new PointH();
        private PointH m_arrowend2Pt = new PointH();
        /// <summary>
        /// Arrowhead size before drawarrow scales it by the square root of 2.
        /// </summary>
        private float m_arrowSize = 100f;
        /// <summary>
        /// Distance that the extension lines reach past the dimension line.
        /// </summary>
        private float m_TextLineMod = 200;
        /// <summary>
        /// Midpoint of the dimension line, used as the label centre and the rotation pivot.
        /// </summary>
        private PointH m_textPt = new PointH();
        /// <summary>
        /// Text that draw puts into showtxt, in place of m_text, when New_TxtBox_ShowMyContext is
        /// true.
        /// </summary>
        public string New_TxtBoxContext = "";
        public bool New_TxtBox_ShowMyContext = false;
        #endregion

        #region 实现接口

        /// <summary>
        /// Because the edit box is added to m_scene.m_drawpanel, the scene passed in must already
        /// have its drawing panel.
        /// </summary>
        public TextLine(Scene sc, string name)
            : base(sc, name)
        {
            ClassName = "TextLine";

            settype(Object_Type.OBJECT_TEXTLINE);

            showtxt.Visible = false;
            m_scene.m_drawpanel.Controls.Add(showtxt);

        }
        public void setWall(CYNENORWall.Wall wall)
        {
            m_wall = wall;
        }
        public CYNENORWall.Wall getWall()
        {
            return m_wall;
        }

        /// <summary>
        /// Copies the base members, clones the defining points and copies the style and label
        /// settings into a new instance. The derived points are then rebuilt by DimSetting instead
        /// of being copied.
        /// </summary>
        public override DrawObject clone()
        {
            TextLine b = new TextLine(m_scene, m_name);

            //复制基类成员
            CopyBase(b);

            b.startPt = this.startPt.Clone();
            b.endPt = this.endPt.Clone();
            b.positionPt = this.positionPt.Clone();
            b.m_linewidth = m_linewidth;
            b.m_lineColor = m_lineColor;
            b.m_autotextstring = this.m_autotextstring;
            b.m_customtext = this.m_customtext;
            b.DimSetting();
            return b;
        }

        /// <summary>
        /// Only "init" is handled; it rebuilds the geometry and takes CustomText as the label when
        /// the custom mode is set. Other commands are ignored.
        /// </summary>
        public override void ActCommand(string strcommand)
        {
            if (strcommand == "init")
            {
                this.DimSetting();
                if (this.AutoTextString == 1)
                {
                    this.m_text = this.CustomText;
                }
            }
        }
        /// <summary>
        /// Reads the base attributes, then the "textline" child element. The derived geometry is
        /// not rebuilt here.
        /// </summary>
        public override bool loadfromxml(XmlNode Module)
        {
            LoadBaseXml((XmlElement)Module);

            XmlElement xe = (XmlElement)Module.SelectSingleNode("textline");
            //工程
            startPt = ScenseBase.PointTool.getPoint("start", xe);
            endPt = ScenseBase.PointTool.getPoint("end", xe);
            // A record whose start and end compare equal with == is rejected, and the method
            // returns false.
            if (startPt == endPt)
                return false;
            positionPt = PointTool.getPoint("position", xe);
            m_linewidth = float.Parse(xe.GetAttribute("width"));
            m_lineColor = RgbTool.getColor(xe.GetAttribute("linecolor"));
            string tmpstr = xe.GetAttribute("autotextstring");
            // A missing attribute comes back as an empty string and is treated as 0, the
            // measured-length mode.
            if (tmpstr == "")
            {
                tmpstr = "0";
            }
            AutoTextString = int.Parse(tmpstr);
            CustomText = xe.GetAttribute("customtext");
            // Every "mm" is removed from the custom label, so "2400mm" loads as "2400".
            if (CustomText != "")
            { 
                CustomText = CustomText.Replace("mm",""); 
            }
            return true;

        }

        /// <summary>
        /// Writes the base attributes plus a "textline" child holding the same attributes that
        /// loadfromxml reads back.
        /// </summary>
        public override XmlNode savetoxml(XmlDocument outdoc)
        {
            XmlElement xe = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "object", "");
            SavetBaseXml(xe);


            //工程
            XmlElement linexe = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "textline", "");
            xe.AppendChild(linexe);
            linexe.SetAttribute("start", PointTool.getPoint(startPt));
            linexe.SetAttribute("end", PointTool.getPoint(endPt));
            linexe.SetAttribute("position", ScenseBase.PointTool.getPoint(positionPt));
            linexe.SetAttribute("width", m_linewidth.ToString());
            linexe.SetAttribute("linecolor", RgbTool.getColor(m_lineColor));
            linexe.SetAttribute("autotextstring", m_autotextstring.ToString());
            linexe.SetAttribute("customtext", m_customtext.ToString());
            return xe;
        }

        /// <summary>
        /// Tests the handle points first, each inside a square of half-side w around p. If none
        /// matches, it tests thickened bands around the three drawn lines. A miss returns a Hitinfo
        /// with nothing set on it.
        /// </summary>
        public override Hitinfo isHit(PointH p, float w = 10, bool bAddSelect = true)
        {
            Hitinfo hit = new Hitinfo();

            //测试点击类型，包括顶点，边线，整体
            PointH a = new PointH();
            a.X = p.X - w;
            a.Y = p.Y - w;
            SizeF s = new SizeF(2 * w, 2 * w);
            RectangleF rect = new RectangleF(a, s);
            // The first matching handle wins, in this order: arrow starts, dimension-line ends,
            // then the label point. All of them report HIT_ENDPOINT.
            if (rect.Contains(m_arrowstart1Pt))
            {
                hit.m_hitpoint = m_arrowstart1Pt; hit.m_hitstate = HIT_STATE.HIT_ENDPOINT; hit.m_hitobject = this;
            }
            else if (rect.Contains(m_arrowstart2Pt))
            {
                hit.m_hitpoint = m_arrowstart2Pt; hit.m_hitstate = HIT_STATE.HIT_ENDPOINT; hit.m_hitobject = this;
            }
            else if (rect.Contains(m_linePt1))
            {
                hit.m_hitpoint = m_linePt1; hit.m_hitstate = HIT_STATE.HIT_ENDPOINT; hit.m_hitobject = this;
            }
            else if (rect.Contains(m_linePt2))
            {
                hit.m_hitpoint = m_linePt2; hit.m_hitstate = HIT_STATE.HIT_ENDPOINT; hit.m_hitobject = this;
            }
            else if (rect.Contains(m_textPt))
            {
                hit.m_hitpoint = m_textPt; hit.m_hitstate = HIT_STATE.HIT_ENDPOINT; hit.m_hitobject = this;
            }
            else
            {
                // Each band is a quadrilateral whose corners are both segment ends shifted by
                // (-w,-w) and by (+w,+w). One band follows the dimension line and the other two
                // follow the extension lines.
                GraphicsPath path1 = new GraphicsPath();
                PointF[] path1ps = new PointF[4];
                path1ps[0] = new PointF(m_arrowstart1Pt.X - w, m_arrowstart1Pt.Y - w);
                path1ps[1] = new PointF(m_arrowstart2Pt.X - w, m_arrowstart2Pt.Y - w);
                path1ps[2] = new PointF(m_arrowstart2Pt.X + w, m_arrowstart2Pt.Y + w);
                path1ps[3] = new PointF(m_arrowstart1Pt.X + w, m_arrowstart1Pt.Y + w);
                path1.AddLines(path1ps);

                GraphicsPath path2 = new GraphicsPath();
                path1ps[0] = new PointF(m_dimstart1Pt.X - w, m_dimstart1Pt.Y - w);
                path1ps[1] = new PointF(m_dimstart2Pt.X - w, m_dimstart2Pt.Y - w);
                path1ps[2] = new PointF(m_dimstart2Pt.X + w, m_dimstart2Pt.Y + w);
                path1ps[3] = new PointF(m_dimstart1Pt.X + w, m_dimstart1Pt.Y + w);
                path2.AddLines(path1ps);

                GraphicsPath path3 = new GraphicsPath();
                path1ps[0] = new PointF(m_dimend1Pt.X - w, m_dimend1Pt.Y - w);
                path1ps[1] = new PointF(m_dimend2Pt.X - w, m_dimend2Pt.Y - w);
                path1ps[2] = new PointF(m_dimend2Pt.X + w, m_dimend2Pt.Y + w);
                path1ps[3] = new PointF(m_dimend1Pt.X + w, m_dimend1Pt.Y + w);
                path3.AddLines(path1ps);
                // A hit on a band reports HIT_SIDE and keeps the click point itself as the hit
                // point.
                if (path1.IsVisible(p) || path2.IsVisible(p) || path3.IsVisible(p))
                {
                    hit.m_hitstate = HIT_STATE.HIT_SIDE;
                    hit.m_hitobject = this;
                    hit.m_hitpoint = p;
                }

            }
            return hit;
        }

        /// <summary>
        /// Rectangle selection never picks this object.
        /// </summary>
        public override bool onhitrect(RectangleF selectrec)
        {
            return false;
        }

        // 参数修改
        public override void onProperty()
        {

            // The dialog is given this object and the scene; nothing further happens here after it
            // closes, whatever the result.
            FormTextLine dlg;
            dlg = new FormTextLine();

            dlg.settextline(this, m_scene);
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
            }

        }

        /// <summary>
        /// Draws with the scene's graphics and does not dispose it.
        /// </summary>
        public override void draw()
        {
            m_g = m_scene.getGraphics();

            inDraw();
        }
        /// <summary>
        /// Draws with a fresh window graphics and disposes it afterwards.
        /// </summary>
        public void DrawWin()
        {
            m_g = m_scene.getWinGraphics();

            this.inDraw();
            m_g.Dispose();
        }
        public override void DrawHouseImage(Graphics graph)
        {
            this.draw(graph);
        }

        #endregion


        /// <summary>
        /// Sets m_g to g first, because drawarrow paints through m_g.
        /// </summary>
        public void draw(Graphics g)
        {
            if (g == null)
                return;
            m_g = g;

            // Nothing is drawn until a rebuild has given a non-zero length or while the object is
            // hidden.
            if (m_distance == 0)
            {
                return;
            }
            if (!m_textlineshow)
            {
                return;
            }
            // Lines and text use black, or the selection colour while selected.
            Color linecolor = Color.Black;
            if (this.isSelected())
            {
                linecolor = m_selectcolor;
            }



            // testPoint is true for NaN or infinite coordinates. If any of the tested geometry
            // points is one of them, nothing at all is drawn.
            if (testPoint(m_arrowstart2Pt) || testPoint(m_linePt2) || testPoint(m_dimend1Pt) || testPoint(m_dimstart1Pt) || testPoint(m_linePt1))
            {
                return;
            }

            if (testPoint(m_arrowend2Pt) || testPoint(m_arrowend1Pt) || testPoint(m_dimend2Pt) || testPoint(m_arrowstart1Pt))
            {
                return;
            }
            // The six segments are: two outer extension pieces, two pieces from the measured
            // points to the dimension line, and the two arrow segments that leave a gap for the
            // label.
            Pen p1 = new Pen(linecolor, m_linewidth);
            g.DrawLine(p1, m_dimstart2Pt, m_linePt1);
            g.DrawLine(p1, m_dimend2Pt, m_linePt2);
            g.DrawLine(p1, m_dimstart1Pt, m_linePt1);
            g.DrawLine(p1, m_dimend1Pt, m_linePt2);
            g.DrawLine(p1, m_arrowstart1Pt, m_arrowend1Pt);
            g.DrawLine(p1, m_arrowstart2Pt, m_arrowend2Pt);

            if (testPoint(m_textPt))
            {
                return;
            }
            GraphicsState TempState = g.Save();
            g.TranslateTransform(m_textPt.X, m_textPt.Y);
            // The label turns about m_textPt by 360 minus the line angle. Angles strictly between
            // 90 and 270 are turned a further 180 so the text is not upside down. For example,
            // m_rotation 180 gives 180, which becomes 0, while m_rotation 45 gives 315 and is
            // kept.
            float rotation = 360f - m_rotation;
            if (rotation > 90 && rotation < 270)
            {
                rotation = (rotation + 180) % 360;
            }
            g.RotateTransform(rotation);
            g.TranslateTransform(-m_textPt.X, -m_textPt.Y);

            SolidBrush p2 = new SolidBrush(linecolor);

            // In edit mode the box sits at the label's screen position, offset by (-16,-10), with
            // a fixed 35x20 size; New_TxtBoxContext replaces the text when requested, with the
            // caret placed at its end.
            if (m_IsAddTxtLine)
            {
                PointH pt = m_scene.ScenetoScreen(m_textPt.Clone());
                showtxt.Text = m_text;
                showtxt.Location = new System.Drawing.Point((int)pt.X - 16, (int)pt.Y - 10);
                showtxt.Size = new Size(35, 20);
                showtxt.Visible = true;
                if (this.New_TxtBox_ShowMyContext)
                {
                    showtxt.Text = this.New_TxtBoxContext;
                    showtxt.SelectionStart = this.New_TxtBoxContext.Length;
                }
                // The saved state is restored in both branches, so the arrowheads below are drawn
                // without the text rotation.
                g.ResetTransform();
                g.Restore(TempState);
            }
            else
            {
                showtxt.Visible = false;
                // NoClip with centred alignment puts the text's centre on m_textPt.
                StringFormat format = new StringFormat(StringFormatFlags.NoClip);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(m_text, m_font, p2, m_textPt, format);
                g.ResetTransform();
                g.Restore(TempState);


            }

            // Arrowheads are filled at both dimension-line ends only for the arrow line type.
            if (m_lineType == TEXTLINE_TYPE.TEXTLINE_ARROW)
            {
                drawarrow(m_arrowstart1Pt, m_arrowstart2Pt, m_arrowSize, m_rotation, linecolor);
            }
        }
        private void inDraw()
        {
            draw(m_g);
        }

        /// <summary>
        /// Fills one triangle at each end, with its two other corners at mSize times the square
        /// root of 2 along the angle plus and minus 30 degrees. Y uses minus sine. The second end
        /// uses the angle plus 180, so the two heads open toward each other.
        /// </summary>
        private void drawarrow(PointH startPt, PointH endPt, float mSize, float angle, Color linecolor)
        {
            #region
            PointF b;
            PointF c;

            // Keeps the angle within -180 to 180 before the trigonometry.
            if (angle > 180)
            {
                angle = angle - 360;
            }

            mSize = (float)Math.Pow(2, 0.5) * mSize;

            // Example: angle 0, mSize 100 and startPt (0,300) scale to 141.4 and give b
            // (122.5,229.3) and c (122.5,370.7), so the tip sits on startPt and the head widens
            // toward +X.
            b = new PointF(startPt.X + mSize * (float)(Math.Cos((angle + 30) * Math.PI / (180))), startPt.Y - mSize * (float)(Math.Sin((angle + 30) * Math.PI / (180))));
            c = new PointF(startPt.X + mSize * (float)(Math.Cos((angle - 30) * Math.PI / (180))), startPt.Y - mSize * (float)(Math.Sin((angle - 30) * Math.PI / (180))));
            SolidBrush p2 = new SolidBrush(linecolor);

            GraphicsPath pth = new GraphicsPath();
            PointF[] ps = new PointF[3];
            ps[0] = startPt;
            ps[1] = b;
            ps[2] = c;
            pth.AddLines(ps);
            Region RN = new Region(pth);
            m_g.FillRegion(p2, RN);

            // The opposite end uses the reversed direction; for angle 0 this is 180, which gives
            // corners (877.5,370.7) and (877.5,229.3) around an end at (1000,300).
            angle = angle + 180;
            if (angle > 180)
            {
                angle = angle - 360;
            }

            PointF e1, e2;
            e1 = new PointF(endPt.X + mSize * (float)(Math.Cos((angle + 30) * Math.PI / (180))), endPt.Y - mSize * (float)(Math.Sin((angle + 30) * Math.PI / (180))));
            e2 = new PointF(endPt.X + mSize * (float)(Math.Cos((angle - 30) * Math.PI / (180))), endPt.Y - mSize * (float)(Math.Sin((angle - 30) * Math.PI / (180))));

            GraphicsPath pth2 = new GraphicsPath();
            PointF[] ps2 = new PointF[3];
            ps2[0] = endPt;
            ps2[1] = e1;
            ps2[2] = e2;
            pth2.AddLines(ps2);
            Region RN2 = new Region(pth2);
            m_g.FillRegion(p2, RN2);
            #endregion

        }

        /// <summary>
        /// Rebuilds all derived state from the three defining points: angle, length, extension
        /// lines, dimension line, arrow segments, label text and font. It sets m_g to a new window
        /// graphics and disposes it.
        /// </summary>
        public void DimSetting()
        {
            // The line angle is multiplied by 180/π to get degrees.
            m_rotation = CalTool.GetLineAngle(m_dimstart1Pt, m_dimend1Pt) * 180f / (float)Math.PI;
            m_distance = (float)CalTool.GetLineLength(m_dimstart1Pt, m_dimend1Pt);
            #region 计算尺寸标注起点 dimend1Pt，并修改 dimend2Pt

            // m_linePt2 is endPt shifted by the vector from the point that CalTool.GetClosePt
            // returns to positionPt. newDistance is how far that shifted end lies from the
            // measured line.
            PointH cPt = CalTool.GetClosePt(m_dimstart1Pt, m_dimend1Pt, m_positionPt, true);
            m_linePt2 = new PointH(m_dimend1Pt.X + (m_positionPt.X - cPt.X), m_dimend1Pt.Y + (m_positionPt.Y - cPt.Y));

            float newDistance = CalTool.GetLengthPtToLine(m_dimstart1Pt, m_dimend1Pt, m_linePt2);

            // A measured length of zero leaves every derived point as it was.
            if (m_distance >= 0.0001 || m_distance <= -0.0001)
            {

                // With no offset, the extension lines are 10 units long and perpendicular. For
                // start (0,0) and end (100,0), p1xd is -10, so the second points are (0,-10) and
                // (100,-10), and the dimension line lies on the measured line.
                if(newDistance == 0)
                {
                    float p1yd = -(m_dimend1Pt.Y - m_dimstart1Pt.Y) * 10 / m_distance;
                    float p1xd = -(m_dimend1Pt.X - m_dimstart1Pt.X) * 10 / m_distance;

                    m_dimstart2Pt.X = m_dimstart1Pt.X - p1yd;
                    m_dimstart2Pt.Y = m_dimstart1Pt.Y + p1xd;
                    m_dimend2Pt.X = m_dimend1Pt.X - p1yd;
                    m_dimend2Pt.Y = m_dimend1Pt.Y + p1xd;
                    m_linePt1.X = m_dimstart1Pt.X;
                    m_linePt1.Y = m_dimstart1Pt.Y;
                    m_arrowstart1Pt.X = m_linePt1.X;
                    m_arrowstart1Pt.Y = m_linePt1.Y;
                    m_arrowstart2Pt.X = m_linePt2.X;
                    m_arrowstart2Pt.Y = m_linePt2.Y;
                }
                else
                {
                    // With an offset, each extension line runs along the offset direction for
                    // newDistance plus m_TextLineMod. For start (0,0), end (1000,0) and an offset
                    // of (0,300), they reach (0,500) and (1000,500), and the dimension line runs
                    // from (0,300) to (1000,300).
                    m_dimstart2Pt.X = m_dimstart1Pt.X + (m_linePt2.X - m_dimend1Pt.X) * (newDistance + m_TextLineMod) / newDistance;
                    m_dimstart2Pt.Y = m_dimstart1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y) * (newDistance + m_TextLineMod) / newDistance;

                    m_dimend2Pt.X = m_dimend1Pt.X + (m_linePt2.X - m_dimend1Pt.X) * (newDistance + m_TextLineMod) / newDistance;
                    m_dimend2Pt.Y = m_dimend1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y) * (newDistance + m_TextLineMod) / newDistance;


                    m_linePt1.X = m_dimstart1Pt.X + (m_linePt2.X - m_dimend1Pt.X);
                    m_linePt1.Y = m_dimstart1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y);
                    m_arrowstart1Pt.X = m_linePt1.X;
                    m_arrowstart1Pt.Y = m_linePt1.Y;
                    m_arrowstart2Pt.X = m_linePt2.X;
                    m_arrowstart2Pt.Y = m_linePt2.Y;
                }
            #endregion
                // Both arrow segments first end at the midpoint of the dimension line, which is
                // also where the label goes.
                m_textPt.X = (m_arrowstart1Pt.X + m_arrowstart2Pt.X) / 2;
                m_textPt.Y = (m_arrowstart1Pt.Y + m_arrowstart2Pt.Y) / 2;
                m_arrowend1Pt.X = m_textPt.X;
                m_arrowend1Pt.Y = m_textPt.Y;
                m_arrowend2Pt.X = m_textPt.X;
                m_arrowend2Pt.Y = m_textPt.Y;

                // The label is CustomText in custom mode; otherwise it is the length with no
                // decimals, so 1000.4 shows as "1000".
                if (this.AutoTextString == 1)
                {
                    this.m_text = this.CustomText;
                }
                else
                {
                    m_text = String.Format("{0:F0}", m_distance);
                }

                // The font is read again on every rebuild, so changes to the frame style apply at
                // the next rebuild.
                m_font = m_scene.getsysteminfo().m_FrameStyle.m_TextLineFont;

                // Measuring the label needs a graphics object, and this one replaces m_g.
                m_g = m_scene.getWinGraphics();
                SizeF size = m_g.MeasureString(m_text, m_font);
                m_g.Dispose();

                #region The Arrow已经转换成尺寸线2013年8月23日

                // md is half the dimension-line length. Both segments are pulled back by half the
                // text width. For a line from (0,300) to (1000,300) with 80-wide text, md is 500
                // and the segments end at (460,300) and (540,300), leaving an 80-unit gap.
                float md = (float)CalTool.GetLineLength(m_arrowstart1Pt, m_arrowend1Pt);

                m_arrowend1Pt.X = (m_arrowstart1Pt.X) + (m_arrowend1Pt.X - m_arrowstart1Pt.X) * (md - size.Width / 2) / md;
                m_arrowend1Pt.Y = (m_arrowstart1Pt.Y) + (m_arrowend1Pt.Y - m_arrowstart1Pt.Y) * (md - size.Width / 2) / md;
                m_arrowend2Pt.X = (m_arrowstart2Pt.X) + (m_arrowend2Pt.X - m_arrowstart2Pt.X) * (md - size.Width / 2) / md;
                m_arrowend2Pt.Y = (m_arrowstart2Pt.Y) + (m_arrowend2Pt.Y - m_arrowstart2Pt.Y) * (md - size.Width / 2) / md;


                #endregion
            }

        }

        /// <summary>
        /// Places positionPt at 1.5 times wheight from endPt, perpendicular to the line, and then
        /// builds the same geometry as DimSetting. It does nothing if no graphics has been set yet,
        /// if a point is null, or if the length is below 0.01.
        /// </summary>
        public void SetOneDimension(float wheight = 200)
        {
            if (m_g == null)
                return;
            #region 计算样式及坐标　
            if (startPt == null || endPt == null)
                return;
            m_rotation = CalTool.GetLineAngle(startPt, endPt) * 180f / (float)Math.PI;
            m_distance = (float)CalTool.GetLineLength(startPt, endPt);
            if (m_distance < 0.01)
            {
                return;
            }
            //计算线的坐标
            float p1yd = -(endPt.Y - startPt.Y) * wheight / (m_distance * 2);
            float p1xd = -(endPt.X - startPt.X) * wheight / (m_distance * 2);


            // For start (0,0), end (1000,0) and wheight 200, p1xd is -100, so temp2 is (1000,-100)
            // and positionPt is (1000,-300).
            PointH temp2 = new PointH(endPt.X - p1yd, endPt.Y + p1xd);
            positionPt = new
                PointH(temp2.X + (temp2.X - endPt.X) * 2, temp2.Y + (temp2.Y - endPt.Y) * 2);

            #region 计算尺寸标注起点 dimend1Pt，并修改 dimend2Pt

            // From here on, the steps match DimSetting, including replacing m_g with a window
            // graphics that is then disposed.
            PointH cPt = CalTool.GetClosePt(m_dimstart1Pt, m_dimend1Pt, m_positionPt, true);
            m_linePt2 = new PointH(m_dimend1Pt.X + (m_positionPt.X - cPt.X), m_dimend1Pt.Y + (m_positionPt.Y - cPt.Y));

            float wd = CalTool.GetLengthPtToLine(m_dimstart1Pt, m_dimend1Pt, m_linePt2);
            if (m_distance >= 0.0001 || m_distance <= -0.0001)
            {

                if (wd == 0)
                {
                    float p1yd2 = -(m_dimend1Pt.Y - m_dimstart1Pt.Y) * 10 / m_distance;
                    float p1xd2 = -(m_dimend1Pt.X - m_dimstart1Pt.X) * 10 / m_distance;

                    m_dimstart2Pt.X = m_dimstart1Pt.X - p1yd2;
                    m_dimstart2Pt.Y = m_dimstart1Pt.Y + p1xd2;
                    m_dimend2Pt.X = m_dimend1Pt.X - p1yd2;
                    m_dimend2Pt.Y = m_dimend1Pt.Y + p1xd2;
                    m_linePt1.X = m_dimstart1Pt.X;
                    m_linePt1.Y = m_dimstart1Pt.Y;
                    m_arrowstart1Pt.X = m_linePt1.X;
                    m_arrowstart1Pt.Y = m_linePt1.Y;
                    m_arrowstart2Pt.X = m_linePt2.X;
                    m_arrowstart2Pt.Y = m_linePt2.Y;
                }
                else
                {
                    m_dimstart2Pt.X = m_dimstart1Pt.X + (m_linePt2.X - m_dimend1Pt.X) * (wd + m_TextLineMod) / wd;
                    m_dimstart2Pt.Y = m_dimstart1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y) * (wd + m_TextLineMod) / wd;

                    m_dimend2Pt.X = m_dimend1Pt.X + (m_linePt2.X - m_dimend1Pt.X) * (wd + m_TextLineMod) / wd;
                    m_dimend2Pt.Y = m_dimend1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y) * (wd + m_TextLineMod) / wd;


                    m_linePt1.X = m_dimstart1Pt.X + (m_linePt2.X - m_dimend1Pt.X);
                    m_linePt1.Y = m_dimstart1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y);
                    m_arrowstart1Pt.X = m_linePt1.X;
                    m_arrowstart1Pt.Y = m_linePt1.Y;
                    m_arrowstart2Pt.X = m_linePt2.X;
                    m_arrowstart2Pt.Y = m_linePt2.Y;
                }
            #endregion
                m_textPt.X = (m_arrowstart1Pt.X + m_arrowstart2Pt.X) / 2;
                m_textPt.Y = (m_arrowstart1Pt.Y + m_arrowstart2Pt.Y) / 2;
                m_arrowend1Pt.X = m_textPt.X;
                m_arrowend1Pt.Y = m_textPt.Y;
                m_arrowend2Pt.X = m_textPt.X;
                m_arrowend2Pt.Y = m_textPt.Y;

                if (this.AutoTextString == 1)
                {
                    this.m_text = this.CustomText;
                }
                else
                {
                    m_text = String.Format("{0:F0}", m_distance);
                }

                m_font = m_scene.getsysteminfo().m_FrameStyle.m_TextLineFont;

                m_g = m_scene.getWinGraphics();
                SizeF size = m_g.MeasureString(m_text, m_font);
                m_g.Dispose();

                #region The Arrow
                float md = (float)CalTool.GetLineLength(m_arrowstart1Pt, m_arrowend1Pt);

                m_arrowend1Pt.X = (m_arrowstart1Pt.X) + (m_arrowend1Pt.X - m_arrowstart1Pt.X) * (md - size.Width / 2) / md;
                m_arrowend1Pt.Y = (m_arrowstart1Pt.Y) + (m_arrowend1Pt.Y - m_arrowstart1Pt.Y) * (md - size.Width / 2) / md;
                m_arrowend2Pt.X = (m_arrowstart2Pt.X) + (m_arrowend2Pt.X - m_arrowstart2Pt.X) * (md - size.Width / 2) / md;
                m_arrowend2Pt.Y = (m_arrowstart2Pt.Y) + (m_arrowend2Pt.Y - m_arrowstart2Pt.Y) * (md - size.Width / 2) / md;


                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Same rebuild as DimSetting, but it measures the label with a local graphics, so m_g is
        /// left untouched.
        /// </summary>
        public void DimSelect()
        {
            m_rotation = CalTool.GetLineAngle(m_dimstart1Pt, m_dimend1Pt) * 180f / (float)Math.PI;
            m_distance = (float)CalTool.GetLineLength(m_dimstart1Pt, m_dimend1Pt);
            #region 计算尺寸标注起点 dimend1Pt，并修改 dimend2Pt

            PointH cPt = CalTool.GetClosePt(m_dimstart1Pt, m_dimend1Pt, m_positionPt, true);
            m_linePt2 = new PointH(m_dimend1Pt.X + (m_positionPt.X - cPt.X), m_dimend1Pt.Y + (m_positionPt.Y - cPt.Y));

            float wd = CalTool.GetLengthPtToLine(m_dimstart1Pt, m_dimend1Pt, m_linePt2);

            if (m_distance >= 0.0001 || m_distance <= -0.0001)
            {

                if (wd == 0)
                {
                    float p1yd2 = -(m_dimend1Pt.Y - m_dimstart1Pt.Y) * 10 / m_distance;
                    float p1xd2 = -(m_dimend1Pt.X - m_dimstart1Pt.X) * 10 / m_distance;

                    m_dimstart2Pt.X = m_dimstart1Pt.X - p1yd2;
                    m_dimstart2Pt.Y = m_dimstart1Pt.Y + p1xd2;
                    m_dimend2Pt.X = m_dimend1Pt.X - p1yd2;
                    m_dimend2Pt.Y = m_dimend1Pt.Y + p1xd2;
                    m_linePt1.X = m_dimstart1Pt.X;
                    m_linePt1.Y = m_dimstart1Pt.Y;
                    m_arrowstart1Pt.X = m_linePt1.X;
                    m_arrowstart1Pt.Y = m_linePt1.Y;
                    m_arrowstart2Pt.X = m_linePt2.X;
                    m_arrowstart2Pt.Y = m_linePt2.Y;
                }
                else
                {
                    m_dimstart2Pt.X = m_dimstart1Pt.X + (m_linePt2.X - m_dimend1Pt.X) * (wd + m_TextLineMod) / wd;
                    m_dimstart2Pt.Y = m_dimstart1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y) * (wd + m_TextLineMod) / wd;

                    m_dimend2Pt.X = m_dimend1Pt.X + (m_linePt2.X - m_dimend1Pt.X) * (wd + m_TextLineMod) / wd;
                    m_dimend2Pt.Y = m_dimend1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y) * (wd + m_TextLineMod) / wd;


                    m_linePt1.X = m_dimstart1Pt.X + (m_linePt2.X - m_dimend1Pt.X);
                    m_linePt1.Y = m_dimstart1Pt.Y + (m_linePt2.Y - m_dimend1Pt.Y);
                    m_arrowstart1Pt.X = m_linePt1.X;
                    m_arrowstart1Pt.Y = m_linePt1.Y;
                    m_arrowstart2Pt.X = m_linePt2.X;
                    m_arrowstart2Pt.Y = m_linePt2.Y;
                }
            #endregion
                m_textPt.X = (m_arrowstart1Pt.X + m_arrowstart2Pt.X) / 2;
                m_textPt.Y = (m_arrowstart1Pt.Y + m_arrowstart2Pt.Y) / 2;
                m_arrowend1Pt.X = m_textPt.X;
                m_arrowend1Pt.Y = m_textPt.Y;
                m_arrowend2Pt.X = m_textPt.X;
                m_arrowend2Pt.Y = m_textPt.Y;

                if (this.AutoTextString == 1)
                {
                    this.m_text = this.CustomText;
                }
                else
                {
                    m_text = String.Format("{0:F0}", m_distance);
                }

                m_font = m_scene.getsysteminfo().m_FrameStyle.m_TextLineFont;

                Graphics cg = m_scene.getWinGraphics();
                SizeF size = cg.MeasureString(m_text, m_font);
                cg.Dispose();

                #region The Arrow已经转换成尺寸线2013年8月23日

                float md = (float)CalTool.GetLineLength(m_arrowstart1Pt, m_arrowend1Pt);

                m_arrowend1Pt.X = (m_arrowstart1Pt.X) + (m_arrowend1Pt.X - m_arrowstart1Pt.X) * (md - size.Width / 2) / md;
                m_arrowend1Pt.Y = (m_arrowstart1Pt.Y) + (m_arrowend1Pt.Y - m_arrowstart1Pt.Y) * (md - size.Width / 2) / md;
                m_arrowend2Pt.X = (m_arrowstart2Pt.X) + (m_arrowend2Pt.X - m_arrowstart2Pt.X) * (md - size.Width / 2) / md;
                m_arrowend2Pt.Y = (m_arrowstart2Pt.Y) + (m_arrowend2Pt.Y - m_arrowstart2Pt.Y) * (md - size.Width / 2) / md;


                #endregion
            }

        }

        /// <summary>
        /// Bounds only the two measured points and the outer ends of the extension lines; the
        /// arrowheads and label are not included.
        /// </summary>
        public override RectangleF getRect()
        {
            List<PointH> pfs = new List<PointH>();
            pfs.Add(m_dimstart1Pt);
            pfs.Add(m_dimstart2Pt);
            pfs.Add(m_dimend1Pt);
            pfs.Add(m_dimend2Pt);
            return cal.check(pfs);
        }

        /// <summary>
        /// This overload does nothing.
        /// </summary>
        public override void Move(PointH p)
        {
        }
        /// <summary>
        /// Shifts the three defining points by p minus center and then rebuilds, so derived points
        /// are never moved on their own.
        /// </summary>
        public override void Move(PointH center, PointH p)
        {
            this.startPt.X = this.startPt.X + p.X - center.X;
            this.startPt.Y = this.startPt.Y + p.Y - center.Y;
            this.endPt.X = this.endPt.X + p.X - center.X;
            this.endPt.Y = this.endPt.Y + p.Y - center.Y;
            this.positionPt.X = this.positionPt.X + p.X - center.X;
            this.positionPt.Y = this.positionPt.Y + p.Y - center.Y;
            DimSetting();
        }
        /// <summary>
        /// Reflects the three defining points, then swaps start and end before the rebuild, so the
        /// new geometry uses the swapped order.
        /// </summary>
        public override void mirror(PointH center, Mirror_Type mirrortype = Mirror_Type.VERTICAL)
        {
            cal.mirror(center, m_dimstart1Pt, mirrortype);
            cal.mirror(center, m_dimend1Pt, mirrortype);
            cal.mirror(center, m_positionPt, mirrortype);


            cal.SwapPoint(m_dimstart1Pt, m_dimend1Pt);
            DimSetting();

        }
        /// <summary>
        /// Turns all twelve stored points instead of rebuilding them. Only the angle is recomputed;
        /// the length and label stay as they were.
        /// </summary>
        public override void rotate(PointH center, float angle)
        {
            cal.Angle(center, angle, m_dimstart1Pt);
            cal.Angle(center, angle, m_dimend1Pt);
            cal.Angle(center, angle, m_positionPt);
            cal.Angle(center, angle, m_dimstart2Pt);
            cal.Angle(center, angle, m_dimend2Pt);
            cal.Angle(center, angle, m_linePt1);
            cal.Angle(center, angle, m_linePt2);
            cal.Angle(center, angle, m_arrowstart1Pt);
            cal.Angle(center, angle, m_arrowend1Pt);
            cal.Angle(center, angle, m_arrowstart2Pt);
            cal.Angle(center, angle, m_arrowend2Pt);
            cal.Angle(center, angle, m_textPt);
            m_rotation = CalTool.GetLineAngle(m_dimstart1Pt, m_dimend1Pt) * 180f / (float)Math.PI;
        }

        #region 属性
        /// <summary>
        /// 1 means the CustomText label; anything else means the measured length.
        /// </summary>
        public int AutoTextString
        {
            get
            {
                return m_autotextstring;
            }
            set
            {
                m_autotextstring = value;
            }
        }
        public string CustomText
        {
            get
            {
                return m_customtext;
            }
            set
            {
                m_customtext = value;
            }
        }
        /// <summary>
        /// Overwritten by the next rebuild.
        /// </summary>
        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
        /// <summary>
        /// Hides or shows the whole drawing.
        /// </summary>
        public bool Visible
        {
            get { return m_textlineshow; }
            set { m_textlineshow = value; }
        }
        /// <summary>
        /// The setters of these three points swap the reference without rebuilding; call DimSetting
        /// afterwards.
        /// </summary>
        public PointH startPt
        {
            get { return m_dimstart1Pt; }
            set { m_dimstart1Pt = value; }
        }
        public PointH endPt
        {
            get { return m_dimend1Pt; }
            set { m_dimend1Pt = value; }
        }
        public PointH positionPt
        {
            get { return m_positionPt; }
            set { m_positionPt = value; }
        }


        /// <summary>
        /// Setting true selects the arrow type, and false selects the type without arrows.
        /// </summary>
        public bool hasArrow
        {
            get
            {
                return (m_lineType == TEXTLINE_TYPE.TEXTLINE_ARROW);
            }
            set
            {
                m_lineType = value ? TEXTLINE_TYPE.TEXTLINE_ARROW : TEXTLINE_TYPE.TEXTLINE_NO_ARROW;
            }
        }


        #endregion
        /// <summary>
        /// Starts as the arrow type; it is not saved to XML.
        /// </summary>
        private TEXTLINE_TYPE m_lineType = TEXTLINE_TYPE.TEXTLINE_ARROW;

        #region  error fun

        /// <summary>
        /// Returns true when the point is unusable, meaning either coordinate is NaN or infinite.
        /// </summary>
        public bool testPoint(PointH Pt)
        {
            if (float.IsInfinity(Pt.X) || float.IsNaN(Pt.X) || float.IsInfinity(Pt.Y) || float.IsNaN(Pt.Y))
            {
                return true;

            }
            return false;

        }


        #endregion



    }
}
