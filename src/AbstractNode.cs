/*
 * Base node of the syntax tree. It holds a Sibling link that chains statements in sequence, a list
 * of child nodes, and start and end positions stored as points. Subclasses supply AcceptVisitor,
 * and AcceptChildren visits each child in list order.
 */
using System.Drawing;
using System.Collections.Generic;
using System;

namespace BRITEZA.IndexCenterCore
{
    [Serializable]
    public abstract class AbstractNode : INode
    {
        public const int MAXCHILDREN = 3;

        private INode sibling;

        private System.Drawing.Point startLocation;
        private System.Drawing.Point endLocation;

        /// <summary>
        /// Initialized here so AddChild works on a new node; the setter can replace it with a
        /// different list.
        /// </summary>
        private List<INode> children=new List<INode>();

        #region INode 成员

        public abstract object AcceptVisitor(IAstVisitor visitor, int data);

        public INode Sibling
        {
            get
            {
                return sibling;
            }
            set
            {
                sibling=value;
            }
        }

        public List<INode> Children
        {
            get
            {
                return children;
            }
            set
            {
                children=value;
            }
        }

        public System.Drawing.Point StartLocation
        {
            get
            {
                return startLocation;
            }
            set
            {
                startLocation=value;
            }
        }

        public System.Drawing.Point EndLocation
        {
            get
            {
                return endLocation;
            }
            set
            {
                endLocation=value;
            }
        }

        #endregion

        #region INode 成员

        public virtual void AddChild(INode childNode)
        {
            children.Add(childNode);
        }

        #endregion

        #region INode 成员

        /// <summary>
        /// Each child is visited with 0 as its data, and the children's results are discarded; the
        /// incoming data is returned as is.
        /// </summary>
        public virtual object AcceptChildren(IAstVisitor visitor, object data)
        {
            foreach (INode child in children)
            {
                child.AcceptVisitor(visitor, 0);
            }
            return data;
        }

        #endregion
    }
}
