/*
 * AST node for a counted for loop with start and end expressions, a loop variable name, a
 * direction flag and a body given as a chain of sibling statements. It hands itself to the visitor
 * and prints itself indented by the shared Globals.level counter.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    //! for循环语句
    public class ForStatement : Statement {
        //! 循环计数变量起始值
        public Expression PreValue;
        //! 循环计数变量终止值
        public Expression PostValue;
        //! 循环语句块结点
        public Statement LoopStatement;
        //! 步增步降
        public Boolean Increase;
        //! 循环计数变量
        public String LoopVar;
        public ForStatement() { }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        //! 树结构打印
        public override String ToString() {
            //! 循环语句块
            String t = "";
            Statement tmp = this.LoopStatement;
            Util prt;
            prt = new Util();
            // Walks the body's sibling chain until it reaches null or the Statement.Null sentinel.
            // Raising Globals.level around each child prints that child one level deeper, and
            // lowering it again restores the level for this node's trailing spaces.
            while (tmp != Statement.Null && tmp != null) {
                Globals.level++;
                t += prt.spaces() + tmp.ToString() + " ";
                tmp = (Statement)tmp.Sibling;
                Globals.level--;
            }
            // Increase selects TO, and otherwise DOWNTO is printed.
            if (this.Increase)
                return String.Format("FOR {0} TO {1}" + "\n{2}\n" + prt.spaces(), this.PreValue.ToString(), this.PostValue.ToString(), t);
            return String.Format("FOR {0} DOWNTO {1}" + "\n{2}\n" + prt.spaces(), this.PreValue.ToString(), this.PostValue.ToString(), t);
        }
    }
}
