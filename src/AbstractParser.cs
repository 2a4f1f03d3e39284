/*
 * Base class for the parsers: it holds the lexer, the error collection it shares with that lexer,
 * and the compile unit that receives declared parameters. It gives subclasses token matching
 * through Expect and error reporting through SynErr and SemErr. Subclasses implement Parse and
 * ParseExpression on top of these helpers, and the compile unit can be swapped through the
 * ComplieUnit property.
 */
using System;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore
{
    public abstract class AbstractParser : IParser, IDisposable
    {
        protected const int minErrDist = 0;
        protected const string errMsgFormat = "-- line {0} col {1}: {2}";
        protected Errors errors;
        protected ILexer lexer;
        protected IComplieUnit complieunit;
        /// <summary>
        /// SynErr and SemErr record an error only while errDist is zero or more, and both reset it
        /// to 0. A subclass that sets it negative therefore silences just the next report.
        /// </summary>
        protected int errDist;//误差值
        protected bool parseMethodContents = true;
        /// <summary>
        /// 词法解析器只读属性
        /// </summary>
        public ILexer Lexer
        {
            get
            {
                return lexer;
            }
        }
        /// <summary>
        /// 解析错误信息只读属性
        /// </summary>
        public Errors Errors
        {
            get
            {
                return errors;
            }
        } 
        public AbstractParser(ILexer lexer)
        {
            // The parser reuses the lexer's Errors object, so lexical and syntax errors land in
            // one collection that the Errors property exposes.
            this.errors = lexer.Errors;//错误信息
            this.lexer = lexer;
            this.complieunit = new ComplieUnit();
        }
        /// <summary>
        /// 错误处理触发
        /// </summary>
        /// <param name="n"></param>
        protected void SynErr(TokenType n)
        {
            if (errDist >= 0)
            {
                errors.SynErr(lexer.CurrentToken.line, lexer.CurrentToken.col, n);
            }
            errDist = 0;
        }
        protected void SemErr(string msg)
        {
            if (errDist >= 0)
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, msg);
            }
            errDist = 0;
        }
        /// <summary>
        /// 表达式值检查，字不正确执行错误操作
        /// </summary>
        /// <param name="n"></param>
        protected void Expect(TokenType n)
        {
            //当前token是文件尾且期望分号时直接返回
            //（类似#define,#undefine两个函数的结尾忘记加分号问题）
            if (lexer.CurrentToken.kind == TokenType.ENDFILE&&n==TokenType.SEMI) 
            {
                // Nothing is reported and the lexer is not advanced, so a missing final semicolon
                // at end of input is accepted and the lexer stays on ENDFILE.
                return;
            }
            if (lexer.CurrentToken.kind==TokenType.NO_KIND_TOKEN)
            {
                // This goes straight to errors instead of SynErr, so errDist is neither checked
                // nor reset. The unrecognised token is not consumed either.
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, string.Format("无法识别的标识符"));
                return;
            }
            if (lexer.CurrentToken.kind == n)
            {
                lexer.NextToken();
            }
            else
            {
                // Only a match consumes the token. On a mismatch the failing token stays current,
                // so SynErr reports its line and column.
                SynErr(n);
            }
        }
        /// <summary>
        /// 解析器释放函数
        /// </summary>
        public void Dispose()
        {
            // After Dispose the Lexer and Errors properties return null and the lexer is disposed,
            // so the parser cannot be reused.
            this.errors = null;
            lexer.Dispose();
            this.lexer = null;
        }
        /// <summary>
        /// 源码对象
        /// </summary>
        public IComplieUnit ComplieUnit
        {
            get
            {
                return complieunit;
            }
            set
            {
                complieunit = value;
            }
        }
        /// <summary>
        /// 添加编译单元参数
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="defval">参数的默认值</param>
        /// <param name="min">参数值的下限</param>
        /// <param name="max">参数的上限</param>
        public void AddParameter(string name, float defval, float min, float max)
        {
            Parameters p = new Parameters();
            p.Name = name;
            p.DefaultValue = defval;
            p.MinValue = min;
            p.MaxValue = max;
            //是否重复
            if (!this.complieunit.SymTable.ContainsKey(name))
            {
                //句柄增加变量
                this.complieunit.SymTable.Add(name, p);
                this.complieunit.ParasList.Add(p);
                //参数序号即为参数注册顺序
                p.Order = this.complieunit.ParasList.Count;
            }
            else
            {
                //编译错误
                errors.Error(0, 0, "参数名重复");
            }
        }
        /// <summary>
        /// 公式语法语义解析
        /// </summary>
        public abstract void Parse();
        /// <summary>
        /// 表达式语法语义解析
        /// </summary>
        public abstract Expression ParseExpression();
    }
}
