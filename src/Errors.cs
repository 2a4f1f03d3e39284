/*
 * Collects compiler diagnostics as an ordered list of ErrorItem entries with a running count. The
 * three public delegates are how errors are reported. The constructor points them at the two
 * default handlers, which build an ErrorItem from line, column and message, append it and
 * increment count. ClearErrors cuts the list back to an earlier size, and ToString joins all
 * entries, one per line.
 */
using System.Text;
using System.Collections.Generic;
namespace BRITEZA.IndexCenterCore
{
    public delegate void ErrorCodeProc(int line, int col, TokenType n);
    public delegate void ErrorMsgProc(int line, int col, string msg);
    public class Errors
    {
        /// <summary>
        /// Only the default handlers and ClearErrors keep this in step with errorList. A handler
        /// assigned to SynErr, SemErr or Error from outside bypasses both the count and the list
        /// unless it updates them itself.
        /// </summary>
        public int count = 0;                     // number of errors detected
        public ErrorCodeProc SynErr;              // syntactic errors method
        public ErrorCodeProc SemErr;              // semantic errors method
        public ErrorMsgProc Error;                // semantic errors method
        private List<ErrorItem> errorList;

        public List<ErrorItem> ErrorList
        {
            get { return errorList; }
        }

        /// <summary>
        /// Removes entries from the end until at most num remain, then sets count to num. Example:
        /// with five errors, ClearErrors(2) removes indices 4, 3 and 2 and keeps the first two.
        /// </summary>
        public void ClearErrors(int num)
        {
            int index = errorList.Count - 1;
            while (errorList.Count > num)
            {
                errorList.RemoveAt(index--);
            }
            count = num;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ErrorItem item in errorList)
            {
                sb.AppendLine(item.ToString());
            }
            return sb.ToString();
        }
        public Errors()
        {
            SynErr = DefaultCodeError;
            SemErr = DefaultCodeError;
            Error = DefaultMsgError;
            errorList = new List<ErrorItem>();
        }

        /// <summary>
        /// Builds a message naming the missing token. Keyword types use the enum name, so THEN
        /// gives "THEN关键字", and ASSIGN and EQ share one name. Types with no case, such as BEGIN,
        /// FOR or OUTPUT, leave s empty, so the message is only the prefix.
        /// </summary>
        private void DefaultCodeError(int line, int col, TokenType n)
        {
            ErrorItem item = new ErrorItem();
            item.Line = line;
            item.Column = col;
            string s = "";
            switch (n)
            {
                case TokenType.AND:
                    s = "与号";
                    break;
                case TokenType.ASSIGN:
                    s = "等号";
                    break;
                case TokenType.IF:
                case TokenType.THEN:
                case TokenType.ELSE:
                case TokenType.DO:
                case TokenType.WHILE:
                case TokenType.BREAK:
                case TokenType.CONTINUE:
                case TokenType.END:
                    s = n.ToString() + "关键字";
                    break;
                case TokenType.COMMA:
                    s = "逗号";
                    break;
                case TokenType.DIV:
                    s = "除号";
                    break;
                case TokenType.DOT:
                    s = "点号";
                    break;
                case TokenType.EQ:
                    s = "等号";
                    break;
                case TokenType.FUNNAME:
                    s = "函数名字";
                    break;
                case TokenType.GT:
                    s = "大于号";
                    break;
                case TokenType.GTEQ:
                    s = "大于等于号";
                    break;
                case TokenType.ID:
                    s = "用户标识符";
                    break;
                case TokenType.LIDX:
                    s = "左中括号";
                    break;
                case TokenType.LPAREN:
                    s = "左小括号";
                    break;
                case TokenType.LT:
                    s = "小于号";
                    break;
                case TokenType.LTEQ:
                    s = "小于等于号";
                    break;
                case TokenType.MINUS:
                    s = "减号";
                    break;
                case TokenType.MUL:
                    s = "乘号";
                    break;
                case TokenType.NEQ:
                    s = "不等于号";
                    break;
                case TokenType.NOT:
                    s = "非号";
                    break;
                case TokenType.NUM:
                    s = "数字";
                    break;
                case TokenType.OR:
                    s = "或号";
                    break;
                case TokenType.PLUS:
                    s = "加号";
                    break;
                case TokenType.RIDX:
                    s = "右中括号";
                    break;
                case TokenType.RPAREN:
                    s = "右小括号";
                    break;
                case TokenType.SEMI:
                    s = "分号";
                    break;
                case TokenType.STRING:
                    s = "字符串";
                    break;
            }
            item.ErrorMessage = "缺少 " + s;
            errorList.Add(item);
            count++;
        }

        /// <summary>
        /// Stores an already formatted message unchanged. The lexer's errors.Error calls land here
        /// unless Error has been reassigned.
        /// </summary>
        private void DefaultMsgError(int line, int col, string s)
        {
            ErrorItem item = new ErrorItem();
            item.Line = line;
            item.Column = col;
            item.ErrorMessage = s;
            errorList.Add(item);
            count++;
        }
    }
}
