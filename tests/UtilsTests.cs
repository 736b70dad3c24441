/*
 * Covers the utility libraries with direct calls. These include DataTable-to-list conversion in
 * two namespaces, a console exception printer, the XML, connection-string, app-settings and
 * registry lookups in Common, and tax, rounding and option-bit arithmetic. Each test builds its
 * own input, such as a DataTable, a temp XML file or a registry key, and compares exact outputs,
 * so the numeric cases serve as worked examples of each rule. Failures are checked by matching the
 * thrown message against MessageElement constants.
 */
using System;
using System.Data;
using System.IO;
using FrmTestSourceCode;
using Microsoft.Win32;
using Obrerix.BaseUtils;
using Obrerix.CommonUtils;
using Obrerix.CommonUtils.Constant;
using TestConvertTableToList;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Its properties Id and Name match the table columns ID and NAME only when case is ignored.
    /// </summary>
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ProgramTests
    {
        /// <summary>
        /// The Extra column has no matching property, so conversion must skip unmatched columns.
        /// </summary>
        private static DataTable Table()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("NAME", typeof(string));
            table.Columns.Add("Extra", typeof(string));
            table.Rows.Add(1, "one", "x");
            table.Rows.Add(2, "two", "y");
            return table;
        }

        [Fact]
        public void ConvertEntity_FrmTestSourceCode_FillsPropertiesByColumnNameIgnoringCase()
        {
            // This extension on object takes the table as its argument and turns each row into one
            // Item, ignoring Extra.
            var list = new object().ConvertEntity<Item>(Table());
            Assert.Equal(2, list.Count);
            Assert.Equal(2, list[1].Id);
            Assert.Equal("two", list[1].Name);
        }

        [Fact]
        public void ConvertEntity_TestConvertTableToList_FillsPropertiesByColumnNameIgnoringCase_AndRefusesDBNull()
        {
            DataTable table = new DataTable();
            table.Columns.Add("PROMID", typeof(int));
            table.Columns.Add("promtaxname", typeof(string));
            table.Rows.Add(7, "VAT");
            // Columns PROMID and promtaxname fill PromID and PromTaxName regardless of case.
            var list = table.ConvertEntity<TestConvertTableToList.Tax>();
            Assert.Equal(7, list[0].PromID);
            Assert.Equal("VAT", list[0].PromTaxName);
            table.Rows[0]["PROMID"] = DBNull.Value;
            // A DBNull cell makes the conversion throw ArgumentException rather than leave the
            // default value.
            Assert.Throws<ArgumentException>(() => table.ConvertEntity<TestConvertTableToList.Tax>());
        }

        [Fact]
        public void TestException_TestConvertTableToList_PrintsMessageInnerErrorAndStackTrace()
        {
            // Console output is redirected to capture what TestException.Method prints, and it is
            // restored in finally even if the method throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try { TestException.Method(); }
            finally { Console.SetOut(console); }
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // The expected first line is taken from an actual Convert.ToInt32 call on the same
            // text, so it matches the runtime's wording. The second line is blank.
            Assert.Equal(Assert.Throws<FormatException>(() => Convert.ToInt32("ffafa")).Message, lines[0]);
            Assert.Equal("", lines[1]);
            Assert.Contains("at TestConvertTableToList.TestException.Method", output.ToString());
        }
    }

    public class CommonTests
    {
        private static string Xml(string text)
        {
            // Each call writes a uniquely named temp file, so tests never share or overwrite each
            // other's XML.
            string path = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void GetXMLParam_OneLevel_AndItsErrors()
        {
            string path = Xml("<Root><A>1</A></Root>");
            Common common = new Common();
            Assert.Equal("1", common.GetXMLParam(path, "A"));
            // A missing element and a missing file each throw a plain Exception whose message is
            // the matching MessageElement constant.
            Assert.Equal(MessageElement.strInvalidNodeName, Assert.Throws<Exception>(() => common.GetXMLParam(path, "B")).Message);
            Assert.Equal(MessageElement.strInvalidXMLPath, Assert.Throws<Exception>(() => common.GetXMLParam(path + ".none", "A")).Message);
        }

        [Fact]
        public void GetXMLParam_TwoLevels_WithTheRootAsParent_AndItsErrors()
        {
            string path = Xml("<Root><Sys><ConnStr>x</ConnStr></Sys><Other>y</Other></Root>");
            Common common = new Common();
            Assert.Equal("x", common.GetXMLParam(path, "Sys", "ConnStr"));
            // Naming Root as the parent reads a direct child of the document element.
            Assert.Equal("y", common.GetXMLParam(path, "Root", "Other"));
            Assert.Equal(MessageElement.strInvalidParentTag, Assert.Throws<Exception>(() => common.GetXMLParam(path, "None", "ConnStr")).Message);
            Assert.Equal(MessageElement.strInvalidChildTag, Assert.Throws<Exception>(() => common.GetXMLParam(path, "Sys", "None")).Message);
        }

        [Fact]
        public void GetConnString_PlainDecryptedAndFromAnotherNode()
        {
            // "sa" and "Pg#2026" encrypted with RijndaelCrypto's key and IV.
            string path = Xml("<Root><Sys><ConnStr>Data Source=db;User ID=SeMupfsxaorwjWVasBxQ2g==;Password=qQm97JuMeoGEIHiUuz+baf==</ConnStr>"
                + "<ConnStr2>Data Source=other;User ID=u;Password=p</ConnStr2></Sys></Root>");
            Common common = new Common();
            // Without the decrypt flag, the text is returned exactly as stored. With it, the User
            // ID and Password values are decrypted and the string is rebuilt with lower-case keys
            // and a trailing semicolon.
            Assert.Equal("Data Source=db;User ID=SeMupfsxaorwjWVasBxQ2g==;Password=qQm97JuMeoGEIHiUuz+baf==", common.GetConnString(path, "Sys"));
            Assert.Equal("Data Source=db;user id=sa;password=Pg#2026;", common.GetConnString(path, "Sys", true));
            // The last argument names a different child node to take the string from.
            Assert.Equal("Data Source=other;User ID=u;Password=p", common.GetConnString(path, "Sys", false, "ConnStr2"));
            path = Xml("<Root><Sys><ConnStr>Data Source=db; User ID=SeMupfsxaorwjWVasBxQ2g==; Password=qQm97JuMeoGEIHiUuz+baf==</ConnStr></Sys></Root>");
            // Spaces after the semicolons do not stop the keys from being recognised.
            Assert.Equal("Data Source=db;user id=sa;password=Pg#2026;", common.GetConnString(path, "Sys", true));
        }

        [Fact]
        public void GetXMLConfigPath_JoinsAppSettings_OrNamesTheMissingKey()
        {
            Common common = new Common();
            // The result for the TestXML key comes from this project's app settings.
            Assert.Equal("/etc/backend/test.xml", common.GetXMLConfigPath(BaseEnum.eAppsType.WinFormApplication, "TestXML"));
            // A missing key throws NullReferenceException whose message names the key in place of
            // [AppKey], with different wording for web and WinForm applications.
            Assert.Equal(MessageElement.strInvalidKeyWeb.Replace("[AppKey]", "NoKey"),
                Assert.Throws<NullReferenceException>(() => common.GetXMLConfigPath(BaseEnum.eAppsType.WebApplication, "NoKey")).Message);
            Assert.Equal(MessageElement.strInvalidKeyWin.Replace("[AppKey]", "NoKey"),
                Assert.Throws<NullReferenceException>(() => common.GetXMLConfigPath(BaseEnum.eAppsType.WinFormApplication, "NoKey")).Message);
        }

        [Fact]
        public void GetRegistryItem_ReadsLocalMachineSoftware()
        {
            // The value is written under LocalMachine\Software\BackEndTests, which GetRegistryItem
            // reads by its last part. The using block closes the key before the read.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\BackEndTests"))
            {
                key.SetValue("Server", "db01");
            }
            Common common = new Common();
            Assert.Equal("db01", common.GetRegistryItem("BackEndTests", "Server"));
            // A missing value name throws an Exception carrying strInvalidRegPathKey.
            Assert.Equal(MessageElement.strInvalidRegPathKey, Assert.Throws<Exception>(() => common.GetRegistryItem("BackEndTests", "None")).Message);
        }
    }

    public class MoneyTests
    {
        [Fact]
        public void ApplyTax_ByTaxType()
        {
            // TaxAddNo adds tax on top: 100 × 6% = 6 per unit, times quantity 2, gives 12.
            Assert.Equal(12m, Obrerix.CommonUtils.Tax.ApplyTax(100m, 2, 6m, TaxConstant.eTaxType.TaxAddNo));
            // VAT and Inclusive take the tax already inside the price: 106 − 106 / 1.06 = 6.
            Assert.Equal(6m, Obrerix.CommonUtils.Tax.ApplyTax(106m, 1, 6m, TaxConstant.eTaxType.TaxVAT));
            Assert.Equal(6m, Obrerix.CommonUtils.Tax.ApplyTax(106m, 1, 6m, TaxConstant.eTaxType.TaxInclusive));
            // BreakPoint and None both yield zero here.
            Assert.Equal(0m, Obrerix.CommonUtils.Tax.ApplyTax(106m, 1, 6m, TaxConstant.eTaxType.TaxBreakPoint));
            Assert.Equal(0m, Obrerix.CommonUtils.Tax.ApplyTax(106m, 1, 6m, TaxConstant.eTaxType.TaxNone));
            // Rounded to four places per unit before the quantity.
            Assert.Equal(0.9999m, Obrerix.CommonUtils.Tax.ApplyTax(10m, 3, 3.33333m, TaxConstant.eTaxType.TaxAddNo));
        }

        [Fact]
        public void RoundAmountbyRound_ToTheRoundingUnit()
        {
            // A unit of 5 at two decimals steps amounts by 0.05. Round54 takes 12.33 to the nearer
            // 12.35 and 12.32 to 12.30. RoundUp and RoundDown move to the next or previous step,
            // and an amount already on a step stays unchanged.
            Assert.Equal(12.35m, Rounding.RoundAmountbyRound(12.33m, 2, 5, RoundingConstant.eRoundType.Round54));
            Assert.Equal(12.30m, Rounding.RoundAmountbyRound(12.32m, 2, 5, RoundingConstant.eRoundType.Round54));
            Assert.Equal(12.35m, Rounding.RoundAmountbyRound(12.31m, 2, 5, RoundingConstant.eRoundType.RoundUp));
            Assert.Equal(12.30m, Rounding.RoundAmountbyRound(12.34m, 2, 5, RoundingConstant.eRoundType.RoundDown));
            // NoRound cuts to two places, so 12.339 becomes 12.33, with no snapping to a step.
            Assert.Equal(12.33m, Rounding.RoundAmountbyRound(12.339m, 2, 5, RoundingConstant.eRoundType.NoRound));
            Assert.Equal(12.35m, Rounding.RoundAmountbyRound(12.35m, 2, 5, RoundingConstant.eRoundType.RoundUp));
            // NoRound truncates even where rounding half up lands on a multiple of the unit.
            Assert.Equal(12.34m, Rounding.RoundAmountbyRound(12.349m, 2, 5, RoundingConstant.eRoundType.NoRound));
            // Negative amounts round by their magnitude.
            Assert.Equal(-12.35m, Rounding.RoundAmountbyRound(-12.33m, 2, 5, RoundingConstant.eRoundType.Round54));
            // RoundUp on −12.31 gives −12.35, moving away from zero.
            Assert.Equal(-12.35m, Rounding.RoundAmountbyRound(-12.31m, 2, 5, RoundingConstant.eRoundType.RoundUp));
        }

        [Fact]
        public void RoundAmountbyDecimal_AndRoundDecimal()
        {
            // RoundUp at two decimals pushes any remainder away from zero: 1.231 becomes 1.24,
            // 1.207 becomes 1.21, and an exact 1.23 stays. A large amount rounds the same way.
            Assert.Equal(1.24m, Rounding.RoundAmountbyDecimal(1.231m, 2, RoundingConstant.eRoundType.RoundUp));
            Assert.Equal(1.21m, Rounding.RoundAmountbyDecimal(1.207m, 2, RoundingConstant.eRoundType.RoundUp));
            Assert.Equal(1.23m, Rounding.RoundAmountbyDecimal(1.23m, 2, RoundingConstant.eRoundType.RoundUp));
            Assert.Equal(50000000.13m, Rounding.RoundAmountbyDecimal(50000000.121m, 2, RoundingConstant.eRoundType.RoundUp));
            // RoundDown truncates toward zero, so −1.239 becomes −1.23. Round54 sends a half away
            // from zero, so −1.235 becomes −1.24.
            Assert.Equal(-1.23m, Rounding.RoundAmountbyDecimal(-1.239m, 2, RoundingConstant.eRoundType.RoundDown));
            Assert.Equal(1.23m, Rounding.RoundAmountbyDecimal(1.239m, 2, RoundingConstant.eRoundType.NoRound));
            Assert.Equal(-1.24m, Rounding.RoundAmountbyDecimal(-1.235m, 2, RoundingConstant.eRoundType.Round54));
            // RoundDecimal rounds halves upward: 2.5 gives 3 but −2.5 gives −2, unlike Round54
            // above.
            Assert.Equal(3m, Rounding.RoundDecimal(2.5m, 0));
            Assert.Equal(-2m, Rounding.RoundDecimal(-2.5m, 0));
        }

        [Fact]
        public void OptionBits_CheckAndSet()
        {
            // The string is read as hex digits, bit 1 being the top bit of the first digit. "8" is
            // 1000, so bit 1 is set and bit 2 is not. In "01", bit 8 is the lowest bit of the
            // second digit. "a" is 1010, so bit 3 is set. A bit beyond the digits, or a null
            // string, gives false.
            Assert.True(OptionBits.CheckBit("8", 1));
            Assert.False(OptionBits.CheckBit("8", 2));
            Assert.True(OptionBits.CheckBit("01", 8));
            Assert.True(OptionBits.CheckBit("a", 3));
            Assert.False(OptionBits.CheckBit("8", 5));
            Assert.False(OptionBits.CheckBit(null, 1));
            // SetBit pads with digits as the bit needs. Setting bit 6 on "0" yields "04", clearing
            // bit 1 of "FA" yields "7A", and setting bit 8 on "F0" yields "F1", all in upper case.
            Assert.Equal("04", OptionBits.SetBit("0", 6, true));
            Assert.Equal("7A", OptionBits.SetBit("FA", 1, false));
            Assert.Equal("F1", OptionBits.SetBit("F0", 8, true));
        }
    }
}
