using System;

namespace TestConvertTableToList
{
    /// <summary>
    /// Property names must equal the payDTTax column names, ignoring case, for ConvertEntity to
    /// fill them.
    /// </summary>
    public class Tax
    {
        /// <summary>
        /// PromID
        /// </summary>
        public int PromID { get; set; }

        /// <summary>
        /// PromTaxNumber
        /// </summary>
        public int PromTaxNumber { get; set; }

        /// <summary>
        /// PromTaxName
        /// </summary>
        public string PromTaxName { get; set; }

        /// <summary>
        /// PromTaxType
        /// </summary>
        public int PromTaxType { get; set; }

        /// <summary>
        /// PromAccountCode
        /// </summary>
        public string PromAccountCode { get; set; }

        /// <summary>
        /// PromPercent
        /// </summary>
        public decimal PromPercent { get; set; }

        /// <summary>
        /// PromStartAmount
        /// </summary>
        public decimal PromStartAmount { get; set; }

        /// <summary>
        /// PromThreshold1
        /// </summary>
        public decimal PromThreshold1 { get; set; }

        /// <summary>
        /// PromOptions1
        /// </summary>
        public string PromOptions1 { get; set; }

        /// <summary>
        /// PromThreshold2
        /// </summary>
        public decimal PromThreshold2 { get; set; }

        /// <summary>
        /// PromOptions2
        /// </summary>
        public string PromOptions2 { get; set; }

        /// <summary>
        /// PromRepeatStart
        /// </summary>
        public int PromRepeatStart { get; set; }

        /// <summary>
        /// PromRepeatEnd
        /// </summary>
        public int PromRepeatEnd { get; set; }

        /// <summary>
        /// PromBPFields
        /// </summary>
        public string PromBPFields { get; set; }

        /// <summary>
        /// PromStatus
        /// </summary>
        public bool PromStatus { get; set; }

        /// <summary>
        /// PromUpUser
        /// </summary>
        public int PromUpUser { get; set; }

        /// <summary>
        /// PromUpDT
        /// </summary>
        public DateTime PromUpDT { get; set; }

        /// <summary>
        /// PromCalc_No
        /// </summary>
        public int PromCalc_No { get; set; }
    }
}
