/*
 * Supplies a table named DataTable1 whose twelve string columns are named DataColumn1 to
 * DataColumn12, numbered from 1, while the display columns they match run from 0 to 11.
 */
using System.Data;

namespace BulkConfirm
{
	/// <summary>
	/// 印刷用の結果リスト（FormYukoListの表示列0～11）
	/// </summary>
	public class DataSet1 : DataSet
	{
		public class DataTable1DataTable : DataTable
		{
			public DataTable1DataTable() : base("DataTable1")
			{
				for (int i = 1; i <= 12; i++)
					Columns.Add("DataColumn" + i, typeof(string));
			}
		}
	}
}
