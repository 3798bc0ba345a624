using System.Drawing;
using System.Windows.Forms;

namespace Bots
{
    partial class Form1
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button bt_VocabularyDrill;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button bt_1A2B;
        private System.Windows.Forms.Button bt_GuessTheNumber;
        private System.Windows.Forms.Button bt_ScratchOffTicket;
        private System.Windows.Forms.Button bt_swaggerApi;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button bt_FXrate;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cb_cashClass;
        private System.Windows.Forms.ComboBox cb_eventClass;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button bt_OCR;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lb_OCR;
        private System.Windows.Forms.Label line;
        private System.Windows.Forms.Label line_bottom;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            button1 = new Button();
            bt_VocabularyDrill = new Button();
            label1 = new Label();
            label2 = new Label();
            bt_1A2B = new Button();
            bt_GuessTheNumber = new Button();
            bt_ScratchOffTicket = new Button();
            bt_swaggerApi = new Button();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            bt_FXrate = new Button();
            label6 = new Label();
            cb_cashClass = new ComboBox();
            cb_eventClass = new ComboBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            panel1 = new Panel();
            label7 = new Label();
            bt_OCR = new Button();
            pictureBox1 = new PictureBox();
            lb_OCR = new Label();
            line = new Label();
            line_bottom = new Label();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Dock = DockStyle.Fill;
            button1.Location = new Point(3, 42);
            button1.Name = "button1";
            button1.Size = new Size(196, 34);
            button1.TabIndex = 0;
            button1.Text = "轉盤遊戲";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // bt_VocabularyDrill
            // 
            bt_VocabularyDrill.Dock = DockStyle.Fill;
            bt_VocabularyDrill.Location = new Point(3, 38);
            bt_VocabularyDrill.Name = "bt_VocabularyDrill";
            bt_VocabularyDrill.Size = new Size(126, 29);
            bt_VocabularyDrill.TabIndex = 1;
            bt_VocabularyDrill.Text = "單字練習(5分鐘)";
            bt_VocabularyDrill.UseVisualStyleBackColor = true;
            bt_VocabularyDrill.Click += bt_VocabularyDrill_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft JhengHei UI", 12F);
            label1.Location = new Point(458, 63);
            label1.Name = "label1";
            label1.Size = new Size(132, 25);
            label1.TabIndex = 2;
            label1.Text = "自動觸發結果";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft JhengHei UI", 12F);
            label2.Location = new Point(62, 63);
            label2.Name = "label2";
            label2.Size = new Size(152, 25);
            label2.TabIndex = 3;
            label2.Text = "自動登入後體驗";
            // 
            // bt_1A2B
            // 
            bt_1A2B.Dock = DockStyle.Fill;
            bt_1A2B.Location = new Point(3, 73);
            bt_1A2B.Name = "bt_1A2B";
            bt_1A2B.Size = new Size(126, 29);
            bt_1A2B.TabIndex = 4;
            bt_1A2B.Text = "1A2B(5分鐘)";
            bt_1A2B.UseVisualStyleBackColor = true;
            bt_1A2B.Click += bt_1A2B_Click;
            // 
            // bt_GuessTheNumber
            // 
            bt_GuessTheNumber.Dock = DockStyle.Fill;
            bt_GuessTheNumber.Location = new Point(3, 108);
            bt_GuessTheNumber.Name = "bt_GuessTheNumber";
            bt_GuessTheNumber.Size = new Size(126, 29);
            bt_GuessTheNumber.TabIndex = 5;
            bt_GuessTheNumber.Text = "終極密碼(5分鐘)";
            bt_GuessTheNumber.UseVisualStyleBackColor = true;
            bt_GuessTheNumber.Click += bt_GuessTheNumber_Click;
            // 
            // bt_ScratchOffTicket
            // 
            bt_ScratchOffTicket.Dock = DockStyle.Fill;
            bt_ScratchOffTicket.Location = new Point(3, 143);
            bt_ScratchOffTicket.Name = "bt_ScratchOffTicket";
            bt_ScratchOffTicket.Size = new Size(126, 29);
            bt_ScratchOffTicket.TabIndex = 6;
            bt_ScratchOffTicket.Text = "刮刮樂(5分鐘)";
            bt_ScratchOffTicket.UseVisualStyleBackColor = true;
            bt_ScratchOffTicket.Click += bt_ScratchOffTicket_Click;
            // 
            // bt_swaggerApi
            // 
            bt_swaggerApi.Dock = DockStyle.Fill;
            bt_swaggerApi.Location = new Point(135, 38);
            bt_swaggerApi.Name = "bt_swaggerApi";
            bt_swaggerApi.Size = new Size(127, 29);
            bt_swaggerApi.TabIndex = 7;
            bt_swaggerApi.Text = "Swagger API";
            bt_swaggerApi.UseVisualStyleBackColor = true;
            bt_swaggerApi.Click += bt_swaggerApi_Click;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Location = new Point(3, 0);
            label3.Name = "label3";
            label3.Size = new Size(126, 35);
            label3.TabIndex = 8;
            label3.Text = "遊戲類";
            label3.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Fill;
            label4.Location = new Point(135, 0);
            label4.Name = "label4";
            label4.Size = new Size(127, 35);
            label4.TabIndex = 9;
            label4.Text = "工具類";
            label4.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Dock = DockStyle.Fill;
            label5.Location = new Point(3, 0);
            label5.Name = "label5";
            label5.Size = new Size(196, 39);
            label5.TabIndex = 10;
            label5.Text = "遊戲類";
            label5.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // bt_FXrate
            // 
            bt_FXrate.Location = new Point(220, 3);
            bt_FXrate.Name = "bt_FXrate";
            bt_FXrate.Size = new Size(65, 29);
            bt_FXrate.TabIndex = 11;
            bt_FXrate.Text = "抓匯率";
            bt_FXrate.UseVisualStyleBackColor = true;
            bt_FXrate.Click += bt_FXrate_Click;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Dock = DockStyle.Fill;
            label6.Location = new Point(205, 0);
            label6.Name = "label6";
            label6.Size = new Size(297, 39);
            label6.TabIndex = 12;
            label6.Text = "工具類";
            label6.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // cb_cashClass
            // 
            cb_cashClass.FormattingEnabled = true;
            cb_cashClass.Items.AddRange(new object[] { "美金", "日圓" });
            cb_cashClass.Location = new Point(20, 5);
            cb_cashClass.Name = "cb_cashClass";
            cb_cashClass.Size = new Size(57, 27);
            cb_cashClass.TabIndex = 13;
            // 
            // cb_eventClass
            // 
            cb_eventClass.FormattingEnabled = true;
            cb_eventClass.Items.AddRange(new object[] { "本行現金買入", "本行現金賣出", "本行即期買入", "本行即期賣出" });
            cb_eventClass.Location = new Point(83, 5);
            cb_eventClass.Name = "cb_eventClass";
            cb_eventClass.Size = new Size(131, 27);
            cb_eventClass.TabIndex = 14;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(bt_ScratchOffTicket, 0, 4);
            tableLayoutPanel1.Controls.Add(bt_GuessTheNumber, 0, 3);
            tableLayoutPanel1.Controls.Add(bt_1A2B, 0, 2);
            tableLayoutPanel1.Controls.Add(bt_VocabularyDrill, 0, 1);
            tableLayoutPanel1.Controls.Add(bt_swaggerApi, 1, 1);
            tableLayoutPanel1.Controls.Add(label3, 0, 0);
            tableLayoutPanel1.Controls.Add(label4, 1, 0);
            tableLayoutPanel1.Location = new Point(10, 105);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 5;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.Size = new Size(265, 175);
            tableLayoutPanel1.TabIndex = 15;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            tableLayoutPanel2.Controls.Add(panel1, 1, 1);
            tableLayoutPanel2.Controls.Add(label5, 0, 0);
            tableLayoutPanel2.Controls.Add(label6, 1, 0);
            tableLayoutPanel2.Controls.Add(button1, 0, 1);
            tableLayoutPanel2.Location = new Point(284, 108);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.Size = new Size(505, 79);
            tableLayoutPanel2.TabIndex = 16;
            // 
            // panel1
            // 
            panel1.Controls.Add(cb_cashClass);
            panel1.Controls.Add(cb_eventClass);
            panel1.Controls.Add(bt_FXrate);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(205, 42);
            panel1.Name = "panel1";
            panel1.Size = new Size(297, 34);
            panel1.TabIndex = 0;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Font = new Font("Microsoft JhengHei UI", 12F);
            label7.Location = new Point(549, 416);
            label7.Name = "label7";
            label7.Size = new Size(239, 25);
            label7.TabIndex = 17;
            label7.Text = "ALT+1 可以切換畫面置頂";
            // 
            // bt_OCR
            // 
            bt_OCR.Location = new Point(488, 246);
            bt_OCR.Name = "bt_OCR";
            bt_OCR.Size = new Size(94, 29);
            bt_OCR.TabIndex = 18;
            bt_OCR.Text = "OCR";
            bt_OCR.UseVisualStyleBackColor = true;
            bt_OCR.Click += bt_OCR_Click;
            // 
            // pictureBox1
            // 
            pictureBox1.Location = new Point(663, 213);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(125, 62);
            pictureBox1.TabIndex = 19;
            pictureBox1.TabStop = false;
            // 
            // lb_OCR
            // 
            lb_OCR.AutoSize = true;
            lb_OCR.Location = new Point(488, 224);
            lb_OCR.Name = "lb_OCR";
            lb_OCR.Size = new Size(0, 19);
            lb_OCR.TabIndex = 20;
            // 
            // line
            // 
            line.BorderStyle = BorderStyle.FixedSingle;
            line.Location = new Point(279, -6);
            line.Margin = new Padding(0);
            line.Name = "line";
            line.Size = new Size(1, 417);
            line.TabIndex = 21;
            // 
            // line_bottom
            // 
            line_bottom.BorderStyle = BorderStyle.FixedSingle;
            line_bottom.Location = new Point(-9, 410);
            line_bottom.Margin = new Padding(0);
            line_bottom.Name = "line_bottom";
            line_bottom.Size = new Size(814, 1);
            line_bottom.TabIndex = 22;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(9F, 19F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(line_bottom);
            Controls.Add(line);
            Controls.Add(lb_OCR);
            Controls.Add(pictureBox1);
            Controls.Add(bt_OCR);
            Controls.Add(label7);
            Controls.Add(tableLayoutPanel2);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(label2);
            Controls.Add(label1);
            Name = "Form1";
            Text = "Form1";
            Load += Form1_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
