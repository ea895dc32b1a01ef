using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrileZo;
using CYNENORWall;
using ScenseBase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrileZo.Tests
{
    // 通过主窗口的场景运行尺寸线，鼠标坐标为毫米
    public class DimensionTests : IDisposable
    {
        const string Walls =
            "<object class='Wall' name='上墙'><wall start='0,0' end='6000,0' width='240' style='外墙'/></object>" +
            "<object class='Wall' name='右墙'><wall start='6000,0' end='6000,4000' width='240' style='外墙'/></object>" +
            "<object class='Wall' name='下墙'><wall start='6000,4000' end='0,4000' width='240' style='外墙'/></object>" +
            "<object class='Wall' name='左墙'><wall start='0,4000' end='0,0' width='240' style='外墙'/></object>" +
            "<object class='Wall' name='隔墙'><wall start='3000,0' end='3000,4000' width='120' style='内墙'/></object>";

        static string Dim(string start, string end, string position, string custom = "")
        {
            return "<object class='TextLine' name='尺寸线'><textline start='" + start + "' end='" + end + "' position='" + position +
                "' width='1' linecolor='0,0,255' autotextstring='" + (custom == "" ? 0 : 1) + "' customtext='" + custom + "'/></object>";
        }

        readonly MainForm m_form = new MainForm();
        readonly List<string> m_files = new List<string>();
        Scene Sc { get { return m_form.m_scene; } }
        TextLineOperate Op { get { return (TextLineOperate)Sc.getoperate("TextLineOperate"); } }
        List<TextLine> Dims { get { return Sc.getcurhouse().getTextLineList().Cast<TextLine>().ToList(); } }

        void Open(string objects)
        {
            string file = Path.GetTempFileName();
            m_files.Add(file);
            File.WriteAllText(file, "<house>" + objects + "</house>");
            m_form.OpenFile(file);
        }

        public void Dispose()
        {
            m_form.Dispose();
            m_files.ForEach(File.Delete);
        }

        void Press(int x, int y)
        {
            Sc.getcuroperate().mousedown(MOUSE_TYPE.MOUSE_LEFT, x, y);
        }

        void Move(int x, int y)
        {
            Sc.getcuroperate().mousemove(MOUSE_TYPE.MOUSE_NONE, x, y);
        }

        // 菜单“标注”先切换到尺寸线操作，然后点中一条尺寸线（操作空闲）
        void Pick(int x, int y)
        {
            Sc.setcuroperate("TextLineOperate");
            Press(x, y);
            Sc.getcuroperate().mouseup(MOUSE_TYPE.MOUSE_LEFT, x, y);
        }

        // 弹出模态窗口后，由计时器回答
        static void Answer(Action<Form> act)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dlg != null)
                {
                    timer.Stop();
                    act(dlg);
                }
            };
            timer.Start();
        }

        static void Click(Form dlg, string text)
        {
            dlg.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        static void AssertPt(float x, float y, PointH p)
        {
            Assert.Equal(new PointH(x, y), p);
        }

        ToolStripItem MenuItem(string text)
        {
            return Sc.m_drawpanel.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        [Fact]
        public void TwoClickDimension_SnapsToWallEndOrOrtho_ShiftsOut620()
        {
            Open(Walls);
            Assert.IsType<Operator>(Sc.getcuroperate());
            Sc.setcuroperate("TextLineOperate");
            Sc.ActCommand("createtextline");
            Press(100, 50);
            Move(2900, 80);
            Press(2900, 80);
            TextLine t = Assert.Single(Dims);
            AssertPt(0, -620, t.startPt);
            AssertPt(3000, -620, t.endPt);
            Assert.Equal("3000", t.Text);
            Assert.IsType<Operator>(Sc.getcuroperate());

            // 远离墙：正交到竖直线，向右偏移
            Sc.setcuroperate("TextLineOperate");
            Sc.ActCommand("createtextline");
            Press(1000, 6000);
            Move(1500, 9000);
            Press(1500, 9000);
            t = Dims[1];
            AssertPt(1620, 6000, t.startPt);
            AssertPt(1620, 9000, t.endPt);
        }

        [Fact]
        public void ContextMenuDraw_ThreeClicks_AddsDimensionAtLinePosition()
        {
            Open(Walls);
            MenuItem("尺寸线绘制").PerformClick();
            Assert.Same(Op, Sc.getcuroperate());
            Assert.Equal(TextLineOperate.TEXTLINE_CREATE_STATE.TEXTLINE_CREATE_FIRST, Op.getCreateState());
            Press(1000, 1000);
            Move(1500, 1200);
            Press(2000, 1000);
            Move(1500, 1400);
            Assert.Empty(Dims);
            Press(1500, 1400);
            TextLine t = Assert.Single(Dims);
            AssertPt(1000, 1000, t.startPt);
            AssertPt(2000, 1000, t.endPt);
            AssertPt(1500, 1400, t.positionPt);
            Assert.Equal("1000", t.Text);
            Assert.IsType<Operator>(Sc.getcuroperate());
        }

        [Fact]
        public void IdleTool_PicksDimensionAndDragsItsLine_EmptyGroundEndsTool()
        {
            Open(Walls + Dim("0,-740", "6000,-740", "3000,-1100"));
            Sc.setcuroperate("TextLineOperate");
            Press(1000, -1100);
            Sc.getcuroperate().mousemove(MOUSE_TYPE.MOUSE_LEFT, 1000, -1500);
            Sc.getcuroperate().mouseup(MOUSE_TYPE.MOUSE_LEFT, 1000, -1500);
            TextLine t = Dims[0];
            Assert.True(t.isSelected());
            AssertPt(1000, -1500, t.positionPt);
            Assert.Equal(HIT_STATE.HIT_SIDE, t.isHit(new PointH(5000, -1500), 200).m_hitstate);
            Assert.IsType<Operator>(Sc.getcuroperate());

            Sc.setcuroperate("TextLineOperate");
            Press(1500, 2000);
            Assert.IsType<Operator>(Sc.getcuroperate());
            Assert.False(t.isSelected());
        }

        [Fact]
        public void AutoDim_ClearLengthsOutsideWalls_AutodimallSame()
        {
            Open(Walls + Dim("0,-740", "500,-740", "0,-1000"));
            Sc.setcuroperate("TextLineOperate");
            Sc.ActCommand("autodim");
            var dims = Dims.Select(d => d.Text + "@" + PointTool.getPoint(d.startPt)).OrderBy(s => s, StringComparer.Ordinal).ToList();
            Assert.Equal(new[] { "3760@-740,3880", "3760@6740,120", "5760@120,-740", "5760@120,4740" }, dims);
            Assert.IsType<Operator>(Sc.getcuroperate());

            Sc.setcuroperate("TextLineOperate");
            Sc.ActCommand("autodimall");
            Assert.Equal(dims, Dims.Select(d => d.Text + "@" + PointTool.getPoint(d.startPt)).OrderBy(s => s, StringComparer.Ordinal).ToList());
        }

        [Fact]
        public void AutoGenLineText_OuterWallsOnly_ChainsPiecesIntoOverallDimension()
        {
            Open(Walls.Replace("start='0,0' end='6000,0'", "start='0,0' end='3000,0'") +
                "<object class='Wall' name='上墙2'><wall start='3000,0' end='6000,0' width='240' style='外墙'/></object>");
            Sc.setcuroperate("TextLineOperate");
            Op.AutoGenLineText(Sc.getcurhouse());
            Assert.Equal(6, Dims.Count);
            Assert.DoesNotContain(Dims, d => d.startPt.X == 3000 && d.endPt.X == 3000);
            TextLine all = Assert.Single(Dims, d => d.Text == "6000" && d.startPt.Y == -620);
            AssertPt(0, -620, all.startPt);
            AssertPt(-920, -1220, all.positionPt);
            Assert.Equal(2, Dims.Count(d => d.Text == "3000" && d.positionPt == new PointH(-920, -920)));
        }

        [Fact]
        public void Del1000dim_RemovesDimensionsShorterThan1000()
        {
            Open(Dim("0,0", "999,0", "0,-300") + Dim("0,0", "0,1000", "300,0"));
            Op.del1000dim();
            Assert.Equal("1000", Assert.Single(Dims).Text);
        }

        [Fact]
        public void Clear_RemovesEveryDimension()
        {
            Open(Walls + Dim("0,-740", "6000,-740", "3000,-1100") + Dim("-740,0", "-740,4000", "-1100,0"));
            Sc.setcuroperate("TextLineOperate");
            Sc.ActCommand("clear");
            Assert.Empty(Dims);
            Assert.Equal(5, Sc.getcurhouse().getWallList(true).Count);
            Assert.IsType<Operator>(Sc.getcuroperate());
        }

        [Fact]
        public void ContextMenuDelete_AsksThenRemovesPickedDimension()
        {
            Open(Walls + Dim("0,-740", "6000,-740", "3000,-1100"));
            Pick(1000, -1100);
            Answer(dlg => Click(dlg, "Cancel"));
            MenuItem("删除").PerformClick();
            Assert.Single(Dims);
            Answer(dlg => Click(dlg, "OK"));
            MenuItem("删除").PerformClick();
            Assert.Empty(Dims);
            Assert.Equal(5, Sc.getcurhouse().getWallList(true).Count);
        }

        [Fact]
        public void ContextMenuProperty_AppliesCustomTextArrowsAndShown()
        {
            Open(Walls + Dim("0,-740", "6000,-740", "3000,-1100"));
            Pick(1000, -1100);
            Answer(dlg =>
            {
                dlg.Controls.OfType<CheckBox>().First(c => c.Text == "自定义文字").Checked = true;
                dlg.Controls.OfType<TextBox>().First().Text = "客厅";
                dlg.Controls.OfType<CheckBox>().First(c => c.Text == "箭头").Checked = false;
                dlg.Controls.OfType<CheckBox>().First(c => c.Text == "显示").Checked = false;
                Click(dlg, "确定");
            });
            MenuItem("属性").PerformClick();
            TextLine t = Dims[0];
            Assert.Equal("客厅", t.Text);
            Assert.Equal(1, t.AutoTextString);
            Assert.False(t.hasArrow);
            Assert.False(t.Visible);
        }

        [Fact]
        public void SaveAndOpen_KeepsDimensions_RefusesStartEqualToEnd()
        {
            Open(Walls + Dim("0,-740", "6000,-740", "3000,-1100", "6米mm") + Dim("100,100", "100,100", "0,0"));
            TextLine t = Assert.Single(Dims);
            Assert.Equal("6米", t.Text);
            string file = Path.GetTempFileName();
            m_files.Add(file);
            Sc.savefile(file);
            m_form.OpenFile(file);
            TextLine back = Assert.Single(Dims);
            Assert.NotSame(t, back);
            AssertPt(0, -740, back.startPt);
            AssertPt(6000, -740, back.endPt);
            AssertPt(3000, -1100, back.positionPt);
            Assert.Equal("6米", back.Text);
            Assert.Equal(5, Sc.getcurhouse().getWallList(true).Count);
        }

        [Fact]
        public void Geometry_CloneMoveMirrorRotateRectHit()
        {
            Open(Dim("1000,1000", "5000,1000", "3000,500"));
            TextLine t = Dims[0];
            TextLine c = (TextLine)t.clone();
            Assert.NotSame(t.startPt, c.startPt);
            Assert.Equal(t.positionPt, c.positionPt);
            Assert.Equal(RectangleF.FromLTRB(1000, 300, 5000, 1000), t.getRect());
            Assert.Equal(HIT_STATE.HIT_SIDE, t.isHit(new PointH(2000, 510), 20).m_hitstate);
            Assert.Equal(HIT_STATE.HIT_NONE, t.isHit(new PointH(2000, 800), 20).m_hitstate);

            c.Move(new PointH(0, 0), new PointH(100, -200));
            AssertPt(1100, 800, c.startPt);
            AssertPt(3100, 300, c.positionPt);

            c = (TextLine)t.clone();
            c.mirror(new PointH(0, 0));
            AssertPt(-5000, 1000, c.startPt);
            AssertPt(-1000, 1000, c.endPt);
            c.mirror(new PointH(0, 0), Mirror_Type.HORIZONTAL);
            AssertPt(-1000, -1000, c.startPt);

            c = (TextLine)t.clone();
            c.rotate(new PointH(1000, 1000), 90);
            AssertPt(1000, -3000, c.endPt);
            AssertPt(500, -1000, c.positionPt);
        }

        static int Dark(Bitmap bmp, int x0, int y0, int x1, int y1)
        {
            int n = 0;
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.6)
                        n++;
            return n;
        }

        [Fact]
        public void DrawHouseImage_DrawsLinesArrowsAndText_OrTextBox()
        {
            Open(Dim("1000,1000", "5000,1000", "3000,500"));
            m_form.Show();
            TextLine t = Dims[0];
            using (Bitmap bmp = new Bitmap(600, 150))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.ScaleTransform(0.1f, 0.1f);
                    t.DrawHouseImage(g);
                }
                Assert.True(Dark(bmp, 98, 60, 101, 100) > 30);  // 尺寸界线
                Assert.True(Dark(bmp, 106, 51, 110, 53) > 5);    // 起点箭头
                Assert.True(Dark(bmp, 490, 47, 494, 49) > 5);    // 终点箭头
                Assert.True(Dark(bmp, 285, 40, 315, 47) > 5);    // 文字
            }
            t.m_IsAddTxtLine = true;
            using (Bitmap bmp = new Bitmap(600, 150))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.ScaleTransform(0.1f, 0.1f);
                    t.DrawHouseImage(g);
                }
                Assert.Equal(0, Dark(bmp, 285, 40, 315, 47));
                Assert.True(t.showtxt.Visible);
                Assert.Equal("4000", t.showtxt.Text);
            }
        }

        [Fact]
        public void WallClearLength_PullsInJoinedEndsByHalfTheOtherWall_FreeEndStays()
        {
            Open(Walls + "<object class='Wall' name='墙'><wall start='1000,1000' end='2000,1000' width='120' style='内墙'/></object>");
            List<Wall> walls = Sc.getcurhouse().getWallList(true).Cast<Wall>().ToList();
            walls.ForEach(w => w.CalWallMinLength());
            AssertPt(120, 0, walls[0].Get_ClearStart());
            AssertPt(5880, 0, walls[0].Get_ClearEnd());
            AssertPt(3000, 120, walls[4].Get_ClearStart());
            AssertPt(3000, 3880, walls[4].Get_ClearEnd());
            AssertPt(1000, 1000, walls[5].Get_ClearStart());
            AssertPt(2000, 1000, walls[5].Get_ClearEnd());
        }

        [Fact]
        public void CalTool_ScreenAnglesClosestPointAndPointEquality()
        {
            PointH o = new PointH(0, 0);
            Assert.Equal(Math.PI / 2, CalTool.GetLineAngle(o, new PointH(0, -10)), 4);
            Assert.Equal(Math.PI * 5 / 4, CalTool.GetLineAngle(o, new PointH(-10, 10)), 4);
            Assert.Equal(Math.PI, CalTool.Get2LineAngle(o, new PointH(10, 0), o, new PointH(-10, 0)), 4);
            Assert.Equal(0, CalTool.Get2LineAngle(o, new PointH(10, 0), new PointH(5, 5), new PointH(20, 5)), 4);
            AssertPt(20, 0, CalTool.GetClosePt(o, new PointH(10, 0), new PointH(20, 7), true));
            AssertPt(10, 0, CalTool.GetClosePt(o, new PointH(10, 0), new PointH(20, 7), false));
            Assert.Equal(7, CalTool.GetLengthPtToLine(o, new PointH(10, 0), new PointF(20, -7)), 4);

            PointH p = new PointH(30, 100);
            cal.GetOrathPoint(o, p);
            AssertPt(0, 100, p);
            p = new PointH(100, 30);
            cal.GetOrathPoint(o, p);
            AssertPt(100, 0, p);

            PointH n = null;
            Assert.True(n == null);
            Assert.False(p == null);
            Assert.True(new PointH(1, 2) == new PointH(1, 2));
            Assert.True(new PointH(1, 2) != new PointH(2, 1));
            Assert.Equal(new PointH(1, 2).GetHashCode(), new PointH(1, 2).GetHashCode());
        }
    }
}
