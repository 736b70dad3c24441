/*
 * Nests one enum naming five tax kinds, numbered 0 to 4, with TaxNone as zero.
 */
namespace Obrerix.CommonUtils.Constant
{
    public class TaxConstant
    {
        public TaxConstant() { }
        public enum eTaxType
        {
            TaxNone = 0,
            TaxAddNo = 1,
            TaxVAT = 2,
            TaxInclusive = 3,
            TaxBreakPoint = 4,            
        }
    }
}
