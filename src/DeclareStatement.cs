/*
 * AST node for a declaration statement that holds three lists (variable names, length expressions
 * and value expressions), hands itself to the visitor, and prints only a fixed label.
 */
using System;
using System.Collections.Generic;
namespace BRITEZA.IndexCenterCore {
    //! 声明语句
    public class DeclareStatement : Statement {
        public List<string> varNames;
        public List<Expression> varLengths;
        public List<Expression> varValues;
        public DeclareStatement() {
            // All three lists start empty rather than null, so callers can add entries straight
            // away.
            varNames = new List<string>();
            varLengths = new List<Expression>();
            varValues = new List<Expression>();
        }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return visitor.Visit(this, data);
        }
        //! 树结构打印
        public override String ToString() {
            return String.Format("DeclareStatement");
        }
    }
}
