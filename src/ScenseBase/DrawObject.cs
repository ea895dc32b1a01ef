/*
 * Base class for every drawable item. It holds the owning scene, a name, a type tag, the selection
 * flag and a process-wide id, and declares virtual hooks for drawing, hit testing, bounds,
 * transforms and XML persistence whose defaults do nothing or return empty results. Subclasses set
 * ClassName and the type in their constructors; ClassName is written to XML and later picks the
 * factory that recreates the object.
 */
using System.Drawing;
using System.Xml;

namespace ScenseBase
{
    // 所有绘制对象的基类
    public class DrawObject
    {
        /// <summary>
        /// A shared counter; each constructed object takes the next value, starting at 1.
        /// </summary>
        private static int s_objectid = 0;

        public string ClassName = "";
        public Scene m_scene;
        public string m_name;
        public Graphics m_g = null;
        public Color m_selectcolor = Color.Red;
        private Object_Type m_type;
        private bool m_selected = false;
        private int m_objectid;

        public DrawObject(Scene sc, string name)
        {
            m_scene = sc;
            m_name = name;
            m_objectid = ++s_objectid;
        }

        public void settype(Object_Type type)
        {
            m_type = type;
        }

        public Object_Type gettype()
        {
            return m_type;
        }

        public bool isSelected()
        {
            return m_selected;
        }

        public void setSelected(bool selected)
        {
            m_selected = selected;
        }

        public int getObjectID()
        {
            return m_objectid;
        }

        public void setname(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// Copies the base fields into b; the scene, selection state and object id of b are left
        /// unchanged.
        /// </summary>
        public void CopyBase(DrawObject b)
        {
            b.ClassName = ClassName;
            b.m_name = m_name;
            b.m_type = m_type;
            b.m_selectcolor = m_selectcolor;
        }

        public void LoadBaseXml(XmlElement xe)
        {
            // Reads only the name; House.loadfromxml uses the class attribute to pick a factory.
            m_name = xe.GetAttribute("name");
        }

        public void SavetBaseXml(XmlElement xe)
        {
            xe.SetAttribute("class", ClassName);
            xe.SetAttribute("name", m_name);
        }

        public virtual DrawObject clone()
        {
            return null;
        }

        public virtual void ActCommand(string strcommand)
        {
        }

        public virtual bool loadfromxml(XmlNode Module)
        {
            return true;
        }

        public virtual XmlNode savetoxml(XmlDocument outdoc)
        {
            return null;
        }

        public virtual Hitinfo isHit(PointH p, float w = 10, bool bAddSelect = true)
        {
            // A default Hitinfo has HIT_NONE, so objects that don't override this are never hit.
            return new Hitinfo();
        }

        public virtual bool onhitrect(RectangleF selectrec)
        {
            return false;
        }

        public virtual void onProperty()
        {
        }

        /// <summary>
        /// Overrides draw into Scene.getGraphics, which is set only while the scene is redrawing.
        /// </summary>
        public virtual void draw()
        {
        }

        public virtual void DrawHouseImage(Graphics graph)
        {
        }

        public virtual RectangleF getRect()
        {
            return RectangleF.Empty;
        }

        public virtual void Move(PointH p)
        {
        }

        public virtual void Move(PointH center, PointH p)
        {
        }

        public virtual void mirror(PointH center, Mirror_Type mirrortype = Mirror_Type.VERTICAL)
        {
        }

        public virtual void rotate(PointH center, float angle)
        {
        }
    }
}
