using System;
using Obrerix.CommonUtils.Constant;

namespace Obrerix.CommonUtils
{
    /// <summary>
    /// Data Format: Devimal, Float, Double
    /// Round Format: Round off 5/4
    /// </summary>
    public class Rounding
    {
        /// <summary>
        /// Ret amount rounding by round
        /// </summary>
        /// <param name="decAmount"></param>
        /// <param name="intRound"></param>
        /// <param name="eRndType"></param>
        /// <returns></returns>
        public static Decimal RoundAmountbyRound(decimal decAmount, Int32 intDecPoint, Int32 intRound, RoundingConstant.eRoundType eRndType)
        {

            //standardise decimal point
            intDecPoint = Math.Abs(intDecPoint);
            // Negative amounts round by their magnitude; the sign is put back on the result.
            int intSign = decAmount < 0 ? -1 : 1;
            decAmount = Math.Abs(decAmount);
            // Scale factor that turns the amount into whole units of the last kept decimal place,
            // e.g. 2 places gives 100.
            Decimal decMulVal = new decimal(1);
            decMulVal = (decimal)Math.Pow(10, intDecPoint);
            Decimal ret = new decimal(0);
            // The amount is first rounded half away from zero to the given places, then scaled,
            // e.g. 12.345 at 2 places becomes 1235.
            ret = Math.Round(decAmount, intDecPoint, MidpointRounding.AwayFromZero);
            ret *= decMulVal;
            Decimal decDec = new decimal(0);
           
            // Remainder against the rounding unit, e.g. 1235 with unit 5 gives 0 and 1233 gives 3.
            // With a unit of zero or less the remainder stays zero.
            if (intRound > 0) decDec = ret % intRound;
            decAmount *= decMulVal;

            // Fraction of a unit left over, e.g. 3/5 = 0.6; an exact multiple returns the
            // pre-rounded amount unchanged, except for NoRound, which always truncates.
            double db = (double)decDec / intRound;
            if (db == 0d && eRndType != RoundingConstant.eRoundType.NoRound) return ret / decMulVal * intSign;
            
            switch (eRndType)
            {
                case RoundingConstant.eRoundType.NoRound:
                    // Truncates the raw scaled amount, not the pre-rounded one, so 12.349 at 2
                    // places gives 12.34.
                    ret = Math.Truncate(decAmount);
                    break;
                case RoundingConstant.eRoundType.Round54:
                    if (db >= 0.5d)
                    {
                        // 0.6 of a unit rounds up: 1233 with unit 5 becomes 1235.
                        ret = ret - decDec + intRound;
                    }
                    else if (db < 0.5d)
                    {
                        ret -= decDec;
                    }
                    break;
                case RoundingConstant.eRoundType.RoundUp:
                    ret = ret - decDec + intRound;
                    break;
                case RoundingConstant.eRoundType.RoundDown:
                    ret -= decDec;
                    break;
            }

            return ret / decMulVal * intSign;
        }
       
        
        /// <summary>
        /// Rounding amount base on decimal point.
        /// </summary>
        /// <param name="decAmount"></param>
        /// <param name="nDecPoint"></param>
        /// <returns></returns>
        public static Decimal RoundAmountbyDecimal(decimal decAmount, Int32 intDecPoint, RoundingConstant.eRoundType RndType)
        {
            decimal dbAmount = new decimal(0);
            decimal decMulVal = new decimal(0);
            decimal decTemp = 0;
            int intSign = 1;
            // change negative into positive
            if (decAmount < 0)
            {
                intSign *= -1;
                decAmount *= -1;
            }
            
            // Math.Pow works in double, so the factor passes through floating point before
            // becoming decimal.
            decMulVal = (decimal)Math.Pow(10, intDecPoint);
            //discard 10 cents
            dbAmount = decAmount * decMulVal;
            switch (RndType)
            {
                case RoundingConstant.eRoundType.NoRound:
                    dbAmount = decimal.Truncate(dbAmount) / decMulVal;
                    break;
                case RoundingConstant.eRoundType.Round54:
                    // Uses the unsigned amount; the sign is put back when the result is returned.
                    dbAmount = RoundDecimal(decAmount, intDecPoint);
                    break;
                case RoundingConstant.eRoundType.RoundUp:
                    // Ceiling takes any fraction up to the next unit, so 1.231 and 1.207 at 2 places
                    // become 1.24 and 1.21.
                    decTemp = Math.Ceiling(dbAmount);
                    dbAmount = decTemp / decMulVal;
                    break;
                case RoundingConstant.eRoundType.RoundDown:
                    decTemp = decimal.Truncate(dbAmount);
                    dbAmount = decTemp / decMulVal;
                    break;
            }

            // Restores the sign taken off earlier, so negative amounts round by their magnitude.
            return dbAmount * intSign;
        }

        /// <summary>
        /// Revised to support -ve value rounding incorrectly. Round and trucncate is same as "copy paste" function on Microsoft Access. 
        /// </summary>
        /// <param name="decValue"></param>
        /// <param name="decPoint"></param>
        /// <returns></returns>
        public static decimal RoundDecimal(decimal decValue , int decPoint)
        {
            decimal dbAmount = decValue * (decimal) Math.Pow(10,decPoint);
            // Adds half and floors, so 2.5 gives 3; -2.5 gives -2 because the floor is taken
            // before the sign is applied.
            dbAmount = Math.Sign(dbAmount) * Math.Abs(Math.Floor(dbAmount + 0.5m));
            return dbAmount / (decimal)Math.Pow(10,decPoint);
        }
    }
}
