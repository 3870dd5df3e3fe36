/*
 * Holds two integers as a notification payload. The empty constructor leaves both at zero.
 */
namespace SOLTADEX.Communication.Plus.Application.Basic
{
    /// <summary>
    /// 通知对方上线，全局通知对方上线
    /// </summary>
    public class NotifyContract
    {
        public NotifyContract()
        { }

        /// <summary>
        /// Arguments map in order, n1 to Num1 and n2 to Num2.
        /// </summary>
        public NotifyContract(int n1, int n2)
        {
            this.Num1 = n1;
            this.Num2 = n2;
        }

        public int Num1 { get; set; }
        public int Num2 { get; set; }
    }

}
