/*
 * AST node for a break statement that keeps its source token, hands itself to the visitor, and
 * always prints the fixed [Break] marker.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    public class BreakStatement : Statement {
        public Token token;
        public BreakStatement(Token t) {
            token = t;
        }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        public override String ToString() {
            return String.Format("[Break]");
        }
    }
}
