/*
 * Holds all objects of one floor plan in a single list and answers queries by type tag over it,
 * returning a new list each time. Drawing goes by type, walls first and then text lines, so
 * objects of other types stay in the list but are not drawn. Loading recreates objects through the
 * scene's factories, keyed by the class attribute, and then sends every loaded object an "init"
 * command. Saving writes one child per object, in list order, under a house element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace ScenseBase
{
    // 户型：图纸上的所有对象
    public class House : DrawObject
    {
        public List<DrawObject> m_objlist = new List<DrawObject>();

        public House(Scene sc)
            : base(sc, "house")
        {
            ClassName = "house";
        }

        public List<DrawObject> getObjList(Object_Type type)
        {
            // FindAll returns a new list, so changing the result leaves the house unchanged.
            return m_objlist.FindAll(o => o.gettype() == type);
        }

        public List<DrawObject> getWallList(bool b)
        {
            return getObjList(Object_Type.OBJECT_WALL);
        }

        public List<DrawObject> getTextLineList()
        {
            return getObjList(Object_Type.OBJECT_TEXTLINE);
        }

        public void clearTextLine()
        {
            m_objlist.RemoveAll(o => o.gettype() == Object_Type.OBJECT_TEXTLINE);
        }

        public void delObject(DrawObject o)
        {
            m_objlist.Remove(o);
        }

        private static RectangleF UnionRect(List<DrawObject> objs)
        {
            RectangleF rect = RectangleF.Empty;
            foreach (DrawObject o in objs)
            {
                // The first object's rectangle seeds the union. For example, object rectangles
                // (0,0,5000,120) and (0,0,120,4000) give (0,0,5000,4000).
                rect = rect.IsEmpty ? o.getRect() : RectangleF.Union(rect, o.getRect());
            }
            return rect;
        }

        // 所有墙的外框
        public RectangleF CalAllWallRect()
        {
            return UnionRect(getWallList(true));
        }

        // 所有对象的外框
        public override RectangleF getRect()
        {
            return UnionRect(m_objlist);
        }

        // 先画墙，再画尺寸线
        public override void draw()
        {
            foreach (DrawObject o in getWallList(true))
                o.draw();
            foreach (DrawObject o in getTextLineList())
                o.draw();
        }

        // 按 class 属性创建对象，读不进的对象丢弃
        public override bool loadfromxml(XmlNode Module)
        {
            foreach (XmlElement xe in Module.SelectNodes("object"))
            {
                Func<DrawObject> creator;
                if (m_scene.m_creators.TryGetValue(xe.GetAttribute("class"), out creator))
                {
                    DrawObject o = creator();
                    if (o.loadfromxml(xe))
                        m_objlist.Add(o);
                }
            }
            // Runs only after every object has been added, so an object handling "init" can see
            // the complete house.
            foreach (DrawObject o in m_objlist)
                o.ActCommand("init");
            return true;
        }

        public override XmlNode savetoxml(XmlDocument outdoc)
        {
            XmlElement xe = outdoc.CreateElement("house");
            foreach (DrawObject o in m_objlist)
                xe.AppendChild(o.savetoxml(outdoc));
            return xe;
        }
    }
}
