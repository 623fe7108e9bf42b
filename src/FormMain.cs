/*
 * Main window of the bulk eligibility request tool. It lists the requests kept in Program.brTable
 * and creates new ones through FormRequest or FormPatientList and an OnShikaku call. It fetches
 * results by hand or on a one-second timer countdown, and opens the result form that matches each
 * request's Kbn text. Every change follows the same order: update the BulkReq, call
 * Program.brTable.Save, then call ReadBulkReqList to rebuild the grid. The grid selection handlers
 * write the selected row's position into Program.brIndex, and the menu and button handlers read it
 * back through Program.GetCurrentBR. A request counts as finished once a folder named by its UkeNo
 * exists under "result" beside the executable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BulkConfirm {
	/// <summary>
	/// Also joins the request folder as a network share when the settings ask for a specific
	/// account.
	/// </summary>
	public class FormMain : Form {
		/// <summary>
		/// Settings holder; appSettings is read for window bounds, column widths, timer interval,
		/// tray behaviour, share account and the emergency button.
		/// </summary>
		SetDoc sd = new SetDoc();

		const int BALLOON_TIME = 5000; //ﾊﾞﾙｰﾝﾁｯﾌﾟ表示時間（ﾐﾘ秒）

		/// <summary>
		/// Seconds between automatic result queries, set by InitTimer as IntervalMin * 60; zero or
		/// less means the timer is never started.
		/// </summary>
		private int iInterval;
		/// <summary>
		/// Seconds counted by timer1 ticks since the last InitTimer; the designer sets the tick to
		/// 1000 ms.
		/// </summary>
		private int iElapsed;

		#region FormMain.Designer.cs
#pragma warning disable CS1591

		//--- FormMain.Designer.cs全体に引っ掛からないように
		//--- このファイルの途中にデザイナのコードを入れる

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// components owns the two context menus, the notify icon and the timer, so disposing it
		/// releases all of them with the form.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The handlers below are wired here. The grid column order must match the object array
		/// built in ReadBulkReqList, because FilterView reads the Kbn text from column index 1.
		/// contextMenuStrip2 items are later addressed by position, so their order is significant.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.dgvReqList = new System.Windows.Forms.DataGridView();
			this.リクエスト日時 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.区分 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.取得診療年月日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.取得同意済範囲 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.結果 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.登録 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.受付番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.結果問合せSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.結果表示VToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.削除DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.日レセ登録済みをすべて削除AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.結果取得済みリクエストをすべて削除RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.メニューMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.設定SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.終了XToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.マニュアルHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.バージョンアップUToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.バージョン情報PToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.バージョンアップの確認VToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.btNewRequest = new System.Windows.Forms.Button();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.元に戻すVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setteiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.終了XToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.button1 = new System.Windows.Forms.Button();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.tsMes = new System.Windows.Forms.ToolStripStatusLabel();
			this.cbFilter = new System.Windows.Forms.ComboBox();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgvReqList)).BeginInit();
			this.contextMenuStrip2.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// dgvReqList
			// 
			this.dgvReqList.AllowUserToAddRows = false;
			this.dgvReqList.AllowUserToDeleteRows = false;
			this.dgvReqList.AllowUserToResizeRows = false;
			this.dgvReqList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvReqList.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			dataGridViewCellStyle1.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dgvReqList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dgvReqList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvReqList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.リクエスト日時,
			this.区分,
			this.取得診療年月日,
			this.取得同意済範囲,
			this.結果,
			this.登録,
			this.受付番号});
			this.dgvReqList.ContextMenuStrip = this.contextMenuStrip2;
			this.dgvReqList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dgvReqList.EnableHeadersVisualStyles = false;
			this.dgvReqList.Location = new System.Drawing.Point(12, 65);
			this.dgvReqList.MultiSelect = false;
			this.dgvReqList.Name = "dgvReqList";
			this.dgvReqList.ReadOnly = true;
			this.dgvReqList.RowHeadersVisible = false;
			this.dgvReqList.RowTemplate.Height = 21;
			this.dgvReqList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvReqList.Size = new System.Drawing.Size(940, 292);
			this.dgvReqList.TabIndex = 1;
			this.dgvReqList.SelectionChanged += new System.EventHandler(this.dgvReqList_SelectionChanged);
			this.dgvReqList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgvReqList_MouseDown);
			// 
			// リクエスト日時
			// 
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.リクエスト日時.DefaultCellStyle = dataGridViewCellStyle2;
			this.リクエスト日時.FillWeight = 150F;
			this.リクエスト日時.HeaderText = "リクエスト日時";
			this.リクエスト日時.MinimumWidth = 10;
			this.リクエスト日時.Name = "リクエスト日時";
			this.リクエスト日時.ReadOnly = true;
			this.リクエスト日時.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.リクエスト日時.Width = 150;
			// 
			// 区分
			// 
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.区分.DefaultCellStyle = dataGridViewCellStyle3;
			this.区分.FillWeight = 80F;
			this.区分.HeaderText = "区分";
			this.区分.MinimumWidth = 10;
			this.区分.Name = "区分";
			this.区分.ReadOnly = true;
			this.区分.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.区分.Width = 80;
			// 
			// 取得診療年月日
			// 
			dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.取得診療年月日.DefaultCellStyle = dataGridViewCellStyle4;
			this.取得診療年月日.FillWeight = 150F;
			this.取得診療年月日.HeaderText = "取得診療年月日";
			this.取得診療年月日.Name = "取得診療年月日";
			this.取得診療年月日.ReadOnly = true;
			this.取得診療年月日.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.取得診療年月日.Width = 150;
			// 
			// 取得同意済範囲
			// 
			dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.取得同意済範囲.DefaultCellStyle = dataGridViewCellStyle5;
			this.取得同意済範囲.FillWeight = 150F;
			this.取得同意済範囲.HeaderText = "取得同意済範囲";
			this.取得同意済範囲.Name = "取得同意済範囲";
			this.取得同意済範囲.ReadOnly = true;
			this.取得同意済範囲.Width = 150;
			// 
			// 結果
			// 
			dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.結果.DefaultCellStyle = dataGridViewCellStyle6;
			this.結果.FillWeight = 150F;
			this.結果.HeaderText = "リクエスト結果";
			this.結果.MinimumWidth = 10;
			this.結果.Name = "結果";
			this.結果.ReadOnly = true;
			this.結果.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.結果.Width = 150;
			// 
			// 登録
			// 
			dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.登録.DefaultCellStyle = dataGridViewCellStyle7;
			this.登録.HeaderText = "結果登録";
			this.登録.MinimumWidth = 10;
			this.登録.Name = "登録";
			this.登録.ReadOnly = true;
			this.登録.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// 受付番号
			// 
			dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.受付番号.DefaultCellStyle = dataGridViewCellStyle8;
			this.受付番号.FillWeight = 150F;
			this.受付番号.HeaderText = "受付番号";
			this.受付番号.MinimumWidth = 10;
			this.受付番号.Name = "受付番号";
			this.受付番号.ReadOnly = true;
			this.受付番号.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.受付番号.Width = 150;
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.結果問合せSToolStripMenuItem,
			this.結果表示VToolStripMenuItem,
			this.toolStripMenuItem4,
			this.削除DToolStripMenuItem,
			this.日レセ登録済みをすべて削除AToolStripMenuItem,
			this.結果取得済みリクエストをすべて削除RToolStripMenuItem});
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new System.Drawing.Size(266, 120);
			this.contextMenuStrip2.VisibleChanged += new System.EventHandler(this.contextMenuStrip2_VisibleChanged);
			// 
			// 結果問合せSToolStripMenuItem
			// 
			this.結果問合せSToolStripMenuItem.Enabled = false;
			this.結果問合せSToolStripMenuItem.Name = "結果問合せSToolStripMenuItem";
			this.結果問合せSToolStripMenuItem.Size = new System.Drawing.Size(265, 22);
			this.結果問合せSToolStripMenuItem.Text = "結果問合せ(&S)";
			this.結果問合せSToolStripMenuItem.Click += new System.EventHandler(this.結果問合せSToolStripMenuItem_Click);
			// 
			// 結果表示VToolStripMenuItem
			// 
			this.結果表示VToolStripMenuItem.Enabled = false;
			this.結果表示VToolStripMenuItem.Name = "結果表示VToolStripMenuItem";
			this.結果表示VToolStripMenuItem.Size = new System.Drawing.Size(265, 22);
			this.結果表示VToolStripMenuItem.Text = "結果表示(&V)";
			this.結果表示VToolStripMenuItem.Click += new System.EventHandler(this.結果表示VToolStripMenuItem_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(262, 6);
			// 
			// 削除DToolStripMenuItem
			// 
			this.削除DToolStripMenuItem.Name = "削除DToolStripMenuItem";
			this.削除DToolStripMenuItem.Size = new System.Drawing.Size(265, 22);
			this.削除DToolStripMenuItem.Text = "削除(&D)";
			this.削除DToolStripMenuItem.Click += new System.EventHandler(this.削除DToolStripMenuItem_Click);
			// 
			// 日レセ登録済みをすべて削除AToolStripMenuItem
			// 
			this.日レセ登録済みをすべて削除AToolStripMenuItem.Name = "日レセ登録済みをすべて削除AToolStripMenuItem";
			this.日レセ登録済みをすべて削除AToolStripMenuItem.Size = new System.Drawing.Size(265, 22);
			this.日レセ登録済みをすべて削除AToolStripMenuItem.Text = "登録済みリクエストをすべて削除(&A)";
			this.日レセ登録済みをすべて削除AToolStripMenuItem.Click += new System.EventHandler(this.日レセ登録済みをすべて削除AToolStripMenuItem_Click);
			// 
			// 結果取得済みリクエストをすべて削除RToolStripMenuItem
			// 
			this.結果取得済みリクエストをすべて削除RToolStripMenuItem.Name = "結果取得済みリクエストをすべて削除RToolStripMenuItem";
			this.結果取得済みリクエストをすべて削除RToolStripMenuItem.Size = new System.Drawing.Size(265, 22);
			this.結果取得済みリクエストをすべて削除RToolStripMenuItem.Text = "結果取得済みリクエストをすべて削除(&R)";
			this.結果取得済みリクエストをすべて削除RToolStripMenuItem.Click += new System.EventHandler(this.結果取得済みリクエストをすべて削除RToolStripMenuItem_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.メニューMToolStripMenuItem,
			this.マニュアルHToolStripMenuItem,
			this.バージョンアップUToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(964, 24);
			this.menuStrip1.TabIndex = 2;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// メニューMToolStripMenuItem
			// 
			this.メニューMToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.設定SToolStripMenuItem,
			this.toolStripMenuItem1,
			this.終了XToolStripMenuItem});
			this.メニューMToolStripMenuItem.Name = "メニューMToolStripMenuItem";
			this.メニューMToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
			this.メニューMToolStripMenuItem.Size = new System.Drawing.Size(71, 20);
			this.メニューMToolStripMenuItem.Text = "メニュー(&M)";
			// 
			// 設定SToolStripMenuItem
			// 
			this.設定SToolStripMenuItem.Name = "設定SToolStripMenuItem";
			this.設定SToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.設定SToolStripMenuItem.Text = "設定(&S)";
			this.設定SToolStripMenuItem.Click += new System.EventHandler(this.設定SToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(110, 6);
			// 
			// 終了XToolStripMenuItem
			// 
			this.終了XToolStripMenuItem.Name = "終了XToolStripMenuItem";
			this.終了XToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.終了XToolStripMenuItem.Text = "終了(&X)";
			this.終了XToolStripMenuItem.Click += new System.EventHandler(this.終了XToolStripMenuItem_Click);
			// 
			// マニュアルHToolStripMenuItem
			// 
			this.マニュアルHToolStripMenuItem.Name = "マニュアルHToolStripMenuItem";
			this.マニュアルHToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
			this.マニュアルHToolStripMenuItem.Text = "マニュアル(&H)";
			this.マニュアルHToolStripMenuItem.Click += new System.EventHandler(this.マニュアルHToolStripMenuItem_Click);
			// 
			// バージョンアップUToolStripMenuItem
			// 
			this.バージョンアップUToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.バージョン情報PToolStripMenuItem,
			this.toolStripMenuItem3,
			this.バージョンアップの確認VToolStripMenuItem});
			this.バージョンアップUToolStripMenuItem.Name = "バージョンアップUToolStripMenuItem";
			this.バージョンアップUToolStripMenuItem.Size = new System.Drawing.Size(78, 20);
			this.バージョンアップUToolStripMenuItem.Text = "バージョン(&V)";
			// 
			// バージョン情報PToolStripMenuItem
			// 
			this.バージョン情報PToolStripMenuItem.Name = "バージョン情報PToolStripMenuItem";
			this.バージョン情報PToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.バージョン情報PToolStripMenuItem.Text = "バージョン情報(&P)";
			this.バージョン情報PToolStripMenuItem.Click += new System.EventHandler(this.バージョン情報PToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(190, 6);
			// 
			// バージョンアップの確認VToolStripMenuItem
			// 
			this.バージョンアップの確認VToolStripMenuItem.Name = "バージョンアップの確認VToolStripMenuItem";
			this.バージョンアップの確認VToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.バージョンアップの確認VToolStripMenuItem.Text = "バージョンアップの確認(&C)";
			this.バージョンアップの確認VToolStripMenuItem.Click += new System.EventHandler(this.バージョンアップの確認VToolStripMenuItem_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(126, 20);
			this.label1.TabIndex = 3;
			this.label1.Text = "リクエスト済み一覧";
			// 
			// btNewRequest
			// 
			this.btNewRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btNewRequest.Location = new System.Drawing.Point(12, 368);
			this.btNewRequest.Name = "btNewRequest";
			this.btNewRequest.Size = new System.Drawing.Size(160, 50);
			this.btNewRequest.TabIndex = 2;
			this.btNewRequest.Text = "新規リクエスト";
			this.btNewRequest.UseVisualStyleBackColor = true;
			this.btNewRequest.Click += new System.EventHandler(this.btNewRequest_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "資格一括取得ツール";
			this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.元に戻すVToolStripMenuItem,
			this.setteiToolStripMenuItem,
			this.toolStripMenuItem2,
			this.終了XToolStripMenuItem1});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(133, 76);
			// 
			// 元に戻すVToolStripMenuItem
			// 
			this.元に戻すVToolStripMenuItem.Name = "元に戻すVToolStripMenuItem";
			this.元に戻すVToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.元に戻すVToolStripMenuItem.Text = "元に戻す(&V)";
			this.元に戻すVToolStripMenuItem.Click += new System.EventHandler(this.元に戻すVToolStripMenuItem_Click);
			// 
			// setteiToolStripMenuItem
			// 
			this.setteiToolStripMenuItem.Name = "setteiToolStripMenuItem";
			this.setteiToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.setteiToolStripMenuItem.Text = "設定(&S)";
			this.setteiToolStripMenuItem.Click += new System.EventHandler(this.setteiToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(129, 6);
			// 
			// 終了XToolStripMenuItem1
			// 
			this.終了XToolStripMenuItem1.Name = "終了XToolStripMenuItem1";
			this.終了XToolStripMenuItem1.Size = new System.Drawing.Size(132, 22);
			this.終了XToolStripMenuItem1.Text = "終了(&X)";
			this.終了XToolStripMenuItem1.Click += new System.EventHandler(this.終了XToolStripMenuItem_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Location = new System.Drawing.Point(791, 368);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(160, 50);
			this.button1.TabIndex = 6;
			this.button1.Text = "結果表示";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.AutoSize = false;
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsMes});
			this.statusStrip1.Location = new System.Drawing.Point(0, 429);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(964, 22);
			this.statusStrip1.TabIndex = 6;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// tsMes
			// 
			this.tsMes.Name = "tsMes";
			this.tsMes.Size = new System.Drawing.Size(0, 17);
			// 
			// cbFilter
			// 
			this.cbFilter.BackColor = System.Drawing.Color.White;
			this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFilter.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.cbFilter.FormattingEnabled = true;
			this.cbFilter.Items.AddRange(new object[] {
			"すべて",
			"医療扶助",
			"訪問診療",
			"オンライン診療",
			"訪問看護",
			"日レセ患者資格有効性",
			"WebQKAN資格有効性",
			"訪問診療資格有効性",
			"訪問看護資格有効性"});
			this.cbFilter.Location = new System.Drawing.Point(144, 36);
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new System.Drawing.Size(160, 25);
			this.cbFilter.TabIndex = 0;
			this.cbFilter.SelectedIndexChanged += new System.EventHandler(this.cbFilter_SelectedIndexChanged);
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button2.Location = new System.Drawing.Point(346, 368);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(160, 50);
			this.button2.TabIndex = 4;
			this.button2.Text = "リクエスト結果問合せ";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button3.Location = new System.Drawing.Point(179, 368);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(160, 50);
			this.button3.TabIndex = 3;
			this.button3.Text = "資格有効性確認\r\nリクエスト";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click_1);
			// 
			// button4
			// 
			this.button4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button4.Location = new System.Drawing.Point(513, 368);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(160, 50);
			this.button4.TabIndex = 5;
			this.button4.Text = "救急時医療情報閲覧";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Visible = false;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(964, 451);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.cbFilter);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.btNewRequest);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.dgvReqList);
			this.Controls.Add(this.menuStrip1);
			this.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MinimumSize = new System.Drawing.Size(870, 400);
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "資格一括取得ツール";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.dgvReqList)).EndInit();
			this.contextMenuStrip2.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Its rows are rebuilt from Program.brTable.BulkReqList in list order on every refresh;
		/// editing and row add/delete by the user are disabled.
		/// </summary>
		private System.Windows.Forms.DataGridView dgvReqList;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btNewRequest;
		private System.Windows.Forms.ToolStripMenuItem メニューMToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 設定SToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem 終了XToolStripMenuItem;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem 元に戻すVToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem setteiToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem 終了XToolStripMenuItem1;
		/// <summary>
		/// One-second tick that drives the countdown in tsMes and the automatic query in
		/// CheckAllRequest.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel tsMes;
		private System.Windows.Forms.ToolStripMenuItem バージョンアップUToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem バージョンアップの確認VToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem バージョン情報PToolStripMenuItem;
		/// <summary>
		/// Items[0] is the result query entry and Items[1] the result display entry;
		/// contextMenuStrip2_VisibleChanged toggles them by index.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
		private System.Windows.Forms.ToolStripMenuItem 結果表示VToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem 日レセ登録済みをすべて削除AToolStripMenuItem;
		public System.Windows.Forms.ToolStripMenuItem 結果問合せSToolStripMenuItem;
		public System.Windows.Forms.ToolStripMenuItem 削除DToolStripMenuItem;
		/// <summary>
		/// Item texts other than index 0 must equal the stored Kbn strings exactly, since
		/// FilterView compares them with the grid's Kbn column; index 0 shows every row.
		/// </summary>
		private System.Windows.Forms.ComboBox cbFilter;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.ToolStripMenuItem マニュアルHToolStripMenuItem;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.ToolStripMenuItem 結果取得済みリクエストをすべて削除RToolStripMenuItem;
		/// <summary>
		/// Hidden by default and shown only when appSettings.UseEmg is set.
		/// </summary>
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.DataGridViewTextBoxColumn リクエスト日時;
		private System.Windows.Forms.DataGridViewTextBoxColumn 区分;
		private System.Windows.Forms.DataGridViewTextBoxColumn 取得診療年月日;
		private System.Windows.Forms.DataGridViewTextBoxColumn 取得同意済範囲;
		private System.Windows.Forms.DataGridViewTextBoxColumn 結果;
		private System.Windows.Forms.DataGridViewTextBoxColumn 登録;
		private System.Windows.Forms.DataGridViewTextBoxColumn 受付番号;

#pragma warning restore CS1591

		#endregion

		/// <summary>
		/// InitializeComponent must run first because every later step touches controls.
		/// </summary>
		public FormMain() {
			this.InitializeComponent();
			try {
				// StartPosition is Manual, so the saved rectangle is honoured instead of being
				// overridden at show time.
				this.Bounds = sd.appSettings.FrmMainRect;

				// Restores the column widths saved by FormMain_FormClosing through
				// ColWidth.GetWidth.
				ColWidth.SetWidth(dgvReqList, sd.appSettings.MainListCol);

				//コンボボックス初期値
				cbFilter.SelectedIndex = 0;

				//リクエストフォルダの接続アカウントを指定する場合の処理
				if (this.sd.appSettings.UseAccount) {
					// The share is reconnected with the configured account so that ReqDir is
					// reachable; a failure is only reported and the form still opens.
					if (!this.ConnectToSharedFolder(this.sd.appSettings.ReqDir, this.sd.appSettings.AccID, this.sd.appSettings.AccPass)) {
						MessageBox.Show("アカウント指定によるリクエストフォルダ接続が出来ませんでした。設定をご確認下さい");
					}
				}

				//救急時医療情報閲覧機能ボタンの表示
				this.button4.Visible = sd.appSettings.UseEmg;
			}
			catch (Exception ex) {
				// Any exception stops the remaining steps, so button4 then keeps its designer
				// default of hidden.
				ErrorLog.Write(ex.Message);
			}


		}

		/// <summary>
		/// Starts the countdown, then reloads the request table from file before filling the grid,
		/// so the grid shows the file's current contents rather than the copy loaded at startup.
		/// </summary>
		private void FormMain_Load(object sender, EventArgs e) {
			try {
				this.InitTimer();

				//子レセでの更新がある場合に備え、ここでファイルから再読込を行っておく
				Program.brTable.ReLoad();

				// Goes through FilterView, which applies the filter chosen in the constructor.
				this.ReadBulkReqList();
			}
			catch (Exception ex) {
				ErrorLog.Write(ex.Message);
			}
		}

		// サイズ変更時のイベント
		private void FormMain_SizeChanged(object sender, EventArgs e) {
			// 設定に従う
			if (this.sd.appSettings.ChkTasktray) {
				//通知アイコンとタスクバーの設定
				if (this.WindowState == FormWindowState.Minimized) {
					// Applied only when ChkTasktray is set: while minimized, the window leaves the
					// taskbar and is reached through the tray icon; any other state reverses this.
					this.notifyIcon1.Visible = true;
					this.ShowInTaskbar = false;
				} else {
					this.ShowInTaskbar = true;
					this.notifyIcon1.Visible = false;
				}
			}
		}

		// 終了するときのイベント
		private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// Reloads the stored settings first, so the save below writes them back with only
				// the window rectangle and column widths changed.
				this.sd.ReLoad();

				// Stopped before saving, so an automatic query cannot start while the form is
				// closing.
				this.timer1.Stop();
				this.notifyIcon1.Visible = false;
				// When minimized or maximized, RestoreBounds gives the normal-state rectangle, so
				// the next start opens at a usable size.
				if (this.WindowState == FormWindowState.Normal)
					this.sd.appSettings.FrmMainRect = this.Bounds;
				else
					this.sd.appSettings.FrmMainRect = this.RestoreBounds;

				this.sd.appSettings.MainListCol = ColWidth.GetWidth(dgvReqList);

				// Both the settings and the request table are written on every close; failures are
				// logged and do not cancel closing.
				this.sd.Save();
				Program.brTable.Save();
			}
			catch (Exception ex)
			{
				ErrorLog.Write(ex.Message);
			}
		}

		/// <summary>
		/// 新規依頼フォームの起動
		/// </summary>
		private void btNewRequest_Click(object sender, EventArgs e) {
			// FormRequest returns pKbn 0 to 3, which selects the request type. Each case sends a
			// request through OnShikaku and gets back a reception number, ukeNo. A non-empty ukeNo
			// adds a BulkReq at list position 0, so the newest request is shown first. An empty
			// ukeNo leaves the list unchanged and reports an error.
			using (FormRequest frm = new FormRequest()) {
				if (frm.ShowDialog() == DialogResult.OK) {
					this.Cursor = Cursors.WaitCursor;
					this.tsMes.Text = "リクエスト依頼中．．．";
					// Lets the wait cursor and status text repaint before the blocking request
					// call.
					Application.DoEvents();
					switch(frm.pKbn) {
						//医療扶助資格一括問合せ
						case 0:
							using (OnShikaku osk = new OnShikaku()) {
								// Only year and month are sent for medical aid requests; the day
								// part of pDate1 is dropped.
								string dt1 = frm.pDate1.ToString("yyyyMM");
								string sc = frm.pDate1.ToString("yyyy年MM月");
								string ukeNo = osk.CreateFujoRequest(dt1);
								if (StrUty.NotEmpty(ukeNo)) {
									var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "医療扶助", sc, "", "", "未", ukeNo);
									Program.brTable.BulkReqList.Insert(0, br);
									Program.brTable.Save();
									ReadBulkReqList();

								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("医療扶助 資格一括取得依頼エラー", "医療扶助 資格一括取得依頼に失敗しました。詳細はログをご確認ください。");
								}
							}
							break;

						//訪問診療同意済資格一括問合せ
						case 1:
							using (OnShikaku osk = new OnShikaku()) {
								DateTime d1 = frm.pDate1;
								DateTime d2 = frm.pDate2;
								string dt1 = d1.ToString("yyyyMMdd");
								string dt2 = d2.ToString("yyyyMMdd");
								// The two yyyyMMdd strings are converted by StrUty.GetSeireki to
								// yyyy/MM/dd and joined with ～ for display only; the request
								// itself gets the raw yyyyMMdd values.
								string sc = string.Format("{0}～{1}", StrUty.GetSeireki(dt1, "yyyy/MM/dd"), StrUty.GetSeireki(dt2, "yyyy/MM/dd"));
								string ukeNo = osk.CreateHomonRequest(dt1, dt2);
								if (StrUty.NotEmpty(ukeNo)) {
									var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "訪問診療", "", sc, "", "未", ukeNo);
									Program.brTable.BulkReqList.Insert(0, br);
									Program.brTable.Save();
									ReadBulkReqList();

								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("訪問診療 同意済資格一括取得依頼エラー", "訪問診療 同意済資格一括取得依頼に失敗しました。詳細はログをご確認ください。");
								}
							}
							break;

						//オンライン診療同意済資格一括問い合わせ
						case 2:
							using (OnShikaku osk = new OnShikaku()) {
								DateTime d1 = frm.pDate1;
								DateTime d2 = frm.pDate2;
								DateTime d3 = frm.pDate3;
								DateTime d4 = frm.pDate4;
								var doDt1 = "";
								var doDt2 = "";
								var shDt1 = "";
								var shDt2 = "";
								var shinryoTerm = "";
								var doTerm = "";
								// Both ranges are optional. An unchecked range passes empty
								// strings to CreateOnsinRequest and leaves its display text empty.
								// The treatment-date text ends with a newline.
								if (frm.bSinryo) {
									//診療年月日範囲を指定したとき
									shDt1 = d3.ToString("yyyyMMdd");
									shDt2 = d4.ToString("yyyyMMdd");
									shinryoTerm = string.Format("{0}～{1}" + Environment.NewLine, StrUty.GetSeireki(shDt1, "yyyy/MM/dd"), StrUty.GetSeireki(shDt2, "yyyy/MM/dd"));
								}
								if (frm.bDoui) {
									//同意取得期間範囲を指定したとき
									doDt1 = d1.ToString("yyyyMMdd");
									doDt2 = d2.ToString("yyyyMMdd");
									doTerm = string.Format("{0}～{1}", StrUty.GetSeireki(doDt1, "yyyy/MM/dd"), StrUty.GetSeireki(doDt2, "yyyy/MM/dd"));
								}

								var ukeNo = osk.CreateOnsinRequest(doDt1, doDt2, shDt1, shDt2);
								if (StrUty.NotEmpty(ukeNo)) {
									var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "オンライン診療", shinryoTerm, doTerm, "", "未", ukeNo);
									Program.brTable.BulkReqList.Insert(0, br);
									Program.brTable.Save();
									ReadBulkReqList();
								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("オンライン診療 同意済資格一括取得依頼エラー", "オンライン診療 同意済資格一括取得依頼に失敗しました。詳細はログをご確認ください。");
								}
							}
							break;

						//訪問看護同意済資格一括問合せ
						case 3:
							using (OnShikaku osk = new OnShikaku()) {
								DateTime d1 = frm.pDate1;
								DateTime d2 = frm.pDate2;
								string dt1 = d1.ToString("yyyyMMdd");
								string dt2 = d2.ToString("yyyyMMdd");
								string sc = string.Format("{0}～{1}", StrUty.GetSeireki(dt1, "yyyy/MM/dd"), StrUty.GetSeireki(dt2, "yyyy/MM/dd"));
								// Uses the same CreateHomonRequest call as case 1; only the stored
								// Kbn "訪問看護" differs, and that value later decides which result
								// call and result form are used.
								string ukeNo = osk.CreateHomonRequest(dt1, dt2);
								if (StrUty.NotEmpty(ukeNo)) {
									var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "訪問看護", "", sc, "", "未", ukeNo);
									Program.brTable.BulkReqList.Insert(0, br);
									Program.brTable.Save();
									ReadBulkReqList();

								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("訪問看護 同意済資格一括取得依頼エラー", "訪問看護 同意済資格一括取得依頼に失敗しました。詳細はログをご確認ください。");
								}
							}
							break;
					}

					// Reached after every case, and also when pKbn matches none of them.
					this.Cursor = Cursors.Default;
					
				}
			}

		}

		/// <summary>
		/// FormPatientList returns iKbn 0 to 3. PTListTable(iKbn) then supplies the patient list
		/// for that kind. An empty list stops before any request is sent.
		/// </summary>
		private void button3_Click_1(object sender, EventArgs e) {
			using (FormPatientList frm = new FormPatientList()) {
				if (frm.ShowDialog() == DialogResult.OK) {
					this.Cursor = Cursors.WaitCursor;
					this.tsMes.Text = "リクエスト依頼中．．．";
					Application.DoEvents();
					switch (frm.iKbn) {
						case 0:
							//日レセ患者資格有効性確認依頼
							using (OnShikaku osk = new OnShikaku()) {
								PTListTable tb = new PTListTable(frm.iKbn);
								if (tb.ArrayPTList.Count > 0) {
									// Program.sErrMes is cleared before the call and shown
									// afterwards if set. This happens whether or not a reception
									// number came back, so partial problems are reported even when
									// the request succeeds.
									Program.sErrMes = "";
									string ukeNo = osk.CreateYukoCheckRequest(tb.ArrayPTList);
									if (StrUty.NotEmpty(Program.sErrMes)) {
										MessageBox.Show(Program.sErrMes);
									}
									if (StrUty.NotEmpty(ukeNo)) {
										// Eligibility requests are stored with empty scope fields,
										// since they carry a patient list rather than a date
										// range.
										var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "日レセ患者資格有効性", "", "", "", "", ukeNo);
										Program.brTable.BulkReqList.Insert(0, br);
										Program.brTable.Save();
										ReadBulkReqList();
									}
									else {
										this.Cursor = Cursors.Default;
										ShowMessage("日レセ患者資格有効性確認依頼エラー", "日レセ患者資格有効性確認依頼に失敗しました。詳細はログをご確認ください。");
									}
								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("日レセ患者資格有効性確認依頼", "取得対象の患者情報がありません。患者リストをご確認ください。");
								}
							}
							break;

						case 1:
							//訪問看護利用者資格有効性確認依頼
							using (OnShikaku osk = new OnShikaku()) {
								PTListTable tb = new PTListTable(frm.iKbn);
								if (tb.ArrayPTList.Count > 0) {
									Program.sErrMes = "";
									string ukeNo = osk.CreateKangoYukoCheckRequest(tb.ArrayPTList);
									if (StrUty.NotEmpty(Program.sErrMes)) {
										MessageBox.Show(Program.sErrMes);
									}
									if (StrUty.NotEmpty(ukeNo)) {
										var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "訪問看護資格有効性", "", "", "", "", ukeNo);
										Program.brTable.BulkReqList.Insert(0, br);
										Program.brTable.Save();
										ReadBulkReqList();
									}
									else {
										this.Cursor = Cursors.Default;
										ShowMessage("訪問看護 資格有効性確認依頼エラー", "訪問看護 資格有効性確認依頼に失敗しました。詳細はログをご確認ください。");
									}
								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("訪問看護 同意済情報確認依頼", "訪問看護 取得対象の利用者情報がありません。利用者リストをご確認ください。");
								}
							}
							break;

						case 2:

							//訪問診療資格有効性確認依頼
							using (OnShikaku osk = new OnShikaku()) {
								PTListTable tb = new PTListTable(frm.iKbn);
								if (tb.ArrayPTList.Count > 0) {
									Program.sErrMes = "";
									string ukeNo = osk.CreateHoumonYukoCheckRequest(tb.ArrayPTList);
									if (StrUty.NotEmpty(Program.sErrMes)) {
										MessageBox.Show(Program.sErrMes);
									}
									if (StrUty.NotEmpty(ukeNo)) {
										var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "訪問診療資格有効性", "", "", "", "", ukeNo);
										Program.brTable.BulkReqList.Insert(0, br);
										Program.brTable.Save();
										ReadBulkReqList();
									}
									else {
										this.Cursor = Cursors.Default;
										ShowMessage("訪問診療 同意済情報確認依頼エラー", "訪問診療 同意済情報確認依頼に失敗しました。詳細はログをご確認ください。");
									}
								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("訪問診療 同意済情報確認依頼", "訪問診療 取得対象の患者情報がありません。患者リストをご確認ください。");
								} 
							}
							break;

						case 3:
							//WebQKAN利用者資格有効性確認依頼
							using (OnShikaku osk = new OnShikaku()) {
								PTListTable tb = new PTListTable(frm.iKbn);
								if (tb.ArrayPTList.Count > 0) {
									Program.sErrMes = "";
									string ukeNo = osk.CreateYukoCheckQkanRequest(tb.ArrayPTList);
									if (StrUty.NotEmpty(Program.sErrMes)) {
										MessageBox.Show(Program.sErrMes);
									}
									if (StrUty.NotEmpty(ukeNo)) {
										var br = new BulkReq(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), "WebQKAN資格有効性", "", "", "", "", ukeNo);
										Program.brTable.BulkReqList.Insert(0, br);
										Program.brTable.Save();
										ReadBulkReqList();
									}
									else {
										this.Cursor = Cursors.Default;
										ShowMessage("WebQKAN利用者資格有効性確認依頼エラー", "WebQKAN利用者資格有効性確認依頼に失敗しました。詳細はログをご確認ください。");
									}
								}
								else {
									this.Cursor = Cursors.Default;
									ShowMessage("WebQKAN利用者資格有効性確認依頼", "取得対象の利用者情報がありません。利用者リストをご確認ください。");
								}
							}
							break;
					}
					this.Cursor = Cursors.Default;
				}
			}
		}
		/// <summary>
		/// 設定メニュー
		/// </summary>
		private void 設定SToolStripMenuItem_Click(object sender, EventArgs e) {
			// The timer stays stopped while the dialog is open, so no automatic query runs.
			// InitTimer then restarts the countdown from zero with the possibly changed interval.
			this.timer1.Stop();
			using (FormSetting frm = new FormSetting()) {
				if (frm.ShowDialog() == DialogResult.OK) {
					this.sd.ReLoad();
				}

				// The share is reconnected even when the dialog was cancelled, as long as
				// UseAccount is set.
				if (this.sd.appSettings.UseAccount) {
					if (!ConnectToSharedFolder(this.sd.appSettings.ReqDir, this.sd.appSettings.AccID, this.sd.appSettings.AccPass)) {
						MessageBox.Show("アカウント指定によるリクエストフォルダ接続が出来ませんでした。設定をご確認下さい");
					}
				}
			}

			//救急時医療情報閲覧機能ボタンの表示
			this.button4.Visible = sd.appSettings.UseEmg;

			InitTimer();
		}

		//--- 通知アイコン(右クリック)メニュー
		private void setteiToolStripMenuItem_Click(object sender, EventArgs e) {
			//通知アイコンの設定
			this.notifyIcon1.ContextMenuStrip = null;

			//TIMERのSTOP
			this.timer1.Stop();

			//settingを表示
			using (FormSetting frm = new FormSetting()) {
				// Removing the tray menu during the dialog also makes notifyIcon1_MouseDoubleClick
				// ignore double-clicks. Unlike the main menu path, this one does not reconnect the
				// share or update button4.
				frm.StartPosition = FormStartPosition.CenterScreen;
				if (frm.ShowDialog() == DialogResult.OK) {
					this.sd.ReLoad();
				}
			}
			
			//TIMERを再開始
			InitTimer();
			//メニューを再表示
			notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
		}

		/// <summary>
		/// Shared by the main menu and the tray menu; Close runs FormMain_FormClosing, which saves
		/// settings and requests.
		/// </summary>
		private void 終了XToolStripMenuItem_Click(object sender, EventArgs e) {
			this.Close();
		}

		private void 元に戻すVToolStripMenuItem_Click(object sender, EventArgs e) {
			this.WindowState = FormWindowState.Normal;
		}

		//通知アイコンをダブルクリックしたときのイベント
		private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e) {
			// Restores only on a left double-click and only while the tray menu is attached, which
			// is false while the tray settings dialog is open.
			if (e.Button == MouseButtons.Left &&
			    notifyIcon1.ContextMenuStrip != null) {
				//メインメニューを元に戻す
				this.WindowState = FormWindowState.Normal;
			}
		}

		//コンボボックス
		private void cbFilter_SelectedIndexChanged(object sender, EventArgs e) {
			this.FilterView();
		}

		/// <summary>
		/// sMes goes to a balloon tip when minimized, but only if it is non-empty; otherwise it
		/// goes to the status bar, where an empty string clears the text.
		/// </summary>
		private void ShowMessage(string sTitle = "", string sMes = "") {
			try {
				//最小化の時：タスクトレイに表示
				if (this.WindowState == FormWindowState.Minimized) {
					if (sMes != "") {
						this.notifyIcon1.BalloonTipText = sMes;
						this.notifyIcon1.ShowBalloonTip(BALLOON_TIME);
					}
				}
				//いつもはコメント欄に表示
				else {
					this.tsMes.Text = sMes;
					Application.DoEvents();
				}
			}
			catch (Exception ex) {
				ErrorLog.Write("メッセージ表示エラー", ex);
			}
		}

		/// <summary>
		/// Rebuilds every row from the list. Rows are added in list order, so a row's Index equals
		/// its list position, which is the value kept in Program.brIndex.
		/// </summary>
		private void ReadBulkReqList() {
			// Clearing tsMes also removes the countdown text until the next timer tick writes it
			// again.
			dgvReqList.Rows.Clear();
			this.tsMes.Text = "";
			foreach (BulkReq br in Program.brTable.BulkReqList) {
				//旧バージョンからの更新分
				if (br.Kbn == "患者資格有効性") {
					// The old label is renamed only in memory; the change reaches the file with
					// the next Program.brTable.Save.
					br.Kbn = "日レセ患者資格有効性";
				}

				dgvReqList.Rows.Add(new object[] {
					br.ReqDate,
					br.Kbn,
					br.Scope,
					br.Scope2,
					br.Result,
					br.Regist,
					br.UkeNo
				});
			}

			// Applying the filter also clears the selection and resets Program.brIndex.
			this.FilterView();
			// Lets the rebuilt grid paint before a caller continues with further blocking work.
			Application.DoEvents();
		}

		/// <summary>
		/// Example with iInterval 300: the first tick leaves 299 seconds, shown as ceil(299/60) = 5
		/// minutes. Once 30 or fewer remain, seconds are shown. At 300, CheckAllRequest runs and
		/// restarts the countdown.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e) {

			iElapsed++;
			if (iElapsed >= this.iInterval)
				this.CheckAllRequest();
			else {
				int iM;
				if (this.iInterval - iElapsed <= 30)
					this.tsMes.Text = string.Format("依頼結果自動問合せまで {0}秒", (this.iInterval - iElapsed));
				else {
					iM = (int)Math.Ceiling((this.iInterval - iElapsed) / 60.0);
					this.tsMes.Text = string.Format("依頼結果自動問合せまで {0}分", iM.ToString());
				}
			}
		}

		/// <summary>
		/// Does not stop a running timer itself. Every caller either stopped it first or calls
		/// before it has ever started, which keeps ticks from doubling up.
		/// </summary>
		private void InitTimer() {
			this.iElapsed = 0;
			this.tsMes.Text = "";
			// For example, IntervalMin 5 gives 300 seconds; 0 leaves the timer off and the status
			// bar blank.
			this.iInterval = (int)sd.appSettings.IntervalMin * 60;
			if (this.iInterval > 0) {
				this.timer1.Start();
				this.tsMes.Text = string.Format("依頼結果自動問合せまで {0}分", sd.appSettings.IntervalMin.ToString());
			} 
		}

		//リストからリクエストの結果を取得する
		private void CheckAllRequest() {
			try {
				// Stopped for the whole pass, since each query pumps messages and a tick could
				// otherwise start a second pass.
				this.timer1.Stop();
				// A copy is walked, since the rows can be deleted while a query pumps messages.
				foreach (BulkReq br in Program.brTable.BulkReqList.ToArray()) {
					if(br != null && !br.Checked) {
						string ukeNo = br.UkeNo;
						// The result folder named by the reception number marks a finished
						// request. Its presence sets Checked without any network query.
						string resultDir = System.IO.Path.Combine(Application.StartupPath, "result", ukeNo);
						if (!Directory.Exists(resultDir)) {
							// GetResult saves the table and rebuilds the grid after each
							// successful query.
							GetResult(br);
						}
						else {
							br.Checked = true;
						}
					}
				}

				// Runs even when nothing changed, so the filter is reapplied and the countdown
				// starts over.
				this.ReadBulkReqList();
				this.InitTimer();
			}
			catch(Exception ex) {
				ErrorLog.Write(ex.Message);
			}
		}

		//結果表示
		private void button1_Click(object sender, EventArgs e) {
			// The selection check comes first because GetCurrentBR works from Program.brIndex,
			// which falls back to 0 when no row is selected.
			if (this.dgvReqList.SelectedRows.Count == 0) {
				MessageBox.Show("結果取得対象を選択して下さい");
				return;
			}

			BulkReq br = Program.GetCurrentBR();
			if (br != null) {
				string ukeNo = br.UkeNo;

				string resultDir = System.IO.Path.Combine(Application.StartupPath, "result", ukeNo);
				if (Directory.Exists(resultDir)) {
					//結果表示
					this.ShowMessage("", "取得結果読み込み中．．．");
					this.Cursor = Cursors.WaitCursor;

					// Kbn selects both the form type and its viewmode: 0 for the first variant of
					// each form and 1 for オンライン診療, 訪問看護資格有効性 and WebQKAN資格有効性.
					switch (br.Kbn) {
						case "医療扶助":
							using (FormResult frm = new FormResult()) {
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "訪問診療":
							using (FormResult2 frm = new FormResult2()) {
								frm.viewmode = 0;
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "訪問看護":
							using (FormResult3 frm = new FormResult3()) {
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "オンライン診療":
							using (FormResult2 frm = new FormResult2()) {
								frm.viewmode = 1;
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "日レセ患者資格有効性":
							using (FormYukoList frm = new FormYukoList()) {
								frm.viewmode = 0;
								frm.pKbn = "日レセ患者資格有効性";
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "訪問診療資格有効性":
							using (FormYukoList2 frm = new FormYukoList2()) {
								frm.viewmode = 0;
								frm.pKbn = "訪問診療資格有効性";
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "訪問看護資格有効性":
							using (FormYukoList2 frm = new FormYukoList2()) {
								frm.viewmode = 1;
								frm.pKbn = "訪問看護資格有効性";
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						case "WebQKAN資格有効性":
							using (FormYukoList frm = new FormYukoList()) {
								frm.viewmode = 1;
								frm.pKbn = "WebQKAN資格有効性";
								frm.pUkeNo = ukeNo;
								frm.ShowDialog();
							}
							break;

						default:
							ErrorLog.Write("不明な区分が設定されています");
							break;
					}
					ReadBulkReqList();
					this.ShowMessage("", "");
					this.Cursor = Cursors.Default;
				}
				else {
					// A request that is already Checked but has no result folder gets no query and
					// no display.
					if (!br.Checked) {
						//結果問い合わせ
						this.ShowMessage("", "結果問い合わせ中です．．．");
						this.Cursor = Cursors.WaitCursor;
						using (OnShikaku osk = new OnShikaku()) {
							BulkReq ret = null;

							//医療扶助
							if (br.Kbn == "医療扶助") {
								ret = osk.CreateFujoResultRequest(ukeNo);
							}
							//訪問診療と訪問看護
							else if (br.Kbn == "訪問診療" || br.Kbn == "訪問看護") {
								ret = osk.CreateHomonResultRequest(ukeNo);
							}
							//オンライン診療
							else if (br.Kbn == "オンライン診療") {
								ret = osk.CreateOnsinResultRequest(ukeNo);
							}
							//資格有効性
							else if (br.Kbn == "日レセ患者資格有効性" || br.Kbn == "WebQKAN資格有効性") {
								ret = osk.CreateYukoCheckResultRequest(ukeNo);
							}
							else if (br.Kbn == "訪問診療資格有効性" || br.Kbn == "訪問看護資格有効性") {
								ret = osk.CreateHoumonYukoCheckResultRequest(ukeNo);
							}
							if (ret != null) {
								// Unlike GetResult, only Result is copied here; Checked keeps its
								// earlier value.
								br.Result = ret.Result;
								Program.brTable.Save();
								ReadBulkReqList();

								//完了していたら結果表示する
								if (Directory.Exists(resultDir)) {
									if (br.Kbn == "医療扶助") {
										using (FormResult frm = new FormResult()) {
											frm.pUkeNo = ukeNo;
											frm.ShowDialog();
										}
									}
									else if (br.Kbn == "訪問看護") {
										using (FormResult3 frm = new FormResult3()) {
											frm.pUkeNo = ukeNo;
											frm.ShowDialog();
										}
									}
									else if (br.Kbn.EndsWith("資格有効性")) {
										// Assigning FormYukoList2 to a FormYukoList variable
										// relies on FormYukoList2 converting to FormYukoList. The
										// viewmode chosen here matches the one used at 1138 to
										// 1157.
										using (FormYukoList frm = br.Kbn == "訪問診療資格有効性" || br.Kbn == "訪問看護資格有効性" ? new FormYukoList2() : new FormYukoList()) {
											frm.viewmode = br.Kbn == "WebQKAN資格有効性" || br.Kbn == "訪問看護資格有効性" ? 1 : 0;
											frm.pKbn = br.Kbn;
											frm.pUkeNo = ukeNo;
											frm.ShowDialog();
										}
									}
									else {
										// Reached for 訪問診療 and オンライン診療; only the latter sets
										// viewmode here.
										using (FormResult2 frm = new FormResult2()) {
											if(br.Kbn == "オンライン診療") {
												frm.viewmode = 1;
											}
											frm.pUkeNo = ukeNo;
											frm.ShowDialog();
										}
									}
									ReadBulkReqList();
								}
							}
							else {
								this.Cursor = Cursors.Default;
								ShowMessage("資格一括取得結果取得エラー", "資格一括取得結果取得に失敗しました。詳細はログをご確認ください。");
							}
						}
						this.ShowMessage("", "");
						this.Cursor = Cursors.Default;
					}
				}
			}
		}

		/// <summary>
		/// Called by CheckAllRequest for each unfinished request without a result folder. On
		/// success both Result and Checked are taken from the reply. A null reply or an unknown Kbn
		/// changes nothing and shows no error.
		/// </summary>
		private void GetResult(BulkReq br) {
			if(br != null && !br.Checked) {
				//結果問い合わせ
				this.ShowMessage("", string.Format("受付番号[{0}]の結果問い合わせ中です．．．", br.UkeNo));
				this.Cursor = Cursors.WaitCursor;
				using (OnShikaku osk = new OnShikaku()) {
					BulkReq ret = null;
					switch (br.Kbn) {
						//医療扶助
						case "医療扶助":
							ret = osk.CreateFujoResultRequest(br.UkeNo);
							break;

						case "訪問看護":
						case "訪問診療":
							ret = osk.CreateHomonResultRequest(br.UkeNo);
							break;

						case "オンライン診療":
							ret = osk.CreateOnsinResultRequest(br.UkeNo);
							break;

						case "日レセ患者資格有効性":
						case "WebQKAN資格有効性":
							ret = osk.CreateYukoCheckResultRequest(br.UkeNo);
							break;

						case "訪問看護資格有効性":
						case "訪問診療資格有効性":
							ret = osk.CreateHoumonYukoCheckResultRequest(br.UkeNo);
							break;

						default:
							ErrorLog.Write("不明な区分が設定されています");
							break;
					}
					if (ret != null) {
						br.Result = ret.Result;
						br.Checked = ret.Checked;
						Program.brTable.Save();
						this.ReadBulkReqList();
					}
				}
				this.ShowMessage("", "");
				this.Cursor = Cursors.Default;
			}
		}

		private void バージョンアップの確認VToolStripMenuItem_Click(object sender, EventArgs e) {
			// ネットワーク接続確認
			if (NetworkInterface.GetIsNetworkAvailable()) {
				using (FormUpdate frm = new FormUpdate()) {
					frm.ShowDialog();
				}
			}
			else {
				MessageBox.Show("ネットワークに接続されていません。");
			}
		}

		private void バージョン情報PToolStripMenuItem_Click(object sender, EventArgs e) {
			using (var f = new VerInfoDialog()) {
				f.ShowDialog();
			}
		}

		private void button2_Click(object sender, EventArgs e) {
			// The manual query button does the same full pass as the timer, including the
			// countdown restart.
			this.CheckAllRequest();
		}

		/// <summary>
		/// Queries only the selected request and only while it is not Checked. It dispatches like
		/// GetResult but reports a failed query in the status bar.
		/// </summary>
		private void 結果問合せSToolStripMenuItem_Click(object sender, EventArgs e) {
			BulkReq br = Program.GetCurrentBR();
			if(this.dgvReqList.SelectedRows.Count > 0 && br != null && !br.Checked) {
				//結果問い合わせ
				this.ShowMessage("", string.Format("受付番号[{0}]の結果問い合わせ中です．．．", br.UkeNo));
				this.Cursor = Cursors.WaitCursor;
				using (OnShikaku osk = new OnShikaku()) {
					BulkReq ret = null;
					switch (br.Kbn) {
						//医療扶助
						case "医療扶助":
							ret = osk.CreateFujoResultRequest(br.UkeNo);
							break;

						case "訪問診療":
						case "訪問看護":
							ret = osk.CreateHomonResultRequest(br.UkeNo);
							break;

						case "オンライン診療":
							ret = osk.CreateOnsinResultRequest(br.UkeNo);
							break;

						case "日レセ患者資格有効性":
						case "WebQKAN資格有効性":
							ret = osk.CreateYukoCheckResultRequest(br.UkeNo);
							break;

						case "訪問看護資格有効性":
						case "訪問診療資格有効性":
							ret = osk.CreateHoumonYukoCheckResultRequest(br.UkeNo);
							break;

						default:
							ErrorLog.Write("不明な区分が設定されています");
							break;
					}
					if (ret != null) {
						br.Result = ret.Result;
						br.Checked = ret.Checked;
						Program.brTable.Save();
						this.ReadBulkReqList();
					}
					else {
						this.Cursor = Cursors.Default;
						ShowMessage("資格一括取得結果取得エラー", "資格一括取得結果取得に失敗しました。詳細はログをご確認ください。");
					}
				}
				this.ShowMessage("", "");
				this.Cursor = Cursors.Default;
			}
		}

		private void 結果表示VToolStripMenuItem_Click(object sender, EventArgs e) {
			// button1_Click does not read its arguments, so null is passed for both.
			this.button1_Click(null, null);
		}

		/// <summary>
		/// After confirmation, Program.DeleteReq is called and the grid is rebuilt whether or not
		/// it succeeded, so the grid always reflects the list.
		/// </summary>
		private void 削除DToolStripMenuItem_Click(object sender, EventArgs e) {
			if(this.dgvReqList.SelectedRows.Count > 0 &&
				Program.GetCurrentBR() != null) {
				if(MessageBox.Show("選択したリクエスト結果をリストから削除してよろしいですか？", "リクエスト削除", MessageBoxButtons.YesNo) == DialogResult.Yes) {
					var bDeleted = Program.DeleteReq();
					this.ReadBulkReqList();
					if (bDeleted){
						MessageBox.Show("完了しました", "リクエスト削除");
					}
					else {
						MessageBox.Show("リクエストの削除に失敗しました", "リクエスト削除");
					}
				}
			}
		}

		private void 日レセ登録済みをすべて削除AToolStripMenuItem_Click(object sender, EventArgs e) {
			if (MessageBox.Show("日レセまたはWebQKANに登録済みのリクエスト結果をリストから削除してよろしいですか？" + Environment.NewLine + "※非表示中のリクエストも含まれます", "リクエスト削除", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
				// Works on the whole list, including rows hidden by the current filter.
				var bDeleted = Program.DeleteRegisteredReqAll();
				this.ReadBulkReqList();
				if (bDeleted) {
					MessageBox.Show("完了しました", "リクエスト削除");
				}
				else {
					MessageBox.Show("リクエストの削除に失敗しました", "リクエスト削除");
				}
			}
		}

		private void 結果取得済みリクエストをすべて削除RToolStripMenuItem_Click(object sender, EventArgs e) {
			if (MessageBox.Show("結果取得済みおよびエラーが返却されたリクエスト結果をリストから削除してよろしいですか？" + Environment.NewLine + "※非表示中のリクエストも含まれます", "リクエスト削除", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
				var bDeleted = Program.DeleteFetchedReqAll();
				this.ReadBulkReqList();
				if (bDeleted) {
					MessageBox.Show("完了しました", "リクエスト削除");
				}
				else {
					MessageBox.Show("リクエストの削除に失敗しました", "リクエスト削除");
				}
			}
		}

		/// <summary>
		/// Runs when the menu opens and when it closes. With no selection, the item states are left
		/// as they were; the designer starts both disabled. The query item is enabled only while
		/// the selected request has no result folder.
		/// </summary>
		private void contextMenuStrip2_VisibleChanged(object sender, EventArgs e) {
			if(this.dgvReqList.SelectedRows.Count > 0) {
				this.contextMenuStrip2.Items[0].Enabled = false;
				this.contextMenuStrip2.Items[1].Enabled = true;
				BulkReq br = Program.GetCurrentBR();
				if (br != null) {
					if (!Directory.Exists(Path.Combine(Application.StartupPath, "result", br.UkeNo))) {
						this.contextMenuStrip2.Items[0].Enabled = true;
					}
				}
			}
		}

		private void dgvReqList_SelectionChanged(object sender, EventArgs e) {
			if(this.dgvReqList.SelectedRows.Count > 0) {
				// Hidden rows stay in the grid, so the row Index still matches the list position
				// under any filter. With no selection, 0 is stored, which also names the first
				// list entry; the menu and button handlers therefore check SelectedRows first.
				Program.brIndex = this.dgvReqList.SelectedRows[0].Index;
			}
			else {
				Program.brIndex = 0;
			}
		}

		/// <summary>
		/// Re-reads the selection on every mouse press, so brIndex is current before the context
		/// menu opens.
		/// </summary>
		private void dgvReqList_MouseDown(object sender, MouseEventArgs e) {
			if (this.dgvReqList.SelectedRows.Count > 0) {
				Program.brIndex = this.dgvReqList.SelectedRows[0].Index;
			}
			else {
				Program.brIndex = 0;
			}
		}

		/// <summary>
		/// Compares each row's Kbn column (index 1) with the selected filter text through
		/// StrUty.IsSame. An empty grid returns at once and leaves brIndex as it was.
		/// </summary>
		private void FilterView() {
			//フィルタ
			if (this.dgvReqList.RowCount > 0) {
				for (int i = 0; i < this.dgvReqList.RowCount; i++) {
					if(this.cbFilter.SelectedIndex == 0 || StrUty.IsSame(this.dgvReqList[1,i].Value, this.cbFilter.SelectedItem)) {
						this.dgvReqList.Rows[i].Visible = true;
					}
					else {
						this.dgvReqList.Rows[i].Visible = false;
					}
				}
				// A hidden row may have been selected, so the selection is dropped and brIndex goes
				// back to 0.
				dgvReqList.ClearSelection();
				Program.brIndex = 0;
			}
		}

		private void マニュアルHToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				string mnl = Path.Combine(Application.StartupPath, "ikkatutool_manual.pdf");
				if (File.Exists(mnl)) {
					// Passing a file path to Process.Start opens it with the application
					// associated with .pdf; a missing association throws and is logged.
					System.Diagnostics.Process.Start(mnl);
				}
				else {
					MessageBox.Show("マニュアルファイルが見つかりません");
				}
			}
			catch(Exception ex) {
				ErrorLog.Write("PDFに関連づけられたアプリケーションがありません。マニュアルの表示に失敗しました", ex);
			}
		}

		//--- 共有フォルダーへの接続 ---
		private bool ConnectToSharedFolder(string shareName, string userName, string password) {
			//--- ネットワークリソースの作成
			NETRESOURCE nr = new NETRESOURCE();
			// dwType 1 is the Win32 disk resource type. A null lpLocalName connects the share
			// without mapping a drive letter.
			nr.dwScope = 0;
			nr.dwType = 1;
			nr.dwDisplayType = 0;
			nr.dwUsage = 0;
			nr.lpLocalName = null;
			nr.lpRemoteName = shareName;
			nr.lpProvider = null;

			//--- 共有フォルダーを切断する
			WNetCancelConnection2(shareName, 0, true);

			//--- 接続の試行
			int return_value = WNetAddConnection2(ref nr, password, userName, 0);

			//--- 共有フォルダーにアクセスできるか確認。
			bool ret = (return_value == 0 && Directory.Exists(shareName));

			return ret;
		}

		//--- ネットワーク接続の作成 ---
		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetAddConnection2(
			ref NETRESOURCE lpNetResource, //--- ネットワークリソース構造体
			string lpPassword, //--- パスワード
			string lpUsername, //--- ユーザー名
			Int32 dwFlags); //--- オプション指定(ユーザー名とパスワードを永続的に使用 : CONNECT_UPDATE_PROFILE)

		//--- ネットワーク接続の解除 ---
		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetCancelConnection2(
			string lpName, //--- ネットワークパス文字列
			int dwFlags, //--- オプション指定(ユーザーに未保存のデータがあっても強制的に接続解除)
			bool fForce);

		//--- ネットワーク接続に用いられるネットワークフォルダーを格納するための構造体 ---
		internal struct NETRESOURCE {
			/// <summary>
			/// The field order mirrors the Win32 NETRESOURCE layout and must not change.
			/// ConnectToSharedFolder never sets lpComment, so it stays null.
			/// </summary>
			public int dwScope;
			public int dwType;
			public int dwDisplayType;
			public int dwUsage;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpLocalName;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpRemoteName;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpComment;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpProvider;
		}

		/// <summary>
		/// Reachable only while button4 is visible, which follows appSettings.UseEmg.
		/// </summary>
		private void button4_Click(object sender, EventArgs e) {
			using(var frm = new frmEmg()) {
				frm.ShowDialog();
			}
		}
	}
}
