/*
 * AST node for an if statement that holds a condition and true and false branches, each a chain of
 * sibling statements. It hands itself to the visitor and prints IF, the indented branches, an
 * optional ELSE and ENDIF, using the shared Globals.level counter for indentation.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    public class IfElseStatement : Statement {
        public Expression Condition;
        public Statement TrueStatement, FalseStatement;
        public IfElseStatement() { }
        //! else语句块是否存在
        public bool HasElseStatements {
            get {
                // Only the Statement.Null sentinel itself, matched by reference, counts as having
                // no else block.
                return !Object.ReferenceEquals(FalseStatement, Statement.Null);
            }
        }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        //! 树结构打印
        public override String ToString() {
            //! true语句块
            String t = "";
            //! false语句块
            String t2 = "";
            //! true语句块结点
            Statement tmp = this.TrueStatement;
            Util prt;
            prt = new Util();
            // Each branch's sibling chain stops at null or Statement.Null. Raising Globals.level
            // around each child prints it one level deeper, and lowering it again keeps ELSE and
            // ENDIF aligned with this IF.
            while (tmp != Statement.Null && tmp != null) {
                Globals.level++;
                t += prt.spaces() + tmp.ToString() + " ";
                tmp = (Statement)tmp.Sibling;
                Globals.level--;
            }
            //! false语句块结点
            tmp = this.FalseStatement;
            while (tmp != Statement.Null && tmp != null) {
                Globals.level++;
                t2 += prt.spaces() + tmp.ToString() + " ";
                tmp = (Statement)tmp.Sibling;
                Globals.level--;
            }
            //! if-then语句块（无else）
            if (t2.Length == 0) {
                return String.Format("IF {0}\n{1}\n" + prt.spaces() + "ENDIF", this.Condition, t);
            }
            //! if-then-else语句块（有else）
            if (t.Length == 0) {
                return String.Format("IF {0}\n" + prt.spaces() + "ELSE\n{1}\n" + prt.spaces() + "ENDIF", this.Condition, t2);
            }
            // When both branches have text, the true block, ELSE and the false block are all
            // printed.
            return String.Format("IF {0}\n{1}\n" + prt.spaces() + "ELSE\n{2}\n" + prt.spaces() + "ENDIF", this.Condition, t, t2);
        }
    }
}
