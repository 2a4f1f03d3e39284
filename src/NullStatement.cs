/*
 * Singleton placeholder statement that reports IsNull as true and prints [NULL]. When given a
 * visitor, it returns the passed data without calling the visitor.
 */
using System;
namespace BRITEZA.IndexCenterCore {
    public class NullStatement : Statement {
        private static NullStatement nullStatement = new NullStatement();
        public static NullStatement Instance {
            get {
                return nullStatement;
            }
        }
        public override bool IsNull {
            get {
                return true;
            }
        }
        /// <summary>
        /// The private constructor keeps the static Instance as the only object.
        /// </summary>
        private NullStatement() { }
        public override object AcceptVisitor(IAstVisitor visitor, int data) {
            return data;
        }
        public override String ToString() {
            return String.Format("[NULL]");
        }
    }
}
