/*
 * Dialog for the boss key stored in Program.bossHotKey1 (modifier flags) and Program.bossHotKey2
 * (key). Each time it becomes visible, its checkboxes and key list are loaded from those fields.
 * OK writes them back and calls UpdateBossHotKey(false) on the owning FormBaseCef, so the dialog
 * must be shown with that form as its owner.
 */
using System;
using System.Windows.Forms;

namespace WebGameShellCef1
{
    public partial class FormHotKey : Form
    {
        private static FormBaseCef initedForm = null;

        public FormHotKey()
        {
            InitializeComponent();
            // The key list offers only A to Z and F1 to F12, relying on each range being
            // contiguous in the Keys enum.
            for (Keys k = Keys.A; k <= Keys.Z; k++) comboBoxKey.Items.Add(k);
            for (Keys k = Keys.F1; k <= Keys.F12; k++) comboBoxKey.Items.Add(k);
        }

        /// <summary>
        /// 每个游戏窗口只注册一次当前的老板键
        /// </summary>
        public static void InitBossHotKey(FormBaseCef form)
        {
            // The form is compared by reference with the last one passed. Repeated calls with the
            // same form do nothing, while a different form takes its place and registers with
            // UpdateBossHotKey(true).
            if (initedForm != form)
            {
                initedForm = form;
                form.UpdateBossHotKey(true);
            }
        }

        private void FormHotKey_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                checkBoxCtrl.Checked = (Program.bossHotKey1 & HotKey.KeyModifiers.Ctrl) != 0;
                checkBoxAlt.Checked = (Program.bossHotKey1 & HotKey.KeyModifiers.Alt) != 0;
                checkBoxShift.Checked = (Program.bossHotKey1 & HotKey.KeyModifiers.Shift) != 0;
                checkBoxWin.Checked = (Program.bossHotKey1 & HotKey.KeyModifiers.WindowsKey) != 0;
                comboBoxKey.SelectedItem = Program.bossHotKey2;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            HotKey.KeyModifiers mods = HotKey.KeyModifiers.None;
            if (checkBoxCtrl.Checked) mods |= HotKey.KeyModifiers.Ctrl;
            if (checkBoxAlt.Checked) mods |= HotKey.KeyModifiers.Alt;
            if (checkBoxShift.Checked) mods |= HotKey.KeyModifiers.Shift;
            if (checkBoxWin.Checked) mods |= HotKey.KeyModifiers.WindowsKey;
            //不选修饰键即取消老板键
            Program.bossHotKey1 = mods;
            Program.bossHotKey2 = (Keys)comboBoxKey.SelectedItem;
            (this.Owner as FormBaseCef).UpdateBossHotKey(false);
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
