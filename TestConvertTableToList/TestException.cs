/*
 * Converting text that is not a number throws an exception, and the handler prints its message,
 * inner exception and stack trace.
 */
using System;

namespace TestConvertTableToList
{
    public class TestException
    {
        #region 程式

        public static void Method()
        {
            try
            {
                Console.WriteLine(Convert.ToInt32("ffafa"));
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                Console.WriteLine(exp.InnerException);
                Console.WriteLine(exp.StackTrace);
            }
        }

        #endregion
    }
}
