/*
 * Creates and edits dimension lines (TextLine objects) in a Scene, both by hand with the mouse and
 * automatically around a house's walls. The mouse handlers run two state machines that share
 * m_curtextline. The first is a two-click tool started by the "createtextline" command. The second
 * is a three-click flow (start, end, text position) started from the context menu, which also
 * picks an existing dimension and drags its text when idle. The "autodim" commands place one
 * dimension per straight wall outside the house's wall bounding box, push nested ones aside, merge
 * collinear chains with findbigdim and drawbigdim, and remove short ones with del1000dim. Each
 * finished action calls FinishCreate to hand the scene back to the "Operator" operation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ScenseBase;
using CYNENORWall;

namespace BrileZo
{
    public class TextLineOperate : BaseOperate
    {
        /// <summary>
        /// Stages of the context-menu flow: FIRST waits for the start click, SECOND for the end
        /// click, THIRD for the text position click; FINISH means idle, where a left click selects
        /// an existing dimension; MOVE means a selected dimension's text follows the mouse until
        /// the left button is released.
        /// </summary>
        public enum TEXTLINE_CREATE_STATE
        {
            TEXTLINE_CREATE_FIRST = 1,
            TEXTLINE_CREATE_SECOND,
            TEXTLINE_CREATE_THIRD,
            TEXTLINE_CREATE_FINISH,
            TEXTLINE_CREATE_MOVE,
        }

        /// <summary>
        /// Stages of the two-click tool: BEGIN waits for the first point, NEXT for the second, and
        /// FINISH means the tool is off, so the handlers fall through to the TEXTLINE_CREATE_STATE
        /// flow.
        /// </summary>
        public enum ONE_TEXTLINE_STATE
        {
            ONE_TEXTLINE_CREATE_BEGIN = 1,
            ONE_TEXTLINE_CREATE_NEXT,
            ONE_TEXTLINE_CREATE_FINISH
        }

        /// <summary>
        /// Starts at FINISH, so the two-click tool stays inactive until
        /// ActCommand("createtextline") sets BEGIN.
        /// </summary>
        private ONE_TEXTLINE_STATE m_OneTooLState = ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_FINISH;

        private PointH m_mouserightpos = new PointH(0, 0);
        /// <summary>
        /// Starts at FINISH, so a first left click selects rather than creates.
        /// </summary>
        private TEXTLINE_CREATE_STATE m_CreateState = TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH;
        /// <summary>
        /// The line being created or the dimension currently selected; both state machines read and
        /// write it, and it is set back to null once a line is committed or deleted.
        /// </summary>
        private TextLine m_curtextline = null;

        //右键菜单
        private ContextMenuStrip m_CtrcontextMenuwall;
        private ToolStripMenuItem m_CtrTextLineDraw;
        private ToolStripMenuItem m_CtrDel;
        private ToolStripMenuItem m_CtrProperty;

        public TextLineOperate():base(null,"TextLineOperate")
        {           
        }

        public TextLineOperate(Scene sc)
            : base(sc, "TextLineOperate")
        {           
        }

        /// <summary>
        /// Repaints the whole scene; does nothing when no scene is attached.
        /// </summary>
        public void redraw()
        {
            if (m_scene != null)
            {
                m_scene.draw();
            }
        }
        /// <summary>
        /// Builds the right-click menu with draw, delete and property entries and installs it on
        /// the scene's drawing panel, so m_scene must already be set when this runs.
        /// </summary>
        public override void InitUI()
        {
            m_CtrcontextMenuwall = new ContextMenuStrip();
            m_CtrTextLineDraw = new ToolStripMenuItem("尺寸线绘制", null, TextLineDraw_Click);
            m_CtrDel = new ToolStripMenuItem("删除", null, Del_Click);
            m_CtrProperty = new ToolStripMenuItem("属性", null, m_CtrProperty_Click);
            m_CtrcontextMenuwall.Items.AddRange(new ToolStripItem[] { m_CtrTextLineDraw, m_CtrDel, m_CtrProperty });
            // This replaces whatever ContextMenuStrip the panel had before.
            m_scene.m_drawpanel.ContextMenuStrip = m_CtrcontextMenuwall;
        }





        /// <summary>
        /// Opens the property editing of the selected dimension and repaints so changed values
        /// show; does nothing when nothing is selected.
        /// </summary>
        private void m_CtrProperty_Click(object sender, System.EventArgs e)
        {
            if (m_curtextline == null)
            {
                return;
            }

            m_curtextline.onProperty();
            redraw();
        }

        /// <summary>
        /// Makes this the scene's active operation and arms the three-click flow, so the next left
        /// click in mousedown becomes the start point.
        /// </summary>
        private void TextLineDraw_Click(object sender, System.EventArgs e)
        {
            m_scene.setcuroperate(m_name);
            this.setCreateState(TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FIRST);
        }

        private void Del_Click(object sender, System.EventArgs e)
        {
            New_DeleteObj();
        }

        public override void OnBeginOp()
        {
        }

        public override void OnFinshOp()
        {
        }

        /// <summary>
        /// Asks for confirmation, then deletes through the scene's selection and returns everything
        /// to idle; does nothing when no dimension is selected here.
        /// </summary>
        public override void New_DeleteObj()
        {
            if (m_curtextline != null)
            {
                if (MessageBox.Show("确定删除标注?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    // The deletion goes through the scene's current selection rather than through
                    // m_curtextline itself; the field is only cleared afterwards.
                    m_scene.delSelectObject(false);
                    m_curtextline = null;

                    // Sets the state to FINISH before handing control away, so a later return to
                    // this operation starts in select mode.
                    m_CreateState = TextLineOperate.TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH;
                    this.FinishCreate();

                    // Drops any temporary preview object left by the two-click tool.
                    m_scene.ResetTempObject();

                    redraw();
                }
            }
        }

        /// <summary>
        /// Updates the live preview while the mouse moves; nothing happens until a line exists or
        /// one is selected, because every branch needs m_curtextline.
        /// </summary>
        public override void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
            PointH scrPt = new PointH(x, y);

            //选中标注后，默认前两点位置还是之前的，本次更改为鼠标能移动第二个点位置（标注文字位置）
            if (m_curtextline == null)
            {
                return;
            }
            // While the two-click tool is active, this branch handles the move and always returns,
            // so the three-click flow below is skipped; in BEGIN there is no preview yet.
            if (m_OneTooLState != ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_FINISH)
            {
                if (m_OneTooLState == ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_NEXT)
                {
                    Hitinfo hitinfo = null;
                    // When wall snapping is on and the cursor is within 200 of a wall point, the
                    // point is replaced by a copy of that wall point.
                    if (m_scene.AdsorptionWall == 1)
                    {
                        hitinfo = m_scene.isHitWall(scrPt, 200, false);
                        if (hitinfo != null)
                        {
                            if (hitinfo.m_hitstate == HIT_STATE.HIT_POINT)
                            {
                                if (hitinfo.m_hitpoint != null)
                                    scrPt = hitinfo.m_hitpoint.Clone();
                            }
                        }
                    }

                    // Without a snapped point, the cursor is passed with the start point to
                    // cal.GetOrathPoint; its return value is not used, so any effect is on scrPt
                    // itself.
                    if (hitinfo == null)
                    {
                        cal.GetOrathPoint(m_curtextline.startPt, scrPt);
                    }
                    else if (hitinfo.m_hitstate != HIT_STATE.HIT_POINT)
                    {
                        cal.GetOrathPoint(m_curtextline.startPt, scrPt);
                    }

                    m_curtextline.endPt = scrPt;
                    // The preview is built with SetOneDimension(200), as the final line is in
                    // mousedown, but without the 620 sideways shift that mousedown applies.
                    m_curtextline.SetOneDimension(200);

                    redraw();
                }

                return;
            }
            // Idle select mode has nothing to preview.
            if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH)
            {
                return;
            }
            // Dragging a selected dimension moves only its text position; its measured end points
            // stay where they were.
            if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_MOVE)
            {
                m_curtextline.positionPt = scrPt;
                m_curtextline.DimSetting();

                redraw();
            }
            else
            {
                // The scene is repainted first and the unsaved line is then painted with DrawWin,
                // because in this flow it is not added to the scene until the third click.
                redraw();
                //第一次不计算线段绘制到EndPt
                if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FIRST)
                {
                    return;
                }
                // After the first click, the end point and text position both follow the cursor,
                // so the preview measures from the start point to the mouse.
                if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_SECOND)
                {
                    // This skips the update while the cursor point equals the start point, as
                    // PointH's != operator decides.
                    if (m_curtextline.startPt != scrPt)
                    {
                        m_curtextline.endPt = scrPt;
                        m_curtextline.positionPt = scrPt;
                        m_curtextline.DimSetting();
                        m_curtextline.DrawWin();
                    }
                }
                else if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_THIRD)
                {
                    // After the second click only the text position moves; the measured end points
                    // are fixed.
                    m_curtextline.positionPt = scrPt;
                    m_curtextline.DimSetting();
                    m_curtextline.DrawWin();
                }
            }

        }

        /// <summary>
        /// Runs the text commands sent by the scene; any other command string is ignored.
        /// </summary>
        public override void ActCommand(string strcommand)
        {
            if (strcommand == "autodim")
            {
                AutoGenClearLineText();
            }
            else if (strcommand == "autodimall")
            {
                // Each house is made the current house in turn because AutoGenClearLineText,
                // DrawDim and del1000dim all work on getcurhouse(); the previous current house is
                // restored at the end.
                House h = m_scene.getcurhouse();
                foreach (House item in m_scene.getObjList("house"))
                {
                    m_scene.setcurhouse(item);
                    AutoGenClearLineText();
                }
                m_scene.setcurhouse(h);
            }
            else if (strcommand == "createtextline")
            {
                // Only arms the two-click tool; the next left click in mousedown creates the line.
                m_OneTooLState = ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_BEGIN;
            }
            else if (strcommand == "clear")
            {
                // Removes dimensions from every house, then returns control to the default
                // operation.
                foreach (House item in m_scene.getObjList("house"))
                {
                    item.clearTextLine();
                }
                redraw();
                FinishCreate();
            }
        }

        /// <summary>
        /// Creates a bare TextLine named "TextLine"; unlike NewTextline, it does not append the
        /// object ID to the name.
        /// </summary>
        public override DrawObject instanceobject()
        {
            TextLine textline = new TextLine(m_scene, "TextLine");
            return textline;
        }

        /// <summary>
        /// A right button release cancels any flow in progress; a left release ends a drag that
        /// started in select mode.
        /// </summary>
        public override void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
            PointH scrPt = new PointH(x, y);


            if (mousetype == MOUSE_TYPE.MOUSE_RIGHT)
            {
                // The right-click position is kept in m_mouserightpos.
                m_mouserightpos = scrPt;
                m_CreateState = TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH;
                this.FinishCreate();
                return;
            }

            if (mousetype == MOUSE_TYPE.MOUSE_LEFT)
            {
                // Releasing the left button after a drag commits the new text position (already
                // set in mousemove) and returns to idle.
                if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_MOVE)
                {
                    redraw();
                    m_CreateState = TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH;
                    this.FinishCreate();
                }

            }

        }

        public void drawDimension()
        {

        }

        /// <summary>
        /// Advances the active state machine on each left click; a right press hands control back
        /// without changing any state.
        /// </summary>
        public override void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
            PointH scrPt = new PointH(x, y);
            Hitinfo hitinfo = null;

            if (mousetype == MOUSE_TYPE.MOUSE_LEFT)
            {
                // The two-click tool takes priority over the three-click flow whenever it is not
                // FINISH.
                if (m_OneTooLState != ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_FINISH)
                {
                    // Uses the same wall-point snapping as mousemove, so the clicked point matches
                    // the previewed one.
                    if (m_scene.AdsorptionWall == 1)
                    {
                        hitinfo = m_scene.isHitWall(scrPt, 200, false);
                        if (hitinfo != null)
                        {
                            if (hitinfo.m_hitstate == HIT_STATE.HIT_POINT)
                            {
                                if (hitinfo.m_hitpoint != null)
                                {
                                    scrPt = hitinfo.m_hitpoint.Clone();
                                }
                            }
                        }
                    }

                    switch (m_OneTooLState)
                    {
                        case ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_BEGIN:
                            // The first click creates the line and registers it as a temporary
                            // scene object, so it can be drawn while the second point is chosen;
                            // endPt stays null until then.
                            m_curtextline = instanceobject() as TextLine;
                            m_curtextline.startPt = scrPt;
                            m_curtextline.endPt = null;

                            m_scene.AddTempObject(m_curtextline);

                            m_OneTooLState = ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_NEXT;
                            break;
                        case ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_NEXT:
                            // A second point that was not snapped to a wall point is passed
                            // through cal.GetOrathPoint, as in the preview.
                            if (hitinfo == null)
                            {
                                cal.GetOrathPoint(m_curtextline.startPt, scrPt);
                            }
                            else if (hitinfo.m_hitstate != HIT_STATE.HIT_POINT)
                            {
                                cal.GetOrathPoint(m_curtextline.startPt, scrPt);
                            }

                            m_curtextline.endPt = scrPt;

                            // Shifts both points 620 to one side of the line, the side depending
                            // on direction: rightwards (end X greater) moves up by 620 in Y,
                            // leftwards moves down, and a vertical line moves +620 in X when Y
                            // increases and -620 when Y decreases. For example, start (0,0) and
                            // end (3000,0) become (0,-620) and (3000,-620). When both points
                            // coincide, nothing is shifted.
                            float dist = 620;
                            if (m_curtextline.endPt.X > m_curtextline.startPt.X)
                            {
                                m_curtextline.endPt.Y -= dist;
                                m_curtextline.startPt.Y -= dist;
                            }
                            else if (m_curtextline.endPt.X < m_curtextline.startPt.X)
                            {
                                m_curtextline.endPt.Y += dist;
                                m_curtextline.startPt.Y += dist;
                            }
                            else if (m_curtextline.endPt.Y > m_curtextline.startPt.Y)
                            {
                                m_curtextline.endPt.X += dist;
                                m_curtextline.startPt.X += dist;
                            }
                            else if (m_curtextline.endPt.Y < m_curtextline.startPt.Y)
                            {
                                m_curtextline.endPt.X -= dist;
                                m_curtextline.startPt.X -= dist;
                            }

                            m_curtextline.SetOneDimension(200);

                            // The line becomes a real scene object and the temporary copy is
                            // dropped, so it is not listed twice.
                            m_scene.addObject(m_curtextline, false);

                            m_scene.ResetTempObject();

                            m_scene.draw();

                            // Clearing the line and the tool state before FinishCreate makes the
                            // next "createtextline" start fresh from BEGIN.
                            m_curtextline = null;

                            m_OneTooLState = ONE_TEXTLINE_STATE.ONE_TEXTLINE_CREATE_FINISH;
                            this.FinishCreate();

                            break;
                    }
                }
                else
                {
                    // In idle mode a click tries to pick an existing dimension. isHit returns a
                    // chain of hits linked through m_next, and the first one whose type is
                    // Object_Type.Dimensions is taken. With no hit at all, control is handed back.
                    if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH)//设置第一个点
                    {
                        //判断是否点到文字
                        Hitinfo hit = m_scene.isHit(scrPt, 200, true);
                        if (hit == null)
                        {
                            m_CreateState = TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH;
                            this.FinishCreate();
                            return;
                        }

                        // The loop ends at the first dimension found or at the end of the hit
                        // chain.
                        while (true)
                        {
                            if (hit.m_hitobject.gettype() == Object_Type.Dimensions)//选择了命里面定义的文字类型。Dimensions
                            {
                                m_curtextline = hit.m_hitobject as TextLine;
                                break;
                            }

                            hit = hit.m_next;

                            if (hit == null)
                            {
                                break;
                            }
                        }

                        //没拾取到
                        if (m_curtextline == null)
                        {
                            return;
                        }

                        // The selected dimension goes straight to MOVE, so dragging after this
                        // click moves its text without another click.
                        m_CreateState = TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_MOVE;//需要返回之后不反选而直接可以移动

                        // Setting optype to this operation's name marks the click message as
                        // coming from this operation, so the property table can show the
                        // selection.
                        m_scene.New_ClickMessage.optype = this.m_name;//发送选中消息到属性表
                    }

                    else if (m_CreateState != TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH)
                    {
                        // The first click creates a named line and puts both ends at the click
                        // point; the end point then follows the mouse in mousemove.
                        if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FIRST)
                        {
                            m_curtextline = NewTextline();
                            m_curtextline.startPt = scrPt;
                            m_curtextline.endPt = scrPt;

                            this.setCreateState(TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_SECOND);
                        }
                        else if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_SECOND)
                        {
                            // The second click fixes the end point and puts the text there until
                            // the third click moves it.
                            m_curtextline.endPt = scrPt;
                            m_curtextline.positionPt = scrPt;

                            this.setCreateState(TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_THIRD);
                        }
                        else if (m_CreateState == TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_THIRD)
                        {
                            // The third click adds the line to the scene and resets to idle before
                            // handing control back.
                            this.setCreateState(TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FINISH);

                            addTextline(m_curtextline);

                            redraw();

                            m_curtextline = null;
                            this.FinishCreate();
                        }
                    }
                }
            }
            else if (mousetype == MOUSE_TYPE.MOUSE_RIGHT)
            {
                // A right press only hands control back; the state is reset on the matching right
                // release in mouseup.
                this.FinishCreate();
            }

        }

        public override void OnkeyDown(int e)
        {

        }

        public override void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {

        }

        /// <summary>
        /// Adds the dimension to the scene through addObject, passing false.
        /// </summary>
        public void addTextline(TextLine t)
        {
            m_scene.addObject(t, false);
        }

        /// <summary>
        /// Names the line "尺寸线" followed by its object ID, so each dimension created here gets a
        /// distinct name as long as the IDs differ.
        /// </summary>
        public TextLine NewTextline()
        {
            TextLine line = new TextLine(m_scene, "尺寸线");
            String newname = "尺寸线" + line.getObjectID().ToString();
            line.setname(newname);

            return line;
        }


        public void setCreateState(TEXTLINE_CREATE_STATE CreateState)
        {
            m_CreateState = CreateState;
        }

        public TEXTLINE_CREATE_STATE getCreateState()
        {
            return m_CreateState;
        }

        public void New_SetHouseDim(House objHouse)
        {
        }

        /// <summary>
        /// Runs the automatic dimensioning on the scene's current house.
        /// </summary>
        public void AutoGenClearLineText()
        {
            AutoGenLineTextNeiQiang(m_scene.getcurhouse());
        }

        /// <summary>
        /// Regenerates the automatic dimensions of a house along the four sides of its wall
        /// bounding box. Existing dimensions are cleared, one dimension per axis-aligned wall is
        /// placed 620 outside the nearest side, dimensions spanned by a longer one are moved aside,
        /// collinear chains are merged into overall dimensions, and every dimension shorter than
        /// 1000 is removed. DrawDim and del1000dim use getcurhouse(), so hcurhouse should be the
        /// current house.
        /// </summary>
        public void AutoGenLineTextNeiQiang(House hcurhouse)
        {           
            //删除原有的自动标注
            hcurhouse.clearTextLine();
            // The corner points lie 800 outside the box and serve as text positions. For a box
            // with left 0, top 0, right 10000 and bottom 8000, negleftup is (-800,-800),
            // posrightdown (10800,8800), posrightup (10800,-800) and negleftdown (-800,8800).
            RectangleF bigbox = hcurhouse.CalAllWallRect();
            float margin = 800;
            PointH negleftup = new PointH(bigbox.Left - margin, bigbox.Top - margin);
            PointH posrightdown = new PointH(bigbox.Right + margin, bigbox.Bottom + margin);
            PointH posrightup = new PointH(bigbox.Right + margin, bigbox.Top - margin);
            PointH negleftdown = new PointH(bigbox.Left - margin, bigbox.Bottom + margin);
            List<Wall> hors = new List<Wall>();
            List<Wall> vers = new List<Wall>();
            foreach (DrawObject o in hcurhouse.getWallList(true))
            {
                Wall wall = o as Wall;
                // CalWallMinLength is called before Get_ClearStart and Get_ClearEnd are read
                // below.
                wall.CalWallMinLength();

                // Walls with equal Y are horizontal and those with equal X vertical; any wall that
                // is neither gets no dimension.
                if (wall.getStartpoint().Y == wall.getEndpoint().Y)
                {
                    hors.Add(wall);
                }
                else if (wall.getStartpoint().X == wall.getEndpoint().X)
                {
                    vers.Add(wall);
                }
            }
            List<TextLine> lefts = new List<TextLine>();
            List<TextLine> rights = new List<TextLine>();
            List<TextLine> ups = new List<TextLine>();
            List<TextLine> downs = new List<TextLine>();
            #region 偏移右下标注线
            // Each horizontal wall is assigned to the top or bottom side by its start Y, a tie
            // going to the bottom. With the box above, a wall at Y=100 is 100 from the top and
            // 7900 from the bottom, so its dimension runs at Y=-620 with text at negleftup. Points
            // are ordered so X increases from start to end.
            float dist = 620;
            foreach (Wall hor in hors)
            {
                if (Math.Abs(hor.getStartpoint().Y - bigbox.Top) < Math.Abs(hor.getStartpoint().Y - bigbox.Bottom))
                {
                    if (hor.getStartpoint().X < hor.getEndpoint().X)
                    {
                        DrawDim(new PointH(hor.Get_ClearStart().X, bigbox.Top - dist), new PointH(hor.Get_ClearEnd().X, bigbox.Top - dist), negleftup, ups);
                    }
                    else
                    {
                        DrawDim(new PointH(hor.Get_ClearEnd().X, bigbox.Top - dist), new PointH(hor.Get_ClearStart().X, bigbox.Top - dist), negleftup, ups);
                    }
                }
                else
                {
                    if (hor.getStartpoint().X < hor.getEndpoint().X)
                    {
                        DrawDim(new PointH(hor.Get_ClearStart().X, bigbox.Bottom + dist), new PointH(hor.Get_ClearEnd().X, bigbox.Bottom + dist), posrightdown, downs);
                    }
                    else
                    {
                        DrawDim(new PointH(hor.Get_ClearEnd().X, bigbox.Bottom + dist), new PointH(hor.Get_ClearStart().X, bigbox.Bottom + dist), posrightdown, downs);
                    }
                }
            }
            foreach (Wall ver in vers)
            {
                // Each vertical wall is assigned to the left or right side by its start X, a tie
                // going to the right. Left dimensions run from the larger Y to the smaller one,
                // and right dimensions from the smaller Y to the larger one; the nesting tests
                // below rely on these orders.
                if (Math.Abs(ver.getStartpoint().X - bigbox.Left) < Math.Abs(ver.getStartpoint().X - bigbox.Right))
                {
                    if (ver.getStartpoint().Y > ver.getEndpoint().Y)
                    {
                        DrawDim(new PointH(bigbox.Left - dist, ver.Get_ClearStart().Y), new PointH(bigbox.Left - dist, ver.Get_ClearEnd().Y), negleftup, lefts);
                    }
                    else
                    {
                        DrawDim(new PointH(bigbox.Left - dist, ver.Get_ClearEnd().Y), new PointH(bigbox.Left - dist, ver.Get_ClearStart().Y), negleftup, lefts);
                    }
                }
                else
                {
                    if (ver.getStartpoint().Y < ver.getEndpoint().Y)
                    {
                        DrawDim(new PointH(bigbox.Right + dist, ver.Get_ClearStart().Y), new PointH(bigbox.Right + dist, ver.Get_ClearEnd().Y), posrightdown, rights);
                    }
                    else
                    {
                        DrawDim(new PointH(bigbox.Right + dist, ver.Get_ClearEnd().Y), new PointH(bigbox.Right + dist, ver.Get_ClearStart().Y), posrightdown, rights);
                    }
                }
            }
            #endregion
            List<TextLine> innerdims = new List<TextLine>();
            // Whenever another left dimension spans l2's Y range inclusively, l2's text is moved
            // 400 right of negleftup. This takes it out of findbigdim, which keeps only lines
            // whose text is still at the corner.
            foreach (TextLine l1 in lefts)
            {
                foreach (TextLine l2 in lefts)
                {
                    if (l1 == l2)
                    {
                        continue;
                    }
                    if (l1.startPt.Y >= l2.startPt.Y && l1.endPt.Y <= l2.endPt.Y)
                    {
                        l2.positionPt = new PointH(negleftup.X + 400, negleftup.Y);
                        l2.DimSetting();
                    }
                }
            }
            // The same nesting test for the right side, where a spanned line's text moves 400 left
            // of posrightup.
            foreach (TextLine r1 in rights)
            {
                foreach (TextLine r2 in rights)
                {
                    if (r1 == r2)
                    {
                        continue;
                    }
                    if (r1.startPt.Y <= r2.startPt.Y && r1.endPt.Y >= r2.endPt.Y)
                    {
                        r2.positionPt = new PointH(posrightup.X - 400, posrightup.Y);
                        r2.DimSetting();
                    }
                }
            }
            // The same nesting test along the bottom, comparing X ranges; a spanned line's text
            // moves to 400 above posrightdown.
            foreach (TextLine d1 in downs)
            {
                foreach (TextLine d2 in downs)
                {
                    if (d1 == d2)
                    {
                        continue;
                    }
                    if (d1.startPt.X <= d2.startPt.X && d1.endPt.X >= d2.endPt.X)
                    {
                        d2.positionPt = new PointH(posrightdown.X, posrightdown.Y - 400);
                        d2.DimSetting();
                    }
                }
            }
            // The same nesting test along the top; a spanned line's text moves to 400 below
            // negleftup.
            foreach (TextLine u1 in ups)
            {
                foreach (TextLine u2 in ups)
                {
                    if (u1 == u2)
                    {
                        continue;
                    }
                    if (u1.startPt.X <= u2.startPt.X && u1.endPt.X >= u2.endPt.X)
                    {
                        u2.positionPt = new PointH(negleftup.X, negleftup.Y + 400);
                        u2.DimSetting();
                    }
                }
            }
            // Each side's list is filtered by its corner text position and its collinear chains
            // are merged; these calls empty or shrink the lists but leave every dimension in the
            // scene.
            findbigdim(lefts, negleftup);
            findbigdim(rights, posrightdown);
            findbigdim(ups, negleftup);
            findbigdim(downs, posrightdown);
            findbigdim(innerdims, null);
            // Removing short dimensions runs last, so it also catches overall dimensions added by
            // drawbigdim.
            del1000dim();
            redraw();
            FinishCreate();
        }

        public void AutoGenLineText(House hcurhouse)
        {
            //删除原有的自动标注
            hcurhouse.clearTextLine();
            RectangleF bigbox = hcurhouse.CalAllWallRect();
            float margin = 800;
            PointH negleftup = new PointH(bigbox.Left - margin, bigbox.Top - margin);
            PointH posrightdown = new PointH(bigbox.Right + margin, bigbox.Bottom + margin);
            PointH posrightup = new PointH(bigbox.Right + margin, bigbox.Top - margin);
            PointH negleftdown = new PointH(bigbox.Left - margin, bigbox.Bottom + margin);
            List<Wall> hors = new List<Wall>();
            List<Wall> vers = new List<Wall>();
            //记录不是轴线上的外墙内侧线段
            List<Wall> innerfalsewalls = new List<Wall>();
            //找到外墙
            foreach (DrawObject o in hcurhouse.getWallList(true))
            {
                Wall wall = o as Wall;

                // Style names are compared exactly, so walls with any other style name get no
                // dimension here.
                if (wall.getwallstyle().m_name == "外墙")
                {
                    if (wall.getStartpoint().Y == wall.getEndpoint().Y)
                    {
                        hors.Add(wall);
                    }
                    else if (wall.getStartpoint().X == wall.getEndpoint().X)
                    {
                        vers.Add(wall);
                    }
                    else
                    {
                        //其他情况算法未考虑，暂不标注
                    }
                }
            }
            List<TextLine> lefts = new List<TextLine>();
            List<TextLine> rights = new List<TextLine>();
            List<TextLine> ups = new List<TextLine>();
            List<TextLine> downs = new List<TextLine>();
            #region 偏移右下标注线
            // Same side assignment and point ordering as the 620 pass in AutoGenLineTextNeiQiang,
            // but the lines sit 500 outside the box.
            float dist1 = 500;
            foreach (Wall hor in hors)
            {
                if (Math.Abs(hor.getStartpoint().Y - bigbox.Top) < Math.Abs(hor.getStartpoint().Y - bigbox.Bottom))
                {
                    if (hor.getStartpoint().X < hor.getEndpoint().X)
                    {
                        DrawDim(new PointH(hor.getStartpoint().X, bigbox.Top - dist1), new PointH(hor.getEndpoint().X, bigbox.Top - dist1), negleftup, ups);
                    }
                    else
                    {
                        DrawDim(new PointH(hor.getEndpoint().X, bigbox.Top - dist1), new PointH(hor.getStartpoint().X, bigbox.Top - dist1), negleftup, ups);
                    }
                }
                else
                {
                    if (hor.getStartpoint().X < hor.getEndpoint().X)
                    {
                        DrawDim(new PointH(hor.getStartpoint().X, bigbox.Bottom + dist1), new PointH(hor.getEndpoint().X, bigbox.Bottom + dist1), posrightdown, downs);
                    }
                    else
                    {
                        DrawDim(new PointH(hor.getEndpoint().X, bigbox.Bottom + dist1), new PointH(hor.getStartpoint().X, bigbox.Bottom + dist1), posrightdown, downs);
                    }
                }
            }
            foreach (Wall ver in vers)
            {
                if (Math.Abs(ver.getStartpoint().X - bigbox.Left) < Math.Abs(ver.getStartpoint().X - bigbox.Right))
                {
                    if (ver.getStartpoint().Y > ver.getEndpoint().Y)
                    {
                        DrawDim(new PointH(bigbox.Left - dist1, ver.getStartpoint().Y), new PointH(bigbox.Left - dist1, ver.getEndpoint().Y), negleftup, lefts);
                    }
                    else
                    {
                        DrawDim(new PointH(bigbox.Left - dist1, ver.getEndpoint().Y), new PointH(bigbox.Left - dist1, ver.getStartpoint().Y), negleftup, lefts);
                    }
                }
                else
                {
                    if (ver.getStartpoint().Y < ver.getEndpoint().Y)
                    {
                        DrawDim(new PointH(bigbox.Right + dist1, ver.getStartpoint().Y), new PointH(bigbox.Right + dist1, ver.getEndpoint().Y), posrightdown, rights);
                    }
                    else
                    {
                        DrawDim(new PointH(bigbox.Right + dist1, ver.getEndpoint().Y), new PointH(bigbox.Right + dist1, ver.getStartpoint().Y), posrightdown, rights);
                    }
                }
            }
            #endregion
            #region 偏移左上标注线
            List<TextLine> innerdims = new List<TextLine>();
            float dist = 620;
            foreach (Wall wall in innerfalsewalls)
            {
                double wallangle = CalTool.GetLineAngle(wall.getStartpoint(), wall.getEndpoint());
                if ((wallangle < Math.PI / 4 && wallangle > 0) || (wallangle > Math.PI && wallangle < Math.PI * 3 / 2))
                {
                    if (CalTool.GetLengthPtToLine(wall.getStartpoint(), wall.getEndpoint(), negleftup) < CalTool.GetLengthPtToLine(wall.getStartpoint(), wall.getEndpoint(), posrightdown))
                    {
                        PointH closePt = CalTool.GetClosePt(wall.getStartpoint(), wall.getEndpoint(), negleftup, true);
                        float len = (float)CalTool.GetLineLength(closePt, negleftup);
                        if (len <= 0.01)
                        {
                            return;
                        }
                        PointH orgPt2 = new PointH
                       (
                           closePt.X + (negleftup.X - closePt.X) * margin / len,
                           closePt.Y + (negleftup.Y - closePt.Y) * margin / len
                       );
                        PointH posPt2 = new PointH
                        (
                            wall.getStartpoint().X + (negleftup.X - closePt.X) * dist / len,
                            wall.getStartpoint().Y + (negleftup.Y - closePt.Y) * dist / len
                        );
                        PointH oppsPt = new PointH
                        (
                            wall.getEndpoint().X + (negleftup.X - closePt.X) * dist / len,
                            wall.getEndpoint().Y + (negleftup.Y - closePt.Y) * dist / len
                        );
                        DrawDim(posPt2, oppsPt, orgPt2, innerdims);
                    }
                    else
                    {
                        PointH closePt = CalTool.GetClosePt(wall.getStartpoint(), wall.getEndpoint(), posrightdown, true);
                        float len = (float)CalTool.GetLineLength(closePt, posrightdown);
                        if (len <= 0.01)
                        {
                            return;
                        }
                        PointH orgPt2 = new PointH
                       (
                           closePt.X + (posrightdown.X - closePt.X) * margin / len,
                           closePt.Y + (posrightdown.Y - closePt.Y) * margin / len
                       );
                        PointH posPt2 = new PointH
                        (
                            wall.getStartpoint().X + (posrightdown.X - closePt.X) * dist / len,
                            wall.getStartpoint().Y + (posrightdown.Y - closePt.Y) * dist / len
                        );
                        PointH oppsPt = new PointH
                        (
                            wall.getEndpoint().X + (posrightdown.X - closePt.X) * dist / len,
                            wall.getEndpoint().Y + (posrightdown.Y - closePt.Y) * dist / len
                        );
                        DrawDim(posPt2, oppsPt, orgPt2, innerdims);
                    }
                }
                else
                {
                    if (CalTool.GetLengthPtToLine(wall.getStartpoint(), wall.getEndpoint(), posrightup) < CalTool.GetLengthPtToLine(wall.getStartpoint(), wall.getEndpoint(), negleftdown))
                    {
                        PointH closePt = CalTool.GetClosePt(wall.getStartpoint(), wall.getEndpoint(), posrightup, true);
                        float len = (float)CalTool.GetLineLength(closePt, posrightup);
                        if (len <= 0.01)
                        {
                            return;
                        }
                        PointH orgPt2 = new PointH
                       (
                           closePt.X + (posrightup.X - closePt.X) * margin / len,
                           closePt.Y + (posrightup.Y - closePt.Y) * margin / len
                       );
                        PointH posPt2 = new PointH
                        (
                            wall.getStartpoint().X + (posrightup.X - closePt.X) * dist / len,
                            wall.getStartpoint().Y + (posrightup.Y - closePt.Y) * dist / len
                        );
                        PointH oppsPt = new PointH
                        (
                            wall.getEndpoint().X + (posrightup.X - closePt.X) * dist / len,
                            wall.getEndpoint().Y + (posrightup.Y - closePt.Y) * dist / len
                        );
                        DrawDim(posPt2, oppsPt, orgPt2, innerdims);
                    }
                    else
                    {
                        PointH closePt = CalTool.GetClosePt(wall.getStartpoint(), wall.getEndpoint(), negleftdown, true);
                        float len = (float)CalTool.GetLineLength(closePt, negleftdown);
                        if (len <= 0.01)
                        {
                            return;
                        }
                        PointH orgPt2 = new PointH
                       (
                           closePt.X + (negleftdown.X - closePt.X) * margin / len,
                           closePt.Y + (negleftdown.Y - closePt.Y) * margin / len
                       );
                        PointH posPt2 = new PointH
                        (
                            wall.getStartpoint().X + (negleftdown.X - closePt.X) * dist / len,
                            wall.getStartpoint().Y + (negleftdown.Y - closePt.Y) * dist / len
                        );
                        PointH oppsPt = new PointH
                        (
                            wall.getEndpoint().X + (negleftdown.X - closePt.X) * dist / len,
                            wall.getEndpoint().Y + (negleftdown.Y - closePt.Y) * dist / len
                        );
                        DrawDim(posPt2, oppsPt, orgPt2, innerdims);
                    }
                }
            }

            #endregion
            // Same nesting rules and 400 offsets as in AutoGenLineTextNeiQiang, so findbigdim
            // below treats both generators alike.
            foreach (TextLine l1 in lefts)
            {
                foreach (TextLine l2 in lefts)
                {
                    if (l1 == l2)
                    {
                        continue;
                    }
                    if (l1.startPt.Y >= l2.startPt.Y && l1.endPt.Y <= l2.endPt.Y)
                    {
                        l2.positionPt = new PointH(negleftup.X + 400, negleftup.Y);
                        l2.DimSetting();
                    }
                }
            }
            foreach (TextLine r1 in rights)
            {
                foreach (TextLine r2 in rights)
                {
                    if (r1 == r2)
                    {
                        continue;
                    }
                    if (r1.startPt.Y <= r2.startPt.Y && r1.endPt.Y >= r2.endPt.Y)
                    {
                        r2.positionPt = new PointH(posrightup.X - 400, posrightup.Y);
                        r2.DimSetting();
                    }
                }
            }
            foreach (TextLine d1 in downs)
            {
                foreach (TextLine d2 in downs)
                {
                    if (d1 == d2)
                    {
                        continue;
                    }
                    if (d1.startPt.X <= d2.startPt.X && d1.endPt.X >= d2.endPt.X)
                    {
                        d2.positionPt = new PointH(posrightdown.X, posrightdown.Y - 400);
                        d2.DimSetting();
                    }
                }
            }
            foreach (TextLine u1 in ups)
            {
                foreach (TextLine u2 in ups)
                {
                    if (u1 == u2)
                    {
                        continue;
                    }
                    if (u1.startPt.X <= u2.startPt.X && u1.endPt.X >= u2.endPt.X)
                    {
                        u2.positionPt = new PointH(negleftup.X, negleftup.Y + 400);
                        u2.DimSetting();
                    }
                }
            }
            // As in the other generator, the lists are merged per side and short dimensions are
            // removed at the end.
            findbigdim(lefts, negleftup);
            findbigdim(rights, posrightdown);
            findbigdim(ups, negleftup);
            findbigdim(downs, posrightdown);
            findbigdim(innerdims, null);
            del1000dim();
            redraw();
            FinishCreate();
        }

        /// <summary>
        /// Creates one dimension from copies of the given points and adds it to the scene and to
        /// dims, unless the current house already holds a dimension with the same two end points in
        /// either order. Text position plays no part in that test, so a duplicate is skipped even
        /// when its text is elsewhere.
        /// </summary>
        public void DrawDim(PointH startPt, PointH endPt, PointH positionPt, List<TextLine> dims = null)
        {
            TextLine line = NewTextline();

            // Copies are made so later shifts of the line's points cannot move the caller's PointH
            // objects, which are shared, for example the corner positions.
            line.startPt = new PointH(startPt.X, startPt.Y);
            line.endPt = new PointH(endPt.X, endPt.Y);
            line.positionPt = new PointH(positionPt.X, positionPt.Y);
            bool uniq = true;
            foreach (DrawObject ob in m_scene.getcurhouse().getObjList(Object_Type.Dimensions))
            {
                TextLine l = ob as TextLine;
                // Points are compared with PointH's == operator, both in the same and in the
                // reversed order.
                if ((l.startPt == line.startPt && l.endPt == line.endPt) || (l.endPt == line.startPt && l.startPt == line.endPt))
                {
                    uniq = false;
                    break;
                }
            }
            // Only a unique line gets DimSetting, is drawn and is added; a skipped duplicate is
            // also left out of dims, so the nesting and merge passes never see it.
            if (uniq)
            {
                line.DimSetting();
                line.draw();
                this.addTextline(line);
                if (dims != null)
                    dims.Add(line);
            }
        }
        /// <summary>
        /// Ends this operation by making "Operator" the scene's current operation and sending it
        /// the "move" command.
        /// </summary>
        private void FinishCreate()
        {
            m_scene.setcuroperate("Operator");
            m_scene.ActCommand("move");
        }

        /// <summary>
        /// 保留最外层的最长标注
        /// </summary>
        /// <param name="dims">输出的结果</param>
        /// <param name="test">测试位置，多个平行标注中，离此位置最近的其中一个</param>
        public void findbigdim(List<TextLine> dims, PointH test)
        {
            // First drops every dimension whose text position differs from test, removing one per
            // pass and restarting. Breaking out after each Remove is needed because a List<T>
            // cannot be changed while a foreach runs over it. Passing null for test skips this
            // filter.
            if (test != null)
            {
                //迭代移除location不在计算点上的线段
                while (true)
                {
                    int oldc = dims.Count;
                    foreach (TextLine t in dims)
                    {
                        if (t.positionPt != test)
                        {
                            dims.Remove(t);
                            break;
                        }
                    }
                    int newc = dims.Count;
                    if (oldc == newc)
                    {
                        break;
                    }
                }
            }

            // Groups the remaining dimensions into chains that meet end to end at equal points and
            // are nearly parallel (under 0.1 as CalTool.Get2LineAngle measures it). Each chain of
            // two or more becomes one overall dimension through drawbigdim. The merged originals
            // stay in the scene; only the list is emptied. A list with zero or one entry is left
            // unchanged.
            if (dims.Count > 1)//如果本来就只有一根不用计算
            {
                List<TextLine> uniqs = new List<TextLine>();
                PointH finstart = new PointH();
                PointH finend = new PointH();
                // The first entry seeds a chain, and finstart and finend track its outer ends;
                // copies are taken so growing the chain cannot change that line's own points.
                uniqs.Add(dims[0]);
                finstart = dims[0].startPt.Clone();
                finend = dims[0].endPt.Clone();
                dims.RemoveAt(0);
                // Every pass over the list may grow the chain at either end. For example, seed
                // (0,-620)-(3000,-620) and a line (3000,-620)-(5000,-620) give finend (5000,-620).
                // The loop ends once every entry has been taken into a chain.
                while (dims.Count != 0)
                {
                    int oldc = uniqs.Count;
                    foreach (TextLine t in dims)
                    {
                        // A line whose end meets the chain start extends it backwards; one whose
                        // start meets the chain end extends it forwards. Lines are only added to
                        // uniqs during this foreach, never removed from dims, so the enumeration
                        // stays valid.
                        if (t.endPt == finstart && CalTool.Get2LineAngle(t.startPt, t.endPt, finstart, finend) < 0.1)
                        {
                            finstart = t.startPt;
                            uniqs.Add(t);
                        }
                        else if (t.startPt == finend && CalTool.Get2LineAngle(finstart, finend, t.startPt, t.endPt) < 0.1)
                        {
                            finend = t.endPt;
                            uniqs.Add(t);
                        }

                    }
                    int newc = uniqs.Count;
                    if (oldc == newc)
                    {
                        // No growth in a pass means the chain is complete. A chain of more than
                        // one line gets an overall dimension that uses the seed's text position as
                        // its reference.
                        if (uniqs.Count > 1)
                        {
                            drawbigdim(finstart, finend, uniqs[0].positionPt);
                        }
                        // Chain members are taken out of dims before the next seed is picked. The
                        // seed itself was already removed by RemoveAt, so each finished chain
                        // shrinks the list and the loop cannot run forever.
                        foreach (TextLine t in uniqs)
                        {
                            dims.Remove(t);
                        }//移除以前的
                        uniqs.Clear();
                        if (dims.Count != 0)
                        {
                            uniqs.Add(dims[0]);
                            finstart = dims[0].startPt.Clone();
                            finend = dims[0].endPt.Clone();
                            dims.RemoveAt(0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds an overall dimension from startPt to endPt whose text sits on the far side of pos.
        /// CalTool.GetClosePt gives cp for pos on the line, and the text goes to pos + (pos - cp),
        /// twice as far out as pos. For pos (-800,-800) and cp (-800,-620), the text is at
        /// (-800,-980).
        /// </summary>
        public void drawbigdim(PointH startPt, PointH endPt, PointH pos)
        {
            TextLine line = NewTextline();
            line.startPt = new PointH(startPt.X, startPt.Y);
            line.endPt = new PointH(endPt.X, endPt.Y);

            PointH cp = CalTool.GetClosePt(startPt, endPt, pos, true);
            PointH p = new PointH(pos.X + pos.X - cp.X, pos.Y + pos.Y - cp.Y);
            line.positionPt = new PointH(p.X, p.Y);
            // Unlike DrawDim, the duplicate test also requires the same text position, so equal
            // spans with text elsewhere are still added.
            bool uniq = true;
            foreach (DrawObject ob in m_scene.getcurhouse().getObjList(Object_Type.Dimensions))
            {
                TextLine l = ob as TextLine;
                if ((l.positionPt == line.positionPt && l.startPt == line.startPt && l.endPt == line.endPt) ||
                   (l.positionPt == line.positionPt && l.endPt == line.startPt && l.startPt == line.endPt))
                {
                    uniq = false;
                    break;
                }
            }
            // The new line is only added to the scene; it is not drawn here and not put in any
            // list, so later nesting and merge passes do not see it.
            if (uniq)
            {
                line.DimSetting();
                this.addTextline(line);
            }
        }

        /// <summary>
        /// Deletes every dimension of the current house that is shorter than 1000 from start to end
        /// point. A 600-long line is removed and one exactly 1000 long is kept, because the test is
        /// strict.
        /// </summary>
        public void del1000dim()
        {
            List<TextLine> dels = new List<TextLine>();
            foreach (DrawObject ob in m_scene.getcurhouse().getObjList(Object_Type.Dimensions))
            {
                TextLine l = ob as TextLine;
                float linelength = (float)CalTool.GetLineLength(l.startPt, l.endPt);
                // Lines are only collected here; deletion happens in the second loop, after the
                // enumeration of getObjList has finished.
                if (linelength < 1000) //不标没有长度的
                {
                    dels.Add(l);
                }
            }
            foreach (TextLine l in dels)
            {
                m_scene.getcurhouse().delObject(l);
            }
        }
    }
}
