/*
 * Defines the expression nodes of an indicator formula syntax tree. Each concrete node hands
 * itself to the matching IAstVisitor.Visit overload from AcceptVisitor, so evaluation lives in the
 * visitor. ToString prints a node back as formula-like text by recursing into its child
 * expressions. NullExpression is one shared instance that stands in for an absent expression, and
 * CheckNull swaps null for it so code such as IDXExpression.ToString can test IsNull instead of
 * comparing with null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore
{
    public abstract class Expression : AbstractNode
    {
        public static NullExpression Null
        {
            get
            {
                return NullExpression.Instance;
            }
        }

        /// <summary>
        /// False for every real node; only NullExpression overrides it to return true.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }
        protected Value_Type expValueType;

        /**
         * @return Returns the expValueType.
         */
        public Value_Type ExpValueType
        {
            get
            {
                return expValueType;
            }
            set
            {
                expValueType = value;
            }
        }
        /// <summary>
        /// Returns the argument unchanged unless it is null, in which case it returns the shared
        /// sentinel, so callers can use IsNull or ToString on the result without a null check.
        /// </summary>
        public static Expression CheckNull(Expression expression)
        {
            return expression != null ? expression : NullExpression.Instance;
        }
    }
    public class NullExpression : Expression
    {
        /// <summary>
        /// Created once when the type is initialized; the private constructor keeps it the only
        /// instance, so a reference comparison with Instance also identifies it.
        /// </summary>
        private static NullExpression nullExpression = new NullExpression();

        public override bool IsNull
        {
            get { return true; }
        }

        public static NullExpression Instance
        {
            get
            {
                return nullExpression;
            }
        }
        private NullExpression()
        {
        }
        /// <summary>
        /// Visiting the sentinel never calls the visitor and yields null.
        /// </summary>
        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return null;
        }

        public override string ToString()
        {
            return string.Format("[NULL]");
        }
    }

    public class OpExpression : Expression
    {
        //TokenType
        public TokenType OpType;
        public Expression Left;
        public Expression Right;

        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);

        }

        public override string ToString()
        {
            // A missing Left marks a unary operator, printed as the operator wrapping its operand:
            // OpType X with Right y gives "(X(y))", while the binary form gives "(a X b)".
            if (Left == null)
            {
                return string.Format("({0}({1}))", OpType, Right);
            }
            else
            {
                return string.Format("({0} {1} {2})", Left, OpType, Right);
            }
        }
    }
    //Var
    public class VarExpression : Expression
    {
        public String Var;
        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            return string.Format("{0}", Var);
        }
    }
    //Para
    public class ParaExpression : Expression
    {
        public String Param;

        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            return string.Format("{0}", Param);
        }
    }
    //Const
    public class ConstExpression : Expression
    {
        //ConstValue
        public ConstValue Const;
        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            // A string constant carries NaN as its number and prints in its quotes.
            if (float.IsNaN(Const.num))
                return string.Format("'{0}'", Const.val);
            // Invariant culture keeps the decimal point as '.' whatever the machine's locale, so
            // 1.5 prints as "1.5" and not "1,5".
            return Const.num.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
    //IDX
    public class IDXExpression : Expression
    {
        public String IDX;
        /// <summary>
        /// ToString calls TimeOffset.IsNull directly, so this must hold NullExpression rather than
        /// null when there is no offset.
        /// </summary>
        public Expression TimeOffset;
        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            // Without an offset only IDX prints; otherwise the offset follows in brackets, so IDX
            // "C" with the constant 1 gives "C[1]".
            if (TimeOffset.IsNull)
            {
                return string.Format("{0}", IDX);
            }
            else
            {
                return string.Format("{0}[{1}]", IDX, TimeOffset);
            }
        }
    }

    //ColorExpression

    public class ColorExpression : Expression
    {
        public String ColorExp;
        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {

            return string.Format("{0}", ColorExp);
        }
    }
    //调用类指标函数表达式
    public class FunExpression : Expression
    {
        //参数列表
        public String FUN;
        public Expression[] ParamList;

        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            // Joins the parameter texts by adding a comma after each one and then removing the
            // last comma. Parameters x and 5 give "x,5," then "x,5", printed as FUN(x,5). A null
            // or empty list prints FUN alone, without parentheses.
            StringBuilder sb = new StringBuilder();
            if (ParamList != null)
            {
                for (int i = 0; i < ParamList.Length; i++)
                {
                    Expression exp = ParamList[i];
                    sb.Append(exp.ToString() + ",");
                }
            }

            if (sb.Length != 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            if (sb.Length == 0)
            {
                return string.Format("{0}", FUN);
            }
            else
            {
                return string.Format("{0}({1})", FUN, sb);
            }
        }
    }

    //调用「输出表达式
    //eg "CODE","CODELIST",...
    public class InvokeStringExpression : Expression
    {
        public String InvokeToken;
        public Expression[] ParamList;
        /// <summary>
        /// InvokeType is not part of the printed text.
        /// </summary>
        public InvokeStringType InvokeType;
        public override object AcceptVisitor(IAstVisitor visitor, int data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            // Uses the same comma joining as FunExpression.ToString, with InvokeToken in place of
            // the function name.
            StringBuilder sb = new StringBuilder();
            if (ParamList != null)
            {
                for (int i = 0; i < ParamList.Length; i++)
                {
                    Expression exp = ParamList[i];
                    sb.Append(exp.ToString() + ",");
                }
            }
            if (sb.Length != 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            if (sb.Length == 0)
            {
                return string.Format("{0}", InvokeToken);
            }
            else
            {
                return string.Format("{0}({1})", InvokeToken, sb);
            }

        }
    }
}
