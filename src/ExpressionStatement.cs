/*
 * AST node that wraps a single expression as a statement, hands itself to the visitor, and prints
 * the expression followed by a semicolon.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    public class ExpressionStatement : Statement {
        public Expression SingleExpression;
        //! 绘图数据
        public int Id;
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        //! 树结构打印
        public override String ToString() {
            return String.Format("{0};", this.SingleExpression);
        }
        /// <summary>
        /// Id is left at the int default of 0, whereas the assignment and output nodes set theirs
        /// to -1.
        /// </summary>
        public ExpressionStatement() { }
    }
}
