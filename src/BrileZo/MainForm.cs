/*
 * Builds the application window: a menu strip above a white drawing panel, which a Scene takes
 * over for drawing and mouse input. The constructor registers object factories used when loading
 * XML, then registers the two operations and makes the selection operation current. The dimension
 * menu items switch to the text-line operation and forward a command string to it. Files chosen in
 * the dialogs, or passed as the first command-line argument, go through the scene's openfile and
 * savefile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ScenseBase;
using CYNENORWall;

namespace BrileZo
{
    // 主窗口：面板上的场景，注册 Operator 和 TextLineOperate
    public class MainForm : Form
    {
        public Scene m_scene;

        public MainForm()
        {
            Text = "BrileZo 户型设计";
            ClientSize = new Size(1000, 700);

            Panel panel = new Panel();
            panel.Dock = DockStyle.Fill;
            panel.BackColor = Color.White;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("文件");
            file.DropDownItems.Add("打开…", null, (s, e) => OpenPlan());
            file.DropDownItems.Add("保存…", null, (s, e) => SavePlan());
            ToolStripMenuItem dim = new ToolStripMenuItem("标注");
            dim.DropDownItems.Add("尺寸线", null, (s, e) => DimCommand("createtextline"));
            dim.DropDownItems.Add("调整尺寸线", null, (s, e) => DimCommand(null));
            dim.DropDownItems.Add("自动标注", null, (s, e) => DimCommand("autodim"));
            dim.DropDownItems.Add("清除标注", null, (s, e) => DimCommand("clear"));
            menu.Items.Add(file);
            menu.Items.Add(dim);

            // The panel is added before the menu, so it sits in front in z-order and is docked
            // last, filling only the space the menu leaves.
            Controls.Add(panel);
            Controls.Add(menu);
            MainMenuStrip = menu;

            m_scene = new Scene(panel);
            TextLineOperate textop = new TextLineOperate();
            // Keys must match the class attribute written by each object's SavetBaseXml; Wall sets
            // ClassName to "Wall".
            m_scene.m_creators["Wall"] = () => new Wall(m_scene, "墙");
            m_scene.m_creators["TextLine"] = textop.instanceobject;
            // addoperate assigns the scene to each operation, which is how the parameterless
            // TextLineOperate gets one.
            m_scene.addoperate(new Operator(m_scene));
            m_scene.addoperate(textop);
            m_scene.setcuroperate("Operator");
        }

        // 标注命令先切换到尺寸线操作，cmd 为 null 时操作空闲（调整尺寸线）
        private void DimCommand(string cmd)
        {
            // The name must equal the m_name of a registered operation, or the dictionary lookup
            // in setcuroperate throws.
            m_scene.setcuroperate("TextLineOperate");
            if (cmd != null)
                m_scene.ActCommand(cmd);
        }

        public void OpenFile(string file)
        {
            m_scene.openfile(file);
            Text = "BrileZo 户型设计 - " + Path.GetFileName(file);
        }

        private void OpenPlan()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "户型文件 (*.xml)|*.xml|所有文件 (*.*)|*.*";
            if (dlg.ShowDialog(this) == DialogResult.OK)
                OpenFile(dlg.FileName);
        }

        private void SavePlan()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "户型文件 (*.xml)|*.xml";
            if (dlg.ShowDialog(this) == DialogResult.OK)
                m_scene.savefile(dlg.FileName);
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            MainForm form = new MainForm();
            if (args.Length > 0)
                form.OpenFile(args[0]);
            Application.Run(form);
        }
    }
}
