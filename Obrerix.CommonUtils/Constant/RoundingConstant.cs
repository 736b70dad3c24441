namespace Obrerix.CommonUtils.Constant
{
    /// <summary>
    /// This Class is used maintaining Rounding constant
    /// </summary>
    /// 
    public class RoundingConstant
    {
        public RoundingConstant() { }
        /// <summary>
        /// NoRound is 0, so an unset eRoundType field reads as NoRound.
        /// </summary>
        public enum eRoundType
        {
            NoRound = 0,
            Round54 = 1,
            RoundUp = 2,
            RoundDown = 3,
        }
    }
}
