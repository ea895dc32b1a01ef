/*
 * Owns the current House, the registered operations and the view transform, and connects them to a
 * WinForms panel. Panel mouse events are converted from screen pixels to scene millimetres and
 * passed to the current operation, which changes objects and calls draw. draw renders the house
 * and then any temporary objects into an off-screen bitmap, exposing its Graphics through
 * getGraphics only during that call; the panel's Paint handler just copies the bitmap. Resizing
 * the panel or opening a file refits the view with zoomall before redrawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace ScenseBase
{
    // 场景：在面板上显示当前户型，把面板的鼠标事件（换算成毫米）交给当前操作
    public class Scene
    {
        public Panel m_drawpanel;
        public int AdsorptionWall = 1;
        public ClickMessage New_ClickMessage = new ClickMessage();
        // 读图时按 class 创建对象
        public Dictionary<string, Func<DrawObject>> m_creators = new Dictionary<string, Func<DrawObject>>();

        private SystemInfo m_systeminfo = new SystemInfo();
        /// <summary>
        /// Holds houses, not drawing objects: newhouse adds each new house here and openfile
        /// removes the old one.
        /// </summary>
        private List<DrawObject> m_objlist = new List<DrawObject>();
        /// <summary>
        /// Drawn over the house on every redraw but never saved; cleared when a file is opened.
        /// </summary>
        private List<DrawObject> m_templist = new List<DrawObject>();
        private House m_curhouse;
        private Dictionary<string, BaseOperate> m_operates = new Dictionary<string, BaseOperate>();
        private BaseOperate m_curoperate = null;
        private Graphics m_graphics = null;
        private Bitmap m_buffer = null;
        // 视图：屏幕 = 场景 * m_scale + m_offset
        private float m_scale = 0.1f;
        /// <summary>
        /// With these defaults, scene point (1000,500) maps to screen (120,70).
        /// </summary>
        private PointF m_offset = new PointF(20, 20);

        public Scene(Panel panel)
        {
            m_drawpanel = panel;
            newhouse();
            // Paint only copies the buffer, so nothing appears until draw has filled it.
            panel.Paint += (s, e) => { if (m_buffer != null) e.Graphics.DrawImageUnscaled(m_buffer, 0, 0); };
            panel.Resize += (s, e) => { zoomall(); draw(); };
            panel.MouseDown += (s, e) => sendmouse(0, e);
            panel.MouseMove += (s, e) => sendmouse(1, e);
            panel.MouseUp += (s, e) => sendmouse(2, e);
        }

        private void newhouse()
        {
            m_curhouse = new House(this);
            m_objlist.Add(m_curhouse);
        }

        private void sendmouse(int kind, MouseEventArgs e)
        {
            if (m_curoperate == null)
                return;
            // Any button other than left or right, including no button during a plain move,
            // becomes MOUSE_NONE.
            MOUSE_TYPE type = e.Button == MouseButtons.Left ? MOUSE_TYPE.MOUSE_LEFT : e.Button == MouseButtons.Right ? MOUSE_TYPE.MOUSE_RIGHT : MOUSE_TYPE.MOUSE_NONE;
            // The inverse of the view transform, rounded to whole millimetres: with the default
            // view, screen (120,70) gives (1000,500).
            int x = (int)Math.Round((e.X - m_offset.X) / m_scale);
            int y = (int)Math.Round((e.Y - m_offset.Y) / m_scale);
            if (kind == 0)
                m_curoperate.mousedown(type, x, y);
            else if (kind == 1)
                m_curoperate.mousemove(type, x, y);
            else
                m_curoperate.mouseup(type, x, y);
        }

        #region 操作

        // 注册操作，操作由此得到场景
        public void addoperate(BaseOperate op)
        {
            op.m_scene = this;
            // Keyed by the operation's name; registering a second operation with the same name
            // replaces the first.
            m_operates[op.m_name] = op;
            op.InitUI();
        }

        public BaseOperate getoperate(string name)
        {
            BaseOperate op;
            m_operates.TryGetValue(name, out op);
            return op;
        }

        public BaseOperate getcuroperate()
        {
            return m_curoperate;
        }

        public void setcuroperate(string name)
        {
            // The old operation is finished before the new one begins, even when the same name is
            // chosen again.
            if (m_curoperate != null)
                m_curoperate.OnFinshOp();
            m_curoperate = m_operates[name];
            m_curoperate.OnBeginOp();
        }

        public void ActCommand(string cmd)
        {
            if (m_curoperate != null)
                m_curoperate.ActCommand(cmd);
        }

        #endregion

        #region 对象

        public SystemInfo getsysteminfo()
        {
            return m_systeminfo;
        }

        public House getcurhouse()
        {
            return m_curhouse;
        }

        public void setcurhouse(House h)
        {
            m_curhouse = h;
        }

        public List<DrawObject> getObjList(string classname)
        {
            // Searches the scene's list, which holds houses, not the objects inside the current
            // house.
            return m_objlist.FindAll(o => o.ClassName == classname);
        }

        public void addObject(DrawObject o, bool b)
        {
            m_curhouse.m_objlist.Add(o);
        }

        public void AddTempObject(DrawObject o)
        {
            m_templist.Add(o);
        }

        public void ResetTempObject()
        {
            m_templist.Clear();
        }

        // 点中的对象，用 m_next 连接，bAddSelect 时点中的对象成为选择集
        public Hitinfo isHit(PointH p, float w, bool bAddSelect)
        {
            Hitinfo first = null, last = null;
            foreach (DrawObject o in m_curhouse.m_objlist)
            {
                Hitinfo hit = o.isHit(p, w, bAddSelect);
                // With bAddSelect, each object's selection is set to whether it was hit, so the
                // result replaces any earlier selection.
                bool bhit = hit.m_hitstate != HIT_STATE.HIT_NONE;
                if (bAddSelect)
                    o.setSelected(bhit);
                if (!bhit)
                    continue;
                if (first == null)
                    first = hit;
                else
                    last.m_next = hit;
                last = hit;
            }
            // Null when nothing was hit; otherwise the hits are linked in list order.
            return first;
        }

        // 点中的墙，墙端点优先
        public Hitinfo isHitWall(PointH p, float w, bool bAddSelect)
        {
            Hitinfo side = null;
            foreach (DrawObject o in m_curhouse.getWallList(true))
            {
                // Passes false, so selection is never touched. The first endpoint hit returns at
                // once; otherwise the first band hit in list order wins.
                Hitinfo hit = o.isHit(p, w, false);
                if (hit.m_hitstate == HIT_STATE.HIT_POINT)
                    return hit;
                if (side == null && hit.m_hitstate != HIT_STATE.HIT_NONE)
                    side = hit;
            }
            return side;
        }

        public void delSelectObject(bool b)
        {
            m_curhouse.m_objlist.RemoveAll(o => o.isSelected());
        }

        #endregion

        #region 文件

        public void openfile(string file)
        {
            XmlDocument doc = new XmlDocument();
            // Loading happens first, so a read or parse error throws before the current house is
            // replaced.
            doc.Load(file);
            m_objlist.Remove(m_curhouse);
            ResetTempObject();
            newhouse();
            m_curhouse.loadfromxml(doc.DocumentElement);
            zoomall();
            draw();
        }

        public void savefile(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(m_curhouse.savetoxml(doc));
            doc.Save(file);
        }

        #endregion

        #region 显示

        private Matrix getmatrix()
        {
            return new Matrix(m_scale, 0, 0, m_scale, m_offset.X, m_offset.Y);
        }

        // 视图显示整个户型
        public void zoomall()
        {
            RectangleF rect = m_curhouse.getRect();
            Size sz = m_drawpanel.ClientSize;
            // Keeps the previous view when the house is empty or the panel is smaller than 10
            // pixels in either direction.
            if (rect.IsEmpty || sz.Width < 10 || sz.Height < 10)
                return;
            // Adds 1500 mm on each side. Example: a plan at (0,0,10000,7000) on a 1000×650 panel
            // becomes (−1500,−1500,13000,10000), giving scale min(0.077, 0.065) = 0.065 and offset
            // (175, 97.5), which puts the plan centre (5000,3500) at the panel centre.
            rect.Inflate(1500, 1500);
            m_scale = Math.Min(sz.Width / rect.Width, sz.Height / rect.Height);
            m_offset = new PointF(sz.Width / 2f - (rect.X + rect.Width / 2) * m_scale, sz.Height / 2f - (rect.Y + rect.Height / 2) * m_scale);
        }

        public PointH ScenetoScreen(PointH p)
        {
            return new PointH(p.X * m_scale + m_offset.X, p.Y * m_scale + m_offset.Y);
        }

        // 正在绘制的 Graphics，绘制之外为 null
        public Graphics getGraphics()
        {
            return m_graphics;
        }

        // 面板的 Graphics，带视图变换，调用者释放
        public Graphics getWinGraphics()
        {
            Graphics g = m_drawpanel.CreateGraphics();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Transform = getmatrix();
            return g;
        }

        // 立即重画：当前户型，再临时对象
        public void draw()
        {
            Size sz = m_drawpanel.ClientSize;
            if (m_buffer == null || m_buffer.Size != sz)
            {
                if (m_buffer != null)
                    m_buffer.Dispose();
                // Bitmap needs positive dimensions, so a collapsed panel still gets a 1×1 buffer.
                m_buffer = new Bitmap(Math.Max(1, sz.Width), Math.Max(1, sz.Height));
            }
            using (Graphics g = Graphics.FromImage(m_buffer))
            {
                g.Clear(Color.White);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Transform = getmatrix();
                // Objects fetch this through getGraphics while drawing; it is cleared before the
                // Graphics is disposed.
                m_graphics = g;
                m_curhouse.draw();
                foreach (DrawObject o in m_templist)
                    o.draw();
                m_graphics = null;
            }
            // Refresh invalidates and repaints the panel at once, and Paint copies the new buffer.
            m_drawpanel.Refresh();
        }

        #endregion
    }
}
