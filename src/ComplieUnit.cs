/*
 * Holds the state of one compile pass in a single object: a root tree node, a symbol table of
 * Common.Variables keyed by name, and lists of output lines, parameters and painting elements. All
 * of these are exposed as read-write properties that implement IComplieUnit.
 */
using System.Collections.Generic;

namespace BRITEZA.IndexCenterCore
{
    public class ComplieUnit : IComplieUnit
    {
       
        private INode treenode;
       /// <summary>
       /// Uses the default string comparer, so lookups are exact and case-sensitive.
       /// </summary>
       private Dictionary<string, Common.Variables> symtable;
        private List<Common.OutputLines> outputlist;
        private List<Common.Parameters> parasList;
        private List<Common.IPaintingElement> paintingElements;
        /// <summary>
        /// Starts with no tree node and with empty, non-null collections, so callers can add to
        /// SymTable and the lists right away. The setters below may later replace any of them,
        /// including with null.
        /// </summary>
        public ComplieUnit()
        {
            treenode = null;
            symtable = new Dictionary<string, Common.Variables>();
            outputlist = new List<Common.OutputLines>();
            parasList = new List<Common.Parameters>();
            paintingElements = new List<Common.IPaintingElement>();
        }


        #region IComplieUnit 成员

        /// <summary>
        /// Every setter in this region stores the given reference without copying. The caller and
        /// this unit then share the same tree, dictionary and lists.
        /// </summary>
        public INode TreeNode
        {
            get
            {
                return treenode;
            }
            set
            {
                treenode = value;
            }
        }

        public Dictionary<string, Common.Variables> SymTable
        {
            set
            {
                symtable = value;
            }
            get
            {
                return symtable;
            }

        }

        public List<Common.OutputLines> OutputList
        {
            get
            {
                return outputlist;

            }
            set
            {
                outputlist = value;
            }
        }

        public List<Common.Parameters> ParasList
        {
            get
            {
                return parasList;

            }
            set
            {
                parasList = value;
            }
        }

        public List<Common.IPaintingElement> PaintingElements
        {
            get
            {
                return paintingElements;
            }
            set
            {
                paintingElements = value;
            }
        }
        #endregion
    }
}
