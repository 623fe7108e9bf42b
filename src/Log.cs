/*
 * Error and trace logging both go through LogFile.Write, which appends one tab-separated line per
 * call to a file per kind and per day in the log folder beside the executable. WriteTrace is meant
 * for a using block: it writes start and end trace lines around an operation when the ChkTrace
 * setting is on. ColWidth copies grid column widths to and from int arrays for settings.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BulkConfirm
{
	/// <summary>
	/// 実行ファイルのフォルダのlogに日付ごとのファイルで書き出す
	/// </summary>
	static class ErrorLog
	{
		public static void Write(string betten, Exception ex = null, string id = "", string method = "")
		{
			LogFile.Write("Error", betten, ex, id, method);
		}
	}

	static class TraceLog
	{
		public static void Write(string betten, Exception ex = null, string id = "", string method = "")
		{
			LogFile.Write("Trace", betten, ex, id, method);
		}
	}

	/// <summary>
	/// 処理の開始と終了をトレースログに残す（ChkTraceがオンのとき）
	/// </summary>
	class WriteTrace : IDisposable
	{
		private string betten;
		private string method;
		/// <summary>
		/// Read once in the constructor, so the end line is written only if the start line was,
		/// even if the setting changes in between.
		/// </summary>
		private bool bWrite;

		public WriteTrace(string betten, string method)
		{
			this.betten = betten;
			this.method = method;
			this.bWrite = new SetDoc().appSettings.ChkTrace;
			if (this.bWrite)
				TraceLog.Write(betten + " 開始", null, "", method);
		}

		public void Dispose()
		{
			if (this.bWrite)
				TraceLog.Write(betten + " 終了", null, "", method);
			// Cleared so that a second Dispose writes no second end line.
			this.bWrite = false;
		}
	}

	static class LogFile
	{
		/// <summary>
		/// A shared lock serializes appends from several threads of this process.
		/// </summary>
		private static readonly object lockObj = new object();

		public static void Write(string kind, string betten, Exception ex, string id, string method)
		{
			try
			{
				lock (lockObj)
				{
					string dir = Path.Combine(Application.StartupPath, "log");
					// CreateDirectory does nothing when the folder already exists.
					Directory.CreateDirectory(dir);
					string file = Path.Combine(dir, string.Format("{0}_{1:yyyyMMdd}.log", kind, DateTime.Now));
					var sb = new StringBuilder();
					sb.AppendFormat("{0:yyyy/MM/dd HH:mm:ss}\t{1}\t{2}\t{3}", DateTime.Now, method, id, betten);
					if (ex != null)
						sb.Append("\t" + ex.ToString().Replace(Environment.NewLine, " "));
					File.AppendAllText(file, sb.ToString() + Environment.NewLine, Encoding.UTF8);
				}
			}
			catch
			{
				// ログが書けなくても処理は止めない
			}
		}
	}

	/// <summary>
	/// DataGridViewの列幅を設定値と相互に変換する
	/// </summary>
	static class ColWidth
	{
		public static void SetWidth(DataGridView dgv, int[] widths)
		{
			if (widths == null)
				return;
			// The loop stops at the shorter of the two, and zero or negative entries leave a
			// column as it is: widths {120, 0, 80} on a two-column grid set column 0 to 120, leave
			// column 1 and ignore 80.
			for (int i = 0; i < widths.Length && i < dgv.Columns.Count; i++)
			{
				if (widths[i] > 0)
					dgv.Columns[i].Width = widths[i];
			}
		}

		public static int[] GetWidth(DataGridView dgv)
		{
			// GetWidth returns one entry per column in order, so the array can be passed back to
			// SetWidth unchanged.
			int[] widths = new int[dgv.Columns.Count];
			for (int i = 0; i < widths.Length; i++)
				widths[i] = dgv.Columns[i].Width;
			return widths;
		}
	}
}
