/*
 * AST node for an assignment that holds the target index expression and the value expression,
 * hands itself to the visitor, and prints itself as "target := value".
 */
using System;
namespace BRITEZA.IndexCenterCore {
    //!赋值语句
    public class AssignStatement : Statement {
        public IDXExpression IDXExpression;
        public Expression AssignExpression;
        //! 绘图数据
        public int Id;
        public AssignStatement() {
            //! 绘图数据ID初始化
            this.Id = -1;
        }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        //! 树结构打印
        public override String ToString() {
            return String.Format("{0} := {1}", this.IDXExpression, this.AssignExpression);
        }
    }
}
