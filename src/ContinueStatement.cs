/*
 * AST node for a continue statement that keeps its source token, hands itself to the visitor, and
 * always prints the fixed [Continue] marker.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    public class ContinueStatement : Statement {
        public Token token;
        public ContinueStatement(Token t) {
            token = t;
        }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        public override String ToString() {
            return String.Format("[Continue]");
        }
    }
}
