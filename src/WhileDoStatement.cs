/*
 * AST node for a while loop with a condition and a body given as a chain of sibling statements. It
 * hands itself to the visitor and prints WHILE, the indented body and ENDWHILE.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    public class WhileDoStatement : Statement {
        public Expression Condition;
        public Statement LoopStatement;
        public WhileDoStatement() { }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        public override String ToString() {
            //! 循环语句块
            String t = "";
            Statement tmp = this.LoopStatement;
            Util prt;
            prt = new Util();
            // Follows sibling links until it reaches null or the Statement.Null sentinel. Raising
            // the shared Globals.level around each child prints it one level deeper, and lowering
            // it again aligns ENDWHILE with this WHILE.
            while (tmp != Statement.Null && tmp != null) {
                Globals.level++;
                t += prt.spaces() + tmp.ToString() + " ";
                tmp = (Statement)tmp.Sibling;
                Globals.level--;
            }
            return String.Format("WHILE {0}" + "\n{1}\n" + prt.spaces() + "ENDWHILE", this.Condition, t);
        }
    }
}
