/*
 * AST node for an output statement that holds the output keyword text and a value expression,
 * hands itself to the visitor, and prints "keyword: value".
 */
using System;
namespace BRITEZA.IndexCenterCore {
    //! 输出语句
    public class OutputStatement : Statement {
        //! 输出关键字
        public string OutputToken;
        //! 值表达式
        public Expression AssignExpression;
        //! 绘图数据
        public int Id;
        public OutputStatement() {
            // The drawing-data Id starts at -1.
            this.Id = -1;
        }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        //! 树结构打印
        public override String ToString() {
            return String.Format("{0}: {1}", this.OutputToken, this.AssignExpression);
        }
    }
}
