/*
 * Defines the operation interface that Scene drives. Every hook is an empty virtual, so a subclass
 * overrides only what it needs, and mouse coordinates arrive already converted to whole scene
 * millimetres. Operator is the default selection tool: a left press hit-tests the current house
 * and replaces the selection. Later moves then shift every selected object by the pointer's change
 * until the button is released.
 */
using System.Windows.Forms;

namespace ScenseBase
{
    // 操作：接收场景的鼠标事件，坐标为场景单位
    public class BaseOperate
    {
        /// <summary>
        /// Set by the constructor and overwritten by Scene.addoperate.
        /// </summary>
        public Scene m_scene;
        public string m_name;

        public BaseOperate(Scene sc, string name)
        {
            m_scene = sc;
            m_name = name;
        }

        public virtual void InitUI()
        {
        }

        public virtual void OnBeginOp()
        {
        }

        public virtual void OnFinshOp()
        {
        }

        public virtual void New_DeleteObj()
        {
        }

        public virtual void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void ActCommand(string strcommand)
        {
        }

        /// <summary>
        /// Used as a factory in Scene.m_creators; the base version creates nothing.
        /// </summary>
        public virtual DrawObject instanceobject()
        {
            return null;
        }

        public virtual void OnkeyDown(int e)
        {
        }

        public virtual void OnDragDrop(object sender, DragEventArgs e)
        {
        }
    }

    // 默认操作：左键点选对象，拖动移动选中的对象
    public class Operator : BaseOperate
    {
        private PointH m_lastPt = null;

        public Operator(Scene sc)
            : base(sc, "Operator")
        {
        }

        public override void ActCommand(string strcommand)
        {
            if (strcommand == "move")
            {
                m_lastPt = null;
            }
        }

        public override void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
            if (mousetype != MOUSE_TYPE.MOUSE_LEFT)
                return;
            m_lastPt = new PointH(x, y);
            // Uses a tolerance of 200 scene units. With bAddSelect true, every hit object becomes
            // selected and every other object is deselected, so clicking empty space clears the
            // selection and cancels the drag.
            if (m_scene.isHit(m_lastPt, 200, true) == null)
            {
                m_lastPt = null;
            }
            m_scene.draw();
        }

        public override void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
            if (m_lastPt == null)
                return;
            PointH p = new PointH(x, y);
            // Moves by the step since the previous event and then stores the new point, so steps
            // add up. Pressing at (1000,0) and moving to (1050,20) shifts each selected object by
            // (50,20).
            foreach (DrawObject o in m_scene.getcurhouse().m_objlist)
            {
                if (o.isSelected())
                    o.Move(m_lastPt, p);
            }
            m_lastPt = p;
            m_scene.draw();
        }

        public override void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
            m_lastPt = null;
        }
    }
}
