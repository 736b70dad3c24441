/*
 * Reads and writes single flags packed into a string of hex digits, four flags per character.
 * Flags are numbered from 1, left to right, with flag 1 as the highest bit of the first character.
 * CheckBit and SetBit find the character and the position within it, then expand that character
 * into a four-character string of 0s and 1s through BitToArray. SetBit packs the edited pattern
 * back into a hex digit with ArrayToBit. Any exception makes CheckBit return false and SetBit
 * return the options string it holds at that point.
 */
using System;
using System.Text;

namespace Obrerix.CommonUtils
{
    public class OptionBits
    {
        /// <summary>指定した1ビットの値を取得する。</summary>
        /// <param name="options">検査対象の文字列</param>
        /// <param name="bit">検査対象の桁</param>
        /// <returns>指定した1ビットの値の判定</returns>
        public static bool CheckBit(string options, int bit)
        {
            try
            {
                // Flag n sits in character (n-1)/4+1, counted from 1, at position n%4 within it,
                // where 0 means the fourth (lowest) position. For example, flag 6 gives character
                // 2, position 2.
                int bitbyte = 0;
                //対象の文字列のバイト位置
                bitbyte = (bit - 1) / 4 + 1;
                //対象のビット関係行
                int wkbit = bit % 4;
                string bitarray = "0000";
                // Lowercase digits are upper-cased first. Anything other than 0-9 or A-F reads as
                // 0000, so all its flags are false. A position past the end of the string throws
                // inside Substring and is caught as false.
                bitarray = BitToArray(options.Substring(bitbyte - 1, 1).ToUpper());
                if (wkbit == 0)
                {
                    // With options "04" and flag 8, character '4' expands to 0100 and its fourth
                    // position is 0, so the result is false.
                    if (bitarray.Substring(3, 1).Equals("1")) return true;
                    else return false;
                }
                if (bitarray.Substring(wkbit - 1, 1).Equals("1")) return true;
                else return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>指定した1ビットの値を有効／無効にする。</summary>
        /// <param name="options">編集対象文字列</param>
        /// <param name="bit">操作対象ビット</param>
        /// <param name="enable">操作</param>
        /// <returns>編集された文字列</returns>
        public static string SetBit(string options, int bit, bool enable)
        {
            string result = "";
            try
            {
                string value = "0";
                string bitarray = "0000";
                //作業用ビット変数
                int wkbit;
                //ビットの対象位置（バイト単位）
                int bitbyte;
                bitbyte = (bit - 1) / 4 + 1;
                //対象のビット関係行
                wkbit = bit % 4;

                if (enable)
                {
                    value = "1";
                }

                // A string too short to hold the flag is right-padded with '0', so setting a high
                // flag lengthens the value while the new flags before it stay cleared.
                if (options.Length < bitbyte)
                {
                    // For example, SetBit("4", 8, true) pads to "40", turns on the last position
                    // of '0' to give '1', and returns "41".
                    StringBuilder tmpSb = new StringBuilder(options);
                    //データの長さを足りないバイトに合わせる
                    while (tmpSb.Length < bitbyte)
                    {
                        tmpSb.Append("0");
                    }
                    options = tmpSb.ToString();
                }
                //ビットを分解する
                bitarray = BitToArray(options.Substring(bitbyte - 1, 1).ToUpper());
                // Each Replace call covers only the one target position, and one of them matches
                // whichever digit is there. The position therefore ends up as value whether it
                // held 0 or 1. A character outside 0-9 or A-F is rewritten as a valid hex digit.
                StringBuilder tmpSb1 = new StringBuilder(bitarray);
                //今回の編集行
                if (wkbit == 0)
                {
                    tmpSb1.Replace("0", value, 3, 1);
                    tmpSb1.Replace("1", value, 3, 1);
                }
                else
                {
                    tmpSb1.Replace("0", value, wkbit - 1, 1);
                    tmpSb1.Replace("1", value, wkbit - 1, 1);
                }
                //今回編集したレコードを再度ビットに戻す
                string hexDigit = ArrayToBit(tmpSb1.ToString());
                //返す値を生成
                result = options.Substring(0, bitbyte - 1) + hexDigit;
                // Characters after the edited one are copied back unchanged. For example,
                // SetBit("A5", 1, false) expands 'A' to 1010, sets position 1 to 0 to get 0010 =
                // '2', then appends '5' to return "25".
                if (result.Length < options.Length)
                    result += options.Substring(bitbyte, options.Length - bitbyte);
                return result;
            }
            catch (Exception)
            {
                // The options string is returned when anything throws, such as null options. If
                // padding has already run, the padded string is what comes back.
                return options;
            }
        }
        ///  <summary>
        /// ビット情報を16進数にする
        /// </summary>
        /// <param name="result">ビット情報</param>
        /// <returns>16進数</returns>
        private static string ArrayToBit(string result)
        {
            // Input is forced to exactly four characters by cutting the tail or appending '0's, so
            // "1" becomes "1000" and maps to '8'. Any pattern not made only of 0s and 1s yields
            // "0".
            string res = "0";
            if (result.Length > 4)
            {
                result = result.Substring(0, 4);
            }
            else if (result.Length < 4)
            {
                StringBuilder tmpSb = new StringBuilder(result);
                while (tmpSb.Length < 4)
                {
                    tmpSb.Append("0");
                }
                result = tmpSb.ToString();
            }
            switch (result)
            {
                case "0000":
                    res = "0";
                    break;
                case "0001":
                    res = "1";
                    break;
                case "0010":
                    res = "2";
                    break;
                case "0011":
                    res = "3";
                    break;
                case "0100":
                    res = "4";
                    break;
                case "0101":
                    res = "5";
                    break;
                case "0110":
                    res = "6";
                    break;
                case "0111":
                    res = "7";
                    break;
                case "1000":
                    res = "8";
                    break;
                case "1001":
                    res = "9";
                    break;
                case "1010":
                    res = "A";
                    break;
                case "1011":
                    res = "B";
                    break;
                case "1100":
                    res = "C";
                    break;
                case "1101":
                    res = "D";
                    break;
                case "1110":
                    res = "E";
                    break;
                case "1111":
                    res = "F";
                    break;
                default:
                    res = "0";
                    break;
            }
            return res;
        }
        /// <summary>
        /// 16進数からビット情報にする
        /// </summary>
        /// <param name="bit">16進数</param>
        /// <returns>ビット情報</returns>
        private static string BitToArray(string bit)
        {
            // Expects one upper-case hex character; callers upper-case it first. Every other
            // string, including an empty one, falls back to 0000.
            string result = "0000";

            switch (bit)
            {
                case "0":
                    result = "0000";
                    break;
                case "1":
                    result = "0001";
                    break;
                case "2":
                    result = "0010";
                    break;
                case "3":
                    result = "0011";
                    break;
                case "4":
                    result = "0100";
                    break;
                case "5":
                    result = "0101";
                    break;
                case "6":
                    result = "0110";
                    break;
                case "7":
                    result = "0111";
                    break;
                case "8":
                    result = "1000";
                    break;
                case "9":
                    result = "1001";
                    break;
                case "A":
                    result = "1010";
                    break;
                case "B":
                    result = "1011";
                    break;
                case "C":
                    result = "1100";
                    break;
                case "D":
                    result = "1101";
                    break;
                case "E":
                    result = "1110";
                    break;
                case "F":
                    result = "1111";
                    break;
                default:
                    result = "0000";
                    break;
            }
            return result;
        }
    }
}
