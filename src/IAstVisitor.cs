/*
 * Defines double dispatch over the syntax tree: one Visit overload for each statement or
 * expression node type, each taking an int and returning an object. INode.AcceptVisitor takes a
 * visitor and the same int argument. Adding an overload here forces every implementing visitor to
 * implement it.
 */
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore
{
    public interface IAstVisitor
    {
        object Visit(IfElseStatement ifStatement, int data);
        object Visit(OutputStatement outputStatement, int data);
        object Visit(VarExpression varExpression, int data);
        object Visit(OpExpression opExpression, int data);
        object Visit(ExpressionStatement expressionStatement, int data);
        object Visit(ForStatement forStatement, int data);
        object Visit(AssignStatement assignStatement, int data);
        object Visit(ConstExpression constExpression, int data);
        object Visit(ParaExpression paraExpression, int data);
        object Visit(WhileDoStatement whiledoStatement, int data);
        object Visit(BreakStatement breakStatement, int data);
        object Visit(ContinueStatement continueStatement, int data);
        object Visit(FunExpression funExpression, int data);
        object Visit(IDXExpression idxExpression, int data);
        object Visit(InvokeStringExpression invokeStringExp, int data);
        object Visit(DeclareStatement declareStatement, int data);
        object Visit(ColorExpression colorExpression, int data);
    }
}
