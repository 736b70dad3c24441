/*
 * Shared helper obtained through a lazily created shared instance that offers two unrelated
 * utilities: scaling an image down to fit a target width and a height cap, and trimming the last
 * character of a string. Callers get the object from GetInstance and then call either method.
 * Neither method reads or writes instance state.
 */
using System;
using System.Collections.Generic;

namespace Obrerix.CommonUtils
{
    class CmnAuthControlLogic
    {
        #region シングルトン
        /// <summary>
        /// オブジェクトインスタンス
        /// </summary>
        private static volatile CmnAuthControlLogic objInstance = null;

        /// <summary>
        /// オブジェクトロックインスタンス
        /// </summary>
        private static readonly object objLock = new object();

        public CmnAuthControlLogic()
        {

        }

        /// <summary>
        /// オブジェクトインスタンスの生成
        /// </summary>
        /// <returns>オブジェクトインスタンス</returns>
        public static CmnAuthControlLogic GetInstance()
        {
            // Creation happens under the lock, so concurrent first calls share one object. Later
            // calls still take the lock and return the stored instance.
            lock (objLock)
            {
                if (objInstance == null)
                {
                    objInstance = new CmnAuthControlLogic();
                }
            }
            return objInstance;
        }
        #endregion

        /// <summary>
        /// 異形幅リサイズ処理
        /// </summary>
        /// <param name="strOriginalFile">元画像ファイルのパス</param>
        /// <param name="objImgToLoad">元画像</param>
        /// <param name="intNewWidth">リサイズ後の幅</param>
        /// <param name="intMaxHeight">最大の高さ</param>
        /// <param name="blnOnlyResizeIfWider">幅が大きい場合のみリサイズする</param>
        /// <returns>リサイズした画像</returns>
        public System.Drawing.Image ResizeImage(string strOriginalFile, System.Drawing.Bitmap objImgToLoad, int intNewWidth, int intMaxHeight, bool blnOnlyResizeIfWider)
        {
            System.Drawing.Image objImgToResize = null; //　リサイズ対象の画像ファイル

            // A file path takes priority over the supplied bitmap. One of the two must be
            // non-null, because the image is used below without a null check.
            if (strOriginalFile != null)
                objImgToResize = System.Drawing.Image.FromFile(strOriginalFile);
            else if (objImgToLoad != null)
                objImgToResize = objImgToLoad;

            objImgToResize.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);  //　180度回転を2回行い、元と同じ方向を再現する。
            objImgToResize.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);

            //　リサイズが必要かどうかを判別
            if (blnOnlyResizeIfWider)
            {
                // When enlarging is not wanted, the target width is clamped to the current width,
                // so a narrow image keeps its size.
                if (objImgToResize.Width <= intNewWidth)
                {
                    intNewWidth = objImgToResize.Width;
                }
            }

            // Height follows the aspect ratio using integer division, and then the height cap
            // wins. For example, 800x600 at width 400 gives height 300; with a cap of 250, width
            // becomes 800*250/600 = 333 and height becomes 250.
            int intNewHeight = objImgToResize.Height * intNewWidth / objImgToResize.Width;

            if (intNewHeight > intMaxHeight)
            {
                intNewWidth = objImgToResize.Width * intMaxHeight / objImgToResize.Height;
                intNewHeight = intMaxHeight;
            }

            System.Drawing.Image objThumbnail = objImgToResize.GetThumbnailImage(intNewWidth, intNewHeight, null, IntPtr.Zero);
            //　メモリリーク対策
            // Only an image loaded from the file is disposed; a supplied bitmap stays the caller's.
            if (strOriginalFile != null)
                objImgToResize.Dispose();

            return objThumbnail;
        }

        /// <summary>
        /// 文字列の最終桁削除
        /// </summary>
        /// <param name="strInput">入力文字列</param>
        /// <returns>最終桁削除済み文字列を返却</returns>
        public string RemoveLastChar(string strInput)
        {
            // Empty input is returned as is, and null input fails at Length. For example, "abc"
            // becomes "ab".
            string strReturn = strInput;
            int intLength = strInput.Length;

            if (intLength > 0)
                strReturn = strInput.Remove(intLength - 1, 1);

            return strReturn;
        }
    }
}
