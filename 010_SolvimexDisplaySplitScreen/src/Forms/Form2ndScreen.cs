// <summary>
// ２画面目用黒背景Formのクラス定義
// </summary>
using System.Drawing;
using System.Windows.Forms;

namespace Solvimex.Display.SplitScreen.Forms
{
    /// <summary>
    /// 分割設定中にディスプレイ全体を覆う黒背景Form（枠なし、タスクバー非表示）
    /// </summary>
    public class Form2ndScreen : Form
    {
        /// <summary>コンストラクタ</summary>
        public Form2ndScreen()
        {
            this.BackColor = System.Drawing.Color.Black;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            // Manual makes the form open at the Location it is given rather than where Windows
            // would place it, which a form that must cover one given display needs.
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "Form2ndScreen";
        }
    }
}
