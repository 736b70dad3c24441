using System;
using Obrerix.CommonUtils.Constant;

namespace Obrerix.CommonUtils
{
    /// <summary>
    /// This class provide functions for us to do Tax calculation.<br></br>
    /// </summary>
    public class Tax
    {
        /// <summary>
        /// added into the item on the percentage of the original price.
        /// e.g.item price = $100.00, tax =6%, tax amount = $6
        /// </summary>
        /// <param name="decAmount"></param>
        /// <param name="decPercentage"></param>
        /// <returns></returns>
        public static decimal ApplyTax(decimal decAmount, int intQuantity, decimal decPercentage, TaxConstant.eTaxType TaxType)
        {
            decimal decTax = 0;
            switch (TaxType)
            {
                case TaxConstant.eTaxType.TaxAddNo: 
                    // Tax is added on top of the price: 100 at 6% gives 6.
                    decTax = ((decAmount * decPercentage) / 100);
                    break;
                case TaxConstant.eTaxType.TaxVAT: 
                    // Tax is already inside the price and is extracted from it: 106 at 6% gives
                    // 106*6/106 = 6.
                    decTax = (decAmount * decPercentage) / (100 + decPercentage);
                    break;
                case TaxConstant.eTaxType.TaxInclusive: 
                    decTax = (decAmount * decPercentage) / (100 + decPercentage);
                    break;
                case TaxConstant.eTaxType.TaxBreakPoint:
                    // No tax is computed here, so this scheme always returns zero.
                    break;
            }
            // Rounding to four places happens per unit before multiplying, so quantity 3 of
            // 0.33333 gives 0.9999, not 1.0.
            decTax = Math.Round(decTax, 4);
            return decTax * intQuantity;
        }
    }
}
