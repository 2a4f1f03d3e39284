/*
 * Declares the tree contract shared by syntax nodes: each INode has a sibling link, a child list
 * and start and end points, and accepts an IAstVisitor. INullable lets an object report a null
 * state through IsNull.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BRITEZA.IndexCenterCore
{
    #region 公共定义

    public interface INode
    {
        INode Sibling
        {
            get;
            set;
        }
        List<INode> Children
        {
            get;
        }
        Point StartLocation
        {
            get;
            set;
        }
        Point EndLocation
        {
            get;
            set;
        }
        object AcceptChildren(IAstVisitor visitor, object data);
        object AcceptVisitor(IAstVisitor visitor, int data);
    }

    public interface INullable
    {
        bool IsNull
        {
            get;
        }
    }
    #endregion
}
