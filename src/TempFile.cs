/*
 * Holds the path of a file in the temp folder and deletes that file on Dispose, so a using block
 * bounds its lifetime. Any failure while creating it is rethrown as a new Exception carrying only
 * the message.
 */
using System;
using System.IO;

namespace BulkConfirm
{
    /// <summary>
    /// using ()で囲むことで一時ファイルの使用が終わったあと一時ファイルを削除する
    /// </summary>
    public class TempFile : IDisposable
    {
        /// <summary>
        /// Left as "" when the source file is missing; File.Exists("") is false, so Dispose then
        /// deletes nothing.
        /// </summary>
        public string path;
        /// <summary>
        /// 指定されたファイルを一時ファイルにコピーする
        /// </summary>
        /// <param name="sMotoFile"></param>
        public TempFile(string sMotoFile)
        {
            path = "";
            try
            {
                if (File.Exists(sMotoFile))
                {
                    //Tempのフォルダと取得ファイル名でファイルパスを生成する
                    //保存ルールは　[Temp]\取得ファイル名
                    path = Path.Combine(Path.GetTempPath(), Path.GetFileName(sMotoFile));
                    // Two sources with the same file name map to one temp path: the second copy
                    // overwrites the first, and disposing either removes the shared file.
                    File.Copy(sMotoFile, path, true);
                }
            }
            catch (Exception e)
            {
                //エラー発生時は呼び出し元にエラーメッセージをスローする
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// 一時ファイルを作成する
        /// </summary>
        public TempFile()
        {
            path = "";
            try
            {
                // GetTempFileName creates an empty, uniquely named file, which Dispose later
                // removes.
                path = Path.GetTempFileName();
            }
            catch (Exception e)
            {
                //エラー発生時は呼び出し元にエラーメッセージをスローする
                throw new Exception(e.Message);
            }
        }
        public void Dispose()
        {
            if(File.Exists(path))
            {
                //テンポラリファイルを使用後に削除する
                File.Delete(path);
            }
        }
    }

}
