/*
 * Reads and writes XmlSerializer files in the executable's folder. Both methods catch every
 * exception, log it, and report failure by returning a new T or false, so callers never see the
 * exception.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BulkConfirm
{
	/// <summary>
	/// 実行ファイルと同じフォルダのXMLファイルに設定や一覧を読み書きする
	/// </summary>
	static class XmlStore
	{
		public static T Load<T>(string sFile) where T : new()
		{
			string path = Path.Combine(Application.StartupPath, sFile);
			try
			{
				if (File.Exists(path))
				{
					using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
					{
						return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
					}
				}
			}
			catch (Exception ex)
			{
				ErrorLog.Write(sFile + " 読込エラー", ex);
			}
			// Reached for a missing file as well as a failed read; the result then has T's default
			// values.
			return new T();
		}

		public static bool Save<T>(string sFile, T data)
		{
			try
			{
				using (var fs = new FileStream(Path.Combine(Application.StartupPath, sFile), FileMode.Create, FileAccess.Write))
				{
					new XmlSerializer(typeof(T)).Serialize(fs, data);
				}
				return true;
			}
			catch (Exception ex)
			{
				ErrorLog.Write(sFile + " 保存エラー", ex);
				return false;
			}
		}
	}
}
