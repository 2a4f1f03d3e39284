/*
 * Holds one error found in script text: the line and column where it was found and its message,
 * each a plain read-write property with no checks.
 */
namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// 错误条目。
    /// </summary>
    public class ErrorItem
    {
        int line;
        int col;
        string msg;

        /// <summary>
        /// 错误信息所在的行号。
        /// </summary>
        public int Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }
        /// <summary>
        /// 错误信息所在的列号。
        /// </summary>
        public int Column
        {
            get
            {
                return col;
            }
            set
            {
                col = value;
            }
        }
        /// <summary>
        /// 错误信息。
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return msg;
            }
            set
            {
                msg = value;
            }
        }

        public override string ToString()
        {
            return "行 " + line + "列 " + col + ": " + msg;
        }

    }
}
